/*
 * Sends one email over SMTP, using a settings object that holds the message fields, the recipient
 * lists, the attachment paths and the server settings together. SendMail builds a MailMessage from
 * SendMailObj and adds each non-empty recipient and attachment path. It then sets up an SmtpClient
 * from the same object, sends the message synchronously, and reports the result as a
 * BaseReturnModel instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;

namespace GarbeRel
{
    public class Email
    {
        /// <summary>
        /// Holds everything one send needs. The constructor sets High priority, a plain-text body
        /// and empty lists, so callers only fill in what they use.
        /// </summary>
        public class SendMailObj
        {
            public SendMailObj()
            {
                Priority = MailPriority.High;
                IsBodyHtml = false;
                To = new List<string>();
                CC = new List<string>();
                Bcc = new List<string>();
                Attachments = new List<string>();
            }

            public string From { get; set; }
            public MailPriority Priority { get; set; }
            public bool IsBodyHtml { get; set; }
            public string Subject { get; set; }
            public string Body { get; set; }
            public bool UseDefaultCredentials { get; set; }
            public List<string> To { get; set; }
            public List<string> CC { get; set; }
            public List<string> Bcc { get; set; }
            public List<string> Attachments { get; set; }

            public string SmtpHost { get; set; }
            public string Username { get; set; }
            public string Password { get; set; }
            public int Port { get; set; }

            public bool isUseSsl { get; set; } 
        }

        /// <summary>
        /// Every exception, from a malformed address to a failed connection, is caught and returned
        /// as a failure. Its message is the exception message followed by its stack trace. Success
        /// carries an empty message.
        /// </summary>
        public static BaseReturnModel SendMail(SendMailObj obj)
        {
            try
            {
                // The sender is parsed here, so a null or malformed From fails before any
                // recipient is added.
                using (MailMessage message = new MailMessage()
                {
                    From = new MailAddress(obj.From),
                    Priority = obj.Priority,
                    IsBodyHtml = obj.IsBodyHtml,
                    Subject = obj.Subject,
                    Body = obj.Body,
                })
                // Mono's MailMessage.Dispose leaves the attachments' files open, so they are disposed too.
                using (message.Attachments)
                {
                    // Null or empty entries in each list are skipped rather than treated as
                    // errors. A malformed non-empty address throws and ends the whole send.
                    foreach (var to in obj.To)
                    {
                        if (string.IsNullOrEmpty(to)) continue;
                        message.To.Add(new MailAddress(to));
                    }

                    foreach (var cc in obj.CC)
                    {
                        if (string.IsNullOrEmpty(cc)) continue;
                        message.CC.Add(new MailAddress(cc));
                    }

                    foreach (var bcc in obj.Bcc)
                    {
                        if (string.IsNullOrEmpty(bcc)) continue;
                        message.Bcc.Add(new MailAddress(bcc));
                    }

                    // Each entry is handed to Attachment as a file path, not as content, and empty
                    // paths are skipped like empty addresses.
                    foreach (var attach in obj.Attachments)
                    {
                        if (string.IsNullOrEmpty(attach)) continue;
                        message.Attachments.Add(new Attachment(attach));
                    }

                    using (SmtpClient client = new SmtpClient(obj.SmtpHost))
                    {
                        client.UseDefaultCredentials = obj.UseDefaultCredentials;
                        // Credentials are set unless UseDefaultCredentials is true with no user name
                        // and password, which would replace the default credentials with empty ones.
                        if (obj.UseDefaultCredentials == false || string.IsNullOrEmpty(obj.Username) == false || string.IsNullOrEmpty(obj.Password) == false)
                        {
                            client.Credentials = new NetworkCredential(obj.Username, obj.Password);
                        }
                        client.DeliveryMethod = SmtpDeliveryMethod.Network;
                        client.EnableSsl = obj.isUseSsl;
                        // The port is only overridden when it is positive, so 0 or a negative
                        // value keeps the client's default port.
                        if (obj.Port > 0)
                        {
                            client.Port = obj.Port;
                        }
                        // Send blocks until the server accepts or rejects the message. The using
                        // blocks then dispose the client, the message and its attachments.
                        client.Send(message);
                    }
                }

                return new BaseReturnModel(true, string.Empty);
            }
            catch (Exception ex)
            {
                return new BaseReturnModel(false, ex.Message + " " + ex.StackTrace);
            }
        }
    }
}
