using System;
using System.IO;
using TalbeNia.Shared;

namespace TalbeNia.Service
{
    /// <summary>
    /// The user's data folders under My Documents.
    /// </summary>
    public static class UserDataIO
    {
        /// <summary>
        /// Makes the record, report and setting folders where they are missing.
        /// </summary>
        public static void ValidateAllDataLocations()
        {
            string personal = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            Directory.CreateDirectory(personal + FilePathName.recordDirectory);
            Directory.CreateDirectory(personal + FilePathName.reportDirectory);
            Directory.CreateDirectory(personal + FilePathName.settingDirectory);
        }
    }
}
