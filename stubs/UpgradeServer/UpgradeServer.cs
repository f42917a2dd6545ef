// Stand-in for the server that ComRalnolor talks to, the upgrade server and the log server: bound
// to 127.0.0.1 on the given port, it serves the files of a folder over HTTP GET (the version JSON
// and the upgrade's files) and writes the body of each POST (HttpAppender's log events) to its
// output. Usage: mono UpgradeServer.exe PORT FOLDER
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace Com.Ralnolor.Stubs
{
    public class UpgradeServer
    {
        public static void Main(string[] args)
        {
            Start(int.Parse(args[0]), args[1], Console.Out);
            Console.WriteLine("serving {0} on http://127.0.0.1:{1}/", args[1], args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Serves on a background thread until the returned listener is stopped or closed (Mono's
        /// HttpListener still reports IsListening once closed, and then throws ObjectDisposedException).
        /// </summary>
        public static HttpListener Start(int port, string folder, TextWriter output)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            listener.Start();
            Thread thread = new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        Handle(listener.GetContext(), folder, output);
                    }
                    catch (ObjectDisposedException)
                    {
                        break;
                    }
                    catch (Exception e)
                    {
                        if (listener.IsListening) Console.Error.WriteLine(e.Message);
                    }
                }
            });
            thread.IsBackground = true;
            thread.Start();
            return listener;
        }

        private static void Handle(HttpListenerContext ctx, string folder, TextWriter output)
        {
            using (HttpListenerResponse response = ctx.Response)
            {
                if ("POST".Equals(ctx.Request.HttpMethod))
                {
                    using (StreamReader reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                    {
                        string body = reader.ReadToEnd();
                        lock (output)
                        {
                            output.WriteLine(body);
                            output.Flush();
                        }
                    }
                    return;
                }
                string file = Path.Combine(folder, Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath).TrimStart('/'));
                if (!File.Exists(file))
                {
                    response.StatusCode = 404;
                    return;
                }
                byte[] bytes = File.ReadAllBytes(file);
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
        }
    }
}
