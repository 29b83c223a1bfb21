// Stand-in for the product's backend: the endpoints 006_tordeno calls on
// admin.screencast.example (package, accounts, version, push platforms, logs, renew reminders,
// orders). Accounts, codes and orders live in memory while the server runs. Mails it would send
// are printed instead. As a billing stand-in it creates orders unpaid and never publishes the
// payment message (MQTT payFinish_<user>) the pay page waits for, so no account becomes VIP.
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;

namespace RecordServer
{
    partial class Program
    {
        /// <summary>
        /// Registered accounts, by e-mail.
        /// </summary>
        static readonly Dictionary<string, Account> Accounts = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Verification codes sent and not yet used, by e-mail.
        /// </summary>
        static readonly Dictionary<string, string> Codes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Orders created, in order of creation; none is ever paid.
        /// </summary>
        static readonly List<JObject> Orders = new List<JObject>();

        /// <summary>
        /// Packages built so far: file name to the built file.
        /// </summary>
        static readonly Dictionary<string, string> Packages = new Dictionary<string, string>();

        static readonly Random random = new Random();

        /// <summary>
        /// What an order is for and costs (yuan): a new membership and a renewed one.
        /// </summary>
        const string Period = "12个月";

        const decimal NewMoney = 98m, RenewMoney = 88m;

        const string PayCodePrefix = "/record/qrcode/";

        /// <summary>
        /// getPackage: {name} (the database) or {fileName} (the nginx zip), userId, version, mac.
        /// A package "X.db" is built from the SQL "X.sql" shipped beside this program (006's
        /// zixiaocfg.sql) with System.Data.SQLite, once per run, and answered as {url, md5}; the
        /// url is under the host that was asked. Anything else (rtmp_nginx.zip) is not served here.
        /// </summary>
        static Reply GetPackage(JObject posted)
        {
            string name = Text(posted, "name");
            if (name == "")
            {
                name = Text(posted, "fileName");
            }
            if (name == "")
            {
                return Reply.Fail("missing name");
            }
            string sql = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.GetFileNameWithoutExtension(name) + ".sql");
            if (Path.GetFileName(name) != name || Path.GetExtension(name) != ".db" || !File.Exists(sql))
            {
                return Reply.Fail("no package " + name + " here");
            }

