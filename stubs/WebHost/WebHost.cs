// Stand-in for IIS (Debian's xsp4 does not start with this Mono): serves one ASP.NET application
// folder on 127.0.0.1. Usage: WebHost.exe <port> <virtual path> <physical folder>
// The HttpListener runs inside the ASP.NET AppDomain made by ApplicationHost, and each request is
// handed to HttpRuntime.ProcessRequest through a SimpleWorkerRequest subclass.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace WebHost
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            string virtualPath = "/" + args[1].Trim('/');
            string physicalPath = Path.GetFullPath(args[2]);
            // ApplicationHost loads the host type in the new domain from the application's bin/.
            string assembly = typeof(Host).Assembly.Location;
            File.Copy(assembly, Path.Combine(physicalPath, "bin", Path.GetFileName(assembly)), true);
            while (true)
            {
                Host host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), virtualPath, physicalPath);
                host.Start(port, virtualPath);
                Console.WriteLine("Listening on http://127.0.0.1:{0}{1}/", port, virtualPath);
                // ASP.NET unloads the domain when bin/ or Web.config changes; then a new one is made.
                while (IsListening(host))
                    Thread.Sleep(1000);
            }
        }

        private static bool IsListening(Host host)
        {
            try
            {
                return host.IsListening;
            }
            catch (AppDomainUnloadedException)
            {
                return false;
            }
        }
    }

    /// <summary>Lives in the ASP.NET domain and runs the listener loop there.</summary>
    public class Host : MarshalByRefObject
    {
        private HttpListener listener;

        public override object InitializeLifetimeService()
        {
            return null;
        }

        public void Start(int port, string virtualPath)
        {
            listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}{1}/", port, virtualPath));
            listener.Start();
            AppDomain.CurrentDomain.DomainUnload += delegate { listener.Close(); };
            Thread thread = new Thread(Loop);
            thread.IsBackground = true;
            thread.Start();
        }

        public bool IsListening
        {
            get { return listener.IsListening; }
        }

        private void Loop()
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
                    // The listener was closed as the domain unloads.
                    return;
                }
                ThreadPool.QueueUserWorkItem(c => HttpRuntime.ProcessRequest(new ListenerWorkerRequest((HttpListenerContext)c)), context);
            }
        }
    }

    /// <summary>One request: read from the HttpListenerRequest, answered into its response.</summary>
    public class ListenerWorkerRequest : SimpleWorkerRequest
    {
        private readonly HttpListenerContext context;
        private readonly byte[] body;
        private readonly MemoryStream output = new MemoryStream();

        public ListenerWorkerRequest(HttpListenerContext context)
            : base(Page(context.Request.Url.AbsolutePath), context.Request.Url.Query.TrimStart('?'), TextWriter.Null)
        {
            this.context = context;
            MemoryStream input = new MemoryStream();
            context.Request.InputStream.CopyTo(input);
            body = input.ToArray();
        }

        /// <summary>The path below the application's virtual path, as SimpleWorkerRequest takes it.</summary>
        private static string Page(string absolutePath)
        {
            string appPath = HttpRuntime.AppDomainAppVirtualPath.TrimEnd('/');
            return Uri.UnescapeDataString(absolutePath.Substring(Math.Min(appPath.Length, absolutePath.Length)).TrimStart('/'));
        }

        public override string GetHttpVerbName() { return context.Request.HttpMethod; }
        public override string GetHttpVersion() { return "HTTP/" + context.Request.ProtocolVersion; }
        public override string GetRemoteAddress() { return context.Request.RemoteEndPoint.Address.ToString(); }
        public override int GetRemotePort() { return context.Request.RemoteEndPoint.Port; }
        public override string GetLocalAddress() { return context.Request.LocalEndPoint.Address.ToString(); }
        public override int GetLocalPort() { return context.Request.LocalEndPoint.Port; }
        public override string GetServerName() { return context.Request.Url.Host; }
        public override string GetRawUrl() { return context.Request.RawUrl; }

        public override string GetKnownRequestHeader(int index)
        {
            return context.Request.Headers[GetKnownRequestHeaderName(index)];
        }

        public override string GetUnknownRequestHeader(string name)
        {
            return context.Request.Headers[name];
        }

        public override string[][] GetUnknownRequestHeaders()
        {
            List<string[]> headers = new List<string[]>();
            foreach (string name in context.Request.Headers.AllKeys)
            {
                if (GetKnownRequestHeaderIndex(name) < 0)
                    headers.Add(new[] { name, context.Request.Headers[name] });
            }
            return headers.ToArray();
        }

        public override byte[] GetPreloadedEntityBody() { return body; }
        public override int GetPreloadedEntityBodyLength() { return body.Length; }
        public override int GetTotalEntityBodyLength() { return body.Length; }
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }
        /// <summary>
        /// Always returns 0, because the constructor reads the whole body into memory and reports
        /// it as fully preloaded.
        /// </summary>
        public override int ReadEntityBody(byte[] buffer, int size) { return 0; }

        public override void SendStatus(int statusCode, string statusDescription)
        {
            context.Response.StatusCode = statusCode;
            context.Response.StatusDescription = statusDescription;
        }

        public override void SendKnownResponseHeader(int index, string value)
        {
            SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value);
        }

        public override void SendUnknownResponseHeader(string name, string value)
        {
            // The Content-Length set by ASP.NET is dropped, and EndOfRequest sets it from the
            // buffered output instead.
            if (string.Equals(name, "Content-Length", StringComparison.OrdinalIgnoreCase))
                return;
            if (string.Equals(name, "Content-Type", StringComparison.OrdinalIgnoreCase))
                context.Response.ContentType = value;
            else
                context.Response.AddHeader(name, value);
        }

        public override void SendResponseFromMemory(byte[] data, int length)
        {
            output.Write(data, 0, length);
        }

        /// <summary>
        /// Does nothing, so unlike IIS, which sends buffered output on each flush, the whole
        /// response stays in memory until EndOfRequest.
        /// </summary>
        public override void FlushResponse(bool finalFlush) { }

        public override void EndOfRequest()
        {
            context.Response.ContentLength64 = output.Length;
            output.WriteTo(context.Response.OutputStream);
            context.Response.Close();
        }
    }
}
