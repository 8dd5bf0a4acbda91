/*
 * POST on the upgrade method sending device and account ids with device type and name; the reply,
 * like registration's, holds a notification tag and a token.
 */
namespace DalveTro.Common.Azure
{
    [DalveTroCloudAppRequest(MethodName = DalveTroApiMethods.Upgrade, MethodType = HttpMethodType.Post)]
    public class UpgradeAccountRequest
    {
        
        public string DeviceId { get; set; }
        public string AccountId { get; set; }
        
        public string DeviceType { get; set; }
        
        public string DeviceName { get; set; }
    }

    public class UpgradeAccountResponse
    {
        public string NotificationTag { get; set; }

        public string Token { get; set; }


    }
}
