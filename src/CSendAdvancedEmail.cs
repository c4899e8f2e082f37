/*
 * Sends one HTML email over SMTP. It sets up an SmtpClient from the server, port, SSL, timeout and
 * credential arguments, then loads an HTML template file and puts the body content into its
 * marker. It then sets the priority, adds CC recipients and an optional attachment, and sends
 * synchronously. The string parameters are marshalled as wide strings for unmanaged callers, and
 * no exception is caught here, so a missing template, a malformed address or an SMTP error reaches
 * the caller.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Net.Mail;
using System.Runtime.InteropServices;
using System.IO;


namespace SendAdvancedEmail
{
    public class CSendAdvancedEmail
    {
        /// <summary>
        /// Advanced Email Sent 
        /// </summary>
        public static void SendAdvancedEmail(
            [MarshalAs(UnmanagedType.LPWStr)] String MailFrom, [MarshalAs(UnmanagedType.LPWStr)] String MailFromName, [MarshalAs(UnmanagedType.LPWStr)] String MailTo, 
            [MarshalAs(UnmanagedType.LPWStr)] String MailCCArray, [MarshalAs(UnmanagedType.LPWStr)] String MailSubject, 
            [MarshalAs(UnmanagedType.LPWStr)] String MailBodyContent, [MarshalAs(UnmanagedType.LPWStr)] String MailBodyTemplate, 
            [MarshalAs(UnmanagedType.LPWStr)] String MailPriority,
            [MarshalAs(UnmanagedType.LPWStr)] String MailAttachmentPath, [MarshalAs(UnmanagedType.LPWStr)] String MailAttachmentName,
            [MarshalAs(UnmanagedType.LPWStr)] String SMTPServer, int SMTPPort, bool SMTPEnableSSL, 
            int SMTPTimeout, [MarshalAs(UnmanagedType.LPWStr)] String SMTPUsername, [MarshalAs(UnmanagedType.LPWStr)] String SMTPPassword)
        {
            using SmtpClient SmtpServer = new SmtpClient();
            // SmtpClient.Timeout is in milliseconds.
            SmtpServer.Port = SMTPPort;
            SmtpServer.Host = SMTPServer;
            SmtpServer.EnableSsl = SMTPEnableSSL;
            SmtpServer.Timeout = SMTPTimeout;
            SmtpServer.DeliveryMethod = SmtpDeliveryMethod.Network;
            // Setting this to false clears Credentials, so the credential assignment must come
            // after it.
            SmtpServer.UseDefaultCredentials = false;
            SmtpServer.Credentials = new NetworkCredential(SMTPUsername, SMTPPassword);

            using MailMessage message = new MailMessage(MailFrom, MailTo);
            // The constructor needs a sender to build the message, so From is replaced here only
            // to add the display name.
            message.From = new MailAddress(MailFrom, MailFromName);
            message.Subject = MailSubject;

            using StreamReader reader = new StreamReader(MailBodyTemplate);
            // MailBodyTemplate is a file path, and the whole file becomes the body.
            string ReadBodyFromHtml = reader.ReadToEnd();
            string Body = "";

            /*Read Html Body Templage*/
            Body = ReadBodyFromHtml;
            /*Replace Content in templage*/
            Body = Body.Replace("<%MailBodyContent%>", MailBodyContent);
            /*Add Body to Mail*/

            message.Body = Body;
            message.IsBodyHtml = true;

            string[] SplitMailCC;
            string ARRMailCC;
            MailAddress ToMailCC;
            // Matching is case-sensitive, so "high" or an empty string falls to Normal.
            switch (MailPriority)
            {
                case "Low":
                    message.Priority = System.Net.Mail.MailPriority.Low;
                    break;
                case "Normal":
                    message.Priority = System.Net.Mail.MailPriority.Normal;
                    break;
                case "High":
                    message.Priority = System.Net.Mail.MailPriority.High;
                    break;
                default:
                    message.Priority = System.Net.Mail.MailPriority.Normal;
                    break;
            }

            message.BodyEncoding = Encoding.UTF8;
            // This asks the server for a delivery status notice only when delivery fails.
            message.DeliveryNotificationOptions = DeliveryNotificationOptions.OnFailure;

            /*CC Mail List*/
            if (MailCCArray != "")
            {
                SplitMailCC = MailCCArray.Split(new char[] { ';' });
                for (int index = 0; index < SplitMailCC.Length; index++)
                {
                    ARRMailCC = SplitMailCC[index];
                    ToMailCC = new MailAddress(ARRMailCC);
                    message.CC.Add(ToMailCC);
                }
            }

            if (MailAttachmentPath != null)
            {
                Attachment attachment = new Attachment(MailAttachmentPath);
                // Name sets the file name the recipient sees, not the path that is read.
                attachment.Name = MailAttachmentName;
                message.Attachments.Add(attachment);
            }
            // Send blocks until the server accepts the message or the timeout expires; then the
            // using declarations dispose the message, reader and client.
            SmtpServer.Send(message);
        }
    }
}
