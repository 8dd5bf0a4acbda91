/*
 * Property-less GET on the pins method; the reply lists items as ClipboardDataResult entries.
 */
using System.Collections.ObjectModel;

namespace DalveTro.Common.Azure
{
    [DalveTroCloudAppRequest(MethodName = DalveTroApiMethods.Pins, MethodType = HttpMethodType.Get)]
    public class GetAllPinsRequest
    {
    }

    public class GetAllPinsResponse
    {
        public Collection<ClipboardDataResult> Results { get; set; }
    }
}
