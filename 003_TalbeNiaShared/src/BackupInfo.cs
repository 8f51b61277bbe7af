namespace TalbeNia.Shared
{
    /// <summary>
    /// Where and for which project a recording or an error-history backup is written.
    /// </summary>
    public class BackupInfo
    {
        private string _backupDirectory;
        private string _modelName;
        private string _modelKey;
        private string _version;

        /// <summary>
        /// The record folder; each recording goes into a dated folder below it.
        /// </summary>
        public string BackupDirectory
        {
            get { return _backupDirectory; }
            set { _backupDirectory = value; }
        }

        /// <summary>
        /// The project's display name, used in file names.
        /// </summary>
        public string ModelName
        {
            get { return _modelName; }
            set { _modelName = value; }
        }

        /// <summary>
        /// The project's key, written into the recording so a replay finds its project.
        /// </summary>
        public string ModelKey
        {
            get { return _modelKey; }
            set { _modelKey = value; }
        }

        public string Version
        {
            get { return _version; }
            set { _version = value; }
        }
    }
}
