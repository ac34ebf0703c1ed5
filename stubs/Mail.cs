// Small working replacement for the asset-store mail library UT: not the library. A message is built
// fluently and sent through System.Net.Mail.
using System;
using System.Net;
using System.Net.Mail;

namespace UT
{
    public class MailMessage : IDisposable
    {
        internal readonly System.Net.Mail.MailMessage message = new System.Net.Mail.MailMessage();

        public MailMessage AddTo(string address)
        {
            message.To.Add(address);
            return this;
        }

        public MailMessage SetSubject(string subject)
        {
            message.Subject = subject;
            return this;
        }

        public MailMessage SetBody(string body)
        {
            message.Body = body;
            return this;
        }

        public MailMessage SetBodyHtml(bool isHtml)
        {
            message.IsBodyHtml = isHtml;
            return this;
        }

        public MailMessage AddAttachment(string path)
        {
            message.Attachments.Add(new Attachment(path));
            return this;
        }

        public void Dispose()
        {
            message.Dispose();
        }
    }

    public static class Mail
    {
        /// <summary>
        /// Sends from the login's address through the given SMTP server, then calls back with the error, if any.
        /// </summary>
        public static void Send(MailMessage mail, string login, string password, string smtpServer, bool enableSsl, Action<Exception> onDone)
        {
            Exception error = null;
            try
            {
                mail.message.From = new MailAddress(login);
                using (SmtpClient client = new SmtpClient(smtpServer) { EnableSsl = enableSsl, Credentials = new NetworkCredential(login, password) })
                {
                    client.Send(mail.message);
                }
            }
            catch (Exception e)
            {
                error = e;
                UnityEngine.Debug.LogError("Mail not sent: " + e.Message);
            }
            onDone?.Invoke(error);
        }
    }
}
