using System;
using System.IO;

namespace TalbeNia.Shared.IO
{
    /// <summary>
    /// Folder and file names of recordings.
    /// </summary>
    public static class IOPath
    {
        /// <summary>
        /// Today's folder (yyyy-MM-dd) under the backup folder, made if missing.
        /// </summary>
        public static string GenerateRecordDirectory(string backupDirectory, string modelName)
        {
            string path = backupDirectory + "\\" + DateTime.Now.ToString("yyyy-MM-dd");
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// A file name such as "Model_1.dvr", or "Model_143005_1.dvr" with the time of day when
        /// withTime is set.
        /// </summary>
        public static string GenerateFileName(string modelName, string extension, string counter, bool withTime)
        {
            string time = withTime ? "_" + DateTime.Now.ToString("HHmmss") : "";
            return modelName + time + "_" + counter + "." + extension;
        }
    }
}
