/*
 * Runs report's entry point end to end and checks what it posts over HTTP. xUnit builds a new
 * instance for each test, so each test gets its own listener on a free loopback port and repoints
 * Work's static URLs at it. Serve records each request's method, path, content type and body in
 * posted. Each test then takes from posted with a timeout to require either exactly one post or
 * none.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using report;
using Xunit;

namespace report.Tests
{
    /// <summary>
    /// Runs report's entry point as a start would, with Work's URLs pointed at a listener on
    /// 127.0.0.1 that keeps every request it gets.
    /// </summary>
    public class ProgramTests : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly BlockingCollection<string> posted = new BlockingCollection<string>();

        public ProgramTests()
        {
            // Port 0 lets the system choose a free port; the probe is stopped so HttpListener can
            // bind it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();

            listener.Prefixes.Add(url);
            listener.Start();
            // As a background thread it cannot keep the test process alive while blocked in
            // GetContext.
            new Thread(Serve) { IsBackground = true }.Start();
            Work.install_url = url + "record/index/install";
            Work.activate_url = url + "record/index/activate";
        }

        void Serve()
        {
            try
            {
                while (true)
                {
                    // Blocks until a request arrives; once Dispose closes the listener it throws,
                    // and the catch ends the thread.
                    HttpListenerContext context = listener.GetContext();
                    string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    // Answer at once: Work.Post gives up after 300 ms.
                    context.Response.StatusCode = 200;
                    context.Response.Close();
                    // The string is built as method, path, content type and body separated by
                    // spaces, the same form the theory assembles for its comparison.
                    posted.Add(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " " + context.Request.ContentType + " " + body);
                }
            }
            catch (Exception)
            {
                // the listener was closed
            }
        }

        public void Dispose()
        {
            // Closing the listener unblocks Serve's pending GetContext so the thread exits.
            listener.Close();
        }

        static void RunMain(string[] args)
        {
            // Main takes a single string[] parameter, so args is wrapped in an object[] and is not
            // spread into separate arguments.
            typeof(Work).Assembly.EntryPoint.Invoke(null, new object[] { args });
        }

        /// <summary>
        /// Each row gives the arguments, the endpoint after /record/index/, and the expected JSON
        /// body with {mac} standing for this machine's MAC address.
        /// </summary>
        [Theory]
        [InlineData(new[] { "-atype:install", "-type:3", "-channel:web" }, "install", "{\"channel\": \"web\",\"mac\": \"{mac}\",\"type\":\"3\"}")]
        // No arguments: install, type 1, channel p2.
        [InlineData(new string[0], "install", "{\"channel\": \"p2\",\"mac\": \"{mac}\",\"type\":\"1\"}")]
        // Arguments given but a key omitted: its default (type 1, channel test).
        [InlineData(new[] { "-atype:install" }, "install", "{\"channel\": \"test\",\"mac\": \"{mac}\",\"type\":\"1\"}")]
        // An argument whose value holds a colon is ignored.
        [InlineData(new[] { "-atype:install", "-type:2", "-channel:http://x" }, "install", "{\"channel\": \"test\",\"mac\": \"{mac}\",\"type\":\"2\"}")]
        [InlineData(new[] { "-atype:activate" }, "activate", "{\"mac\": \"{mac}\"}")]
        public void Main_PostsTheReportForItsArguments(string[] args, string endpoint, string json)
        {
            RunMain(args);

            string request;
            // Allows up to 5 seconds for Main's post, then waits 200 ms more to confirm that no
            // second post follows.
            Assert.True(posted.TryTake(out request, 5000), "nothing was posted");
            Assert.Equal("POST /record/index/" + endpoint + " application/json; charset=utf-8 " + json.Replace("{mac}", Work.GetMacAddress()), request);
            Assert.False(posted.TryTake(out request, 200), "more than one post: " + request);
        }

        [Fact]
        public void Main_PostsNothingForAnUnknownAtype()
        {
            RunMain(new[] { "-atype:uninstall" });

            string request;
            // Silence for 500 ms is taken to mean nothing was posted.
            Assert.False(posted.TryTake(out request, 500), "posted: " + request);
        }
    }
}
