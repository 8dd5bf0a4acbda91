using System;
using System.Net;
using System.Xml;

namespace DalveTro.Common.Util
{
    /// <summary>
    /// Contains functionality specific to extracting and decoding XML blocks sent from the api.
    /// </summary>
    static class Xml
    {
        /// <summary>
        /// Make a HttpWebRequest for a XML block from the API.
        /// </summary>
        /// <param name="requestURL">The request URL and parameters</param>
        /// <returns>An XmlDocument that can be examined or enumerated</returns>
        public static XmlDocument Get(string requestURL)
        {
            HttpWebRequest req;

            try
            {
                // For a non-HTTP scheme such as file:, Create returns another request type, so the
                // cast and Get yield null.
                req = WebRequest.Create(requestURL) as HttpWebRequest;
                if (req == null)
                {
                    return null;
                }
            }
            catch (UriFormatException e)
            {
                // A malformed URL is logged and gives null instead of an exception.
                ExceptionLogger.Write("Invalid URI for address request: ", e);
                return null;
            }

            HttpWebResponse response;
            try
            {
                response = req.GetResponse() as HttpWebResponse;
            }
            catch (WebException e)
            {
                // An error status comes as a WebException that holds the response; it is checked
                // below. Without a response (no connection) the exception goes to the caller.
                response = e.Response as HttpWebResponse;
                if (response == null)
                {
                    throw;
                }
            }

            try
            {
                if (response == null)
                {
                    return null;
                }

                // Any status other than 200 OK is logged with code and description and gives null.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    TraceLogger.Write(
                        string.Format(
                            "Error creating XML Response: Server error (HTTP {0}: {1})", response.StatusCode, response.StatusDescription));
                    return null;
                }

                // Get the stream associated with the response.
                var receiveStream = response.GetResponseStream();
                if (receiveStream == null)
                {
                    return null;
                }

                try
                {
                    var doc = new XmlDocument();
                    // Without a resolver the parser does not fetch DTDs or entities the document
                    // refers to.
                    doc.XmlResolver = null;
                    doc.Load(receiveStream);
                    return doc;
                }
                catch (XmlException e)
                {
                    // Unparsable XML is logged and gives null.
                    ExceptionLogger.Write("XML parsing error: ", e);
                    return null;
                }
            }
            finally
            {
                // Releases the response on each return path above.
                if (response != null)
                {
                    response.Dispose();
                }
            }
        }
    }
}
