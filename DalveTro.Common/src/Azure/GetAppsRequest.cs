/*
 * Property-less GET on the apps method, answered with a plain list of strings.
 */
using System;
using System.Collections.Generic;

namespace DalveTro.Common.Azure
{
    [DalveTroCloudAppRequest(MethodName = DalveTroApiMethods.Apps, MethodType = HttpMethodType.Get)]
    public class GetAppsRequest
    {
    }

    public class GetAppsResponse
    {
        public List<String> Results { get; set; }
    }

}
