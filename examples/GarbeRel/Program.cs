/*
 * Runs the helper calls one after another and prints each result. The exit code is 1 only when
 * writing the QR code fails; a failure to open Explorer or send the mail is printed, but the
 * program still returns 0.
 */
using System;
using System.IO;
using System.Linq;

namespace GarbeRel.Example
{
    /// <summary>
    /// Parses a URL, writes a QR code file under a free name and reads it back, shows it in
    /// Explorer (the stand-in in stubs/hosts) and, given an SMTP port on 127.0.0.1, mails it.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            // Prints the base, the path and the parsed parameters joined again with "&".
            var url = UrlParam.Parse("https://example.com/#/video/list?page=2&sort=date");
            Console.WriteLine("base {0}, path {1}, params {2}", url.Data.url, url.Data.AbsolutePath,
                string.Join("&", url.Data.UrlParams.Select(p => p.Key + "=" + p.Value)));

            var dir = Path.Combine(Path.GetTempPath(), "garberel-example");
            Directory.CreateDirectory(dir);
            // The name is chosen before anything is written, inside the temp subfolder created
            // just above.
            var qrFile = FileM.GetOnlyOneFileFullName(dir, "code.png");
            var created = QRCode.CreateFile("https://example.com/download", qrFile);
            // Stops here on failure, because every later step reads the file.
            if (!created.Succeed)
            {
                Console.WriteLine("QR code failed: " + created.Message);
                return 1;
            }
            // Prints what the helpers report for the written file: its length, its detected type
            // and the text decoded from the image.
            Console.WriteLine("QR file {0}: {1} bytes, type {2}, reads back {3}", qrFile, FileM.GetFileLength(qrFile),
                FileM.GetRealFileExtension(qrFile), QRCode.ParseImage(qrFile).Data);

            var shown = Explorer.OpenPath(qrFile, true, false);
            Console.WriteLine("Explorer: " + (shown.Succeed ? "started" : shown.Message));

            // The first argument is the SMTP port; int.Parse throws if it is not a number.
            if (args.Length > 0)
            {
                var mail = new Email.SendMailObj
                {
                    From = "sender@example.com",
                    Subject = "QR code",
                    Body = "The QR code is attached.",
                    SmtpHost = "127.0.0.1",
                    Port = int.Parse(args[0]),
                };
                mail.To.Add("to@example.com");
                mail.Attachments.Add(qrFile);
                var sent = Email.SendMail(mail);
                Console.WriteLine("Mail: " + (sent.Succeed ? "sent" : sent.Message));
            }
            // Returns 0 whatever the Explorer and mail steps reported.
            return 0;
        }
    }
}
