/*
 * Tests Crypt's mail sending against a local SMTP server, its age calculation, its connectivity
 * check and its grouping of activity text by device. The mail test starts a throwaway SMTP
 * listener and writes a temporary attachment. It then sends once to the running port and once to a
 * port with nothing listening. It polls Crypt's flags for up to ten seconds instead of checking
 * them straight after SendMail. Each test builds its inputs in the fixed-slot string arrays the
 * program's handlers use.
 */
using System;
using System.IO;
using System.Threading;
using Xunit;

namespace WpfOrderAgent.Tests
{
    public class CryptTests
    {
        [Fact]
        public void SendMail_delivers_the_message_with_its_attachment_and_sets_MailWasSend()
        {
            // The using block stops the SMTP process and deletes its folder even when an assertion
            // fails.
            using (var server = LocalServer.Smtp())
            {
                // The Mailbox handler writes into a Maildir, whose three folders must exist.
                foreach (string sub in new[] { "tmp", "new", "cur" }) Directory.CreateDirectory(Path.Combine(server.Folder, sub));
                var crypt = new Crypt();
                // A GUID keeps repeated runs from sharing the file; its name is later searched for
                // in the stored message.
                string attachment = Path.Combine(Path.GetTempPath(), "Export_" + Guid.NewGuid().ToString("N") + ".doc");
                File.WriteAllText(attachment, "Arbeitsauftrag");
                try
                {
                    // As get_MailAbsender returns it: [1] host, [2] name, [3] address, [4] password, [5] port, [6] SSL.
                    string[] sender = new string[99];
                    sender[1] = "127.0.0.1";
                    sender[2] = "Monteur";
                    sender[3] = "monteur@example.org";
                    // [4] is the encrypted password; the local server asks for no login, so any
                    // text does here.
                    sender[4] = "x";
                    // Port 2525 is the one LocalServer.Smtp listens on; the failing send later
                    // changes only this slot.
                    sender[5] = "2525";
                    // SSL stays off to match the plain listener that LocalServer.Smtp starts.
                    sender[6] = "false";
                    // Only slot 0 of the recipient and attachment arrays is filled here.
                    string[] to = new string[10];
                    to[0] = "zentrale@example.org";
                    string[] files = new string[10];
                    files[0] = attachment;

                    crypt.SendMail(to, sender, "Auftrag Muster GmbH", "Tätigkeiten", 0, files);
                    // Polls every 100 ms for at most 100 rounds, about ten seconds, and stops as
                    // soon as MailWasSend turns true.
                    for (int i = 0; i < 100 && !crypt.MailWasSend; i++) Thread.Sleep(100);

                    Assert.True(crypt.MailWasSend);
                    // The Mailbox handler stores each message as a file in the Maildir, so exactly
                    // one file under the folder means exactly one delivered message.
                    string[] stored = Directory.GetFiles(server.Folder, "*", SearchOption.AllDirectories);
                    Assert.Single(stored);
                    string message = File.ReadAllText(stored[0]);
                    Assert.Contains("Auftrag Muster GmbH", message);
                    // Finding the attachment's file name in the raw message shows the file went
                    // along, not just the subject.
                    Assert.Contains(Path.GetFileName(attachment), message);

                    // A send that fails (no server on that port) does not count as sent.
                    sender[5] = "2526";
                    // This reuses the same Crypt instance, so MailWasSend going back to false
                    // shows the flag follows the latest send rather than any earlier one.
                    crypt.SendMail(to, sender, "Auftrag Muster GmbH", "Tätigkeiten", 0, files);
                    // The loop waits on is_client_SendCompleted, because after a failure
                    // MailWasSend stays false and would never end the loop early.
                    for (int i = 0; i < 100 && !crypt.is_client_SendCompleted; i++) Thread.Sleep(100);
                    Assert.True(crypt.is_client_SendCompleted);
                    Assert.False(crypt.MailWasSend);
                }
                finally
                {
                    // Runs even when an assertion fails, so the temporary attachment is not left
                    // behind.
                    File.Delete(attachment);
                }
            }
        }

        [Fact]
        public void Age_counts_full_years_also_for_a_birthday_on_29_February()
        {
            // The current year keeps the expected ages right whenever the test runs.
            int year = DateTime.Today.Year;
            // Someone born on 1 January has had their birthday by any day of the year, so the age
            // is exactly 30.
            Assert.Equal("30", new Crypt().Age("01.01." + (year - 30)));
            // For a 29 February birthday, the year counts as complete only after 28 February. In
            // year Y the expectation is Y - 2001 up to 28 February and Y - 2000 from 1 March on.
            Assert.Equal((DateTime.Today > new DateTime(year, 2, 28) ? year - 2000 : year - 2001).ToString(), new Crypt().Age("29.02.2000"));
        }

        [Fact]
        public void CheckInternet_is_true_for_the_configured_local_host()
        {
            // Depends on the environment: the assertion holds only if the host that CheckInternet
            // probes answers.
            Assert.True(new Crypt().CheckInternet());
        }

        [Fact]
        public void ConvertTätigkeitToString_groups_the_activities_under_their_device()
        {
            // Cache layout: slot i the activity number, i+1000 device id, i+2000 device name,
            // i+3000 the text as WPFRichToText returns it.
            string[] cache = new string[9999];
            // Two devices with two activities each, listed device by device, so the output has one
            // block per device.
            string[][] entries =
            {
                new[] { "7", "Heizung", "Brenner gereinigt\r\n" },
                new[] { "7", "Heizung", "Filter getauscht\r\n" },
                new[] { "9", "Pumpe", "Dichtung erneuert\r\n" },
                new[] { "9", "Pumpe", "Probelauf\r\n" },
            };
            for (int i = 0; i < entries.Length; i++)
            {
                // Slot i holds the activity number, and the other fields sit 1000 slots apart, so
                // each block holds at most 1000 activities.
                cache[i] = i.ToString();
                cache[i + 1000] = entries[i][0];
                cache[i + 2000] = entries[i][1];
                cache[i + 3000] = entries[i][2];
            }

            // Each device name stands on its own line, each activity follows with a leading '-',
            // and the CRLF ending each text becomes one newline. An empty line separates the
            // device blocks.
            Assert.Equal("Heizung\n-Brenner gereinigt\n-Filter getauscht\n\nPumpe\n-Dichtung erneuert\n-Probelauf\n",
                new Crypt().ConvertTätigkeitToString(cache));
        }
    }
}
