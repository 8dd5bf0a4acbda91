/*
 * Types for a batch call: a POST whose body lists sub-requests, each with its own verb, relative
 * URL and string body, and a reply holding one status code, header list and string body per
 * sub-response.
 */
using System.Collections.Generic;

namespace DalveTro.Common.Azure
{
    [DalveTroCloudAppRequest(MethodName = DalveTroApiMethods.Batch, MethodType = HttpMethodType.Post)]
    public class BatchRequest
    {
        public List<BatchRequestItem> Requests;

        public BatchRequest()
        {
            // Starts empty so callers can add items without a null check.
            Requests = new List<BatchRequestItem>();
        }
    }

    public class BatchRequestItem
    {
        public string Method { get; set; }

        public string RelativeUrl { get; set; }

        public string Body { get; set; }
    }

    public class BatchResponse
    {
        public List<BatchResponseMessage> Responses;

        public BatchResponse()
        {
            Responses = new List<BatchResponseMessage>();
        }
    }

    public class Header
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }

    // Represents a subresponse within a batch response
    public class BatchResponseMessage
    {
        public BatchResponseMessage()
        {
            // The header list starts empty, so it is not null on a freshly built message.
            Headers = new List<Header>();
        }

        // Http status code
        public int Code { get; set; }

        // Mime style headers
        public List<Header> Headers { get; set; }

        // The string version of the response data
        public string Body { get; set; }
    }
}
