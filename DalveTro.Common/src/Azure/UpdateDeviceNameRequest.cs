/*
 * PUT on the devices method; being neither GET nor DELETE, all four device fields go in the body.
 */
namespace DalveTro.Common.Azure
{
    [DalveTroCloudAppRequest(MethodName = DalveTroApiMethods.Devices, MethodType = HttpMethodType.Put)]
    public class UpdateDeviceNameRequest
    {
        public string DeviceId { get; set; }

        public string DeviceName { get; set; }

        public string DeviceType { get; set; }

        public string DeviceLogin { get; set; }
    }
}
