// Stand-in for the product activation web service, a licence server that can't be had here. It listens on the
// address it is given (an HttpListener prefix, e.g. http://127.0.0.1:18417/ActivationService/), takes the SOAP 1.1
// call IActivationService.Activate (action http://tempuri.org/IActivationService/Activate) with its <Metas> list,
// and always refuses: for each key type in the list it answers an Activation_<key>_Response that holds an ErrorCode
// and no Token. Run alone: ActivationService.exe <prefix>, stopped by Enter.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

namespace ActivationService
{
    public class ActivationServiceStandIn : IDisposable
    {
        /// <summary>The error code of every answer: the activation is refused.</summary>
        public const int RefusedErrorCode = 1;

        private const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
        private const string ServiceNs = "http://tempuri.org/";

        private readonly HttpListener listener = new HttpListener();
        private readonly Thread thread;

        public ActivationServiceStandIn(string prefix)
        {
            listener.Prefixes.Add(prefix);
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
        }

        public static void Main(string[] args)
        {
            using (new ActivationServiceStandIn(args.Length > 0 ? args[0] : "http://127.0.0.1:18417/ActivationService/"))
            {
                Console.WriteLine("Activation service stand-in listening; Enter stops it.");
                Console.ReadLine();
            }
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    string request = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    byte[] answer = Encoding.UTF8.GetBytes(Answer(request));
                    context.Response.ContentType = "text/xml; charset=utf-8";
                    context.Response.ContentLength64 = answer.Length;
                    context.Response.OutputStream.Write(answer, 0, answer.Length);
                }
                catch (XmlException)
                {
                    context.Response.StatusCode = 400;
                }
                context.Response.Close();
            }
        }

        /// <summary>The SOAP answer to an Activate call: one refusal per key type of its Metas.</summary>
        public static string Answer(string soapRequest)
        {
            XmlDocument request = new XmlDocument();
            request.LoadXml(soapRequest);
            List<string> keys = new List<string>();
            foreach (XmlElement meta in request.GetElementsByTagName("Meta"))
            {
                XmlElement keyType = meta["KeyType"];
                if (keyType != null && !keys.Contains(keyType.InnerText))
                {
                    keys.Add(keyType.InnerText);
                }
            }

            XmlDocument response = new XmlDocument();
            XmlElement envelope = response.CreateElement("s", "Envelope", SoapNs);
            XmlElement body = response.CreateElement("s", "Body", SoapNs);
            XmlElement activateResponse = response.CreateElement("ActivateResponse", ServiceNs);
            XmlElement result = response.CreateElement("ActivateResult", ServiceNs);
            XmlElement results = response.CreateElement("ActivationResults", "");
            foreach (string key in keys)
            {
                XmlElement refusal = response.CreateElement(XmlConvert.EncodeLocalName("Activation_" + key + "_Response"), "");
                XmlElement code = response.CreateElement("ErrorCode", "");
                code.InnerText = RefusedErrorCode.ToString();
                refusal.AppendChild(code);
                results.AppendChild(refusal);
            }
            response.AppendChild(envelope).AppendChild(body).AppendChild(activateResponse).AppendChild(result).AppendChild(results);
            return response.OuterXml;
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
