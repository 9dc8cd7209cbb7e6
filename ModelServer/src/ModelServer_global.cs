/*
 * Declares two shared global types: a three-level priority enum ordered from 0 to 2, and a
 * callback delegate that takes one string.
 */
using System.Configuration.Install;
using System.Management;
using System.Runtime.Versioning;
using System.Security.Principal;
using System.ServiceProcess;


public enum StatusPriority
{
    Low = 0,
    Medium = 1,
    High = 2
}

public delegate void delDeviceAddRemove(string device);
