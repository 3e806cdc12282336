/*
 * Holds the SMTP and sender settings plus the recipient list, stored as XML through XmlSerializer.
 * LoadFromFile deserializes a file and fills blank sender and unsubscribe fields with fixed
 * defaults, SaveToFile writes the current object back, and CreateDefaultSettings builds a sample
 * instance with four recipients and saves it through SaveToFile.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace NationalLotteryScraper
{
    [XmlRootAttribute("EmailSettings")]
    public class EmailSettings
	{
        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create instances while
        /// deserializing.
        /// </summary>
        public EmailSettings()
		{
		}

		/// <summary>
		/// Throws FileNotFoundException before opening when the file is absent; after reading, a
		/// null or empty FromAddress, FromDisplayName or UnsubscribeAddress is replaced with a
		/// default, while the SMTP fields and the address list stay as read.
		/// </summary>
		public static EmailSettings LoadFromFile(string fileName)
		{
			if (!File.Exists(fileName))
			{
				throw new FileNotFoundException("File not found: " + fileName);
			}

			using (StreamReader streamReader = new StreamReader(fileName))
			{
				XmlSerializer xmlSerializer = new XmlSerializer(typeof(EmailSettings));
				
				EmailSettings emailSettings = (EmailSettings)xmlSerializer.Deserialize(streamReader);
				
				streamReader.Close();

				if (string.IsNullOrEmpty(emailSettings.FromAddress))
				{
					emailSettings.FromAddress = "results-noreply@mailer.example";
				}

				if (string.IsNullOrEmpty(emailSettings.FromDisplayName))
				{
					emailSettings.FromDisplayName = "National Lottery Scraper";
				}

				if (string.IsNullOrEmpty(emailSettings.UnsubscribeAddress))
				{
					emailSettings.UnsubscribeAddress = "yourunsubscribeaddress@domain.com";
				}
				
				return emailSettings;
			}
		}

		public void SaveToFile(string fileName)
		{
			// Only the parent directory is checked; StreamWriter then creates the file or
			// overwrites an existing one.
			string directoryName = Path.GetDirectoryName(fileName);
			if (!Directory.Exists(directoryName))
			{
				throw new DirectoryNotFoundException("Directory not found: " + directoryName);
			}
			
			using (StreamWriter streamWriter = new StreamWriter(fileName))
			{
				XmlSerializer xmlSerializer = new XmlSerializer(GetType());

				xmlSerializer.Serialize(streamWriter, this);
				
				streamWriter.Close();
			}
		}

		public static void CreateDefaultSettings(string fileName)
		{
			EmailSettings defaultSettings = new EmailSettings();
			defaultSettings.SmtpServer = "localhost";
			defaultSettings.SmtpServerPort = 25;
            defaultSettings.EmailAddresses = new List<EmailAddress>(3);

            // Four sample recipients get cumulative flags: index 0 gets Lotto only, index 1 adds
            // Lotto Plus, index 2 adds PowerBall, and index 3 also becomes admin.
            for (int i = 0; i < 4; i++)
			{
                var emailAddress = new EmailAddress();
                emailAddress.Address = string.Format("address{0}@test.com", i);

                if (i >= 0)
                    emailAddress.SendLotto = true;
                if (i >= 1)
                    emailAddress.SendLottoPlus = true;
                if (i >= 2)
                    emailAddress.SendPowerBall = true;
                if (i == 3)
                    emailAddress.IsAdmin = true;

                defaultSettings.EmailAddresses.Add(emailAddress);
            }

			defaultSettings.SaveToFile(fileName);
		}

        public string FromAddress { get; set; }
        public string FromDisplayName { get; set; }
        public string SmtpServer { get; set; }
        public int SmtpServerPort { get; set; }
		public string UnsubscribeAddress { get; set; }
        /// <summary>
        /// Each entry's opt-in flags are read by Emailer.SendEmails to pick which sections and
        /// subject parts that recipient gets.
        /// </summary>
        public List<EmailAddress> EmailAddresses { get; set; }
	}
}
