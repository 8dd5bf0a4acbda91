/*
 * Property-less GET on the ticket method, answered with a SAS token string and a URL.
 */
using System;
namespace DalveTro.Common.Azure
{
    [DalveTroCloudAppRequest(MethodName = DalveTroApiMethods.Ticket, MethodType = HttpMethodType.Get)]
    public class GetUploadTicketRequest     
    {
    }

    public class GetUploadTicketResponse
    {
        public string SasToken { get; set; }
        public Uri Url { get; set; }

    }
}
