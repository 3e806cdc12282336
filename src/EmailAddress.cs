/*
 * Plain data holder with two strings and four flags; the constructor sets each flag false, so a
 * new instance has every option off until a caller turns it on.
 */
namespace NationalLotteryScraper
{
    public class EmailAddress
    {
        public EmailAddress()
        {
            // Set the booleans
            this.IsAdmin = false;
            this.SendLotto = false;
            this.SendLottoPlus = false;
            this.SendPowerBall = false;
        }

        public string DisplayName { get; set; }
        public string Address { get; set; }
        public bool IsAdmin { get; set; }
        public bool SendLotto { get; set; }
        public bool SendLottoPlus { get; set; }
        public bool SendPowerBall { get; set; }
    }
}
