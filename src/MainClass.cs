/*
 * Runs the scraper from the command line, one step after another. It reads the switches and may
 * then print help or check for a newer version. It downloads the lottery home page to find each
 * game's results URL, then parses every game that is not switched off, and finally e-mails the
 * results unless told not to. Each step is echoed to the console and kept with a timestamp in a
 * static log that goes to the mailer. Argument, settings and mail failures are reported
 * separately, and anything else falls to the outer catch.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using Microsoft.Win32;
using System.Xml;

namespace NationalLotteryScraper
{
    public class MainClass
    {
        /// <summary>
        /// Every AppendToLog call adds a timestamped line here, and the mailer receives the text as
        /// it stands when SendEmails is called, so anything logged later reaches only the console.
        /// </summary>
        static StringBuilder _adminLog = new StringBuilder();
        
        public static void Main(string[] args)
        {
            // The switches are declared outside the try and start false, so the finally block can
            // read pauseWhenDone even when the run fails before the arguments are parsed.
            var pauseWhenDone = false;
            var noLotto = false;
            var noLottoPlus = false;
            var noPowerball = false;
            var noSendEmail = false;
            var noVersionCheck = false;
            var displayHelp = false;
            var fakeMail = false;
            try
            {
                // Created first because its folder work must come before any download: the file
                // handlers save into the temp folder, and CreateAppDataFolders makes that folder
                // if it is missing.
                VersionCheck _versionChecker = new VersionCheck();

                _versionChecker.CreateAppDataFolders();
                
                try 
                {
                    Parameters _params = new Parameters();
                    // The out values land in these locals as each argument is read, so a switch
                    // placed before an unknown one still counts. With "--pausewhendone --bogus"
                    // the error is logged and the finally block still waits for a key, but
                    // "--bogus --pausewhendone" does not wait.
                    _params.ReadParameters(args, out pauseWhenDone, out noVersionCheck, out noLotto, out noLottoPlus, out noPowerball, out displayHelp, out noSendEmail, out fakeMail);
                }
                catch (ArgumentException ex)
                {
                    AppendToLog(ex.Message);
                    AppendToLog();
                    AppendToLog("If you believe you are seeing this message in error, please log a bug at");
                    AppendToLog("  https://bugs.example/tracker");
                    AppendToLog();

                    return;
                }
                
                // Help is checked before the version check and before any download, and the
                // program returns straight after printing it.
                if (displayHelp)
                {
                    _versionChecker.DisplayHelp();

                    return;
                }

                if (!noVersionCheck)
                {
                    _versionChecker.DoVersionCheck();
                }

                // With all three games switched off, the home page is not even downloaded.
                if (noLotto && noLottoPlus && noPowerball)
                {
                    AppendToLog("Nothing to do!");
                    return;
                }

                AppendToLog("Downloading main file from\r\n  " + MainPage.MainUrl);
                // The home page is only needed for the three results URLs and is deleted before
                // any game file is fetched. PopulateGameFileUrls throws FormatException if any of
                // the three links is missing, even the link for a game that is switched off.
                var _mainScraper = new MainPage(MainPage.MainUrl);
                _mainScraper.Download();
                AppendToLog("File saved as\r\n  " + _mainScraper.FileName);
                       
                AppendToLog("Finding URL game files");
                _mainScraper.PopulateGameFileUrls();

                AppendToLog("Lotto URL:\r\n  " + _mainScraper.LottoUrl);
                AppendToLog("Lotto Plus URL:\r\n  " + _mainScraper.LottoPlusUrl);
                AppendToLog("Powerball URL:\r\n  " + _mainScraper.PowerballUrl);
                AppendToLog("Deleting main file");
                _mainScraper.Delete();

                // A skipped game leaves its variable null, and that null is what SendEmails
                // receives for it.
                LottoAndLottoPlus _lottoData = null;
                LottoAndLottoPlus _lottoPlusData = null;
                PowerBall _powerBallData = null;

                if (!noLotto)
                {
                    AppendToLog("Processing Lotto");
                    _lottoData = ProcessLottoAndLottoPlus(_mainScraper.LottoUrl, LottoAndLottoPlus.Type.Lotto);
                }
                else
                {
                    AppendToLog("Not processing Lotto");
                }

                if (!noLottoPlus)
                {
                    AppendToLog("Processing Lotto Plus");
                    _lottoPlusData = ProcessLottoAndLottoPlus(_mainScraper.LottoPlusUrl, LottoAndLottoPlus.Type.LottoPlus);
                }
                else
                {
                    AppendToLog("Not processing Lotto Plus");
                }

                if (!noPowerball)
                {
                    AppendToLog("Processing PowerBall");
                    _powerBallData = ProcessPowerBall(_mainScraper.PowerballUrl);
                }
                else
                {
                    AppendToLog("Not processing PowerBall");
                }

                AppendToLog();
                
                // Check whether the user asked us not to send email
                if (noSendEmail)
                {
                    AppendToLog("Not sending e-mail");
                }
                else
                {
                    AppendToLog("Tryig to get EmailSettings.xml from file:");
                    // The settings file is looked for in the application-data folder that
                    // MainFolderName points to.
                    var _settingsFileName = _versionChecker.MainFolderName + Path.DirectorySeparatorChar + "EmailSettings.xml";
                    AppendToLog("\t" + _settingsFileName);

                    if (!File.Exists(_settingsFileName))
                    {
                        AppendToLog("EmailSettings.xml not found");
                        // A missing settings file is not treated as an error: nothing is sent, and
                        // the finally block still runs.
                        return;
                    }

                    AppendToLog("Loading EmailSettings.xml");
                    EmailSettings _emailSettings = null;
                    try
                    {
                        _emailSettings = EmailSettings.LoadFromFile(_settingsFileName);
                    }
                    catch (InvalidOperationException xEx)
                    {
                        // Something's gone wrong, like a malformed XML. Print out the error message
                        Console.WriteLine("Error loading EmailSettings.xml:");
                        Console.WriteLine(xEx.Message);
                        // XmlSerializer wraps the XmlException of a malformed file in an
                        // InvalidOperationException; any other load failure reaches the outer catch.
                        return;
                    }
                    AppendToLog("Sending e-mail");
                    var _emailer = new Emailer();
                    try
                    {
                        _emailer.SendEmails(
                            _emailSettings,
                            _lottoData,
                            _lottoPlusData,
                            _powerBallData,
                            _adminLog.ToString(),
                            fakeMail);
                    }
                    catch (Exception ex)
                    {
                        // Mail failures are caught here so they get their own message pointing at
                        // the settings file, and they never reach the outer catch.
                        Console.WriteLine("Something went wrong while sending your e-mail(s). This could well be a ");
                        Console.WriteLine("problem with your EmailSettings.xml file. The error message is: ");
                        Console.WriteLine(ex.Message);
                        Console.WriteLine();
                        Console.WriteLine("If you believe that your EmailSettings.xml file is fine, but you are still ");
                        Console.WriteLine("experiencing this problem, then please log onto the following website, and ");
                        Console.WriteLine("report the problem. Be sure you paste in this entire text, as well as the ");
                        Console.WriteLine("text of your EmailSettings.xml file:");
                        Console.WriteLine("https://bugs.example/tracker");
                        Console.WriteLine();
                        Console.WriteLine("The full details of this error is as follows:");
                        Console.WriteLine(ex.ToString());
                    }                
                }
            
            }
            catch (Exception ex)
            {
                // Any other exception ends the run here and prints its full details, including a
                // failed download or a FormatException from a results page.
                Console.WriteLine("Something has gone wrong. This is most likely a bug in the software, and is NOT");
                Console.WriteLine("your fault! Please help us to fix it by reporting the problem on our Bug ");
                Console.WriteLine("Tracker at https://bugs.example/tracker");
                Console.WriteLine();
                Console.WriteLine("The details of the error are as follows:");
                Console.WriteLine(ex.ToString());
            }
            finally
            {
                // This runs on every way out of the try, including the early returns, so
                // --pausewhendone keeps the window open after help, errors or a normal finish.
                if (pauseWhenDone)
                {
                    AppendToLog();
                    Console.Write("Press any key to exit...");
                    Console.ReadKey();
                }
            }
        }

        /// <summary>
        /// Fetches one Lotto or Lotto Plus results page, logs its seven balls and seven divisions,
        /// deletes the file and returns the filled object. Both Populate calls run CheckFileExists
        /// first, so Delete has to come after the second of them.
        /// </summary>
        private static LottoAndLottoPlus ProcessLottoAndLottoPlus(string url, LottoAndLottoPlus.Type type)
        {
            AppendToLog("Downloading file from\r\n  " + url);
            var _lottoData = new LottoAndLottoPlus(url, type);
            _lottoData.Download();
            AppendToLog("File saved as\r\n  " + _lottoData.FileName);

            AppendToLog("Populating ball numbers");
            _lottoData.PopulateBallNumbers();
            AppendToLog("Balls:");
            // This could get printed in random order, since the NLS site might actually store the balls in a non-sequential order
            // in the HTML file
            var _balls = new System.Text.StringBuilder(" ");
            // This indent goes only to the console and not to the admin log, so it prefixes the
            // ball line on screen only.
            Console.Write("  ");
            // The first six balls are gathered into one line, and the seventh writes that line
            // with the bonus appended, so the drawn balls are logged only when a seventh ball
            // exists. A running counter is used instead of IndexOf, so a bonus ball equal to a
            // main ball is still labelled correctly.
            int _ballIndex = 0;
            _lottoData.Balls.ForEach(delegate(byte ball)
            {
                // Post-increment: the test sees 0 to 5 for the first six balls and 6 for the
                // seventh, which takes the else branch.
                if (_ballIndex++ < 6)
                {
                    _balls.Append(ball + " ");
                }
                else
                {
                    // The builder starts with a space, so the logged line reads like " 3 14 22 31
                    // 40 45 (Bonus 7)".
                    AppendToLog(_balls.ToString() + "(Bonus " + ball + ")");
                }
            });

            AppendToLog("Finding divisions and winners");
            _lottoData.PopulateDivisionsAndWinners();
            AppendToLog("Divisions & winners:");
            _lottoData.DivisionsAndWinners.ForEach(delegate(Division division)
            {
                // Division does not override Equals, so IndexOf matches by reference. Each entry
                // is its own object, so the third division found prints as 3 even if two divisions
                // hold the same figures.
                string _divisionNumber = (_lottoData.DivisionsAndWinners.IndexOf(division) + 1).ToString();
                // The custom format puts literal spaces between digit groups, so 1234567 is
                // written as 1 234 567; the payout uses the current culture's currency format.
                AppendToLog("  Division " + _divisionNumber + " winners: " + division.NumberOfWinners.ToString("### ### ##0"));
                AppendToLog("    Payout per Winner: " + division.PayoutPerWinner.ToString("c"));
            });
            AppendToLog("Deleting file");
            _lottoData.Delete();

            return _lottoData;
        }

        /// <summary>
        /// Same flow as the Lotto handler, but PowerBall yields five balls followed by the
        /// powerball, and eight divisions.
        /// </summary>
        private static PowerBall ProcessPowerBall(string url)
        {
            AppendToLog("Downloading file from\r\n  " + url);
            var _powerBallData = new PowerBall(url);
            _powerBallData.Download();
            AppendToLog("File saved as\r\n  " + _powerBallData.FileName);

            AppendToLog("Populating ball numbers");
            _powerBallData.PopulateBallNumbers();
            AppendToLog("Balls:");
            // This could get printed in random order, since the NLS site might actually store the balls in a non-sequential order
            // in the HTML file
            var _balls = new System.Text.StringBuilder(" ");
            Console.Write("  ");
            int _ballIndex = 0;
            _powerBallData.Balls.ForEach(delegate(byte ball)
            {
                // Here the first five balls (indices 0 to 4) are gathered, and the sixth, the
                // powerball, writes the line, still labelled Bonus.
                if (_ballIndex++ < 5)
                {
                    _balls.Append(ball + " ");
                }
                else
                {
                    AppendToLog(_balls.ToString() + "(Bonus " + ball + ")");
                }
            });

            AppendToLog("Finding divisions and winners");
            _powerBallData.PopulateDivisionsAndWinners();
            AppendToLog("Divisions & winners:");
            _powerBallData.DivisionsAndWinners.ForEach(delegate(Division division)
            {
                string _divisionNumber = (_powerBallData.DivisionsAndWinners.IndexOf(division) + 1).ToString();
                AppendToLog("  Division " + _divisionNumber + " winners: " + division.NumberOfWinners.ToString("### ### ##0"));
                AppendToLog("    Payout per Winner: " + division.PayoutPerWinner.ToString("c"));
            });
            AppendToLog("Deleting file");
            _powerBallData.Delete();

            return _powerBallData;
        }

        /// <summary>
        /// The console gets the bare message, while the log line is prefixed with the local time in
        /// the current culture's long time format and always ends in CR LF.
        /// </summary>
        public static void AppendToLog(string message)
        {
            // Also write it to the console
            Console.WriteLine(message);

            // Now append it to the log
            _adminLog.Append(string.Format("{0} - {1}\r\n", DateTime.Now.ToLongTimeString(), message));
        }

        /// <summary>
        /// Adds a blank line to both outputs, with no timestamp in the log.
        /// </summary>
        public static void AppendToLog()
        {
            Console.WriteLine();
            _adminLog.Append("\r\n");
        }
    }
}
