using System;

namespace raldeza
{
	// Managed entry point: hands the command line to Module1.wWinMain, as the native startup did.
	static class Program
	{
		[STAThread]
		unsafe static int Main(string[] args)
		{
			ModelServerTypes.MSTrace.Init(typeof(Program).Assembly);
			// An argument with a space is quoted again so it stays one path. fixed keeps the text
			// pinned while wWinMain reads the char*.
			fixed (char* cmdLine = string.Join(" ", Array.ConvertAll(args, a => a.IndexOf(' ') >= 0 ? "\"" + a + "\"" : a)))
			{
				return Module1.wWinMain(null, null, cmdLine, 1);
			}
		}
	}
}
