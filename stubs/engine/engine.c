/*
 * Stand-in for the product's native engines insight.dll, spdqdll.dll and admindll.dll.
 * The real engines are not available; this file is built three times (libinsight.so,
 * libspdqdll.so, libadmindll.so) against Debian's libtcl8.6 and exports every function the
 * code declares from them.  Each engine is one Tcl interpreter that sources
 * <folder of the .so>/engine/<insight|spdq|admin>.tcl; the commands the code sends are
 * procs in those scripts.  Strings cross as UTF-16 (what Mono passes for LPWStr).
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <tcl.h>

typedef char uniCharIsUtf16[sizeof(Tcl_UniChar) == sizeof(uint16_t) ? 1 : -1];

typedef void (*ProgressFn)(int pct, const uint16_t *msg);
typedef int (*InterruptedFn)(void);
typedef void (*StlSizeFn)(float x, float y, float z);

enum { INSIGHT, SPDQ, ADMIN, ENGINES };
static const char *scriptName[ENGINES] = { "insight", "spdq", "admin" };

typedef struct {
	Tcl_Interp *interp;
	Tcl_ThreadId owner;
	ProgressFn progress;
	InterruptedFn interrupted;
	pthread_mutex_t lock;
} Engine;

static Engine engine[ENGINES];
static StlSizeFn stlSizeCallback;
static pthread_once_t once = PTHREAD_ONCE_INIT;

static void initOnce(void)
{
	pthread_mutexattr_t attr;
	int i;
	pthread_mutexattr_init(&attr);
	pthread_mutexattr_settype(&attr, PTHREAD_MUTEX_RECURSIVE);
	for (i = 0; i < ENGINES; i++)
		pthread_mutex_init(&engine[i].lock, &attr);
	Tcl_FindExecutable(NULL);
}

/* Copies a Tcl value into the caller's UTF-16 buffer: at most length chars with the NUL. */
static void copyOut(Tcl_Obj *obj, uint16_t *out, int length)
{
	int n = 0;
	const Tcl_UniChar *s;
	if (out == NULL || length <= 0)
		return;
	s = obj ? Tcl_GetUnicodeFromObj(obj, &n) : NULL;
	if (n > length - 1)
		n = length - 1;
	if (n > 0)
		memcpy(out, s, n * sizeof(uint16_t));
	out[n] = 0;
}

static Tcl_Obj *wideObj(const uint16_t *s)
{
	return s ? Tcl_NewUnicodeObj((const Tcl_UniChar *)s, -1) : Tcl_NewObj();
}

static int engineOf(ClientData cd)
{
	return (int)(intptr_t)cd;
}

/* raldezaProgress pct msg */
static int progressCmd(ClientData cd, Tcl_Interp *interp, int objc, Tcl_Obj *const objv[])
{
	int pct;
	ProgressFn fn = engine[engineOf(cd)].progress;
	if (objc != 3) {
		Tcl_WrongNumArgs(interp, 1, objv, "pct msg");
		return TCL_ERROR;
	}
	if (Tcl_GetIntFromObj(interp, objv[1], &pct) != TCL_OK)
		return TCL_ERROR;
	if (fn)
		fn(pct, (const uint16_t *)Tcl_GetUnicode(objv[2]));
	return TCL_OK;
}

/* raldezaInterrupted */
static int interruptedCmd(ClientData cd, Tcl_Interp *interp, int objc, Tcl_Obj *const objv[])
{
	InterruptedFn fn = engine[engineOf(cd)].interrupted;
	Tcl_SetObjResult(interp, Tcl_NewIntObj(fn ? fn() : 0));
	return TCL_OK;
}

/* raldezaStlSize x y z */
static int stlSizeCmd(ClientData cd, Tcl_Interp *interp, int objc, Tcl_Obj *const objv[])
{
	double v[3];
	int i;
	if (objc != 4) {
		Tcl_WrongNumArgs(interp, 1, objv, "x y z");
		return TCL_ERROR;
	}
	for (i = 0; i < 3; i++)
		if (Tcl_GetDoubleFromObj(interp, objv[i + 1], &v[i]) != TCL_OK)
			return TCL_ERROR;
	if (stlSizeCallback)
		stlSizeCallback((float)v[0], (float)v[1], (float)v[2]);
	return TCL_OK;
}

