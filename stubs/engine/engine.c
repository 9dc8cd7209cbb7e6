/*
 * Stand-in for the product's native engines insight.dll, spdqdll.dll and admindll.dll.
 * The real engines are not available; this file is built three times (libinsight.so,
 * libspdqdll.so, libadmindll.so) against Debian's libtcl8.6 and exports every function the
 * code declares from them.  Each engine is one Tcl interpreter that sources
 * <folder of the .so>/engine/<insight|spdq|admin>.tcl; the commands the code sends are
 * procs in those scripts.  Strings cross as UTF-16 (what Mono passes for LPWStr).
 * Tcl allows an interpreter only on the thread that made it, while the program calls from
 * several (the window, ButtonPanel's nonBlockingCommand workers, the printer status thread):
 * every call runs on one Tcl thread of this file, and the callbacks the scripts make
 * (progress, interrupted, STL size) run back on the calling thread, which may call in again.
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
	ProgressFn progress;
	InterruptedFn interrupted;
} Engine;

static Engine engine[ENGINES];
static StlSizeFn stlSizeCallback;
static pthread_once_t once = PTHREAD_ONCE_INIT;

/* ---- the Tcl thread ---- */

typedef struct Job {
	void (*fn)(void *);
	void *arg;
	pthread_t caller;
	int done;
	struct Job *next;
} Job;

typedef struct {	/* a callback of the scripts, run on the caller's thread */
	void (*fn)(void *);
	void *arg;
	pthread_t caller;
	int done;
} Callback;

static pthread_mutex_t mutex = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t changed = PTHREAD_COND_INITIALIZER;
static pthread_t tclThread;
static Job *queue;		/* calls waiting for the Tcl thread */
static int depth;		/* calls running on it, nested ones included */
static pthread_t owner;		/* whose call runs (depth > 0): only its calls may nest */
static Callback *callback;	/* waiting for its caller to take it */

/* On the Tcl thread, mutex held: runs one call it may take now; 0 when there is none. */
static int runJob(void)
{
	Job **p, *j;
	pthread_t outer = owner;
	for (p = &queue; *p != NULL; p = &(*p)->next)
		if (depth == 0 || pthread_equal((*p)->caller, owner))
			break;
	if ((j = *p) == NULL)
		return 0;
	*p = j->next;
	owner = j->caller;
	depth++;
	pthread_mutex_unlock(&mutex);
	j->fn(j->arg);
	pthread_mutex_lock(&mutex);
	depth--;
	owner = outer;
	j->done = 1;
	pthread_cond_broadcast(&changed);
	return 1;
}

static void *tclMain(void *unused)
{
	Tcl_FindExecutable(NULL);
	pthread_mutex_lock(&mutex);
	for (;;)
		if (!runJob())
			pthread_cond_wait(&changed, &mutex);
	return NULL;
}

static void initOnce(void)
{
	pthread_create(&tclThread, NULL, tclMain, NULL);
}

/* Runs fn(arg) on the Tcl thread and waits, meanwhile running the callbacks it hands back. */
static void runOnTcl(void (*fn)(void *), void *arg)
{
	Job j;
	Job **p;
	pthread_once(&once, initOnce);
	j.fn = fn;
	j.arg = arg;
	j.caller = pthread_self();
	j.done = 0;
	j.next = NULL;
	pthread_mutex_lock(&mutex);
	for (p = &queue; *p != NULL; p = &(*p)->next)
		;
	*p = &j;
	pthread_cond_broadcast(&changed);
	while (!j.done) {
		if (callback != NULL && pthread_equal(callback->caller, j.caller)) {
			Callback *c = callback;
			callback = NULL;
			pthread_mutex_unlock(&mutex);
			c->fn(c->arg);
			pthread_mutex_lock(&mutex);
			c->done = 1;
			pthread_cond_broadcast(&changed);
		} else {
			pthread_cond_wait(&changed, &mutex);
		}
	}
	pthread_mutex_unlock(&mutex);
}

