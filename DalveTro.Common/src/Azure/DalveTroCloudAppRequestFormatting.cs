/*
 * Marker attributes DalveTroMobileClient reads by reflection: the class attribute supplies API
 * method and HTTP verb; the property markers pick the URL-path or query-string value.
 */
using System;

namespace DalveTro.Common.Azure
{
    [AttributeUsage(AttributeTargets.Class)]
    internal class DalveTroCloudAppRequestAttribute : Attribute
    {
        public string MethodName;
        public HttpMethodType MethodType;
    }

    [AttributeUsage(AttributeTargets.Property)]
    internal class UrlParameterAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    internal class QueryStringParameterAttribute : Attribute
    {
    }
}
