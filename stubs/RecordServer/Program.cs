// Stand-in for the product's backend, the /record/index/... service on admin.reporting.example
// (005_report) and admin.screencast.example (006_tordeno). A plain HTTP server on this machine:
// it prints each request and answers the endpoints in the table below from what was posted and
// from what it was told before (kept in memory while it runs), and serves the packages it builds
// for GET under /record/package/ and orders' pay QR codes under /record/qrcode/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RecordServer
{
    partial class Program
    {
        const string Prefix = "/record/index/";

        const string PackagePrefix = "/record/package/";

        /// <summary>
        /// Host of the request being answered, as the client named it (its Host header), for the
        /// URLs the answers give.
        /// </summary>
        static string RequestHost;

        /// <summary>
        /// Endpoints under /record/index/, by name: each takes the posted JSON object and gives
        /// the reply (Succeed, Message, Data). Add an endpoint by adding a line here.
        /// </summary>
        static readonly Dictionary<string, Func<JObject, Reply>> Endpoints = new Dictionary<string, Func<JObject, Reply>>
        {
            { "install", Install },
            { "activate", Activate },
            { "report_log", ReportLog },
            { "getPackage", GetPackage },
            { "getNewVersiong", GetNewVersion },
            { "getPushStreamPlatform", GetPushStreamPlatform },
            { "getCode", GetCode },
            { "register", Register },
            { "getUserInfo", GetUserInfo },
            { "forget_password", ForgetPassword },
            { "isRemind", IsRemind },
            { "remind_renew", RemindRenew },
            { "createOrder", CreateOrder },
        };

        /// <summary>
        /// Everything recorded so far, in order of arrival.
        /// </summary>
        static readonly List<JObject> Records = new List<JObject>();

        static int Main(string[] args)
        {
            int port;
            if (args.Length != 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: mono RecordServer.exe PORT");
                return 1;
            }

            // The wildcard prefix makes Mono accept proxy-form requests (POST http://host/path),
            // which is how clients reach it through http_proxy.
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://+:" + port + "/");
            listener.Start();
            Console.WriteLine("RecordServer listening on port " + port);

            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                Handle(context);
            }
        }

        static void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string body;
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            string path = request.Url.AbsolutePath;
            RequestHost = "http://" + request.Headers["Host"];
            Console.WriteLine(request.HttpMethod + " " + path);
            Console.WriteLine(body);

            if (path.StartsWith(PackagePrefix) && request.HttpMethod == "GET")
            {
                SendPackage(context, path.Substring(PackagePrefix.Length));
                return;
            }
            if (path.StartsWith(PayCodePrefix) && request.HttpMethod == "GET")
            {
                SendPayCode(context, path.Substring(PayCodePrefix.Length));
                return;
            }

            int status = 200;
            Reply reply;
            Func<JObject, Reply> endpoint;
            if (!path.StartsWith(Prefix) || !Endpoints.TryGetValue(path.Substring(Prefix.Length), out endpoint))
            {
                status = 404;
                reply = Reply.Fail("no such endpoint: " + path);
            }
            else if (request.HttpMethod != "POST")
            {
                status = 405;
                reply = Reply.Fail("POST only");
            }
            else
            {
                JObject posted = null;
                try
                {
                    posted = JToken.Parse(body) as JObject;
                }
                catch (JsonException)
                {
                }
                reply = posted == null ? Reply.Fail("body is not a JSON object") : endpoint(posted);
            }

            string text = JsonConvert.SerializeObject(reply);
            Console.WriteLine("-> " + status + " " + text);
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>
        /// install: {channel, mac, type}; records them and echoes the record.
        /// </summary>
        static Reply Install(JObject posted)
        {
            return Record("install", posted, "channel", "mac", "type");
        }

        /// <summary>
        /// activate: {mac} from 005, {mac, cpu, cpus, userId, version, operatingSystem} from 006;
        /// records what was posted and answers the record's number (006 reads it as an int).
        /// </summary>
        static Reply Activate(JObject posted)
        {
            Reply reply = Record("activate", posted, "mac");
            if (reply.Succeed)
            {
                reply.Data = ((JObject)reply.Data)["count"];
            }
            return reply;
        }

        /// <summary>
        /// Records what was posted under the action's name; a missing or empty named field fails.
        /// </summary>
        static Reply Record(string action, JObject posted, params string[] fields)
        {
            JObject record = new JObject();
            record["action"] = action;
            foreach (string field in fields)
            {
                if (Text(posted, field) == "")
                {
                    return Reply.Fail("missing " + field);
                }
            }
            record.Merge(posted);
            record["time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            Records.Add(record);
            record["count"] = Records.Count;
            return Reply.Ok(record);
        }

        /// <summary>
        /// The posted string field, or "" when it is missing, null or not a string.
        /// </summary>
        static string Text(JObject posted, string field)
        {
            JToken value = posted[field];
            return value != null && value.Type == JTokenType.String ? (string)value : "";
        }
    }

    /// <summary>
    /// The reply every endpoint gives: the shape of GarbeRel's BaseReturnModel.
    /// </summary>
    class Reply
    {
        public bool Succeed { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// Left out when null, so a failure reads as default data in any BaseReturnModel&lt;T&gt;
        /// (a null would not convert to an int).
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public object Data { get; set; }

        public static Reply Ok(object data)
        {
            return new Reply { Succeed = true, Message = "", Data = data };
        }

        public static Reply Fail(string message)
        {
            return new Reply { Succeed = false, Message = message, Data = null };
        }
    }
}
