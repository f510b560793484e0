// Stand-in for the launcher's web API, which can't be had here. It answers on localhost, from the files beside it:
// the launcher's description (launchers/<id>.json), game servers' stats (servers.json) and the files to download (files/).
// The owner's subscription is always answered as expired ("status": "false"), so that the launcher's check stays in force.
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;
using System.Text;

namespace LauncherApi
{
    class Program
    {
        private static string root = AppDomain.CurrentDomain.BaseDirectory;

        static void Main(string[] args)
        {
            string prefix = string.Format("http://localhost:{0}/", args.Length > 0 ? args[0] : "8080");
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("LauncherApi: " + prefix);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    answer(context.Request, context.Response);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
                context.Response.Close();
            }
        }

        private static void answer(HttpListenerRequest request, HttpListenerResponse response)
        {
            string path = Uri.UnescapeDataString(request.Url.AbsolutePath);
            Console.WriteLine(request.HttpMethod + " " + request.Url.PathAndQuery);
            if (request.HttpMethod == "POST" && path.StartsWith("/main/get/launcher/"))
            {
                string file = Path.Combine(root, "launchers", Path.GetFileName(path) + ".json");
                if (!File.Exists(file))
                {
                    send(response, 404, Encoding.UTF8.GetBytes("{\"error\": \"launcher not found\"}"));
                    return;
                }
                JObject launcher = JObject.Parse(File.ReadAllText(file));
                launcher["status"] = "false";
                send(response, 200, Encoding.UTF8.GetBytes(launcher.ToString()));
            }
            else if (request.HttpMethod == "GET" && path == "/api/get.php")
            {
                JObject servers = JObject.Parse(File.ReadAllText(Path.Combine(root, "servers.json")));
                JToken server = servers[request.QueryString["ip"] + ":" + request.QueryString["port"]];
                string answer = server == null ? "{\"error\": \"server not found\"}"
                    : new JObject { ["status"] = "online", ["success"] = server }.ToString();
                send(response, 200, Encoding.UTF8.GetBytes(answer));
            }
            else if (request.HttpMethod == "GET" && path.StartsWith("/files/") && File.Exists(root + path.Substring(1)))
            {
                send(response, 200, File.ReadAllBytes(root + path.Substring(1)));
            }
            else
            {
                send(response, 404, Encoding.UTF8.GetBytes("{\"error\": \"not found\"}"));
            }
        }

        private static void send(HttpListenerResponse response, int status, byte[] body)
        {
            response.StatusCode = status;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }
    }
}
