/*
 * Derives the folder paths from the user's application-data folder: MainFolderName adds a
 * NationalLotteryScraper subfolder, and tempFolderName adds a temp folder inside that; nothing is
 * created on disk here.
 */
using System;
using System.IO;

namespace NationalLotteryScraper
{
    public class BaseFolderHandler
    {
        protected string tempFolderName;

        public BaseFolderHandler()
        {
            // Get the temp folder..
            this.MainFolderName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + Path.DirectorySeparatorChar + "NationalLotteryScraper";

            tempFolderName = this.MainFolderName + Path.DirectorySeparatorChar + "temp";
        }

        public String MainFolderName { get; set; }
    }
}
