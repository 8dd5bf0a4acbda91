namespace DalveTro.Common.Azure
{
    /// <summary>
    /// POST body carries only the phone number.
    /// </summary>
    [DalveTroCloudAppRequest(MethodName = "v1/sms", MethodType = HttpMethodType.Post)]
    public class SendSmsRequest
    {
        public string PhoneNumber { get; set; }
    }
}
