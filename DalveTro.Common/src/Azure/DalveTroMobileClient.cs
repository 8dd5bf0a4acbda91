/*
 * Turns a request class into a mobile service API call by reflection. Each overload reads the
 * class's DalveTroCloudAppRequestAttribute for API name and verb, appends a UrlParameter property
 * value to the name, packs a QueryStringParameter property into the query, then builds a fresh
 * MobileServiceClient whose handler adds auth and version headers when a token is given. Verbs
 * other than GET and DELETE also send the object as the JSON body. Overloads with U deserialize
 * the reply into U; the rest into EmptyResponse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json;
using DalveTro.Common.Config;

namespace DalveTro.Common.Azure
{
    internal class DalveTroMobileClient
    {
        /// <summary>
        /// Per-call result of reflecting over a request type; Parameters stays null unless a
        /// query-string property has a value.
        /// </summary>
        private class DalveTroCloudAppRequestData
        {
            public string MethodName { get; set; }

            public HttpMethod MethodType { get; set; }

            public bool SendRequestBody { get; set; }

            public Dictionary<string,string> Parameters { get; set; }
        }

        /// <summary>
        /// Without an instance no URL or query parameters are added and no body is sent, whatever
        /// the verb, which fits request classes that have no properties.
        /// </summary>
        public static Task<EmptyResponse> InvokeApiAsync<T>(string authToken = null)
        {
            DalveTroCloudAppRequestData requestData = GetRequestData<T>(null);
            MobileServiceClient client = GetMobileServiceClient(authToken);
            return client.InvokeApiAsync<EmptyResponse>(requestData.MethodName, requestData.MethodType, null);
        }

        public static Task<U> InvokeApiAsync<T,U>(string authToken = null)
        {
            DalveTroCloudAppRequestData requestData = GetRequestData<T>(null);
            MobileServiceClient client = GetMobileServiceClient(authToken);
            return client.InvokeApiAsync<U>(requestData.MethodName, requestData.MethodType, null);
        }

        public static Task<EmptyResponse> InvokeApiAsync<T>(T request, string authToken = null)
        {
            DalveTroCloudAppRequestData requestData = GetRequestData<T>(request);
            MobileServiceClient client = GetMobileServiceClient(authToken);

            // GET and DELETE carry everything in the path and query; other verbs serialize the
            // whole request object as the body, URL-parameter property included.
            if (requestData.SendRequestBody)
            {
                return client.InvokeApiAsync<T, EmptyResponse>(requestData.MethodName, request, requestData.MethodType, requestData.Parameters);
            }
            return client.InvokeApiAsync<EmptyResponse>(requestData.MethodName, requestData.MethodType, requestData.Parameters);
        }

        public static Task<U> InvokeApiAsync<T,U>(T request, string authToken=null)
        {
            DalveTroCloudAppRequestData requestData = GetRequestData<T>(request);
            MobileServiceClient client = GetMobileServiceClient(authToken);

            if (requestData.SendRequestBody)
            {
                return client.InvokeApiAsync<T, U>(requestData.MethodName, request, requestData.MethodType, requestData.Parameters);
            }
            return client.InvokeApiAsync<U>(requestData.MethodName, requestData.MethodType, requestData.Parameters);
        }

        /// <summary>
        /// A new client and handler are built on every call, so one call's token is never attached
        /// to another call.
        /// </summary>
        private static MobileServiceClient GetMobileServiceClient(string authToken )
        {
            var requestHandler = GetRequestHandler(authToken);

            var client = new MobileServiceClient(EndpointConfig.MobileServiceEndpointUrl, EndpointConfig.MobileServiceEndpointKey, requestHandler);
            // RoundtripKind keeps a DateTime's Kind when writing and reading, so UTC values stay
            // UTC and local ones keep their offset.
            client.SerializerSettings.DateTimeZoneHandling = DateTimeZoneHandling.RoundtripKind;

            // Only the first MobileServiceIsoDateTimeConverter found is removed, leaving date
            // formatting to the serializer settings set above.
            var isoConverter = client.SerializerSettings.Converters.FirstOrDefault((c => c is MobileServiceIsoDateTimeConverter));
            if (isoConverter != null)
            {
                client.SerializerSettings.Converters.Remove(isoConverter);
            }
            return client;
        }

        private static DalveTroCloudAppRequestData GetRequestData<T>(Object request)
        {
            var requestData = new DalveTroCloudAppRequestData();

            // Determine the method name and Http method from the DalveTroCloudAppRequestAttribute attribute
            GetRequestInfo<T>(requestData);

            // Determine the url parameter and add to method name
            GetRequestDataUrlParameters<T>(request, requestData);

            return requestData;
        }

        private static void GetRequestInfo<T>(DalveTroCloudAppRequestData dalveTroRequestData)
        {
            var type = typeof (T);
            var attributes = type.GetCustomAttributes(true).OfType<DalveTroCloudAppRequestAttribute>();
            // AttributeUsage does not allow repeats, so at most one attribute is found; with none,
            // MethodName and MethodType stay null.
            foreach (var attribute in attributes)
            {
                dalveTroRequestData.MethodName = attribute.MethodName;
                dalveTroRequestData.MethodType = GetHttpMethod(attribute.MethodType);
            }

            // HttpMethod compares by method string; a null MethodType matches neither, so the body
            // is sent.
            if (dalveTroRequestData.MethodType == HttpMethod.Get || dalveTroRequestData.MethodType == HttpMethod.Delete)
            {
                dalveTroRequestData.SendRequestBody = false;
            }
            else
            {
                dalveTroRequestData.SendRequestBody = true;
            }
        }

        private static void GetRequestDataUrlParameters<T>(Object request, DalveTroCloudAppRequestData dalveTroRequestData)
        {
            // determine the url parameter from the UrlParameterAttribute
            var type = typeof(T);
            var properties = type.GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
            // Only the first marked public instance property is used; e.g.
            // DeleteClipboardItemRequest with ItemId "42" turns method name M into M/42, and a
            // null value leaves M/.
            var urlParameterPropertyInfo = properties.Where(property => property.GetCustomAttributes(typeof(UrlParameterAttribute), true).Length > 0).FirstOrDefault();
            if (urlParameterPropertyInfo != null)
            {
                if (request != null)
                {
                    dalveTroRequestData.MethodName = dalveTroRequestData.MethodName + "/" + urlParameterPropertyInfo.GetValue(request, null);
                }
            }

            // Only one query-string property is used; its value is serialized by JsonConvert's own
            // settings, not the client's SerializerSettings, and keyed by the property name, e.g.
            // Filters.
            var queryParameterPropertyInfo = properties.Where(property => property.GetCustomAttributes(typeof(QueryStringParameterAttribute), true).Length > 0).FirstOrDefault();
            if (queryParameterPropertyInfo != null && request != null)
            {
                var propertyName = queryParameterPropertyInfo.Name;
                var propertyValue = queryParameterPropertyInfo.GetValue(request);

                // A null value, such as GetClipboardHistoryRequest without Filters, leaves
                // Parameters null.
                if (!string.IsNullOrEmpty(propertyName) && propertyValue != null)
                {
                    dalveTroRequestData.Parameters = new Dictionary<string, string>() { { propertyName, JsonConvert.SerializeObject(propertyValue) } };
                }

            }
        }

        /// <summary>
        /// Any enum value other than the four listed yields null, which GetRequestInfo treats as a
        /// body-sending verb.
        /// </summary>
        private static HttpMethod GetHttpMethod(HttpMethodType methodType)
        {
            switch (methodType)
            {
                case HttpMethodType.Get:
                    return HttpMethod.Get;
                case HttpMethodType.Post:
                    return HttpMethod.Post;
                case HttpMethodType.Put:
                    return HttpMethod.Put;
                case HttpMethodType.Delete:
                    return HttpMethod.Delete;
                default:
                    return null;
            }
        }

        private static DelegatingHandler GetRequestHandler(string authToken)
        {
            // Without a token no handler is built, so neither the authorization nor the
            // app-version header is sent.
            if (string.IsNullOrEmpty(authToken))
            {
                return null;
            }

            var requestHandler = new DalveTroCloudAppRequestHandler();

            requestHandler.Headers.Add(DalveTroApiHeaders.AuthorizationHeader, string.Format(DalveTroApiHeaders.AuthorizationHeaderFormat, authToken));
            // Taken from the entry assembly, so it reports the running program's version rather
            // than this library's.
            requestHandler.Headers.Add(DalveTroApiHeaders.AppVersion, System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString());

            return requestHandler;
        }
    }
}
