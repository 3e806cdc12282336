/*
 * Runs Main with different switches and checks what it prints. Help and unknown switches stop the
 * run before any work, switches match in any case, and the version check compares version.txt with
 * the running version. Scraping logs each game that is switched on and leaves the temp folder as
 * it found it.
 */
using System.IO;
using Xunit;

namespace NationalLotteryScraper.Tests
{
    public class MainClassTests
    {
        [Theory]
        [InlineData("--help")]
        [InlineData("-?")]
        public void HelpPrintsTheUsageAndDoesNothingElse(string helpSwitch)
        {
            // version.txt is served with the current version, so a missing version check in the
            // output is due to the help switch alone.
            Harness.ServeSite(new VersionCheck().Version);

            // --nolotto comes before the help switch, so help must win even after a valid switch.
            string output = Harness.Run("--nolotto", helpSwitch);

            Assert.Contains("Usage:", output);
            Assert.Contains("  --nopowerball    Do not download the PowerBall file", output);
            Assert.Contains("\t" + Harness.MainFolder, output);
            Assert.DoesNotContain("Checking versions", output);
        }

        [Fact]
        public void AnUnknownSwitchIsReportedAndNothingIsDone()
        {
            Harness.ServeSite(new VersionCheck().Version);

            // Only the --no forms exist, so a bare game name is unrecognised and stops the run.
            string output = Harness.Run("--nolotto", "--lotto");

            Assert.Contains("Unrecognised argument: --lotto", output);
            Assert.DoesNotContain("Checking versions", output);
            Assert.DoesNotContain("Downloading", output);
        }

        [Fact]
        public void SwitchesMatchIgnoringCaseAndAllGamesOffIsNothingToDo()
        {
            string output = Harness.Run("--NoVersionCheck", "--NOLOTTO", "--NoLottoPlus", "--noPowerBall");

            Assert.DoesNotContain("Unrecognised argument", output);
            Assert.DoesNotContain("Checking versions", output);
            Assert.Contains("Nothing to do!", output);
        }

        [Theory]
        [InlineData(true, "You are running the latest version!")]
        [InlineData(false, "Please download the latest version")]
        [InlineData(null, "(404) Not Found")]
        public void VersionCheckComparesTheDownloadedVersion(bool? current, string expected)
        {
            string version = new VersionCheck().Version;
            // true serves the running version, false serves it with ".1" appended, and null serves
            // no version.txt, so the request gets the harness's 404. In every case the run carries
            // on to Nothing to do!
            Harness.ServeSite(current == null ? null : current.Value ? version : version + ".1");

            string output = Harness.Run("--nolotto", "--nolottoplus", "--nopowerball");

            Assert.Contains("Downloading http://updates.example/version.txt...", output);
            Assert.Contains(expected, output);
            Assert.Contains("Nothing to do!", output);
            Assert.DoesNotContain("Something has gone wrong", output);
        }

        [Fact]
        public void ScrapingLogsTheBallsAndDivisionsOfEachGameSwitchedOn()
        {
            Harness.ServeSite(null);
            string tempFolder = Path.Combine(Harness.MainFolder, "temp");
            // Listed before the run and compared after it, so any page the run downloads into temp
            // must be removed again.
            string[] tempFiles = Directory.GetFiles(tempFolder);

            string output = Harness.Run("--noversioncheck", "--nosendemail", "--nolottoplus");

            Assert.Contains("Lotto URL:\r\n  " + Harness.LottoUrl, output);
            Assert.Contains(" 3 11 19 27 35 43 (Bonus 49)", output);
            // The log groups thousands with a space: division 7 has 6 * 2500 = 15 000 winners.
            Assert.Contains("Division 7 winners:  15 000", output);
            Assert.Contains("Payout per Winner: " + 200000.5f.ToString("c"), output);
            Assert.Contains("Not processing Lotto Plus", output);
            Assert.DoesNotContain("2 8 14 20 26 32", output);
            // The log labels PowerBall's last ball as Bonus, where the mail shows it as PowerBall.
            Assert.Contains(" 5 10 15 20 25 (Bonus 9)", output);
            Assert.Contains("Division 8 winners:  24 500", output);
            // Division 8 pays (9 - 8) hundred thousand and a half, which is 100,000.50.
            Assert.Contains("Payout per Winner: " + 100000.5f.ToString("c"), output);
            Assert.Contains("Not sending e-mail", output);
            Assert.DoesNotContain("Something has gone wrong", output);
            Assert.Equal(tempFiles, Directory.GetFiles(tempFolder));
        }
    }
}
