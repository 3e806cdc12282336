/*
 * Runs the program's Main against the pages served by Harness and an SmtpListener on a loopback
 * port, then checks who is mailed and what each message holds. Before each test the constructor
 * writes EmailSettings.xml into the program's main folder, pointing at that listener and listing
 * three subscribers. Dispose afterwards removes the file and stops the listener. A second class
 * checks that default settings survive a save and a load, and that a missing folder or file
 * throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace NationalLotteryScraper.Tests
{
    public class EmailTests : IDisposable
    {
        readonly SmtpListener _smtp = new SmtpListener();
        readonly string _settingsFileName = Path.Combine(Harness.MainFolder, "EmailSettings.xml");

        public EmailTests()
        {
            Harness.ServeSite(null);
            new EmailSettings
            {
                // Three subscribers: one for Lotto and PowerBall, one admin for Lotto Plus only,
                // and one with no game switched on, who should get no mail.
                SmtpServer = "127.0.0.1",
                SmtpServerPort = _smtp.Port,
                EmailAddresses = new List<EmailAddress>
                {
                    new EmailAddress { DisplayName = "Lotto Fan", Address = "lotto@example.com", SendLotto = true, SendPowerBall = true },
                    new EmailAddress { DisplayName = "Admin", Address = "admin@example.com", SendLottoPlus = true, IsAdmin = true },
                    new EmailAddress { DisplayName = "Nobody", Address = "nobody@example.com" },
                },
            }.SaveToFile(_settingsFileName);
        }

        public void Dispose()
        {
            // File.Delete does not throw on a missing file, so this still works after the test
            // that deletes the settings itself.
            File.Delete(_settingsFileName);
            _smtp.Dispose();
        }

        [Fact]
        public void EachSubscriberGetsOnlyTheirGames()
        {
            string output = Harness.Run("--noversioncheck");

            Assert.DoesNotContain("Something", output);
            // Messages arrive in subscriber order, and the subscriber with no games does not
            // appear.
            Assert.Equal(new[] { "lotto@example.com", "admin@example.com" }, _smtp.Messages.Select(message => message.To));
            string lottoFan = _smtp.Messages[0].Text;
            Assert.Contains("Subject: Your results from the Lotto/PowerBall draws\r\n", lottoFan);
            Assert.Contains("  Balls: 3 11 19 27 35 43 (Bonus 49)\r\n", lottoFan);
            Assert.Contains("  Balls: 5 10 15 20 25 (PowerBall 9)\r\n", lottoFan);
            // Division n has (n - 1) * step winners and a payout of (9 - n) hundred thousand and a
            // half. Lotto's step of 2500 gives 6 * 2500 = 15000 winners and 200,000.50 for
            // division 7, formatted here in the current culture's currency.
            Assert.Contains("    Division 7 winners: 15000\r\n    Payout per winner: " + 200000.5f.ToString("c") + "\r\n", lottoFan);
            // PowerBall's step is 3500, so division 8 has 7 * 3500 = 24500 winners.
            Assert.Contains("    Division 8 winners: 24500\r\n", lottoFan);
            Assert.DoesNotContain("Balls: 2 8 14", lottoFan);
            Assert.DoesNotContain("Admin Log", lottoFan);
            string admin = _smtp.Messages[1].Text;
            Assert.Contains("Subject: Your results from the Lotto Plus draw\r\n", admin);
            Assert.Contains("  Balls: 2 8 14 20 26 32 (Bonus 38)\r\n", admin);
            // Lotto Plus is served with a step of 1500, so division 7 has 6 * 1500 = 9000 winners.
            Assert.Contains("    Division 7 winners: 9000\r\n", admin);
            Assert.DoesNotContain("Balls: 3 11", admin);
            // Only the admin gets the log, and it covers PowerBall even though that game is not in
            // the admin's mail.
            Assert.Contains("Admin Log", admin);
            Assert.Contains("Processing PowerBall", admin);
        }

        [Fact]
        public void ALastBallEqualToAnEarlierBallIsStillLabelled()
        {
            // The bonus ball 11 repeats the second ball, and the PowerBall 10 repeats the second
            // ball; both must still be printed with their label.
            Harness.Pages[Harness.LottoUrl] = Harness.LottoPage("3 11 19 27 35 43 11", 7, 2500);
            Harness.Pages[Harness.PowerBallUrl] = Harness.PowerBallPage("5 10 15 20 25", "10", 8);

            string output = Harness.Run("--noversioncheck", "--nolottoplus");

            Assert.Contains(" 3 11 19 27 35 43 (Bonus 11)", output);
            Assert.Contains("  Balls: 3 11 19 27 35 43 (Bonus 11)\r\n", _smtp.Messages[0].Text);
            Assert.Contains("  Balls: 5 10 15 20 25 (PowerBall 10)\r\n", _smtp.Messages[0].Text);
        }

        [Fact]
        public void FakeMailOnlyPrintsWhoWouldGetTheMail()
        {
            string output = Harness.Run("--noversioncheck", "--fakemail");

            Assert.Contains("[fakeMail] Would send e-mail to lotto@example.com (Lotto Fan)", output);
            Assert.Contains("[fakeMail] Would send e-mail to admin@example.com (Admin)", output);
            Assert.DoesNotContain("nobody@example.com", output);
            Assert.Empty(_smtp.Messages);
        }

        [Fact]
        public void WithoutASettingsFileNoMailIsSent()
        {
            File.Delete(_settingsFileName);

            string output = Harness.Run("--noversioncheck", "--nolottoplus", "--nopowerball");

            Assert.Contains("EmailSettings.xml not found", output);
            Assert.DoesNotContain("Something has gone wrong", output);
            Assert.Empty(_smtp.Messages);
        }

        [Fact]
        public void AMalformedSettingsFileIsReportedAndNoMailIsSent()
        {
            // Dropping the '>' of the closing SmtpServer tag makes the XML unparseable.
            File.WriteAllText(_settingsFileName, File.ReadAllText(_settingsFileName).Replace("</SmtpServer>", "</SmtpServer"));

            string output = Harness.Run("--noversioncheck", "--nolottoplus", "--nopowerball");

            Assert.Contains("Error loading EmailSettings.xml:", output);
            Assert.DoesNotContain("Something has gone wrong", output);
            Assert.Empty(_smtp.Messages);
        }
    }

    public class EmailSettingsTests
    {
        [Fact]
        public void DefaultSettingsAreWrittenAndReadBack()
        {
            string fileName = Path.Combine(Harness.MainFolder, "DefaultSettings.xml");
            // Writes four addresses whose game flags switch on one step at a time, from address0
            // with only Lotto to address3 with every game and admin.
            EmailSettings.CreateDefaultSettings(fileName);

            EmailSettings settings = EmailSettings.LoadFromFile(fileName);
            // Deleted before the assertions, so a failing one leaves no file behind.
            File.Delete(fileName);

            Assert.Equal(new[] { "address0@test.com", "address1@test.com", "address2@test.com", "address3@test.com" }, settings.EmailAddresses.Select(address => address.Address));
            Assert.Equal(new[] { true, true, true, true }, settings.EmailAddresses.Select(address => address.SendLotto));
            Assert.Equal(new[] { false, true, true, true }, settings.EmailAddresses.Select(address => address.SendLottoPlus));
            Assert.Equal(new[] { false, false, true, true }, settings.EmailAddresses.Select(address => address.SendPowerBall));
            Assert.Equal(new[] { false, false, false, true }, settings.EmailAddresses.Select(address => address.IsAdmin));
            Assert.Equal("results-noreply@mailer.example", settings.FromAddress);
            Assert.Equal("National Lottery Scraper", settings.FromDisplayName);
            Assert.Equal("yourunsubscribeaddress@domain.com", settings.UnsubscribeAddress);
        }

        [Fact]
        public void SettingsNeedAnExistingFolderAndFile()
        {
            string missing = Path.Combine(Harness.MainFolder, "missing");

            // Saving into a folder that does not exist throws DirectoryNotFoundException, but
            // loading from it throws FileNotFoundException.
            Assert.Throws<DirectoryNotFoundException>(() => new EmailSettings().SaveToFile(Path.Combine(missing, "EmailSettings.xml")));
            Assert.Throws<FileNotFoundException>(() => EmailSettings.LoadFromFile(Path.Combine(missing, "EmailSettings.xml")));
        }
    }
}
