// Stand-in for the remote data web service (QuaneTec/Data.svc); not the real service. The SOAP 1.1 endpoint the
// client's BasicHttpBinding talks to: each IData operation arrives as <Op><request>Base64 of the JSON</request></Op>
// and is answered as <OpResponse><OpResult>Base64 of the JSON reply</OpResult></OpResponse>; UploadFile takes its
// file as a serialized MemoryStream. Document files are served by GET at .../QuaneTec/Download/<id>.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace QuaneTecDataService
{
    public class DataService : IDisposable
    {
        static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        static readonly XNamespace Io = "http://schemas.datacontract.org/2004/07/System.IO";

        readonly HttpListener listener = new HttpListener();
        Thread loop;

        public DataStore Store { get; private set; }
        public int Port { get; private set; }
        /// <summary> The address to give the client, e.g. QuaneTecClient.Create(env, service.ServiceUrl). </summary>
        public string ServiceUrl { get { return string.Format("http://127.0.0.1:{0}/QuaneTec/Data.svc", Port); } }

        public DataService(DataStore store, int port)
        {
            Store = store;
            Port = port;
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/QuaneTec/", port));
        }

        public void Start()
        {
            listener.Start();
            loop = new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = listener.GetContext(); } catch (Exception) { return; }
                    ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
                }
            }) { IsBackground = true };
            loop.Start();
        }

        public void Dispose()
        {
            if (listener.IsListening) listener.Stop();
            listener.Close();
        }

        void Serve(HttpListenerContext ctx)
        {
            try
            {
                if (ctx.Request.HttpMethod == "GET") { Download(ctx); return; }
                string body;
                using (var r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = r.ReadToEnd();
                var call = XDocument.Parse(body).Root.Element(Soap + "Body").Elements().First();
                var op = call.Name.LocalName;
                string result;
                if (op == "UploadFile")
                {
                    var ms = call.Element(call.Name.Namespace + "fileContents");
                    var buffer = Convert.FromBase64String((string)ms.Element(Io + "_buffer") ?? "");
                    int origin = (int?)ms.Element(Io + "_origin") ?? 0, length = (int?)ms.Element(Io + "_length") ?? buffer.Length;
                    var content = buffer.Skip(origin).Take(length - origin).ToArray();
                    result = Store.Upload((string)call.Element(call.Name.Namespace + "token"), (string)call.Element(call.Name.Namespace + "key"),
                        (string)call.Element(call.Name.Namespace + "fileName"), content) ? "true" : "false";
                }
                else
                {
                    var request = Encoding.UTF8.GetString(Convert.FromBase64String((string)call.Element(call.Name.Namespace + "request")));
                    result = Convert.ToBase64String(Encoding.UTF8.GetBytes(Store.Handle(op, request)));
                }
                var ns = call.Name.Namespace;
                Send(ctx, 200, new XElement(ns + (op + "Response"), new XElement(ns + (op + "Result"), result)));
            }
            catch (Exception e)
            {
                Send(ctx, 500, new XElement(Soap + "Fault", new XElement("faultcode", "s:Server"), new XElement("faultstring", e.Message)));
            }
        }

        void Download(HttpListenerContext ctx)
        {
            int id;
            string name = null;
            var last = ctx.Request.Url.Segments.Last();
            var data = ctx.Request.Url.AbsolutePath.Contains("/Download/") && int.TryParse(last, out id) ? Store.Download(id, out name) : null;
            ctx.Response.StatusCode = data == null ? 404 : 200;
            if (data != null)
            {
                ctx.Response.ContentType = "application/octet-stream";
                ctx.Response.AddHeader("Content-Disposition", "attachment; filename=\"" + name + "\"");
                ctx.Response.ContentLength64 = data.Length;
                ctx.Response.OutputStream.Write(data, 0, data.Length);
            }
            ctx.Response.Close();
        }

        static void Send(HttpListenerContext ctx, int status, XElement content)
        {
            var env = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "s", Soap), new XElement(Soap + "Body", content));
            var bytes = Encoding.UTF8.GetBytes(env.ToString(SaveOptions.DisableFormatting));
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "text/xml; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }
    }
}
