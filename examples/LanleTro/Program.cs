// Example of LanleTro: copy and compare an object through JSON (General), then post it as JSON to
// the install report service and read the reply (NetRequest.ForJson). Run it against the
// RecordServer stand-in, reached through http_proxy.
using System;
using LanleTro;

namespace LanleTro.Example
{
    /// <summary>
    /// What 005_report posts to /record/index/install.
    /// </summary>
    public class InstallReport
    {
        public string channel { get; set; }

        public string mac { get; set; }

        public string type { get; set; }
    }

    /// <summary>
    /// The service's reply.
    /// </summary>
    public class Reply
    {
        public bool Succeed { get; set; }

        public string Message { get; set; }

        public InstallReport Data { get; set; }
    }

    class Program
    {
        static void Main(string[] args)
        {
            string url = args.Length > 0 ? args[0] : "http://admin.reporting.example/record/index/install";

            InstallReport report = new InstallReport { channel = "p2", mac = "00-15-5D-01-02-03", type = "1" };
            InstallReport copy = General.CopyData(report);
            Console.WriteLine("copy: same content " + General.ObjectIsSame(report, copy) + ", same object " + ReferenceEquals(report, copy));
            copy.channel = "web";
            Console.WriteLine("copy after channel=web: same content " + General.ObjectIsSame(report, copy));

            Console.WriteLine("POST " + url);
            Reply reply = NetRequest.ForJson<Reply, InstallReport>(report, url);
            if (reply == null)
            {
                Console.WriteLine("no reply (service unreachable, non-200 status or not JSON)");
                return;
            }
            Console.WriteLine("Succeed " + reply.Succeed + ", Message \"" + reply.Message + "\"");
            if (reply.Data != null)
            {
                Console.WriteLine("recorded: channel " + reply.Data.channel + ", mac " + reply.Data.mac + ", type " + reply.Data.type);
            }
        }
    }
}
