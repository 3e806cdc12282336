/*
 * Builds and sends one plain-text results e-mail for each configured recipient who has at least
 * one flag set. SendEmails opens one SmtpClient for the whole run. For each recipient it assembles
 * a body from the opted-in game sections, an admin log for admins and a footer, then a subject
 * naming the included games. The Build and Append helpers turn draw objects into text sections,
 * and fakeMail prints a console summary instead of sending.
 */
using System;
using System.Net.Mail;
using System.Text;

namespace NationalLotteryScraper
{
	public class Emailer
	{
		public Emailer()
		{
		}

        /// <summary>
        /// Passing null for a game object skips that game's section and subject part for every
        /// recipient; adminText is appended unchanged, and only for admins.
        /// </summary>
        public void SendEmails(EmailSettings settings, LottoAndLottoPlus lottoClass, LottoAndLottoPlus lottoPlusClass, PowerBall powerBallClass, string adminText, bool fakeMail)
        {
            // The client is shared by all recipients and disposed after the loop, so every message
            // goes through the same server and port.
            using var smtp = new SmtpClient(settings.SmtpServer, settings.SmtpServerPort);

            settings.EmailAddresses.ForEach(address =>
            {
                // A recipient whose flags are all false gets no message at all.
                if (address.SendLotto || address.SendLottoPlus || address.SendPowerBall || address.IsAdmin)
                {
                    var body = new StringBuilder();

                    //
                    // Compile message to mail.
                    //
                    body.Append("Dear " + address.DisplayName + "\r\n");
                    body.Append("\r\n");
                    body.Append("You are receiving this e-mail because you are on a mailing list for an\r\n");
                    body.Append("installation of NationalLotteryScraper. Here are your results:");
                    body.Append("\r\n\r\n");

                    if (address.SendLotto && lottoClass != null)
                    {
                        body.Append(BuildLottoOrLottoPlusString(lottoClass, LottoAndLottoPlus.Type.Lotto));
                    }

                    // Later sections begin with their own line break, which separates them from
                    // whatever was appended before.
                    if (address.SendLottoPlus && lottoPlusClass != null)
                    {
                        body.Append("\r\n");
                        body.Append(BuildLottoOrLottoPlusString(lottoPlusClass, LottoAndLottoPlus.Type.LottoPlus));
                    }

                    if (address.SendPowerBall && powerBallClass != null)
                    {
                        body.Append("\r\n");
                        body.Append(BuildPowerBallString(powerBallClass));
                    }

                    if (address.IsAdmin)
                    {
                        body.Append("\r\n");
                        body.Append("Admin Log\r\n");
                        body.Append("=========\r\n");
                        body.Append(adminText);
                    }

                    body.Append("\r\n");
                    body.Append("Kind Regards,\r\n");
                    body.Append("NationalLotteryScraper\r\n");
                    body.Append("\r\n");

                    body.Append("This message was sent to " + address.Address + "\r\n");
                    body.Append("To unsubscribe from these notifications, send an e-mail to " + settings.UnsubscribeAddress);

                    //
                    // Setup the MailMessage and mail.
                    //
                    using MailMessage mail = new MailMessage();
                    // MailMessage is disposed at the end of each iteration; MailAddress throws
                    // FormatException on a malformed address, which ends the whole ForEach, so
                    // recipients later in the list get no mail.
                    mail.From = new MailAddress(settings.FromAddress, settings.FromDisplayName);
                    mail.To.Add(new MailAddress(address.Address, address.DisplayName));
                    var subject = new StringBuilder("Your results from the ");
                    // count tracks how many game names were joined, which decides the slash
                    // separators and the plural: Lotto with PowerBall gives "Your results from the
                    // Lotto/PowerBall draws", while Lotto alone gives "Your results from the Lotto
                    // draw".
                    var count = 0;

                    if (address.SendLotto && lottoClass != null)
                    {
                        subject.Append("Lotto");
                        count++;
                    }

                    if (address.SendLottoPlus && lottoPlusClass != null)
                    {
                        if (count > 0)
                            subject.Append("/");

                        subject.Append("Lotto Plus");
                        count++;
                    }

                    if (address.SendPowerBall && powerBallClass != null)
                    {
                        if (count > 0)
                            subject.Append("/");

                        subject.Append("PowerBall");
                        count++;
                    }

                    subject.Append(" draw");
                    if (count > 1)
                        subject.Append("s");

                    mail.Subject = subject.ToString();
                    // The unsubscribe setting is placed in the header as a raw value, the same
                    // text shown in the body footer.
                    mail.Headers.Add("List-Unsubscribe", settings.UnsubscribeAddress);
                    mail.Headers.Add("Precedence", "bulk");
                    mail.Body = body.ToString();

                    // In fake mode the message is fully built but only summarised on the console,
                    // so nothing reaches the SMTP server.
                    if (!fakeMail)
                    {
                        smtp.Send(mail);
                    }
                    else
                    {
                        Console.WriteLine("[fakeMail] Sending mail from " + mail.From.Address);
                        Console.WriteLine("  (" + mail.From.DisplayName + ")");
                        Console.WriteLine("[fakeMail] Would send e-mail to " + mail.To[0].Address + " (" + mail.To[0].DisplayName + ")");
                        Console.WriteLine("  Lotto: " + address.SendLotto.ToString());
                        Console.WriteLine("  Lotto Plus: " + address.SendLottoPlus.ToString());
                        Console.WriteLine("  PowerBall: " + address.SendPowerBall.ToString());
                        Console.WriteLine("  IsAdmin: " + address.IsAdmin.ToString());
                    }
                }
            });
        }

