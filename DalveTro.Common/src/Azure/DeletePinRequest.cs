namespace DalveTro.Common.Azure
{
    // DELETE request
    //    using the same request routes as the pin requests
    //    but with the id of the pin to delete in the url.
    // This is consistent with the standards we applied
    // to the v1/clipboards routes as well.
    [DalveTroCloudAppRequest(MethodName = DalveTroApiMethods.Pins, MethodType = HttpMethodType.Delete)]
    public class DeletePinRequest
    {
        /// <summary>
        /// Appended to the route as v1/pins/{ItemId}.
        /// </summary>
        [UrlParameter]
        public string ItemId { get; set; }
    }
}
