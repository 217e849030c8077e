/*
 * Sends an email over SMTP with optional file attachments and reports success as true and any
 * failure as false instead of throwing. The seven-argument overload derives the SMTP host from the
 * sender's domain and passes it to the eight-argument one. That one builds the message, signs in
 * with the given user name and password, and sends it. Attachments are disposed after every
 * attempt.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Net.Mime;

namespace MailOrg
{
    public class Mail
    {
        public static bool SendMail(string host, string userName, string password, string from, string[] to, string subject, string body, string[] files)
        {
            MailMessage mm = null;

            try
            {
                // An empty user name returns before any message is built, so the finally block
                // finds mm null and has nothing to dispose.
                if (string.IsNullOrEmpty(userName))
                    return false;

                mm = new MailMessage();

                // Pass correct From and To Email ID from here
                mm.From = new MailAddress(from);

                foreach (string address in to)
                {
                    // Null, empty or "@"-less entries are skipped silently, while a null to array
                    // throws and ends as false through the catch.
                    if (!string.IsNullOrEmpty(address) && address.Contains("@"))
                        mm.To.Add(address);
                }

                mm.Subject = subject;

                mm.Body = body;

                if (files != null)
                {
                    foreach (string filePath in files)
                    {
                        // A missing or unreadable file throws here, so one bad path fails the
                        // whole send.
                        Attachment at = new Attachment(filePath);
                        ContentDisposition contentDisposition = at.ContentDisposition;
                        contentDisposition.CreationDate = File.GetCreationTime(filePath);
                        contentDisposition.ModificationDate = File.GetLastWriteTime(filePath);
                        contentDisposition.ReadDate = File.GetLastAccessTime(filePath);

                        mm.Attachments.Add(at);
                    }
                }

                // Pass your Hosting Provider SMTP server here
                SmtpClient client = new SmtpClient(host);

                client.UseDefaultCredentials = false;
                client.Credentials = new NetworkCredential(userName, password);
                // The match ignores case, so "smtp.Gmail.com" also enables SSL, and every other
                // host sends without it.
                if (host.ToLower().Contains("gmail"))
                {
                    // Enable ssl for gmail
                    client.EnableSsl = true;
                }

                // Send the Email
                client.Send(mm);

                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                // This runs on success and failure alike and releases the attachments' file
                // handles.
                if (mm != null)
                {
                    foreach (Attachment attach in mm.Attachments)
                        attach.Dispose();
                }
            }
        }
        public static bool SendMail(string userName, string password, string from, string[] to, string subject, string body, string[] files)
        {
            if (from == null || from == "")
                return false;
            string[] parts = from.Split('@');
            if (parts.Length < 2)
                return false;
            string host = "smtp." + parts[1];
            return SendMail(host, userName, password, from, to, subject, body, files);
        }
    }
}
