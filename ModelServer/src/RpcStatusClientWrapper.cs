/*
 * Instance wrapper over Module1's static status-file and job-log-file fetches; the arguments and
 * the integer result pass through unchanged.
 */
using System;

public class RpcStatusClientWrapper
{
    public int GetStatusFile(string ModelerName, String ModelerIP, int timeoutMS, string FileName)
    {
        return (Module1.ClientGetStatusFile(ModelerName, ModelerIP, timeoutMS, FileName));
    }

    public int GetJobLogFile(string ModelerName, String ModelerIP, int timeoutMS, string FileName)
    {
        return (Module1.ClientGetJobLogFile(ModelerName, ModelerIP, timeoutMS, FileName));
    }
}