            string file;
            if (!Packages.TryGetValue(name, out file))
            {
                string folder = Path.Combine(Path.GetTempPath(), "RecordServer-" + System.Diagnostics.Process.GetCurrentProcess().Id);
                Directory.CreateDirectory(folder);
                file = Path.Combine(folder, name);
                File.Delete(file);
                using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + file + ";Version=3;"))
                {
                    connection.Open();
                    using (SQLiteCommand command = new SQLiteCommand(File.ReadAllText(sql), connection))
                    {
                        command.ExecuteNonQuery();
                    }
                }
                Packages[name] = file;
                Console.WriteLine("built " + file + " from " + sql);
            }

            string md5;
            using (MD5 hash = MD5.Create())
            using (FileStream stream = File.OpenRead(file))
            {
                md5 = string.Concat(hash.ComputeHash(stream).Select(b => b.ToString("x2")));
            }
            return Reply.Ok(new { url = RequestHost + PackagePrefix + name, md5 = md5 });
        }

        /// <summary>
        /// GET /record/package/NAME: the bytes of a package built by getPackage.
        /// </summary>
        static void SendPackage(HttpListenerContext context, string name)
        {
            string file;
            byte[] bytes = Packages.TryGetValue(name, out file) ? File.ReadAllBytes(file) : new byte[0];
            Send(context, file == null ? 404 : 200, "application/octet-stream", bytes);
        }

        /// <summary>
        /// GET /record/qrcode/N.png: the pay link of order N as a PNG QR code, drawn with
        /// GarbeRel.QRCode (404 for an unknown order).
        /// </summary>
        static void SendPayCode(HttpListenerContext context, string name)
        {
            JObject order = Orders.FirstOrDefault(o => (string)o["orderNo"] + ".png" == name);
            var image = order == null ? null : GarbeRel.QRCode.CreateImage((string)order["payLink"]);
            byte[] bytes = new byte[0];
            if (image != null && image.Succeed)
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    image.Data.Save(stream, ImageFormat.Png);
                    image.Data.Dispose();
                    bytes = stream.ToArray();
                }
            }
            Send(context, bytes.Length == 0 ? 404 : 200, "image/png", bytes);
        }

        static void Send(HttpListenerContext context, int status, string contentType, byte[] bytes)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
            Console.WriteLine("-> " + status + " " + bytes.Length + " bytes");
        }

        /// <summary>
        /// report_log: {type (1-8, ereport_log_type), text, mac, cpu, userId, version,
        /// operatingSystem}; records it and answers the record's number.
        /// </summary>
        static Reply ReportLog(JObject posted)
        {
            JToken type = posted["type"];
            if (type == null || type.Type != JTokenType.Integer || (int)type < 1 || (int)type > 8)
            {
                return Reply.Fail("type must be 1-8");
            }
            Reply reply = Record("report_log", posted);
            reply.Data = ((JObject)reply.Data)["count"];
            return reply;
        }

        /// <summary>
        /// getNewVersiong: {userId, version, mac}. The stand-in has no installer to offer, so it
        /// answers the caller's own version with no url (no newer version).
        /// </summary>
        static Reply GetNewVersion(JObject posted)
        {
            return Reply.Ok(new { url = "", md5 = "", version = posted["version"], descript = "" });
        }

        /// <summary>
        /// getPushStreamPlatform: {userId, version, mac}. The stand-in knows no push platforms:
        /// an empty list, so the client keeps its table as it is.
        /// </summary>
        static Reply GetPushStreamPlatform(JObject posted)
        {
            return Reply.Ok(new JArray());
        }

        /// <summary>
        /// getCode: {email, version, mac}. Makes a 6-digit code for an address not yet registered
        /// and "mails" it (prints it here); the code is good for one register.
        /// </summary>
        static Reply GetCode(JObject posted)
        {
            string email = Text(posted, "email");
            if (email == "")
            {
                return Reply.Fail("missing email");
            }
            if (Accounts.ContainsKey(email))
            {
                return Reply.Fail(email + " is already registered");
            }
            string code = random.Next(0, 1000000).ToString("000000");
            Codes[email] = code;
            Console.WriteLine("mail to " + email + ": verification code " + code);
            return Reply.Ok(null);
        }

        /// <summary>
        /// register: {email, code, password, version, mac}. Registers the address with the code it
        /// was sent; answers the new account's id. A new account is not VIP.
        /// </summary>
        static Reply Register(JObject posted)
        {
            string email = Text(posted, "email");
            string password = Text(posted, "password");
            string code;
            if (email == "" || password == "")
            {
                return Reply.Fail("missing email or password");
            }
            if (Accounts.ContainsKey(email))
            {
                return Reply.Fail(email + " is already registered");
            }
            if (!Codes.TryGetValue(email, out code) || code != Text(posted, "code"))
            {
                return Reply.Fail("wrong verification code");
            }
            Codes.Remove(email);
            Account account = new Account { Id = Accounts.Count + 1, Email = email, Password = password };
            Accounts[email] = account;
            return Reply.Ok(account.Id);
        }

        /// <summary>
        /// getUserInfo: {bindingUserId, registerType, openId, accessToken, version, mac}. For an
        /// e-mail account (registerType 1: openId = e-mail, accessToken = password) it checks the
        /// password (and the id, when one is given) and answers the user. QQ and WeChat logins
        /// (2, 3) need their OAuth services, which are not here.
        /// </summary>
        static Reply GetUserInfo(JObject posted)
        {
            JToken registerType = posted["registerType"];
            if (registerType == null || registerType.Type != JTokenType.Integer || (int)registerType != 1)
            {
                return Reply.Fail("only e-mail accounts (registerType 1) are served here");
            }
            Account account;
            if (!Accounts.TryGetValue(Text(posted, "openId"), out account) || account.Password != Text(posted, "accessToken"))
            {
                return Reply.Fail("wrong account or password");
            }
            JToken bindingUserId = posted["bindingUserId"];
            if (bindingUserId != null && bindingUserId.Type == JTokenType.Integer && (int)bindingUserId != 0 && (int)bindingUserId != account.Id)
            {
                return Reply.Fail("account " + account.Email + " is not user " + bindingUserId);
            }
            return Reply.Ok(account.User());
        }

        /// <summary>
        /// forget_password: {email, version, mac}. For a registered address it "mails" the
        /// recovery (prints it here) and succeeds with no message.
        /// </summary>
        static Reply ForgetPassword(JObject posted)
        {
            string email = Text(posted, "email");
            if (!Accounts.ContainsKey(email))
            {
                return Reply.Fail("no account with e-mail " + email);
            }
            Console.WriteLine("mail to " + email + ": password recovery for account " + Accounts[email].Id);
            return Reply.Ok(null);
        }

        /// <summary>
        /// isRemind: {user_id, client_version, client_id}. A renewal reminder is for a VIP
        /// membership; no account here is VIP (no order is ever paid), so a known user gets
        /// Succeed false as well as an unknown one.
        /// </summary>
        static Reply IsRemind(JObject posted)
        {
            JToken userId = posted["user_id"];
            if (userId == null || userId.Type != JTokenType.Integer || !Accounts.Values.Any(a => a.Id == (int)userId))
            {
                return Reply.Fail("no user " + userId);
            }
            return Reply.Fail("user " + userId + " is not VIP: nothing to renew");
        }

        /// <summary>
        /// remind_renew: {user_id, client_version, client_id}; the reminder text, for the users
        /// isRemind reminds, so none here.
        /// </summary>
        static Reply RemindRenew(JObject posted)
        {
            return IsRemind(posted);
        }

        /// <summary>
        /// createOrder: {userName, userId, payType (1 WeChat, 2 Alipay), isRenew, version, mac}.
        /// Creates an unpaid order for the registered account and answers it with what the pay page
        /// shows: period, money, and codeUrl, the QR code of the order's pay link. No payment is
        /// taken and payFinish_userName is never published.
        /// </summary>
        static Reply CreateOrder(JObject posted)
        {
            Account account;
            if (!Accounts.TryGetValue(Text(posted, "userName"), out account) || posted["userId"] == null || posted["userId"].Type != JTokenType.Integer || (int)posted["userId"] != account.Id)
            {
                return Reply.Fail("no user " + posted["userId"] + " named " + Text(posted, "userName"));
            }
            JToken payType = posted["payType"];
            if (payType == null || payType.Type != JTokenType.Integer || ((int)payType != 1 && (int)payType != 2))
            {
                return Reply.Fail("payType must be 1 or 2");
            }
            JObject order = new JObject();
            order["orderNo"] = (Orders.Count + 1).ToString();
            order["userId"] = account.Id;
            order["userName"] = account.Email;
            order["payType"] = payType;
            order["isRenew"] = posted["isRenew"] != null && posted["isRenew"].Type == JTokenType.Boolean && (bool)posted["isRenew"];
            order["paid"] = false;
            order["period"] = Period;
            order["money"] = (bool)order["isRenew"] ? RenewMoney : NewMoney;
            order["payLink"] = RequestHost + "/record/pay/" + order["orderNo"];
            order["codeUrl"] = RequestHost + PayCodePrefix + order["orderNo"] + ".png";
            order["time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            Orders.Add(order);
            Console.WriteLine("order " + order["orderNo"] + " created unpaid; no payment is taken here");
            return Reply.Ok(order);
        }
    }

    /// <summary>
    /// A registered e-mail account.
    /// </summary>
    class Account
    {
        public int Id { get; set; }

        public string Email { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// The account as 006's user model reads it: not VIP (VIP comes only from a paid order, and
        /// this stand-in takes no payment), so no VIP dates.
        /// </summary>
        public object User()
        {
            return new { RegisterType = 1, IsVip = false, OpenId = "", BindingUserId = Id, Title = Email };
        }
    }
}
