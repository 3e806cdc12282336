using System;

namespace NationalLotteryScraper
{
    /// <summary>
    /// One prize division: winner count and per-winner payout as parsed from the results page.
    /// </summary>
    public class Division
    {
        private Guid _divisionId = Guid.NewGuid();

        public int NumberOfWinners { get; set; }
        /// <summary>
        /// Stored as float, so large payouts lose precision in the cents.
        /// </summary>
        public float PayoutPerWinner { get; set; }
    }
}
