/*
 * DELETE on the devices method with DeviceId appended to the path.
 */
namespace DalveTro.Common.Azure
{
    [DalveTroCloudAppRequest(MethodName = DalveTroApiMethods.Devices, MethodType = HttpMethodType.Delete)]
    public class UnpairDeviceRequest
    {
        [UrlParameter]
        public string DeviceId { get; set; }
    }
}
