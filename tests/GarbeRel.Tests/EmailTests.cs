/*
 * Tests Email.SendMail by pointing it at a throwaway SMTP server, which ServeOneMail runs on a
 * loopback TcpListener, and then checking the raw dialogue that server recorded. The delivery test
 * starts the listener on port 0 and copies the port it got from LocalEndpoint into SendMailObj. It
 * starts the server task before sending. The failure theory needs no server. The listener is
 * stopped in a finally block, so the port is released even when an assertion fails.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using GarbeRel;
using Xunit;

namespace GarbeRel.Tests
{
    public class EmailTests
    {
        /// <summary>
        /// A one-message SMTP server on 127.0.0.1: answers every command, returns the whole dialogue.
        /// </summary>
        private static Task<string> ServeOneMail(TcpListener listener)
        {
            // Runs on a pool thread, so the test thread can call SendMail while this side accepts;
            // it serves exactly one connection and then ends.
            return Task.Run(() =>
            {
                using (var client = listener.AcceptTcpClient())
                using (var stream = client.GetStream())
                {
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    var writer = new StreamWriter(stream, Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
                    var dialogue = new StringBuilder();
                    // The 220 greeting goes out first because an SMTP client waits for it before
                    // sending its first command.
                    writer.WriteLine("220 localhost");
                    // Set by DATA and cleared by a line holding only a dot; the lines in between
                    // are message content, logged but not answered.
                    bool inData = false;
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        dialogue.AppendLine(line);
                        if (inData)
                        {
                            if (line == ".")
                            {
                                inData = false;
                                writer.WriteLine("250 queued");
                            }
                            continue;
                        }
                        // Only the first word decides the reply, case-insensitively: DATA gets
                        // 354, QUIT gets 221 and ends the loop, and anything else (EHLO, MAIL,
                        // RCPT and so on) gets 250.
                        var command = line.Split(' ')[0].ToUpperInvariant();
                        if (command == "DATA")
                        {
                            inData = true;
                            writer.WriteLine("354 go on");
                        }
                        else if (command == "QUIT")
                        {
                            writer.WriteLine("221 bye");
                            break;
                        }
                        else
                        {
                            writer.WriteLine("250 ok");
                        }
                    }
                    // Holds every line the client sent, commands and message content alike, one
                    // per line.
                    return dialogue.ToString();
                }
            });
        }

        [Fact]
        public async Task SendMail_DeliversToCcBccWithAttachment()
        {
            var attachment = Path.Combine(Path.GetTempPath(), "garberel-attach.txt");
            File.WriteAllText(attachment, "hello attachment");
            // Port 0 lets the system choose a free port, which is read back into Port below.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var server = ServeOneMail(listener);
                var obj = new Email.SendMailObj
                {
                    From = "sender@example.com",
                    Subject = "Report",
                    Body = "Body text",
                    SmtpHost = "127.0.0.1",
                    Port = ((IPEndPoint)listener.LocalEndpoint).Port,
                };
                obj.To.Add("to@example.com");
                // The test still expects Succeed with this empty To entry in the list.
                obj.To.Add("");
                obj.CC.Add("cc@example.com");
                obj.Bcc.Add("bcc@example.com");
                obj.Attachments.Add(attachment);

                var ret = Email.SendMail(obj);

                Assert.True(ret.Succeed, ret.Message);
                // Waits at most 10 seconds for the server, so a dialogue that never finishes fails
                // this assertion instead of hanging the run.
                Assert.Same(server, await Task.WhenAny(server, Task.Delay(10000)));
                var dialogue = await server;
                Assert.Contains("MAIL FROM:<sender@example.com>", dialogue);
                Assert.Contains("RCPT TO:<to@example.com>", dialogue);
                Assert.Contains("RCPT TO:<cc@example.com>", dialogue);
                // Bcc gets an RCPT like the other recipients but must not appear as a header in
                // the message.
                Assert.Contains("RCPT TO:<bcc@example.com>", dialogue);
                Assert.DoesNotContain("Bcc:", dialogue);
                Assert.Contains("Subject: Report", dialogue);
                Assert.Contains("garberel-attach.txt", dialogue);
                Assert.Contains("aGVsbG8gYXR0YWNobWVudA==", dialogue);
                File.WriteAllText(attachment, "sent");
            }
            finally
            {
                listener.Stop();
            }
        }

        [Theory]
        [InlineData("not an address", null)]
        [InlineData("sender@example.com", "/nonexistent/garberel-missing.txt")]
        public void SendMail_BadFromOrMissingAttachment_Fails(string from, string attachment)
        {
            // Both cases must fail; for the missing attachment the message must also name the
            // file.
            var obj = new Email.SendMailObj { From = from, SmtpHost = "127.0.0.1", Port = 1 };
            obj.To.Add("to@example.com");
            if (attachment != null)
            {
                obj.Attachments.Add(attachment);
            }

            var ret = Email.SendMail(obj);

            Assert.False(ret.Succeed);
            if (attachment != null)
            {
                Assert.Contains("garberel-missing.txt", ret.Message);
            }
        }
    }
}
