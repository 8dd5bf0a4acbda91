using System;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using DalveTro.Common.Util;
using Xunit;

namespace DalveTro.Tests
{
    /// <summary>
    /// The map lookup of address clips reads the maps service's answer through Xml.Get.
    /// </summary>
    public class AddressLookupTests
    {
        [Fact]
        public void AnErrorStatusGivesNoDocument()
        {
            var listener = new HttpListener();
            var url = "http://127.0.0.1:" + CloudFixture.FreePort() + "/";
            listener.Prefixes.Add(url);
            listener.Start();
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        var context = listener.GetContext();
                        // Paths ending in "found" get 200 with a document and all others 404 with
                        // a body.
                        var found = context.Request.Url.AbsolutePath.EndsWith("found");
                        context.Response.StatusCode = found ? 200 : 404;
                        var body = Encoding.UTF8.GetBytes(found ? "<Response/>" : "<Error/>");
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                    catch (Exception)
                    {
                        // GetContext throws once the listener is closed, which ends this loop.
                        return;
                    }
                }
            });
            try
            {
                Assert.Equal("Response", Xml.Get(url + "found").DocumentElement.Name);
                // The 404 gives null even though its body is well-formed XML.
                Assert.Null(Xml.Get(url + "missing"));
            }
            finally
            {
                listener.Close();
            }
        }
    }
}
