// Stand-in for DalveTro's cloud service, which is not in this repository. It keeps all state in memory and
// answers, on http://127.0.0.1:PORT/:
//   api/...     the routes of the service that the client calls (accounts, devices, clips, pins, SMS, logs), in CloudApi;
//   broker/...  topics, subscriptions and messages for the Service Bus stand-in (stubs/ServiceBus), in Broker.
// Blobs are held by Azurite (npm package azurite) at 127.0.0.1:10000; the ticket route hands out write SAS for it.
// Start: mono CloudService.exe PORT
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace CloudService
{
    public class Program
    {
        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            using (var server = new CloudServer(port))
            {
                server.Start();
                Console.WriteLine("Cloud service stand-in listening on " + server.BaseUrl);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }

    /// <summary>
    /// The HTTP front of the stand-in: hands each request to the API or the broker.
    /// </summary>
    public class CloudServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public CloudServer(int port)
        {
            BaseUrl = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(BaseUrl);
            Broker = new Broker();
            Api = new CloudApi(Broker);
        }

        public string BaseUrl { get; private set; }

        public CloudApi Api { get; private set; }

        public Broker Broker { get; private set; }

        public void Start()
        {
            _listener.Start();
            Task.Run(() => Listen());
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            var path = request.Url.AbsolutePath.TrimStart('/');

            Reply reply;
            try
            {
                if (path.StartsWith("api/"))
                    reply = Api.Handle(request.HttpMethod, path.Substring(4), request.QueryString["Filters"], request.Headers["Authorization"], body);
                else if (path.StartsWith("broker/"))
                    reply = Broker.Handle(request.HttpMethod, path.Substring(7), request.QueryString["timeout"], body);
                else
                    reply = Reply.Error(404, "No such route");
            }
            catch (Exception e)
            {
                reply = Reply.Error(500, e.Message);
            }

            var response = context.Response;
            response.StatusCode = reply.Code;
            if (reply.Body != null)
            {
                var bytes = Encoding.UTF8.GetBytes(reply.Body.ToString(Newtonsoft.Json.Formatting.None));
                response.ContentType = "application/json";
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            response.Close();
        }
    }

    /// <summary>
    /// A status code and an optional JSON body.
    /// </summary>
    public class Reply
    {
        public int Code { get; set; }

        public JToken Body { get; set; }

        public static Reply Ok(JToken body = null)
        {
            return new Reply { Code = body == null ? 204 : 200, Body = body };
        }

        public static Reply Error(int code, string message)
        {
            return new Reply { Code = code, Body = new JObject { ["Message"] = message } };
        }
    }
}
