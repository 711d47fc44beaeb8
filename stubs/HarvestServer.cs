// Replacement for the harvest server: a small loopback HTTP server that stores every record
// posted to it and answers 200 with the record's number, as the server accepts a record.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Stubs
{
    public class HarvestServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();

        public HarvestServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Address = "http://localhost:" + port + "/";
            listener.Prefixes.Add(Address);
            listener.Start();
            Task.Run(Serve);
        }

        public string Address { get; }

        /// <summary>
        /// The posted records, each with the path it was posted to ("/harvest", "/sitevisit").
        /// </summary>
        public ConcurrentQueue<(string Path, string Body)> Records { get; } = new ConcurrentQueue<(string, string)>();

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }
                var request = context.Request;
                if (request.HttpMethod == "POST")
                {
                    using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    {
                        Records.Enqueue((request.Url.AbsolutePath, await reader.ReadToEndAsync()));
                    }
                    byte[] answer = Encoding.UTF8.GetBytes("{\"id\":" + Records.Count + "}");
                    context.Response.ContentType = "application/json";
                    await context.Response.OutputStream.WriteAsync(answer);
                }
                else
                {
                    context.Response.StatusCode = 405;
                }
                context.Response.Close();
            }
        }

        public void Dispose() => listener.Close();
    }
}
