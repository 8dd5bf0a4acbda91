/*
 * Property-less GET on the devices method; the reply lists each registered device with its id,
 * name, type and creation time.
 */
using System;
using System.Collections.Generic;

namespace DalveTro.Common.Azure
{
    [DalveTroCloudAppRequest(MethodName = DalveTroApiMethods.Devices, MethodType = HttpMethodType.Get)]
    public class GetRegisteredDevicesRequest
    {
    }

    public class GetRegisteredDevicesResponse
    {
        public List<RegisteredDevice> Results { get; set; }
    }

    public class RegisteredDevice
    {
        public DateTime CreatedAt { get; set; }

        public string DeviceId { get; set; }

        public string DeviceName { get; set; }

        public string DeviceType { get; set; }
    }
}
