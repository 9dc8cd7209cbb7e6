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

    protected void raise_DeviceAdded(string i1)
    {
	    DeviceAddRemoveHandler tmp = DeviceAdded;
	    if (tmp != null) tmp(i1);	
    }

    public virtual event DeviceAddRemoveHandler DeviceRemoved;

    protected void raise_DeviceRemoved(string i1)
    {
	    DeviceAddRemoveHandler tmp = DeviceRemoved;
	    if (tmp != null) tmp(i1);	
    }


    public void ReleaseUnmanaged() 
    {
        System.GC.SuppressFinalize(this);
    }

}
