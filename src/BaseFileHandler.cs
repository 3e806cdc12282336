using System;
using System.Linq;
using System.IO;
using System.Net;

namespace NationalLotteryScraper
{
    /// <summary>
    /// Base for anything downloaded to a temporary file: holds the URL, the local name, and
    /// download, delete and existence checks.
    /// </summary>
    public class BaseFileHandler : BaseFolderHandler
    {
        private string _url;

        #region Public properties
        /// <summary>
        /// The name of the downloaded file, if it has been downloaded
        /// </summary>
        public string FileName { get; private set; }
        #endregion Public properties

        #region Constructor
        public BaseFileHandler(string url)
            : base()
        {
            // The message text is passed as the parameter name of the exception.
            if (url == null) { throw new ArgumentNullException("url cannot be null"); }

            this.FileName = null;
            _url = url;
        }        
        #endregion Constructor

        /// <summary>
        /// Downloads the WebFile at currentUrl to the local machine.
        /// </summary>
        public void Download()
        {
            // Set the local file's name
            this.FileName = tempFolderName + Path.DirectorySeparatorChar + "nls-" + Environment.TickCount + ".html";

            // Step 1
            // Start by using the web client class to copy the file from the web to our local machine.
            using WebClient client = new WebClient();

            // Copy the file from the web to the local machine
            client.DownloadFile(_url, this.FileName);
        }

        /// <summary>
        /// Deletes the file, if it exists
        /// </summary>
        public void Delete()
        {
            // Deleting a missing file throws instead of being ignored, so Delete must be called at
            // most once after Download.
            if (File.Exists(this.FileName))
            {
                File.Delete(this.FileName);
            }
            else
            {
                throw new FileNotFoundException("File not found: " + this.FileName);
            }
        }

        /// <summary>
        /// Check if the file is null or not found, and forcefully terminate everything
        ///  if so
        /// </summary>
        public void CheckFileExists(string gameName)
        {
            // A null FileName means Download has not been called yet; gameName only changes the
            // message, and null or empty means the main page.
            if (this.FileName == null)
            {
                string _message = !string.IsNullOrEmpty(gameName) ? string.Format("The game file for {0} has not yet been downloaded", gameName) : "The main file has not yet been downloaded";
                throw new FileNotFoundException(_message);
            }

            if (!File.Exists(this.FileName))
            {
                throw new FileNotFoundException("File not found: " + this.FileName);
            }
        }
    }
}
