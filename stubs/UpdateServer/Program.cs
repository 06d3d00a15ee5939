// Stands in for the maker's update server that AutoUpdate.AppUpdateManager asks for the newest
// version of the control panel. Serves the files of a folder over HTTP on 127.0.0.1:
// GET /version.txt gives "<newest version>\n<package file name>", GET /<file name> gives the package.
// Usage: dotnet run --project stubs/UpdateServer -- <port> <folder>
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace UpdateServer
{
    public static class Program
    {
        public static void Main(string[] AArgs)
        {
            Start(int.Parse(AArgs[0]), AArgs[1]);
            Console.WriteLine("Update server on http://127.0.0.1:{0}/ serving {1}", AArgs[0], Path.GetFullPath(AArgs[1]));
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Answers requests on a background thread until the returned listener is stopped.
        /// </summary>
        public static HttpListener Start(int APort, string AFolder)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + APort + "/");
            listener.Start();
            new Thread(() => Serve(listener, AFolder)) { IsBackground = true }.Start();
            return listener;
        }

        private static void Serve(HttpListener AListener, string AFolder)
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
                    return; // stopped
                }

                string path = Path.Combine(AFolder, Path.GetFileName(context.Request.Url.AbsolutePath));
                if (File.Exists(path))
                {
                    byte[] content = File.ReadAllBytes(path);
                    context.Response.ContentLength64 = content.Length;
                    context.Response.OutputStream.Write(content, 0, content.Length);
                }
                else
                    context.Response.StatusCode = 404;
                context.Response.Close();
                Console.WriteLine("{0} {1} -> {2}", context.Request.HttpMethod, context.Request.Url.AbsolutePath, context.Response.StatusCode);
            }
        }
    }
}