/* Creates the engine's interpreter on first use and locks the engine; unlock() after. */
static Tcl_Interp *lock(int e)
{
	Engine *en = &engine[e];
	pthread_once(&once, initOnce);
	pthread_mutex_lock(&en->lock);
	if (en->interp == NULL) {
		Dl_info info;
		Tcl_Obj *dir, *script;
		char *slash;
		en->interp = Tcl_CreateInterp();
		en->owner = Tcl_GetCurrentThread();
		if (Tcl_Init(en->interp) != TCL_OK)
			fprintf(stderr, "engine stand-in: %s\n", Tcl_GetStringResult(en->interp));
		Tcl_CreateObjCommand(en->interp, "raldezaProgress", progressCmd, (ClientData)(intptr_t)e, NULL);
		Tcl_CreateObjCommand(en->interp, "raldezaInterrupted", interruptedCmd, (ClientData)(intptr_t)e, NULL);
		if (e == INSIGHT)
			Tcl_CreateObjCommand(en->interp, "raldezaStlSize", stlSizeCmd, NULL, NULL);
		dladdr((void *)lock, &info);
		dir = Tcl_NewStringObj(info.dli_fname ? info.dli_fname : ".", -1);
		Tcl_IncrRefCount(dir);
		slash = strrchr(Tcl_GetString(dir), '/');
		if (slash)
			Tcl_SetObjLength(dir, (int)(slash - Tcl_GetString(dir)));
		else
			Tcl_SetStringObj(dir, ".", -1);
		Tcl_SetVar2Ex(en->interp, "::raldezaEngineDir", NULL, dir, TCL_GLOBAL_ONLY);
		script = Tcl_ObjPrintf("%s/engine/%s.tcl", Tcl_GetString(dir), scriptName[e]);
		Tcl_IncrRefCount(script);
		if (Tcl_FSEvalFile(en->interp, script) != TCL_OK)
			fprintf(stderr, "engine stand-in: %s: %s\n", Tcl_GetString(script),
				Tcl_GetStringResult(en->interp));
		Tcl_DecrRefCount(script);
		Tcl_DecrRefCount(dir);
		Tcl_ResetResult(en->interp);
	}
	return en->interp;
}

static void unlock(int e)
{
	pthread_mutex_unlock(&engine[e].lock);
}

static void doCmd(int e, const uint16_t *cmd, uint16_t *result, int length)
{
	Tcl_Interp *interp = lock(e);
	Tcl_Obj *script = wideObj(cmd);
	Tcl_IncrRefCount(script);
	Tcl_EvalObjEx(interp, script, TCL_EVAL_GLOBAL);
	Tcl_DecrRefCount(script);
	copyOut(Tcl_GetObjResult(interp), result, length);
	unlock(e);
}

/* Calls the proc name with the given arguments; the result stays in the interp. */
static int callProc(Tcl_Interp *interp, const char *name, int objc, Tcl_Obj **args)
{
	Tcl_Obj *objv[8];
	int i, code;
	objv[0] = Tcl_NewStringObj(name, -1);
	for (i = 0; i < objc; i++)
		objv[i + 1] = args[i];
	for (i = 0; i <= objc; i++)
		Tcl_IncrRefCount(objv[i]);
	code = Tcl_EvalObjv(interp, objc + 1, objv, TCL_EVAL_GLOBAL);
	for (i = 0; i <= objc; i++)
		Tcl_DecrRefCount(objv[i]);
	return code;
}

static int startEngine(int e)
{
	lock(e);
	unlock(e);
	return 0;
}

static void exitEngine(int e)
{
	pthread_once(&once, initOnce);
	pthread_mutex_lock(&engine[e].lock);
	if (engine[e].interp != NULL) {
		/* Tcl deletes an interpreter only on the thread that made it; from another one it is left. */
		if (engine[e].owner == Tcl_GetCurrentThread())
			Tcl_DeleteInterp(engine[e].interp);
		engine[e].interp = NULL;
	}
	pthread_mutex_unlock(&engine[e].lock);
}

/* ---- commands ---- */

void doInsightCmd(const uint16_t *cmd, uint16_t *result, int length) { doCmd(INSIGHT, cmd, result, length); }
void doSpdqCmd(const uint16_t *cmd, uint16_t *result, int length) { doCmd(SPDQ, cmd, result, length); }
void doAdminCmd(const uint16_t *cmd, uint16_t *result, int length) { doCmd(ADMIN, cmd, result, length); }

/* ---- start, exit, callbacks ---- */

