// Stand-in for the Azure Mobile Services client: custom API calls sent as real HTTP requests to {url}/api/{name};
// only the members DalveTro calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Microsoft.WindowsAzure.MobileServices
{
    public class MobileServiceClient
    {
        private readonly string _applicationUrl;
        private readonly HttpMessageHandler[] _handlers;

        /// <summary>
        /// The application key is ignored in this stub, unlike the real client, which sends it with
        /// every request in the X-ZUMO-APPLICATION header.
        /// </summary>
        public MobileServiceClient(string applicationUrl, string applicationKey, params HttpMessageHandler[] handlers)
        {
            _applicationUrl = applicationUrl.TrimEnd('/') + "/";
            _handlers = (handlers ?? new HttpMessageHandler[0]).Where(h => h != null).ToArray();
            SerializerSettings = new MobileServiceJsonSerializerSettings();
        }

        public MobileServiceJsonSerializerSettings SerializerSettings { get; set; }

        public Task<U> InvokeApiAsync<U>(string apiName, HttpMethod method, IDictionary<string, string> parameters)
        {
            return SendAsync<U>(apiName, null, method, parameters);
        }

        public Task<U> InvokeApiAsync<T, U>(string apiName, T body, HttpMethod method, IDictionary<string, string> parameters)
        {
            return SendAsync<U>(apiName, JsonConvert.SerializeObject(body, SerializerSettings), method, parameters);
        }

        private async Task<U> SendAsync<U>(string apiName, string content, HttpMethod method, IDictionary<string, string> parameters)
        {
            var uri = _applicationUrl + "api/" + apiName;
            if (parameters != null && parameters.Count > 0)
                uri += "?" + string.Join("&", parameters.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? string.Empty)));

            var request = new HttpRequestMessage(method ?? HttpMethod.Post, uri);
            request.Headers.Accept.ParseAdd("application/json");
            if (content != null)
                request.Content = new StringContent(content, Encoding.UTF8, "application/json");

            using (var client = new HttpClient(BuildPipeline()))
            using (var response = await client.SendAsync(request).ConfigureAwait(false))
            {
                var text = response.Content == null ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                    throw new MobileServiceInvalidOperationException(
                        string.IsNullOrEmpty(text) ? "The request could not be completed. (" + response.ReasonPhrase + ")" : text);
                return string.IsNullOrWhiteSpace(text) ? default(U) : JsonConvert.DeserializeObject<U>(text, SerializerSettings);
            }
        }

        private HttpMessageHandler BuildPipeline()
        {
            HttpMessageHandler pipeline = new HttpClientHandler();
            foreach (var handler in _handlers.Reverse())
            {
                var delegating = handler as DelegatingHandler;
                // A handler that is not a DelegatingHandler replaces the handlers listed after it
                // and the default HttpClientHandler, whereas the real client throws
                // ArgumentException unless only the last handler is of another kind.
                if (delegating == null)
                {
                    pipeline = handler;
                    continue;
                }
                delegating.InnerHandler = pipeline;
                pipeline = delegating;
            }
            return pipeline;
        }
    }

    /// <summary>Json.NET settings of the service: enums as strings, dates through the ISO converter.</summary>
    public class MobileServiceJsonSerializerSettings : JsonSerializerSettings
    {
        public MobileServiceJsonSerializerSettings()
        {
            NullValueHandling = NullValueHandling.Include;
            Converters = new List<JsonConverter> { new StringEnumConverter(), new MobileServiceIsoDateTimeConverter() };
        }
    }

    /// <summary>Writes dates as UTC ISO-8601 with milliseconds.</summary>
    public class MobileServiceIsoDateTimeConverter : IsoDateTimeConverter
    {
        public MobileServiceIsoDateTimeConverter()
        {
            DateTimeStyles = System.Globalization.DateTimeStyles.AdjustToUniversal;
            DateTimeFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff'Z'";
        }
    }

    public class MobileServiceInvalidOperationException : InvalidOperationException
    {
        public MobileServiceInvalidOperationException(string message)
            : base(message)
        {
        }
    }
}
