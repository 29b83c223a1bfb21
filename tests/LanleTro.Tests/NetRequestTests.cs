/*
 * Tests NetRequest.ForJson against OneShotServer, a local HttpListener that answers a single
 * request. In the success case a 200 JSON reply deserializes into Reply. The server also records
 * the request's method, raw URL, X-Token header, content type and body so the test can check what
 * was sent. Other statuses, non-JSON bodies, malformed URLs and ports with no listener are all
 * expected to give default.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using LanleTro;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LanleTro.Tests
{
    public class NetRequestTests
    {
        public class Reply
        {
            public bool Succeed { get; set; }

            public string Message { get; set; }

            public Dictionary<string, int> Data { get; set; }
        }

        /// <summary>
        /// An HttpListener on 127.0.0.1 that answers one request with the given status and body
        /// and keeps what it received.
        /// </summary>
        class OneShotServer : IDisposable
        {
            readonly HttpListener listener = new HttpListener();
            public readonly string Url;
            /// <summary>
            /// Completes once the single request has been answered, carrying the request's method,
            /// raw URL, X-Token header, content type and body.
            /// </summary>
            public readonly Task<(string Method, string RawUrl, string Token, string ContentType, string Body)> Received;

            public OneShotServer(int status, string reply)
            {
                // HttpListener prefixes must end with a slash, and the test URLs are built by
                // appending paths to this value.
                Url = "http://127.0.0.1:" + FreePort() + "/";
                listener.Prefixes.Add(Url);
                listener.Start();
                // GetContext blocks on a pool thread until one request arrives, so the constructor
                // returns at once and the test can send its request.
                Received = Task.Run(() =>
                {
                    HttpListenerContext context = listener.GetContext();
                    HttpListenerRequest request = context.Request;
                    // The body is read before the response is written, so it is captured in full.
                    string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
                    byte[] bytes = Encoding.UTF8.GetBytes(reply);
                    context.Response.StatusCode = status;
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                    return (request.HttpMethod, request.RawUrl, request.Headers["X-Token"], request.ContentType, body);
                });
            }

            public void Dispose()
            {
                listener.Close();
            }
        }

        /// <summary>
        /// Binding port 0 lets the OS choose a free port, which is released for the caller to use.
        /// </summary>
        static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        [Fact]
        public async Task ForJson_PostsBodyAndHeadersAndReadsA200Reply()
        {
            using (OneShotServer server = new OneShotServer(200, "{\"Succeed\":true,\"Message\":\"ok\",\"Data\":{\"count\":3}}"))
            {
                // The anonymous object becomes the JSON body; the named Headers argument adds
                // X-Token to the request.
                Reply reply = NetRequest.ForJson<Reply, object>(new { mac = "m1", type = 2 }, server.Url + "record/index/activate?v=1",
                    Headers: new Dictionary<string, string> { { "X-Token", "abc" } });

                Assert.True(reply.Succeed);
                Assert.Equal("ok", reply.Message);
                Assert.Equal(3, reply.Data["count"]);

                var received = await server.Received;
                Assert.Equal("POST", received.Method);
                Assert.Equal("/record/index/activate?v=1", received.RawUrl);
                Assert.Equal("abc", received.Token);
                Assert.StartsWith("application/json", received.ContentType);
                // DeepEquals compares parsed structure, so property order and spacing in the sent
                // body do not matter.
                Assert.True(JToken.DeepEquals(JObject.Parse("{\"mac\":\"m1\",\"type\":2}"), JObject.Parse(received.Body)));
            }
        }

        [Theory]
        [InlineData(201, "{\"Succeed\":true}")]
        [InlineData(404, "{\"Succeed\":true}")]
        [InlineData(200, "not json")]
        public void ForJson_GivesDefaultForANon200OrUnreadableReply(int status, string body)
        {
            using (OneShotServer server = new OneShotServer(status, body))
            {
                Assert.Null(NetRequest.ForJson<Reply, object>(new { mac = "m1" }, server.Url + "record/index/install"));
            }
        }

        [Theory]
        [InlineData("not a url")]
        [InlineData("http://127.0.0.1:{port}/record/index/install")]
        public void ForJson_GivesDefaultForAMalformedOrUnreachableUrl(string url)
        {
            // "{port}" is replaced with a port just freed, so nothing listens there; the other
            // case is not a URL at all.
            Assert.Null(NetRequest.ForJson<Reply, object>(new { mac = "m1" }, url.Replace("{port}", FreePort().ToString())));
        }
    }
}
