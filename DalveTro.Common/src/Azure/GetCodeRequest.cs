/*
 * Property-less GET on the code method, answered with a code string and its creation time.
 */
using System;

namespace DalveTro.Common.Azure
{
    [DalveTroCloudAppRequest(MethodName = DalveTroApiMethods.Code, MethodType = HttpMethodType.Get)]
    public class GetCodeRequest
    {
    }

    public class GetCodeResponse
    {
        public string Code { get; set; }

        public DateTime CreatedAt { get; set; }
    }
}
