/*
 * Stand-in for the connectivity server whose fixed URL UpdaterService downloads: a small HTTP
 * server on 127.0.0.1, which a test names as the proxy in http_proxy. It answers every request
 * with a short text and keeps the request lines it received. Compiled into the tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace TotalCareSetup.Common.Utility.Tests
{
    public class ConnectivityServer : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly List<string> requests = new List<string>();

        public ConnectivityServer()
        {
            listener.Start();
            Thread thread = new Thread(Serve);
            thread.IsBackground = true;
            thread.Start();
        }

        public string Proxy
        {
            get { return "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/"; }
        }

        public string[] Requests
        {
            get { lock (requests) { return requests.ToArray(); } }
        }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    using (NetworkStream stream = client.GetStream())
                    {
                        StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                        string requestLine = reader.ReadLine();
                        while (!string.IsNullOrEmpty(reader.ReadLine()))
                        {
                        }
                        lock (requests)
                        {
                            requests.Add(requestLine);
                        }
                        byte[] body = Encoding.ASCII.GetBytes("connected\n");
                        byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\nContent-Length: "
                            + body.Length + "\r\nConnection: close\r\n\r\n");
                        stream.Write(head, 0, head.Length);
                        stream.Write(body, 0, body.Length);
                    }
                }
            }
            catch (SocketException)
            {
                // The listener was stopped.
            }
            catch (ObjectDisposedException)
            {
            }
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
