/*
 * Holds a winner count and a per-winner payout for one division.
 */
using System;

namespace NationalLotteryScraper
{
    public class Division
    {
        private Guid _divisionId = Guid.NewGuid();

        public int NumberOfWinners { get; set; }
        public decimal PayoutPerWinner { get; set; }
    }
}
