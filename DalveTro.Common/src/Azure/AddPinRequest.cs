/*
 * POST body naming the item to pin by its id.
 */
namespace DalveTro.Common.Azure
{
    [DalveTroCloudAppRequest(MethodName = DalveTroApiMethods.Pins, MethodType = HttpMethodType.Post)]
    public class AddPinRequest
    {
        public string ItemId { get; set; }
    }
}