int insightMain(int argc, uint16_t **argv) { return startEngine(INSIGHT); }
int spdqMain(int argc, uint16_t **argv) { return startEngine(SPDQ); }
int adminMain(int argc, uint16_t **argv) { return startEngine(ADMIN); }

void insightExit(void) { exitEngine(INSIGHT); }
void spdqExit(void) { exitEngine(SPDQ); }
void adminExit(void) { exitEngine(ADMIN); }

void SetInsightProgressCallback(ProgressFn fn) { engine[INSIGHT].progress = fn; }
void SetSpdqProgressCallback(ProgressFn fn) { engine[SPDQ].progress = fn; }
void SetAdminProgressCallback(ProgressFn fn) { engine[ADMIN].progress = fn; }
void SetSpdqInterruptedCallback(InterruptedFn fn) { engine[SPDQ].interrupted = fn; }
void SetAdminInterruptedCallback(InterruptedFn fn) { engine[ADMIN].interrupted = fn; }
void SetStlSizeCallback(StlSizeFn fn) { stlSizeCallback = fn; }

/* ---- insight queries ---- */

/* The value of ::insightString(<name>) if set, else name. */
void getInsightString(const uint16_t *name, uint16_t *out, int length)
{
	Tcl_Interp *interp = lock(INSIGHT);
	Tcl_Obj *key = wideObj(name), *value;
	Tcl_IncrRefCount(key);
	value = Tcl_GetVar2Ex(interp, "::insightString", Tcl_GetString(key), TCL_GLOBAL_ONLY);
	copyOut(value ? value : key, out, length);
	Tcl_DecrRefCount(key);
	unlock(INSIGHT);
}

typedef struct {
	uint16_t *stlPath;
	uint16_t *stlComment;
	int count[14];
	float memorySize;
	double stlSize[3];
	double baseStlSize[3];
} StlReportInfo;

static const char *countName[14] = {
	"fileFacetCount", "facetCount", "uniqueEdges", "uniqueVertices", "freeEdges", "flipNormals",
	"useNormals", "curveBadFacet", "curveBadFacetOrient", "openCurves", "selfIntersectCurves",
	"smallCurves", "autoClose", "mergedCurves"
};

static double reportNumber(Tcl_Interp *interp, const char *field)
{
	double d = 0;
	Tcl_Obj *v = Tcl_GetVar2Ex(interp, "::stlReport", field, TCL_GLOBAL_ONLY);
	if (v == NULL || Tcl_GetDoubleFromObj(NULL, v, &d) != TCL_OK)
		return 0;
	return d;
}

static void reportList(Tcl_Interp *interp, const char *field, double *out)
{
	Tcl_Obj *v = Tcl_GetVar2Ex(interp, "::stlReport", field, TCL_GLOBAL_ONLY), **elem;
	int n = 0, i;
	for (i = 0; i < 3; i++)
		out[i] = 0;
	if (v == NULL || Tcl_ListObjGetElements(NULL, v, &n, &elem) != TCL_OK)
		return;
	for (i = 0; i < n && i < 3; i++)
		if (Tcl_GetDoubleFromObj(NULL, elem[i], &out[i]) != TCL_OK)
			out[i] = 0;
}

/* Fills the report from ::stlReport(<field>); the two strings go into the caller's 256-char buffers. */
void getStlReportInfo(StlReportInfo *info)
{
	Tcl_Interp *interp = lock(INSIGHT);
	int i;
	copyOut(Tcl_GetVar2Ex(interp, "::stlReport", "stlPath", TCL_GLOBAL_ONLY), info->stlPath, 256);
	copyOut(Tcl_GetVar2Ex(interp, "::stlReport", "stlComment", TCL_GLOBAL_ONLY), info->stlComment, 256);
	for (i = 0; i < 14; i++)
		info->count[i] = (int)reportNumber(interp, countName[i]);
	info->memorySize = (float)reportNumber(interp, "memorySize");
	reportList(interp, "stlSize", info->stlSize);
	reportList(interp, "baseStlSize", info->baseStlSize);
	unlock(INSIGHT);
}

/* Answers `raldezaModelerClass <type> <class>` from the class table in insight.tcl. */
static int modelerIs(const uint16_t *type, const char *cls)
{
	Tcl_Interp *interp = lock(INSIGHT);
	Tcl_Obj *args[2];
	int b = 0;
	args[0] = wideObj(type);
	args[1] = Tcl_NewStringObj(cls, -1);
	if (callProc(interp, "raldezaModelerClass", 2, args) != TCL_OK
		|| Tcl_GetBooleanFromObj(NULL, Tcl_GetObjResult(interp), &b) != TCL_OK)
		b = 0;
	unlock(INSIGHT);
	return b;
}