        /// <summary>
        /// Only Lotto and LottoPlus have headings; any other enum value throws
        /// InvalidOperationException. The final ball is labelled Bonus, and a blank line separates
        /// the balls from the divisions.
        /// </summary>
        private static string BuildLottoOrLottoPlusString(LottoAndLottoPlus game, LottoAndLottoPlus.Type gameType)
        {
            var body = new StringBuilder();

            if (gameType == LottoAndLottoPlus.Type.Lotto)
            {
                body.Append("Lotto\r\n");
                body.Append("=====\r\n");
            }
            else if (gameType == LottoAndLottoPlus.Type.LottoPlus)
            {
                body.Append("Lotto Plus\r\n");
                body.Append("==========\r\n");
            }
            else
            {
                throw new InvalidOperationException("Unknown game type: " + gameType.ToString());
            }

            body.Append(AppendBallNumbers(game.Balls, "Bonus"));
            body.Append("\r\n\r\n");
            body.Append(AppendDivisionsAndWinners(game.DivisionsAndWinners));

            return body.ToString();
        }

        /// <summary>
        /// Uses the same layout as the Lotto sections, except that the final ball is labelled
        /// PowerBall.
        /// </summary>
        private static string BuildPowerBallString(PowerBall game)
        {
            var body = new StringBuilder();

            body.Append("PowerBall\r\n");
            body.Append("=========\r\n");
            body.Append(AppendBallNumbers(game.Balls, "PowerBall"));
            body.Append("\r\n\r\n");
            body.Append(AppendDivisionsAndWinners(game.DivisionsAndWinners));

            return body.ToString();
        }

        /// <summary>
        /// Produces one line with no trailing newline. Balls are separated by spaces and the final
        /// one is wrapped with its label: balls 1, 2, 3 with "Bonus" give "  Balls: 1 2 (Bonus 3)".
        /// An empty list yields just the prefix.
        /// </summary>
        private static string AppendBallNumbers(System.Collections.Generic.List<byte> balls, string lastBallName)
        {
            var body = new StringBuilder();
            body.Append("  Balls: ");

            var position = 0;
            balls.ForEach(ball =>
            {
                // The last ball is identified by its counted position in the list, so a last ball
                // equal to an earlier one is still labelled.
                var isLastBall = position++ == balls.Count - 1;
                if (isLastBall)
                {
                    body.Append("(" + lastBallName + " ");
                }

                body.Append(ball);

                if (isLastBall)
                {
                    body.Append(")");
                }
                else
                {
                    body.Append(" ");
                }
            });

            return body.ToString();
        }

        /// <summary>
        /// Writes two indented lines per division, numbered from one by looking the division up in
        /// the list with IndexOf.
        /// </summary>
        private static string AppendDivisionsAndWinners(System.Collections.Generic.List<Division> divisions)
        {
            var body = new StringBuilder();
            body.Append("  Divisions and winners:\r\n");

            divisions.ForEach(division =>
            {
                var index = (divisions.IndexOf(division) + 1).ToString();
                body.Append(string.Format("    Division {0} winners: {1}\r\n", index, division.NumberOfWinners));
                // The "c" format follows the current culture, so the currency symbol and
                // separators depend on the machine running the program.
                body.Append(string.Format("    Payout per winner: {0}\r\n", division.PayoutPerWinner.ToString("c")));
            });

            return body.ToString();
        }
	}
}
