// Stand-in for the program's update / user comment / error report web service
// (Prod.php), for tests and trials only. It is NOT the real server: it answers
// GetLastVersion with the version and download address given on the command line,
// and appends user comments and exception reports to comments.txt / exceptions.txt
// beside the executable.
//
// Usage: UpdateServer.exe <listen prefix, e.g. http://127.0.0.1:8765/> <latest version> <download address>
// It listens on http://+:PORT/ (port taken from the prefix) so that requests sent to it
// as an HTTP proxy (absolute URL http://updates.example/Prod.php?...) are answered too.
// Stdout gets only the "listening on ..." line; requests are logged to stderr.
// It runs until the process is killed (stdin is not read).
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Web;

namespace UpdateServer
{
    [DataContract]
    public class LastVersion
    {
        [DataMember] public string OnlineVersion { get; set; }
        [DataMember] public string UpdateURI { get; set; }
    }

    [DataContract]
    public class UserComment
    {
        [DataMember] public string Message { get; set; }
        [DataMember] public string Response { get; set; }
    }

    public static class Program
    {
        private static string latestVersion;
        private static string downloadAddress;

        public static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("usage: UpdateServer.exe <listen prefix, e.g. http://127.0.0.1:8765/> <latest version> <download address>");
                return 2;
            }
            latestVersion = args[1];
            downloadAddress = args[2];

            // A host-specific prefix would not match proxied requests (Host: updates.example),
            // so listen on a wildcard prefix built from the port.
            int port = new Uri(args[0]).Port;
            string prefix = "http://+:" + port + "/";
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("listening on " + prefix + " (given " + args[0] + ")");
            Console.Out.Flush();

            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Handle(context.Request, context.Response);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("error: " + e.Message);
                    try { Reply(context.Response, 500, "text/plain", Encoding.UTF8.GetBytes("Error")); } catch { }
                }
            }
        }

        private static void Handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            // RawUrl is "/Prod.php?..." for direct requests and the absolute URL when proxied.
            string raw = request.RawUrl ?? "";
            int q = raw.IndexOf('?');
            string path = q < 0 ? raw : raw.Substring(0, q);
            NameValueCollection query = HttpUtility.ParseQueryString(q < 0 ? "" : raw.Substring(q + 1), Encoding.UTF8);
            string action = query["action"];
            string method = request.HttpMethod;
            Console.Error.WriteLine(DateTime.Now.ToString("s") + " " + method + " " + raw);

            if (!path.EndsWith("Prod.php", StringComparison.OrdinalIgnoreCase))
                Reply(response, 404, "text/plain", Encoding.UTF8.GetBytes("Not found"));
            else if (action == "GetLastVersion" && method == "GET")
                ReplyJson(response, new LastVersion { OnlineVersion = latestVersion, UpdateURI = downloadAddress });
            else if (action == "AddUserCommentReport" && method == "GET")
                ReplyJson(response, AddComment(query["parameters"]));
            else if (action == "ExceptionReport" && method == "POST")
                Reply(response, 200, "text/plain", Encoding.UTF8.GetBytes(AddException(request)));
            else
                Reply(response, 404, "text/plain", Encoding.UTF8.GetBytes("Not found"));
        }

        private static UserComment AddComment(string parameters)
        {
            UserComment comment = null;
            if (!string.IsNullOrEmpty(parameters))
            {
                try
                {
                    var serializer = new DataContractJsonSerializer(typeof(UserComment));
                    using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(parameters)))
                        comment = (UserComment)serializer.ReadObject(stream);
                }
                catch (SerializationException) { }
            }
            if (comment == null || string.IsNullOrEmpty(comment.Message))
                return new UserComment { Message = comment == null ? null : comment.Message, Response = "Failed" };

            Append("comments.txt", "----- " + DateTime.Now.ToString("o") + Environment.NewLine + comment.Message);
            return new UserComment { Message = comment.Message, Response = "Succeed" };
        }

        private static string AddException(HttpListenerRequest request)
        {
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            // One decoding of the form body gives back the SOAP XML the client URL-encoded.
            NameValueCollection form = HttpUtility.ParseQueryString(body, Encoding.UTF8);
            string version = form["Version"];
            string exception = form["Exception"];
            if (string.IsNullOrEmpty(exception))
                return "Failed";

            Append("exceptions.txt", "----- " + DateTime.Now.ToString("o") + " Version: " + version
                + Environment.NewLine + exception);
            return "Succeed";
        }

        private static void Append(string fileName, string entry)
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
            File.AppendAllText(file, entry + Environment.NewLine, new UTF8Encoding(false));
        }

        private static void ReplyJson(HttpListenerResponse response, object item)
        {
            var serializer = new DataContractJsonSerializer(item.GetType());
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, item);
                Reply(response, 200, "application/json; charset=utf-8", stream.ToArray());
            }
        }

        private static void Reply(HttpListenerResponse response, int status, string contentType, byte[] body)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.OutputStream.Close();
        }
    }
}