int isModelerPClassChar(const uint16_t *t) { return modelerIs(t, "P"); }
int isModelerHClassChar(const uint16_t *t) { return modelerIs(t, "H"); }
int isModelerSClassChar(const uint16_t *t) { return modelerIs(t, "S"); }
int isModelerTClassChar(const uint16_t *t) { return modelerIs(t, "T"); }
int isModelerQMClassChar(const uint16_t *t) { return modelerIs(t, "QM"); }
int isModelerUPrintClassChar(const uint16_t *t) { return modelerIs(t, "UPrint"); }
int isModelerVT2ClassChar(const uint16_t *t) { return modelerIs(t, "VT2"); }
int isModelerPNotHClassChar(const uint16_t *t) { return modelerIs(t, "P") && !modelerIs(t, "H"); }
int isModelerTNotVT2ClassChar(const uint16_t *t) { return modelerIs(t, "T") && !modelerIs(t, "VT2"); }
int modelerCanAcceptBuildModeChar(const uint16_t *t) { return modelerIs(t, "BuildMode"); }

/* True when a job made for type b may be built on type a (both VT2 class, same envelope or smaller). */
int isCompatibleVT2ModelerChar(const uint16_t *a, const uint16_t *b)
{
	Tcl_Interp *interp = lock(INSIGHT);
	Tcl_Obj *args[2];
	int r = 0;
	args[0] = wideObj(a);
	args[1] = wideObj(b);
	if (callProc(interp, "raldezaCompatibleVT2", 2, args) != TCL_OK
		|| Tcl_GetBooleanFromObj(NULL, Tcl_GetObjResult(interp), &r) != TCL_OK)
		r = 0;
	unlock(INSIGHT);
	return r;
}

/* The renderer: nothing is drawn. */
int makeGLWindow(int processHandle, int hwnd) { return 0; }
int resizeGLWindow(int width, int height) { return 0; }

/* ---- spdq ---- */

/* overlap[i] = non-zero when pack model modelNumbers[i] overlaps another one (spdq `PackCmbOverlapAll`). */
int PackCmbOverlapAll(int n, const int *modelNumbers, int *overlap)
{
	Tcl_Interp *interp = lock(SPDQ);
	Tcl_Obj *list = Tcl_NewObj(), **elem;
	int i, count = 0, v;
	for (i = 0; i < n; i++) {
		Tcl_ListObjAppendElement(NULL, list, Tcl_NewIntObj(modelNumbers[i]));
		overlap[i] = 0;
	}
	if (callProc(interp, "PackCmbOverlapAll", 1, &list) == TCL_OK
		&& Tcl_ListObjGetElements(NULL, Tcl_GetObjResult(interp), &count, &elem) == TCL_OK)
		for (i = 0; i < n && i < count; i++)
			if (Tcl_GetIntFromObj(NULL, elem[i], &v) == TCL_OK)
				overlap[i] = v;
	unlock(SPDQ);
	return 0;
}

static int clientGet(const char *proc, const uint16_t *name, const uint16_t *ip, int timeoutMS, const uint16_t *file)
{
	Tcl_Interp *interp = lock(SPDQ);
	Tcl_Obj *args[4];
	int r = -1;
	args[0] = wideObj(name);
	args[1] = wideObj(ip);
	args[2] = Tcl_NewIntObj(timeoutMS);
	args[3] = wideObj(file);
	if (callProc(interp, proc, 4, args) != TCL_OK
		|| Tcl_GetIntFromObj(NULL, Tcl_GetObjResult(interp), &r) != TCL_OK)
		r = -1;
	unlock(SPDQ);
	return r;
}

/* Writes the printer's status file / raw job log into file; 0 = done. */
int ClientGetStatusFile(const uint16_t *name, const uint16_t *ip, int timeoutMS, const uint16_t *file)
{
	return clientGet("ClientGetStatusFile", name, ip, timeoutMS, file);
}

int ClientGetJobLogFile(const uint16_t *name, const uint16_t *ip, int timeoutMS, const uint16_t *file)
{
	return clientGet("ClientGetJobLogFile", name, ip, timeoutMS, file);
}