/* On the Tcl thread: runs fn(arg) on the thread whose call runs, taking its nested calls meanwhile. */
static void runOnCaller(void (*fn)(void *), void *arg)
{
	Callback c;
	c.fn = fn;
	c.arg = arg;
	c.caller = owner;
	c.done = 0;
	pthread_mutex_lock(&mutex);
	callback = &c;
	pthread_cond_broadcast(&changed);
	while (!c.done)
		if (!runJob())
			pthread_cond_wait(&changed, &mutex);
	pthread_mutex_unlock(&mutex);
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

typedef struct {	/* the arguments of a callback */
	int e, pct, r;
	const uint16_t *msg;
	float size[3];
} CallbackArgs;

static void progressOnCaller(void *p)
{
	CallbackArgs *a = p;
	if (engine[a->e].progress)
		engine[a->e].progress(a->pct, a->msg);
}

static void interruptedOnCaller(void *p)
{
	CallbackArgs *a = p;
	a->r = engine[a->e].interrupted ? engine[a->e].interrupted() : 0;
}

static void stlSizeOnCaller(void *p)
{
	CallbackArgs *a = p;
	if (stlSizeCallback)
		stlSizeCallback(a->size[0], a->size[1], a->size[2]);
}

/* raldezaProgress pct msg */
static int progressCmd(ClientData cd, Tcl_Interp *interp, int objc, Tcl_Obj *const objv[])
{
	CallbackArgs a;
	if (objc != 3) {
		Tcl_WrongNumArgs(interp, 1, objv, "pct msg");
		return TCL_ERROR;
	}
	if (Tcl_GetIntFromObj(interp, objv[1], &a.pct) != TCL_OK)
		return TCL_ERROR;
	a.e = engineOf(cd);
	a.msg = (const uint16_t *)Tcl_GetUnicode(objv[2]);
	runOnCaller(progressOnCaller, &a);
	return TCL_OK;
}

/* raldezaInterrupted */
static int interruptedCmd(ClientData cd, Tcl_Interp *interp, int objc, Tcl_Obj *const objv[])
{
	CallbackArgs a;
	a.e = engineOf(cd);
	runOnCaller(interruptedOnCaller, &a);
	Tcl_SetObjResult(interp, Tcl_NewIntObj(a.r));
	return TCL_OK;
}

/* raldezaStlSize x y z */
static int stlSizeCmd(ClientData cd, Tcl_Interp *interp, int objc, Tcl_Obj *const objv[])
{
	double v;
	int i;
	CallbackArgs a;
	if (objc != 4) {
		Tcl_WrongNumArgs(interp, 1, objv, "x y z");
		return TCL_ERROR;
	}
	for (i = 0; i < 3; i++) {
		if (Tcl_GetDoubleFromObj(interp, objv[i + 1], &v) != TCL_OK)
			return TCL_ERROR;
		a.size[i] = (float)v;
	}
	runOnCaller(stlSizeOnCaller, &a);
	return TCL_OK;
}

/* On the Tcl thread: the engine's interpreter, made on first use. */
static Tcl_Interp *interpOf(int e)
{
	Engine *en = &engine[e];
	if (en->interp == NULL) {
		Dl_info info;
		Tcl_Obj *dir, *script;
		char *slash;
		en->interp = Tcl_CreateInterp();
		if (Tcl_Init(en->interp) != TCL_OK)
			fprintf(stderr, "engine stand-in: %s\n", Tcl_GetStringResult(en->interp));
		Tcl_CreateObjCommand(en->interp, "raldezaProgress", progressCmd, (ClientData)(intptr_t)e, NULL);
		Tcl_CreateObjCommand(en->interp, "raldezaInterrupted", interruptedCmd, (ClientData)(intptr_t)e, NULL);
		if (e == INSIGHT)
			Tcl_CreateObjCommand(en->interp, "raldezaStlSize", stlSizeCmd, NULL, NULL);
		dladdr((void *)interpOf, &info);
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


static void doCmd(int e, const uint16_t *cmd, uint16_t *result, int length)
{
	Tcl_Interp *interp = interpOf(e);
	Tcl_Obj *script = wideObj(cmd);
	Tcl_IncrRefCount(script);
	Tcl_EvalObjEx(interp, script, TCL_EVAL_GLOBAL);
	Tcl_DecrRefCount(script);
	copyOut(Tcl_GetObjResult(interp), result, length);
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
	interpOf(e);
	return 0;
}

static void exitEngine(int e)
{
	if (engine[e].interp != NULL) {
		Tcl_DeleteInterp(engine[e].interp);
		engine[e].interp = NULL;
	}
}

/* ---- the exported calls: each runs its body (a *OnTcl function) on the Tcl thread ---- */

typedef struct {
	int e, n, r, length, timeout;
	const uint16_t *a, *b;
	const char *name;
	uint16_t *out;
	const int *in;
	int *outs;
	void *info;
} Call;

static void doCmdOnTcl(void *p)
{
	Call *c = p;
	doCmd(c->e, c->a, c->out, c->length);
}

static void startOnTcl(void *p)
{
	startEngine(((Call *)p)->e);
}

static void exitOnTcl(void *p)
{
	exitEngine(((Call *)p)->e);
}

static void onTcl(int e, void (*fn)(void *))
{
	Call c;
	c.e = e;
	runOnTcl(fn, &c);
}

static void cmdOnTcl(int e, const uint16_t *cmd, uint16_t *result, int length)
{
	Call c;
	c.e = e;
	c.a = cmd;
	c.out = result;
	c.length = length;
	runOnTcl(doCmdOnTcl, &c);
}

/* ---- commands ---- */

void doInsightCmd(const uint16_t *cmd, uint16_t *result, int length) { cmdOnTcl(INSIGHT, cmd, result, length); }
void doSpdqCmd(const uint16_t *cmd, uint16_t *result, int length) { cmdOnTcl(SPDQ, cmd, result, length); }
void doAdminCmd(const uint16_t *cmd, uint16_t *result, int length) { cmdOnTcl(ADMIN, cmd, result, length); }

/* ---- start, exit, callbacks ---- */

int insightMain(int argc, uint16_t **argv) { onTcl(INSIGHT, startOnTcl); return 0; }
int spdqMain(int argc, uint16_t **argv) { onTcl(SPDQ, startOnTcl); return 0; }
int adminMain(int argc, uint16_t **argv) { onTcl(ADMIN, startOnTcl); return 0; }

void insightExit(void) { onTcl(INSIGHT, exitOnTcl); }
void spdqExit(void) { onTcl(SPDQ, exitOnTcl); }
void adminExit(void) { onTcl(ADMIN, exitOnTcl); }

void SetInsightProgressCallback(ProgressFn fn) { engine[INSIGHT].progress = fn; }
void SetSpdqProgressCallback(ProgressFn fn) { engine[SPDQ].progress = fn; }
void SetAdminProgressCallback(ProgressFn fn) { engine[ADMIN].progress = fn; }
void SetSpdqInterruptedCallback(InterruptedFn fn) { engine[SPDQ].interrupted = fn; }
void SetAdminInterruptedCallback(InterruptedFn fn) { engine[ADMIN].interrupted = fn; }
void SetStlSizeCallback(StlSizeFn fn) { stlSizeCallback = fn; }

/* ---- insight queries ---- */

/* The value of ::insightString(<name>) if set, else name. */
static void insightStringOnTcl(void *p)
{
	Call *c = p;
	Tcl_Interp *interp = interpOf(INSIGHT);
	Tcl_Obj *key = wideObj(c->a), *value;
	Tcl_IncrRefCount(key);
	value = Tcl_GetVar2Ex(interp, "::insightString", Tcl_GetString(key), TCL_GLOBAL_ONLY);
	copyOut(value ? value : key, c->out, c->length);
	Tcl_DecrRefCount(key);
}

void getInsightString(const uint16_t *name, uint16_t *out, int length)
{
	Call c;
	c.a = name;
	c.out = out;
	c.length = length;
	runOnTcl(insightStringOnTcl, &c);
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
static void stlReportOnTcl(void *p)
{
	StlReportInfo *info = ((Call *)p)->info;
	Tcl_Interp *interp = interpOf(INSIGHT);
	int i;
	copyOut(Tcl_GetVar2Ex(interp, "::stlReport", "stlPath", TCL_GLOBAL_ONLY), info->stlPath, 256);
	copyOut(Tcl_GetVar2Ex(interp, "::stlReport", "stlComment", TCL_GLOBAL_ONLY), info->stlComment, 256);
	for (i = 0; i < 14; i++)
		info->count[i] = (int)reportNumber(interp, countName[i]);
	info->memorySize = (float)reportNumber(interp, "memorySize");
	reportList(interp, "stlSize", info->stlSize);
	reportList(interp, "baseStlSize", info->baseStlSize);
}

void getStlReportInfo(StlReportInfo *info)
{
	Call c;
	c.info = info;
	runOnTcl(stlReportOnTcl, &c);
}

/* Answers `raldezaModelerClass <type> <class>` from the class table in insight.tcl. */
static void modelerIsOnTcl(void *p)
{
	Call *c = p;
	Tcl_Interp *interp = interpOf(INSIGHT);
	Tcl_Obj *args[2];
	c->r = 0;
	args[0] = wideObj(c->a);
	args[1] = c->b ? wideObj(c->b) : Tcl_NewStringObj(c->name, -1);
	if (callProc(interp, c->b ? "raldezaCompatibleVT2" : "raldezaModelerClass", 2, args) != TCL_OK
		|| Tcl_GetBooleanFromObj(NULL, Tcl_GetObjResult(interp), &c->r) != TCL_OK)
		c->r = 0;
}

static int modelerIs(const uint16_t *type, const char *cls)
{
	Call c;
	c.a = type;
	c.b = NULL;
	c.name = cls;
	runOnTcl(modelerIsOnTcl, &c);
	return c.r;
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
	Call c;
	c.a = a;
	c.b = b;
	runOnTcl(modelerIsOnTcl, &c);
	return c.r;
}

/* The renderer: nothing is drawn. */
int makeGLWindow(int processHandle, int hwnd) { return 0; }
int resizeGLWindow(int width, int height) { return 0; }

/* ---- spdq ---- */

/* overlap[i] = non-zero when pack model modelNumbers[i] overlaps another one (spdq `PackCmbOverlapAll`). */
static void overlapOnTcl(void *p)
{
	Call *c = p;
	int n = c->n, *overlap = c->outs;
	const int *modelNumbers = c->in;
	Tcl_Interp *interp = interpOf(SPDQ);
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
}

int PackCmbOverlapAll(int n, const int *modelNumbers, int *overlap)
{
	Call c;
	c.n = n;
	c.in = modelNumbers;
	c.outs = overlap;
	runOnTcl(overlapOnTcl, &c);
	return 0;
}

static void clientGetOnTcl(void *p)
{
	Call *c = p;
	Tcl_Interp *interp = interpOf(SPDQ);
	Tcl_Obj *args[4];
	args[0] = wideObj(c->a);
	args[1] = wideObj(c->b);
	args[2] = Tcl_NewIntObj(c->timeout);
	args[3] = wideObj(c->out);
	if (callProc(interp, c->name, 4, args) != TCL_OK
		|| Tcl_GetIntFromObj(NULL, Tcl_GetObjResult(interp), &c->r) != TCL_OK)
		c->r = -1;
}

static int clientGet(const char *proc, const uint16_t *name, const uint16_t *ip, int timeoutMS, const uint16_t *file)
{
	Call c;
	c.name = proc;
	c.a = name;
	c.b = ip;
	c.timeout = timeoutMS;
	c.out = (uint16_t *)file;
	runOnTcl(clientGetOnTcl, &c);
	return c.r;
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
