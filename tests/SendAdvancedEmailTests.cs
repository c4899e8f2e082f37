/*
 * Tests CSendAdvancedEmail.SendAdvancedEmail end to end against an in-process SMTP server
 * listening on loopback. Each test instance writes a temporary HTML template and a temporary
 * attachment file. The Send helper then sends one mail through the server and parses the single
 * captured message with MimeKit, so the tests can check headers, body and attachment. Dispose
 * stops the server and deletes both files.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using MimeKit;
using netDumbster.smtp;
using Xunit;

namespace SendAdvancedEmail
{
    public class SendAdvancedEmailTests : IDisposable
    {
        /// <summary>
        /// A random port lets several test instances run side by side, and xUnit builds a fresh
        /// instance, with its own server and files, for every test.
        /// </summary>
        private readonly SimpleSmtpServer server =
            Configuration.Configure().WithAddress(IPAddress.Loopback).WithRandomPort().Build();
        private readonly string template = Path.GetTempFileName();
        private readonly string file = Path.GetTempFileName();

        public SendAdvancedEmailTests()
        {
            // The send is expected to replace the <%MailBodyContent%> placeholder with the body
            // text, as SendsTheWholeMail checks.
            File.WriteAllText(template, "<html><body><p><%MailBodyContent%></p></body></html>");
            File.WriteAllText(file, "attached text");
        }

        public void Dispose()
        {
            server.Dispose();
            File.Delete(template);
            File.Delete(file);
        }

        private MimeMessage Send(string cc, string priority, string attachmentPath)
        {
            CSendAdvancedEmail.SendAdvancedEmail("from@example.com", "Sender Name", "to1@example.com,to2@example.com",
                cc, "Subject line", "Hello body", template, priority, attachmentPath, "report.txt",
                "127.0.0.1", server.Configuration.Port, false, 10000, "user", "secret");
            // Fails before parsing if zero or several messages arrived, so ReceivedEmail[0] is the
            // one just sent.
            Assert.Single(server.ReceivedEmail);
            return MimeMessage.Load(new MemoryStream(Encoding.UTF8.GetBytes(server.ReceivedEmail[0].Data)));
        }

        private static string PriorityHeaders(MimeMessage mail)
        {
            // string.Join writes a missing header as empty, so a mail with none of the three gives
            // ",,".
            return string.Join(",", mail.Headers["X-Priority"], mail.Headers["Priority"], mail.Headers["Importance"]);
        }

        [Fact]
        public void SendsTheWholeMail()
        {
            MimeMessage mail = Send("cc1@example.com;cc2@example.com", "High", file);
            // Throws while the template or the attachment is still open.
            File.Open(template, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
            File.Open(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();

            Assert.Equal("Subject line", mail.Subject);
            Assert.Equal("Sender Name", mail.From.Mailboxes.Single().Name);
            Assert.Equal(new[] { "to1@example.com", "to2@example.com" }, mail.To.Mailboxes.Select(m => m.Address));
            Assert.Equal(new[] { "cc1@example.com", "cc2@example.com" }, mail.Cc.Mailboxes.Select(m => m.Address));
            // "High" should set X-Priority 1, Priority urgent and Importance high.
            Assert.Equal("1,urgent,high", PriorityHeaders(mail));
            Assert.Equal("<html><body><p>Hello body</p></body></html>", mail.HtmlBody);
            MimePart attachment = mail.Attachments.OfType<MimePart>().Single();
            Assert.Equal("report.txt", attachment.FileName);
            StreamReader reader = new StreamReader(attachment.Content.Open());
            Assert.Equal("attached text", reader.ReadToEnd());
        }

        [Theory]
        [InlineData("Low", "5,non-urgent,low")]
        [InlineData("Normal", ",,")]
        [InlineData("high", ",,")]
        public void MatchesPriorityAsWritten(string priority, string headers)
        {
            Assert.Equal(headers, PriorityHeaders(Send("", priority, null)));
        }

        [Fact]
        public void EmptyCcAndNullAttachmentPathSendNeither()
        {
            MimeMessage mail = Send("", "Normal", null);

            // An empty cc string must leave out the Cc header entirely, not send an empty one.
            Assert.Null(mail.Headers["Cc"]);
            Assert.Empty(mail.Attachments);
        }

        [Fact]
        public void CcEntryThatIsNotAnAddressSendsNothing()
        {
            // A single malformed cc entry must throw FormatException before anything reaches the
            // server.
            Assert.Throws<FormatException>(() => Send("cat@example.com;not an address", "Normal", null));
            Assert.Empty(server.ReceivedEmail);
        }
    }
}
