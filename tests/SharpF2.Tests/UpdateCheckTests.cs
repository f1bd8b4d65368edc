/*
 * Starts the UpdateServer program on a free port and routes the program's version request to it
 * through the default web proxy. It checks that WebServices reports the announced version and
 * download address. The proxy is then pointed at an HttpListener answering with HTML, to check
 * that the failure is only logged. The server process is killed in finally whatever the assertions
 * do.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SharpF2.Services;
using Xunit;

namespace SharpF2.Tests
{
    public class UpdateCheckTests
    {
        private static int FreePort()
        {
            // Port 0 lets the system pick a free port, which is read back and then released so the
            // server can bind it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        [Fact]
        public void ReportsTheNewVersionThatTheServiceAnnounces()
        {
            var port = FreePort();

            // The stand-in of stubs/UpdateServer, copied beside the tests; under Mono it runs through
            // mono.
            var server = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateServer.exe");
            var arguments = "http://127.0.0.1:" + port + "/ 99.1.2.3 http://downloads.example/setup.exe";
            // The type Mono.Runtime exists only under Mono, where the executable is started
            // through the mono command with its quoted path as the first argument.
            var onMono = Type.GetType("Mono.Runtime") != null;
            var start = new ProcessStartInfo(onMono ? "mono" : server, onMono ? "\"" + server + "\" " + arguments : arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };

            using (var process = Process.Start(start))
            {
                try
                {
                    // Reading the first stdout line waits until the server is listening, so later
                    // requests are not refused.
                    Assert.StartsWith("listening on", process.StandardOutput.ReadLine());

                    // The program's own address stays; the request reaches the stand-in as a proxy.
                    WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port + "/");
                    var services = WebServices.Instance;
                    // Nothing here starts the check, so the loop polls NewVersionAvailable up to
                    // 200 times with 100 ms pauses, about 20 seconds.
                    for (var i = 0; i < 200 && !services.NewVersionAvailable; i++)
                        Thread.Sleep(100);

                    Assert.True(services.NewVersionAvailable);
                    Assert.Equal("99.1.2.3", services.OnlineVersion);
                    Assert.Equal("http://downloads.example/setup.exe", services.UpdateURI);

                    // An answer other than JSON is logged like a failed request and changes nothing.
                    var otherPort = FreePort();
                    var listener = new HttpListener();
                    listener.Prefixes.Add("http://+:" + otherPort + "/");
                    listener.Start();
                    WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + otherPort + "/");
                    // The callback answers one request with an HTML body that a JSON reader cannot
                    // parse.
                    var answered = listener.BeginGetContext(result =>
                    {
                        var response = listener.EndGetContext(result).Response;
                        var body = System.Text.Encoding.UTF8.GetBytes("<html>Service unavailable</html>");
                        response.OutputStream.Write(body, 0, body.Length);
                        response.Close();
                    }, null);
                    services.GetLatestVersion();
                    // Waits up to 20 seconds for that answer, then up to 10 more for the log line
                    // naming GetLastVersion, which may be written after the answer arrives.
                    Assert.True(answered.AsyncWaitHandle.WaitOne(20000));
                    for (var i = 0; i < 100 && !LoggingService.Log.ToArray().Any(line => line.Contains("GetLastVersion")); i++)
                        Thread.Sleep(100);
                    listener.Close();

                    Assert.Contains(LoggingService.Log.ToArray(), line => line.Contains("GetLastVersion"));
                    // The version from the first check stays, so a failed check leaves the values
                    // as they were.
                    Assert.Equal("99.1.2.3", services.OnlineVersion);
                }
                finally
                {
                    // The server reads no input and runs until killed, so killing it here keeps it
                    // from outliving the test.
                    process.Kill();
                }
            }
        }
    }
}
