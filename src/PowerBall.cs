using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace NationalLotteryScraper
{
    /// <summary>
    /// Parses a Powerball results page into five balls plus the powerball, and eight divisions.
    /// </summary>
    public class PowerBall : BaseFileHandler
    {
        private const string TEXT_INDICATES_BALL_NUMBER = "images/power_balls/ball_";
        private const string TEXT_INDICATES_POWERBALL_NUMBER = "images/power_balls/power_";
        private const string TEXT_INDICATES_END_OF_BALL_NUMBER = ".";
        /// <summary>
        /// Differs from the Lotto heading marker, as the two pages mark divisions differently.
        /// </summary>
        private const string TEXT_INDICATES_DIVISION_HEADING = "<td>Div";
        private const string TEXT_INDICATES_NUMBER_OF_WINNERS = "<td align=\"middle\">";
        private const string TEXT_INDICATES_END_OF_NUMBER_OF_WINNERS = "</td>";
        /// <summary>
        /// Without the "R " prefix of Lotto, so any currency text in the cell must be absent for
        /// the parse to work.
        /// </summary>
        private const string TEXT_INDICATES_PAYOUT_PER_WINNER = "<td align=\"right\">";
        private const string TEXT_INDICATES_END_OF_PAYOUT = "&nbsp;";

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
        public PowerBall(string url) :
            base(url)
        {
            this.Balls = new List<byte>(6);
            this.DivisionsAndWinners = new List<Division>(8);
        }
        #endregion Constructor

        /// <summary>
        /// Reads the main file, and populates the fields Balls, which contains
        ///  the five balls that were drawn, and the sixth powerball number
        /// </summary>
        public void PopulateBallNumbers()
        {
            // Check if we can actually start
            base.CheckFileExists("PowerBall");

            // Load the file if it hasn't been loaded
            if (string.IsNullOrEmpty(_mainFileText))
            {
                _mainFileText = File.ReadAllText(base.FileName);
            }

            // First get the first five balls, which are cheerfully normal...
            int lastBallNumberIndex = 0;
            for (byte ball = 0; ball < 5; ball++)
            {
                this.Balls.Add(GetNextBallNumber(_mainFileText, lastBallNumberIndex, out lastBallNumberIndex));
            }
            
            // Now get the powerball...
            this.Balls.Add(GetPowerballNumber(_mainFileText));
        }

        /// <summary>
        /// Reads the main file, and populates the DivisionsAndWinners field
        /// </summary>
        public void PopulateDivisionsAndWinners()
        {
            // Check if we can actually start
            base.CheckFileExists("PowerBall");

            // Load the file if it hasn't been loaded
            if (string.IsNullOrEmpty(_mainFileText))
            {
                _mainFileText = File.ReadAllText(base.FileName);
            }

            int lastDivisionNumberIndex = 0;
            // Exactly eight divisions are expected; fewer throws.
            for (byte division = 0; division < 8; division++)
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
                // Invalid string - raise an exception
                throw new FormatException("No division winners found!");
            }

            // Now find the number of winners
            int indexOfNumberOfWinners = mainFileText.IndexOf(TEXT_INDICATES_NUMBER_OF_WINNERS, lastDivisionIndex);
            int indexOfEndOfNumberOfWinners = mainFileText.IndexOf(TEXT_INDICATES_END_OF_NUMBER_OF_WINNERS, indexOfNumberOfWinners);
            int substringLength = indexOfEndOfNumberOfWinners - indexOfNumberOfWinners;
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
            _payoutText = _payoutText.Replace(",", string.Empty).Replace(TEXT_INDICATES_PAYOUT_PER_WINNER, string.Empty);
            decimal _payout;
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
            string _numberText = mainFileText.Substring(lastBallNumberIndex, ballNumberLength);
            _numberText = _numberText.Replace(TEXT_INDICATES_BALL_NUMBER, string.Empty);
            byte _number;
            bool _isNumber = byte.TryParse(_numberText, out _number);
            if (!_isNumber)
            {
                throw new FormatException("Found a false positive for a ball number");
            }

            lastBallNumberIndex = lastBallNumberIndex + 1;

            return _number;
        }

        /// <summary>
        /// Find the powerball number within the page
        /// </summary>
        /// <param name="mainFileText">The full text of the results page</param>
        /// <returns>The powerball number that this function found</returns>
        private byte GetPowerballNumber(string mainFileText)
        {
            int powerBallNumberIndex = mainFileText.IndexOf(TEXT_INDICATES_POWERBALL_NUMBER);
            if (powerBallNumberIndex == -1)
            {
                throw new FormatException("No ball numbers found!");
            }

            int indexOfBallNumberEnd = mainFileText.IndexOf(TEXT_INDICATES_END_OF_BALL_NUMBER, powerBallNumberIndex);
            int ballNumberLength = indexOfBallNumberEnd - powerBallNumberIndex;
            string _numberText = mainFileText.Substring(powerBallNumberIndex, ballNumberLength);
            _numberText = _numberText.Replace(TEXT_INDICATES_POWERBALL_NUMBER, string.Empty);
            byte _number;
            bool _isNumber = byte.TryParse(_numberText, out _number);
            if (!_isNumber)
            {
                throw new FormatException("Found a false positive for a ball number");
            }

            return _number;
        }
    }
}
