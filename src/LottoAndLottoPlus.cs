using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace NationalLotteryScraper
{
    /// <summary>
    /// Parses a Lotto or Lotto Plus results page, which share one layout, into seven balls and
    /// seven divisions.
    /// </summary>
    public class LottoAndLottoPlus : BaseFileHandler
    {
        public enum Type
        {
            Lotto = 0,
            LottoPlus = 1
        }

        private const string TEXT_INDICATES_BALL_NUMBER = "images/balls/ball_";
        private const string TEXT_INDICATES_END_OF_BALL_NUMBER = ".";
        /// <summary>
        /// The heading includes three trailing spaces, so the page must contain exactly that
        /// spacing to match.
        /// </summary>
        private const string TEXT_INDICATES_DIVISION_HEADING = "Div   ";
        private const string TEXT_INDICATES_NUMBER_OF_WINNERS = "<td align=\"middle\">";
        private const string TEXT_INDICATES_END_OF_NUMBER_OF_WINNERS = "</td>";
        /// <summary>
        /// "R " is part of the marker, so payouts without that currency prefix are not matched.
        /// </summary>
        private const string TEXT_INDICATES_PAYOUT_PER_WINNER = "<td align=\"right\">R ";
        private const string TEXT_INDICATES_END_OF_PAYOUT = "&nbsp;";

        private string _fileType;
        private string _mainFileText = null;
        
        #region Publicly accessible properties
        /// <summary>
        /// These will only be filled in after calling PopulateBallNumbers()
        /// </summary>
        public List<byte> Balls { get; private set; }

        /// <summary>
        /// These will only be filled in after calling PopulateDivisionsAndWinners()
        /// </summary>
        public List<Division> DivisionsAndWinners { get; private set; }
        #endregion Publicly accessible properties

        #region Constructor
        public LottoAndLottoPlus(string url, Type type) :
            base(url)
        {
            this.Balls = new List<byte>(7);
            this.DivisionsAndWinners = new List<Division>(7);

            switch (type)
            {
                case Type.Lotto:
                    _fileType = "Lotto";
                    break;

                case Type.LottoPlus:
                    _fileType = "Lotto Plus";
                    break;

                // Only reachable by casting an undefined int to Type; the name is used just in
                // error messages.
                default:
                    _fileType = "Unknown";
                    break;
            }
        }
        #endregion Constructor

        /// <summary>
        /// Reads the main file, and populates the fields Balls, which contains
        ///  the six balls that were drawn, and the seventh bonus number
        /// </summary>
        public void PopulateBallNumbers()
        {
            // Check if we can actually start
            base.CheckFileExists(_fileType);

            // Load the file if it hasn't been loaded
            if (string.IsNullOrEmpty(_mainFileText))
            {
                _mainFileText = File.ReadAllText(base.FileName);
            }

            int lastBallNumberIndex = 0;
            // Exactly seven ball images are needed: six drawn and the bonus, in page order; fewer
            // throws FormatException.
            for (byte ball = 0; ball < 7; ball++)
            {
                this.Balls.Add(GetNextBallNumber(_mainFileText, lastBallNumberIndex, out lastBallNumberIndex));
            }
        }

        /// <summary>
        /// Reads the main file, and populates the DivisionsAndWinners field
        /// </summary>
        public void PopulateDivisionsAndWinners()
        {
            // Check if we can actually start
            base.CheckFileExists(_fileType);

            // Load the file if it hasn't been loaded
            if (string.IsNullOrEmpty(_mainFileText))
            {
                _mainFileText = File.ReadAllText(base.FileName);
            }

            int lastDivisionNumberIndex = 0;
            // Exactly seven divisions are read in page order; a page with fewer throws.
            for (byte division = 0; division < 7; division++)
            {
                this.DivisionsAndWinners.Add(GetNextDivision(_mainFileText, lastDivisionNumberIndex, out lastDivisionNumberIndex));
            }
        }

        /// <summary>
        /// Find a division value on the main results page
        /// </summary>
        /// <param name="mainFileText">The full text of the results page</param>
        /// <param name="startPosition">Start position of this function on the mainFileText</param>
        /// <param name="lastDivisionIndex">The index of the start of the next division</param>
        /// <returns>The division</returns>
        private Division GetNextDivision(string mainFileText, int startPosition, out int lastDivisionIndex)
        {
            // First find the division
            lastDivisionIndex = mainFileText.IndexOf(TEXT_INDICATES_DIVISION_HEADING, startPosition);
            if (lastDivisionIndex == -1)
            {
                throw new FormatException("No division winners found!");
            }

            // Now find the number of winners
            int indexOfNumberOfWinners = mainFileText.IndexOf(TEXT_INDICATES_NUMBER_OF_WINNERS, lastDivisionIndex);
            int indexOfEndOfNumberOfWinners = mainFileText.IndexOf(TEXT_INDICATES_END_OF_NUMBER_OF_WINNERS, indexOfNumberOfWinners);
            int substringLength = indexOfEndOfNumberOfWinners - indexOfNumberOfWinners;
            // The start marker is removed after cutting, e.g. "<td align=\"middle\">12" gives
            // "12"; spaces or commas in the count make TryParse fail.
            string _numberOfWinnersText = mainFileText.Substring(indexOfNumberOfWinners, substringLength).Replace(TEXT_INDICATES_NUMBER_OF_WINNERS, string.Empty);
            int _numberOfWinners;
            bool _isNumber = int.TryParse(_numberOfWinnersText, out _numberOfWinners);
            if (!_isNumber)
            {
                throw new FormatException("Found a false positive number of winners");
            }

            // Finally get the payout per winner
            int indexOfPayoutPerWinner = mainFileText.IndexOf(TEXT_INDICATES_PAYOUT_PER_WINNER, indexOfEndOfNumberOfWinners);
            int indexOfEndOfPayout = mainFileText.IndexOf(TEXT_INDICATES_END_OF_PAYOUT, indexOfPayoutPerWinner);
            int substringLength2 = indexOfEndOfPayout - indexOfPayoutPerWinner;
            string _payoutText = mainFileText.Substring(indexOfPayoutPerWinner, substringLength2);
            // Thousands commas are removed before parsing, e.g. "R 1,234,567.80" gives
            // "1234567.80".
            _payoutText = _payoutText.Replace(",", string.Empty).Replace(TEXT_INDICATES_PAYOUT_PER_WINNER, string.Empty);
            decimal _payout;
            // The page always writes a dot before the cents, whatever the machine's culture.
            bool _isPayout = decimal.TryParse(_payoutText, NumberStyles.Number, CultureInfo.InvariantCulture, out _payout);
            if (!_isPayout)
            {
                throw new FormatException("Found a false positive on payout per winner");
            }

            // Put it all together
            lastDivisionIndex = indexOfEndOfPayout + 1;
            Division lastDivision = new Division() { NumberOfWinners = _numberOfWinners, PayoutPerWinner = _payout };

            return lastDivision;
        }

        /// <summary>
        /// Find a ball number within the page, starting at startPosition
        /// </summary>
        /// <param name="mainFileText">The full text of the results page</param>
        /// <param name="startPosition">Start position of this function on the mainFileText</param>
        /// <param name="lastBallNumberIndex">The index of the start of the next ball number</param>
        /// <returns>The ball number that this function found</returns>
        private byte GetNextBallNumber(string mainFileText, int startPosition, out int lastBallNumberIndex)
        {
            lastBallNumberIndex = mainFileText.IndexOf(TEXT_INDICATES_BALL_NUMBER, startPosition);
            if (lastBallNumberIndex == -1)
            {
                throw new FormatException("No ball numbers found!");
            }

            int indexOfBallNumberEnd = mainFileText.IndexOf(TEXT_INDICATES_END_OF_BALL_NUMBER, lastBallNumberIndex);
            int ballNumberLength = indexOfBallNumberEnd - lastBallNumberIndex;
            // Text runs from the marker to the first '.', e.g. "images/balls/ball_23.gif" gives
            // "23".
            string _numberText = mainFileText.Substring(lastBallNumberIndex, ballNumberLength);
            _numberText = _numberText.Replace(TEXT_INDICATES_BALL_NUMBER, string.Empty);
            byte _number;
            // A value outside 0 to 255 or not a number throws FormatException.
            bool _isNumber = byte.TryParse(_numberText, out _number);
            if (!_isNumber)
            {
                throw new FormatException("Found a false positive for a ball number");
            }

            // Moves one past the marker just found so the next search finds the following ball
            // image.
            lastBallNumberIndex = lastBallNumberIndex + 1;

            return _number;
        }
    }
}
