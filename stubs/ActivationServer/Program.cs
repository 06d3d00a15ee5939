// Stands in for the licence (activation) server that the wizard's CTHttp.PostForm posts its form to
// (email, atv, pdt, prt1, prt2, lic1..lic5). HTTP on 127.0.0.1, any path. It always refuses: the reply
// is <response><err>2</err><atv>posted key</atv></response>, 2 being the invalid-key code, with no lkey.
// Usage: dotnet run --project stubs/ActivationServer -- <port>
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml.Linq;

namespace ActivationServer
{
    public static class Program
    {
        /// <summary>
        /// The server's code for a key it does not know (the wizard's ActivationResult.InvalidKey).
        /// </summary>
        public const int InvalidKeyCode = 2;

        public static void Main(string[] AArgs)
        {
            Start(int.Parse(AArgs[0]));
            Console.WriteLine("Activation server on http://127.0.0.1:{0}/ (refuses every key)", AArgs[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Answers requests on a background thread until the returned listener is stopped.
        /// </summary>
        public static HttpListener Start(int APort)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + APort + "/");
            listener.Start();
            new Thread(() => Serve(listener)) { IsBackground = true }.Start();
            return listener;
        }

        private static void Serve(HttpListener AListener)
        {
            while (AListener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = AListener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                Refuse(context);
            }
        }

        /// <summary>
        /// Reads the posted form and refuses its key.
        /// </summary>
        private static void Refuse(HttpListenerContext AContext)
        {
            string body = new StreamReader(AContext.Request.InputStream, Encoding.UTF8).ReadToEnd();
            NameValueCollection form = HttpUtility.ParseQueryString(body);
            Console.WriteLine("Refused key '{0}' for product '{1}', licence '{2}'", form["atv"], form["pdt"], form["lic1"]);
            XElement reply = new XElement("response", new XElement("err", InvalidKeyCode), new XElement("atv", form["atv"] ?? ""));
            byte[] bytes = Encoding.UTF8.GetBytes(reply.ToString());
            AContext.Response.ContentType = "text/xml; charset=utf-8";
            AContext.Response.OutputStream.Write(bytes, 0, bytes.Length);
            AContext.Response.Close();
        }
    }
}
