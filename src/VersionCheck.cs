/*
 * Manages the application-data folders and the update check, and prints the help text. Main calls
 * CreateAppDataFolders before anything else, because DoVersionCheck refuses to run without the
 * temp folder and the downloads are saved there. DoVersionCheck fetches a one-line version file
 * into the temp folder, compares its text with this assembly's version, logs the result and
 * deletes the file again. A failed fetch or read is logged rather than thrown. All output goes
 * through MainClass.AppendToLog, so it also ends up in the admin log.
 */
using System;
using System.Linq;

namespace NationalLotteryScraper
{
    public class VersionCheck : BaseFolderHandler
    {
        public VersionCheck()
            : base()
        {
        }

        /// <summary>
        /// Checks each folder separately and creates only what is missing, so it can run on every
        /// start without error.
        /// </summary>
        public void CreateAppDataFolders()
        {
            if (!System.IO.Directory.Exists(MainFolderName))
            {
                System.IO.Directory.CreateDirectory(MainFolderName);
            }

            // The temp folder sits inside the main one, so it is checked after the main folder.
            if (!System.IO.Directory.Exists(tempFolderName))
            {
                System.IO.Directory.CreateDirectory(tempFolderName);
            }
        }

        public String Version
        {
            get
            {
                // The assembly version in its four-part form, for example 1.2.0.0.
                return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        public void DoVersionCheck()
        {
            // First check if create the data folder
            if (!System.IO.Directory.Exists(tempFolderName))
            {
                // This throws rather than creating the folder, so the caller must have run
                // CreateAppDataFolders first.
                throw new System.IO.DirectoryNotFoundException("Temp folder not yet created");
            }

            // Print that we are checking versions
            MainClass.AppendToLog("Checking versions...");

            // Create the web client for our version file...
            using System.Net.WebClient wc = new System.Net.WebClient();

            // Build the path to the version file
            string versionFile = tempFolderName + System.IO.Path.DirectorySeparatorChar + "version.txt";

            // If the file exists, delete it (just-in-case
            if (System.IO.File.Exists(versionFile)) System.IO.File.Delete(versionFile);
            // The deletion of a leftover file above sits outside this try, so a failure there
            // still reaches the caller; only download and read errors are caught here.
            try
            {
                MainClass.AppendToLog("Downloading http://updates.example/version.txt...");
                wc.DownloadFile("http://updates.example/version.txt", versionFile);

                // Read the file
                String strLatestVersion = System.IO.File.ReadAllText(versionFile).Trim();

                MainClass.AppendToLog("Your version: " + this.Version);
                MainClass.AppendToLog("Latest version: " + strLatestVersion);

                // Compared as exact strings once the file's surrounding whitespace and newline are
                // trimmed.
                if (strLatestVersion != this.Version)
                {
                    MainClass.AppendToLog("Please download the latest version from\r\n http://updates.example/");
                }
                else
                {
                    MainClass.AppendToLog("You are running the latest version!");
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged and the run goes on, so being offline does not stop
                // the scrape.
                MainClass.AppendToLog(ex.Message);
            }

            // Clean up after us
            if (System.IO.File.Exists(versionFile)) System.IO.File.Delete(versionFile);
        }

        /// <summary>
        /// Writes the help through AppendToLog, so it shows on the console and in the admin log;
        /// Main returns right after calling it.
        /// </summary>
        public void DisplayHelp()
        {
            MainClass.AppendToLog("National Lottery Scraper");
            MainClass.AppendToLog("Copyright (c) 2010 Alex Example");
            MainClass.AppendToLog("Version: " + this.Version);
            MainClass.AppendToLog("===============================");
            MainClass.AppendToLog();
            MainClass.AppendToLog("Your configuration file path is as follows:");
            // The configuration path shown is the application-data folder from BaseFolderHandler.
            MainClass.AppendToLog("\t" + this.MainFolderName);
            MainClass.AppendToLog();
            MainClass.AppendToLog("If you would like to send e-mails from this application, follow the");
            MainClass.AppendToLog("instructions contained in the EmailSettings.xml file, located in the following");
            MainClass.AppendToLog("folder:");
            // This shows the folder the running assembly was loaded from, which is a different
            // folder from the one printed above.
            MainClass.AppendToLog("\t" + System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location));
            MainClass.AppendToLog();
            MainClass.AppendToLog("Usage:");
            MainClass.AppendToLog("  -?               Display this information");
            MainClass.AppendToLog("  --help           Display this information");
            MainClass.AppendToLog("  --noversioncheck Do not check for updates");
            MainClass.AppendToLog("  --pausewhendone  Wait for the user to press a key before exiting");
            MainClass.AppendToLog("  --nolotto        Do not download the Lotto file");
            MainClass.AppendToLog("  --nolottoplus    Do not download the Lotto Plus file");
            MainClass.AppendToLog("  --nopowerball    Do not download the PowerBall file");
            MainClass.AppendToLog("  --nosendemail    Do not e-mail the results to users specified in the ");
            MainClass.AppendToLog("                   EmailSettings.xml file, if present (see that file for ");
            MainClass.AppendToLog("                   details on how to set up e-mailing of results)");
            MainClass.AppendToLog("  --fakemail       Do not e-mail the results to users specified in the");
            MainClass.AppendToLog("                   EmailSettings.xml file. Rather, print out details of ");
            MainClass.AppendToLog("                   who the e-mail would be from, and which addresses would get");
            MainClass.AppendToLog("                   the e-mails. This setting has no effect if --nosendemail");
            MainClass.AppendToLog("                   is also specified");
            MainClass.AppendToLog();
            MainClass.AppendToLog("You can download the full binaries, and source files, from ");
            MainClass.AppendToLog("  http://updates.example/");
            MainClass.AppendToLog();
            MainClass.AppendToLog("This application is licensed under the GNU General Public License. For details,");
            MainClass.AppendToLog("see the file COPYING.txt in the zip file you downloaded. For the latest version");
            MainClass.AppendToLog("online, see");
            MainClass.AppendToLog("  http://www.gnu.org/licenses/gpl.html");
            MainClass.AppendToLog();
        }
    }
}
