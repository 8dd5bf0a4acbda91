/*
 * Delegating handler that stamps a fixed set of headers onto each outgoing request before passing
 * it down the handler chain.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace DalveTro.Common.Azure
{
    internal class DalveTroCloudAppRequestHandler : DelegatingHandler
    {
        private Dictionary<string, string> _headers = new Dictionary<string, string>();

        /// <summary>
        /// The getter returns the live dictionary, so entries added through it after construction
        /// reach the next request; the setter replaces it wholesale.
        /// </summary>
        public Dictionary<string,string> Headers
        {
            get { return _headers; }
            set { _headers = value; }
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, System.Threading.CancellationToken cancellationToken)
        {
            // modify request

            foreach (var headerName in _headers.Keys)
            {
                var headerValue = _headers[headerName];
                request.Headers.Add(headerName, headerValue);
            }

            // call inner
            HttpResponseMessage response = await base.SendAsync(request, cancellationToken);

            return response;
        }
    }
}
