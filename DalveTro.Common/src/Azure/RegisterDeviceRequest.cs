/*
 * POST on the devices method sending an activation code and device details; the reply returns a
 * notification tag and a token.
 */
namespace DalveTro.Common.Azure
{
    [DalveTroCloudAppRequest(MethodName = DalveTroApiMethods.Devices, MethodType = HttpMethodType.Post)]
    public class RegisterDeviceRequest
    {
        public string ActivationCode { get; set; }

        public string DeviceId { get; set; }

        public string DeviceName { get; set; }

        public string DeviceType { get; set; }

        public string DeviceLogin { get; set; }
    }

    public class RegisterDeviceResponse
    {
        public string NotificationTag { get; set; }

        public string Token { get; set; }
    }
}
