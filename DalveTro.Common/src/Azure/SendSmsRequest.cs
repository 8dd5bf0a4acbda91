/*
 * POST on the SMS method whose body holds one phone number.
 */
namespace DalveTro.Common.Azure
{
    [DalveTroCloudAppRequest(MethodName = DalveTroApiMethods.Sms, MethodType = HttpMethodType.Post)]
    public class SendSmsRequest
    {
        public string PhoneNumber { get; set; }
    }
}
