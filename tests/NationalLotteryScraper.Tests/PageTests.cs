/*
 * Drives the page classes directly against pages served by Harness. It covers a home page without
 * the Lotto link and results pages with missing or unreadable balls, divisions, winners or
 * payouts. It also checks payouts in the millions read under a comma-decimal culture, and the
 * exceptions raised when a file is read before download or after deletion.
 */
using System;
using System.Globalization;
using System.IO;
using Xunit;

namespace NationalLotteryScraper.Tests
{
    public class PageTests
    {
        [Fact]
        public void AHomePageWithoutTheLottoLinkThrows()
        {
            Harness.ServeSite(null);
            // Keeps the Lotto Plus and PowerBall links but drops the type=1 Lotto link.
            Harness.Pages[MainPage.MainUrl] = "<a href=\"lotto_home/results.asp?type=2\">Lotto Plus</a> <a href=\"powerball_home/results.asp\">PowerBall</a>";
            var mainPage = new MainPage(MainPage.MainUrl);
            mainPage.Download();

            Assert.Throws<FormatException>(() => mainPage.PopulateGameFileUrls());
        }

        /// <summary>
        /// Cases: six balls, a non-numeric seventh ball, only six divisions, division 2's 2500
        /// winners written as 2,500, and division 2's payout replaced by text. An empty oldText
        /// leaves the page as built.
        /// </summary>
        [Theory]
        [InlineData("3 11 19 27 35 43", 7, "", "")]
        [InlineData("3 11 19 27 35 43 x", 7, "", "")]
        [InlineData("3 11 19 27 35 43 49", 6, "", "")]
        [InlineData("3 11 19 27 35 43 49", 7, ">2500<", ">2,500<")]
        [InlineData("3 11 19 27 35 43 49", 7, "R 700,000.50", "R n/a")]
        public void ALottoPageWithTooFewOrUnreadableNumbersThrows(string balls, int divisions, string oldText, string newText)
        {
            Harness.ServeSite(null);
            string page = Harness.LottoPage(balls, divisions, 2500);
            Harness.Pages[Harness.LottoUrl] = oldText == "" ? page : page.Replace(oldText, newText);
            var lotto = new LottoAndLottoPlus(Harness.LottoUrl, LottoAndLottoPlus.Type.Lotto);
            lotto.Download();

            // Both reads run inside the lambda, so either one may throw.
            Assert.Throws<FormatException>(() =>
            {
                lotto.PopulateBallNumbers();
                lotto.PopulateDivisionsAndWinners();
            });
        }

        /// <summary>
        /// Cases: four main balls, a non-numeric PowerBall, and only seven divisions.
        /// </summary>
        [Theory]
        [InlineData("5 10 15 20", "9", 8)]
        [InlineData("5 10 15 20 25", "x", 8)]
        [InlineData("5 10 15 20 25", "9", 7)]
        public void APowerBallPageWithTooFewOrUnreadableNumbersThrows(string balls, string powerBall, int divisions)
        {
            Harness.ServeSite(null);
            Harness.Pages[Harness.PowerBallUrl] = Harness.PowerBallPage(balls, powerBall, divisions);
            var powerBallPage = new PowerBall(Harness.PowerBallUrl);
            powerBallPage.Download();

            Assert.Throws<FormatException>(() =>
            {
                powerBallPage.PopulateBallNumbers();
                powerBallPage.PopulateDivisionsAndWinners();
            });
        }

        [Fact]
        public void APayoutInTheMillionsWithCentsIsReadExactlyInACommaDecimalCulture()
        {
            Harness.ServeSite(null);
            // R 800,000.50 is division 1's payout, (9 - 1) hundred thousand and a half. The
            // PowerBall page has no R prefix, so only the number is replaced there.
            Harness.Pages[Harness.LottoUrl] = Harness.LottoPage("3 11 19 27 35 43 49", 7, 2500).Replace("R 800,000.50", "R 11,482,305.20");
            Harness.Pages[Harness.PowerBallUrl] = Harness.PowerBallPage("5 10 15 20 25", "9", 8).Replace("800,000.50", "20,512,867.31");
            var lotto = new LottoAndLottoPlus(Harness.LottoUrl, LottoAndLottoPlus.Type.Lotto);
            var powerBall = new PowerBall(Harness.PowerBallUrl);
            var culture = CultureInfo.CurrentCulture;
            // de-DE uses a comma for decimals and a period for thousands, so the payouts must be
            // read independently of the current culture to match.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // Each page is read before the next download, which may get the same file name.
                lotto.Download();
                lotto.PopulateDivisionsAndWinners();
                powerBall.Download();
                powerBall.PopulateDivisionsAndWinners();
            }
            finally
            {
                // Restored in finally, so later tests run in the original culture.
                CultureInfo.CurrentCulture = culture;
            }

            // Division 1 is the first entry, and its cents must survive the parse.
            Assert.Equal(11482305.20m, lotto.DivisionsAndWinners[0].PayoutPerWinner);
            Assert.Equal(20512867.31m, powerBall.DivisionsAndWinners[0].PayoutPerWinner);
        }

        [Fact]
        public void AFileIsCheckedBeforeReadingAndDeletedOnlyOnce()
        {
            Harness.ServeSite(null);
            var lotto = new LottoAndLottoPlus(Harness.LottoUrl, LottoAndLottoPlus.Type.LottoPlus);
            var mainPage = new MainPage(MainPage.MainUrl);

            // Before Download, both classes refuse to read and say the file has not been
            // downloaded.
            Assert.Equal("The game file for Lotto Plus has not yet been downloaded", Assert.Throws<FileNotFoundException>(() => lotto.PopulateBallNumbers()).Message);
            Assert.Equal("The main file has not yet been downloaded", Assert.Throws<FileNotFoundException>(() => mainPage.PopulateGameFileUrls()).Message);

            mainPage.Download();
            mainPage.Delete();

            // After Delete, the message names the file instead, and a second Delete also throws.
            Assert.Equal("File not found: " + mainPage.FileName, Assert.Throws<FileNotFoundException>(() => mainPage.PopulateGameFileUrls()).Message);
            Assert.Throws<FileNotFoundException>(() => mainPage.Delete());
        }
    }
}
