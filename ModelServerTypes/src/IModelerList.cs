using System;

namespace ModelServerTypes
{
    /// <summary>
    /// Delegate to handle devices notifications
    /// </summary>
    public delegate void DeviceAddRemoveHandler(string sDevice);

    /// <summary>
    /// Interface for managing the model server autodiscovery process
    /// </summary>
    public interface IModelerList
    {
        /// <summary>
        /// Lets clients discover the available devices.
        /// </summary>
        /// <returns>Returns a string containing a comma
        /// delimited list of the devices id'd by their handles</returns>
        string GetDevices();

        /// <summary>
        /// Returns device details for the IP address, available model(s) and
        /// the serial number.
        /// </summary>
        /// <param name="ModelIdentifier">the device identifier (UID)</param>
        /// <param name="IPAddress">a reference to return the IP address</param>
        /// <param name="Model">a reference to return the available model(s)</param>
        /// <param name="Serial">a reference to return the serial number of the device</param>
        void GetDeviceInfo(
            string ModelIdentifier, ref string IPAddress, ref string Model, ref string Serial
            );

        /// <summary>
        /// Event for additions of new devices
        /// </summary>
        event DeviceAddRemoveHandler DeviceAdded;

        /// <summary>
        /// Event for removals of existing devices
        /// </summary>
        event DeviceAddRemoveHandler DeviceRemoved;
    }
}
