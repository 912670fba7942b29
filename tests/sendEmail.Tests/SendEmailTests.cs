/*
 * Runs the built sendEmail program as a separate mono process inside a fresh temporary folder,
 * after seeding a SQLite database there with the sqlite3 tool, and checks three results: what the
 * program prints, what a netDumbster SMTP server on port 25 received, and the sent column
 * afterwards. The database has to be seeded before the program starts, because the program reads
 * it once per run.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using MimeKit;
using netDumbster.smtp;
using Xunit;

namespace sendEmail.Tests
{
    public class SendEmailTests
    {
        /// <summary>
        /// Goes up five directories from the test output folder; both the schema script and the
        /// built executable are found under this path.
        /// </summary>
        private static readonly string Project = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../src/ZalmeRa/sendEmail/");
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts in its own empty folder
        /// with no database file.
        /// </summary>
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        private string Run(string file, string arguments)
        {
            using (Process process = Process.Start(new ProcessStartInfo(file, arguments) { WorkingDirectory = folder, UseShellExecute = false, RedirectStandardOutput = true }))
                return process.StandardOutput.ReadToEnd();
        }

        private string SendEmail(string rows)
        {
            // The -init script creates the table before the INSERT runs, in the same relative
            // database file that the later SELECT queries read.
            Run("sqlite3", "-init " + Project + "tbl_sendemail.sql dbPribeRen.mdb \"INSERT INTO tbl_sendemail VALUES " + rows + "\"");
            return Run("mono", Project + "bin/Debug/net48/sendEmail.exe");
        }

        [Fact]
        public void SendsEachUnsentRowToItsToAndCcAndMarksEveryRowSent()
        {
            using (SimpleSmtpServer server = SimpleSmtpServer.Start(25))
            {
                // Row 3 is already marked sent, so it prints no line. Row 1's To value is printed
                // exactly as stored, trailing semicolon included.
                Assert.Equal("Send email msg : The msg has been sent to b@x.test;c@x.test; , d@x.test !!!\n\nSend email msg : The msg has been sent to f@x.test ,  !!!\n\n",
                    SendEmail("(1, 'a@x.test', 'b@x.test;c@x.test;', 'd@x.test', 'Grüße', 'Čaj €5', '0'), (2, 'e@x.test', 'f@x.test', '', 'Two', 'Two', '0'), (3, 'g@x.test', 'h@x.test', '', 'Old', 'Old', '1')"));
                SmtpMessage[] received = server.ReceivedEmail.OrderBy(message => message.FromAddress.ToString()).ToArray();
                // netDumbster keeps envelope recipients private.
                FieldInfo raw = typeof(SmtpMessage).GetField("rawSmtpMessage", BindingFlags.NonPublic | BindingFlags.Instance);
                // Ordering by sender puts a@ before e@, giving b, c and d for row 1, then f for
                // row 2. The empty piece after the trailing ';' and row 2's empty Cc add no
                // recipient.
                Assert.Equal(new[] { "b@x.test", "c@x.test", "d@x.test", "f@x.test" }, received.SelectMany(message => ((RawSmtpMessage)raw.GetValue(message)).Recipients.Select(address => address.ToString())));
                MimeMessage first = MimeMessage.Load(new MemoryStream(Encoding.UTF8.GetBytes(received[0].Data)));
                Assert.Equal("a@x.test b@x.test, c@x.test d@x.test Grüße Čaj €5", string.Join(" ", first.From, first.To, first.Cc, first.Subject, first.TextBody));
                Assert.Equal("1\n1\n1\n", Run("sqlite3", "dbPribeRen.mdb \"SELECT sent FROM tbl_sendemail\""));
            }
        }

        [Fact]
        public void PrintsTheErrorTextWhenNoServerListens()
        {
            // Nothing listens on port 25 in this test, so only the error text is printed and the
            // row keeps sent at 0.
            Assert.Equal("Send email msg : Connection refused\n\n", SendEmail("(1, 'a@x.test', 'b@x.test', '', 'S', 'B', '0')"));
            Assert.Equal("0\n", Run("sqlite3", "dbPribeRen.mdb \"SELECT sent FROM tbl_sendemail\""));
        }
    }
}
