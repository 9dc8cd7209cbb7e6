/*
 * Remotable modeler list (a MarshalByRefObject) that raises DeviceAdded and DeviceRemoved events.
 * Each raise_ method copies the handler to a local before the null check, so a concurrent
 * unsubscribe cannot null it mid-call. The static pdelOnDeviceAdded and pdelOnDeviceRemoved
 * delegates are shared by all instances.
 */
using System;

using ModelServerTypes;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;

public partial class ModelerList : MarshalByRefObject, IModelerList
{
     public static delDeviceAddRemove
            pdelOnDeviceAdded,
            pdelOnDeviceRemoved;

    private ModelServerIO msio;

    private bool bLogClientAPI;

    public virtual event DeviceAddRemoveHandler DeviceAdded;

    protected void raise_DeviceAdded(string sDevice)
    {
	    DeviceAddRemoveHandler tmp = DeviceAdded;
	    if (tmp != null) tmp(sDevice);	
    }

    public virtual event DeviceAddRemoveHandler DeviceRemoved;

    protected void raise_DeviceRemoved(string sDevice)
    {
	    DeviceAddRemoveHandler tmp = DeviceRemoved;
	    if (tmp != null) tmp(sDevice);	
    }


    public void ReleaseUnmanaged() 
    {
        System.GC.SuppressFinalize(this);
    }

}
