namespace DalveTro.Common.Azure
{
    /// <summary>
    /// Produces v1/clipboards/{ItemId}.
    /// </summary>
    [DalveTroCloudAppRequest(MethodName = "v1/clipboards", MethodType = HttpMethodType.Delete)]
    public class DeleteClipboardItemRequest
    {
        [UrlParameter]
        public string ItemId { get; set; }
    }

    /// <summary>
    /// No UrlParameter, so this DELETE hits bare v1/clipboards.
    /// </summary>
    [DalveTroCloudAppRequest(MethodName = "v1/clipboards", MethodType = HttpMethodType.Delete)]
    public class DeleteAllClipboardItemsRequest
    {
    }
}
