/*
 * Two DELETE requests on one API method: one appends ItemId to the path, the other sends the bare
 * method name.
 */
namespace DalveTro.Common.Azure
{
    [DalveTroCloudAppRequest(MethodName = DalveTroApiMethods.Clipboards, MethodType = HttpMethodType.Delete)]
    public class DeleteClipboardItemRequest
    {
        [UrlParameter]
        public string ItemId { get; set; }
    }

    [DalveTroCloudAppRequest(MethodName = DalveTroApiMethods.Clipboards, MethodType = HttpMethodType.Delete)]
    public class DeleteAllClipboardItemsRequest
    {
    }
}
