using System;

using ModelServerTypes;

// The UPnP modeler discovery: no UPnP device answers here, so the list stays empty.
public partial class ModelerList
{
    public ModelerList()
    {
        msio = ModelServer.ModelServerWinService.msio;
        bLogClientAPI = false;
        // The delegates are static, so each new ModelerList takes them over and they raise the
        // events of the latest instance.
        pdelOnDeviceAdded = new delDeviceAddRemove(raise_DeviceAdded);
        pdelOnDeviceRemoved = new delDeviceAddRemove(raise_DeviceRemoved);
    }

    // The UDNs of the discovered modelers, comma separated.
    public string GetDevices()
    {
        return "";
    }

    public void GetDeviceInfo(string ModelIdentifier, ref string IPAddress, ref string Model, ref string Serial)
    {
        IPAddress = "";
        Model = "";
        Serial = "";
    }
}
