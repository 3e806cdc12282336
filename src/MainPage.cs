using System;
using System.IO;

namespace NationalLotteryScraper
{       
    /// <summary>
    /// Downloads the home page and extracts the results page links for the three games by plain
    /// text search.
    /// </summary>
    public class MainPage : BaseFileHandler
    {
        public const string MainUrl = "http://www.nationallottery.co.za/";
        const string TEXT_INDICATES_LOTTO_URL = "lotto_home/results.asp?type=1";
        const string TEXT_INDICATES_LOTTO_PLUS_URL = "lotto_home/results.asp?type=2";
        const string TEXT_INDICATES_POWERBALL_URL = "powerball_home/results.asp";
        /// <summary>
        /// A link is taken to run from its marker up to the next '&gt;', with quotation marks
        /// removed.
        /// </summary>
        const string TEXT_INDICATES_END_OF_URL = ">";

        // This is the publicly accessible string that corresponds to the URL for the
        //  Lotto results file (eg. "http://www.nationallottery.co.za/lotto_home/results.asp?gd=Lotto&amp;gi=311")
        public string LottoUrl { get; private set; }
        // This is the publicly accessible string that corresponds to the URL for the
        //  LottoPlus results file (eg. "http://www.nationallottery.co.za/lotto_home/results.asp?gd=Lotto&amp;gi=311")
        public string LottoPlusUrl { get; private set; }

        // This is the publicly accessible string that corresponds to the URL for the
        //  Powerball results file (eg. "http://www.nationallottery.co.za/powerball_home/results.asp?gd=PowerBall&amp;gi=312")
        public string PowerballUrl { get; private set; }
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="url">URL to download</param>
        public MainPage(string url)
            : base(url)
        {
        }        

        /// <summary>
        /// Finds the URLs to the three game download pages that will be generated from
        ///  this main page
        /// </summary>
        public void PopulateGameFileUrls()
        {
            // Check if the file exists, and throw exception if not
            CheckFileExists(null);

            // Read the file, and look for Lotto URL
            string mainFileText = File.ReadAllText(base.FileName);
            // Each lookup throws FormatException when its marker is missing.
            PopulateLottoUrlField(mainFileText);
            PopulatePowerballUrlField(mainFileText);
            PopulateLottoPlusUrlField(mainFileText);
        }

        /// <summary>
        /// Given the full text of the main file, this function will populate the LottoUrl
        ///  publicly accessible string with the value of the URL to the full Lotto results
        ///  file
        /// </summary>
        /// <param name="mainFileText">The full text of the main file</param>
        private void PopulateLottoUrlField(string mainFileText)
        {
            // The Lotto Plus marker differs only in "type=2", so each search finds its own link.
            int indexOfLottoUrlText = mainFileText.IndexOf(TEXT_INDICATES_LOTTO_URL);
            // Check if we've found a Lotto URL
            if (indexOfLottoUrlText == -1)
            {
                throw new FormatException("No game URLs found!");
            }

            int indexOfEndOfLottoUrlText = mainFileText.IndexOf(TEXT_INDICATES_END_OF_URL, indexOfLottoUrlText);
            int lottoUrlLength = indexOfEndOfLottoUrlText - indexOfLottoUrlText;
            // The relative path is appended to MainUrl, e.g. "lotto_home/results.asp?type=1\""
            // becomes MainUrl + "lotto_home/results.asp?type=1".
            this.LottoUrl = MainUrl + mainFileText.Substring(indexOfLottoUrlText, lottoUrlLength).Replace("\"", string.Empty);
        }

        /// <summary>
        /// Given the full text of the main file, this function will populate the LottoPlusUrl
        ///  publicly accessible string with the value of the URL to the full Lotto Plus results
        ///  file
        /// </summary>
        /// <param name="mainFileText">The full text of the main file</param>
        private void PopulateLottoPlusUrlField(string mainFileText)
        {
            int indexOfLottoPlusUrlText = mainFileText.IndexOf(TEXT_INDICATES_LOTTO_PLUS_URL);
            if (indexOfLottoPlusUrlText == -1)
            {
                throw new FormatException("No game URLs found!");
            }

            int indexOfEndOfLottoPlusUrlText = mainFileText.IndexOf(TEXT_INDICATES_END_OF_URL, indexOfLottoPlusUrlText);
            int lottoPlusUrlLength = indexOfEndOfLottoPlusUrlText - indexOfLottoPlusUrlText;
            this.LottoPlusUrl = MainUrl + mainFileText.Substring(indexOfLottoPlusUrlText, lottoPlusUrlLength).Replace("\"", string.Empty);
        }

        /// <summary>
        /// Given the full text of the main file, this function will populate the PowerballUrl
        ///  publicly accessible string with the value of the URL to the full Powerball results
        ///  file
        /// </summary>
        /// <param name="mainFileText">The full text of the main file</param>
        private void PopulatePowerballUrlField(string mainFileText)
        {
            int indexOfPowerballUrlText = mainFileText.IndexOf(TEXT_INDICATES_POWERBALL_URL);
            if (indexOfPowerballUrlText == -1)
            {
                throw new FormatException("No game URLs found!");
            }

            int indexOfEndOfPowerballUrlText = mainFileText.IndexOf(TEXT_INDICATES_END_OF_URL, indexOfPowerballUrlText);
            int powerballUrlLength = indexOfEndOfPowerballUrlText - indexOfPowerballUrlText;
            this.PowerballUrl = MainUrl + mainFileText.Substring(indexOfPowerballUrlText, powerballUrlLength).Replace("\"", string.Empty);
        }
    }
}
