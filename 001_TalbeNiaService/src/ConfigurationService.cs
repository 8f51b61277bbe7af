/*
 * Sets up the application's settings when constructed and then serves them to the rest of the
 * program. The constructor stores the entry assembly version, clears the per-user Setting folder
 * when that version changed, makes sure the record folder exists and decides the user mode from a
 * registry key. It then loads the market division file and groups the project files into
 * categories for the current region, in that order, because GenerateProjects reads
 * _marketDivision. Most other settings go through ConfigurationRegistry under "SetInfo", and a
 * getter that finds no value writes its default back. A background thread started last trims the
 * record folder to its size limit, oldest files first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO.Ports;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;

using TalbeNia.Shared;

namespace TalbeNia.Service
{
	public class ConfigurationService
	{
		private string _protocolFilePath = "";
		private string _displayFilePath = "";
		private string _simulationFilePath = "";
		/// <summary>
		/// Holds the entry assembly version without its last component, and is compared with the
		/// stored version to decide whether the Setting folder is wiped.
		/// </summary>
		private string _version;

		private CultureInfo _thisCultureInfo;
		private UserInfo _user;
		/// <summary>
		/// Filled by GenerateMarketDivision from MarketDivisionInfo.xml; GenerateProjects filters
		/// projects by its current region.
		/// </summary>
		private MarketDivisionPref _marketDivision;
		public MarketDivisionPref MarketDivisionPref
		{
			get { return _marketDivision; }
		}

		#region Public member variables
		public string ProtocolFilePath
		{
			get { return _protocolFilePath; }
			set { _protocolFilePath = value; }
		}

		/// <summary>
		/// Filled once by GenerateProjects during construction; it stays empty when the Projects
		/// folder or its .dvp files are missing.
		/// </summary>
		public List<ProjectCategory> Categories
		{
			get
			{
				return _categories;
			}
		}

		public string DisplayFilePath
		{
			get { return _displayFilePath; }
			set { _displayFilePath = value; }
		}

		public string SimulationFilePath
		{
			get { return _simulationFilePath; }
			set { _simulationFilePath = value; }
		}

		public string Version
		{
			get { return _version; }
		}

		/// <summary>
		/// Set in the constructor from VerifyUser; the setter replaces the value without checking
		/// it again.
		/// </summary>
		public UserInfo USER
		{
			get
			{
				return _user;
			}
			set
			{
				this._user = value;
			}
		}

		/// <summary>
		/// A negative value means the port has not been resolved yet, so SelectedPort resolves it
		/// on first read.
		/// </summary>
		private int portNumber = -1;

		public int SelectedPort
		{
			get
			{
				// The resolved number is stored at once; when no serial ports exist DeterminePort
				// gives -1, which stays negative, so the next read tries again.
				if (portNumber < 0)
                {
                    portNumber = DeterminePort();
					ConfigurationRegistry.SetData("SetInfo", "SerialPort", portNumber);
                }

				return portNumber;
			}
			set
			{
				portNumber = value;
				// Stored right away, so on a later start DeterminePort prefers this port if it is
				// still present.
				ConfigurationRegistry.SetData("SetInfo", "SerialPort", value);
			}
		}
		#endregion

		/// <summary>
		/// Initialized at its declaration, before the constructor body runs, so GenerateProjects
		/// can add to it.
		/// </summary>
		private List<ProjectCategory> _categories = new List<ProjectCategory>();

		#region Constructor
		public ConfigurationService()
		{
			_protocolFilePath = "";
			_displayFilePath = "";
			_simulationFilePath = "";

			string verText = Assembly.GetEntryAssembly().GetName().Version.ToString();
			int pos = verText.LastIndexOf(".");
			_version = verText.Substring(0, pos);

            // Must run after _version is set, because it compares the stored version against it.
            DeleteSettingDirIfVersionModified();

            UserDataIO.ValidateAllDataLocations();

            // Creates the default record folder even when BackupDirectory points elsewhere.
            if(!System.IO.Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\S-NET pro\\RecordData"))
            {
                System.IO.Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\S-NET pro\\RecordData");
            }
			//Check User
			_user = VerifyUser();
            // Must come before GenerateProjects, which reads _marketDivision; it throws
            // ApplicationException when the file is missing, which stops construction.
            GenerateMarketDivision();
			GenerateProjects();

            //정리되지 않은 예전 기록을 지우기
            DeleteOverRecordFiles();
		}

        /// <summary>
        /// Starts a new thread on each call and returns without waiting for the trim to finish.
        /// </summary>
        public void DeleteOverRecordFiles()
        {
            //이 쓰레드로 돌려도 되겠지...
            System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(DeleteOversizeInRecordFolder));
            thread.Start();
        }

		/// <summary>
		/// Searches the categories of the instance held by ServiceManager.ConfigService in order
		/// and returns the first project whose Key matches, or null if none does.
		/// </summary>
		public Project GetProjectByKey(string projectKey)
		{
			foreach (ProjectCategory eachCategory in ServiceManager.ConfigService.Categories)
			{
				foreach (Project eachprj in eachCategory.Projects)
				{
					if (eachprj.Key == projectKey)
					{
						return eachprj;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Returns true when any Project/Locale element has a Language attribute equal to the
		/// current UI culture's two-letter code, such as "en"; otherwise false.
		/// </summary>
		public bool CheckExistLocaleProgect(string filePath)
		{
			XmlReader reader = XmlReader.Create(filePath);
			XPathDocument doc;
			XPathNavigator xnav;
			XPathNodeIterator nodeIter;
			XPathNavigator navRoot;
			string fileLang;
			string curLang = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;

			doc = new XPathDocument(reader);
			// XPathDocument reads the whole file in its constructor, so the reader can be closed
			// before the navigator is used.
			reader.Close();
			xnav = doc.CreateNavigator();
			nodeIter = xnav.Select("Project/Locale");
			foreach (XPathNavigator nav in nodeIter)
			{
				fileLang = nav.GetAttribute("Language", "");
                if (fileLang == curLang) return true;
			}

            return false;
		}
		#endregion

		#region Public methods
		/// <summary>
		/// The constructor sets both paths to "", so this stays false until both are assigned.
		/// </summary>
		public bool ConfigCheck()
		{
			if (_protocolFilePath.Length < 1 || _displayFilePath.Length < 1)
			{
				Debug.WriteLine("Configuration Service isn't ready. Set the rule file path.\n");
				return false;
			}
			return true;
		}

        /// <summary>
        /// Gives string.Empty when keyName is null or the subkey is missing, and null when the
        /// subkey exists but has no UserKey value.
        /// </summary>
        public string GetUserKeyRegistry(string keyName)
        {
            string userKey = string.Empty;

            if (keyName != null)
            {
                Microsoft.Win32.RegistryKey recordKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(keyName);

                if (recordKey != null)
                {
                    userKey = (string)recordKey.GetValue("UserKey");
                    recordKey.Close();
                }
            }

            return userKey;
        }

        /// <summary>
        /// Opens the subkey for writing and creates it when missing; a null keyName does nothing.
        /// </summary>
        public void SetUserKeyRegistry(string keyName, string userKey)
        {
            if (keyName != null)
            {
                Microsoft.Win32.RegistryKey recordKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(keyName, true);

                if (recordKey == null)
                {
                    recordKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(keyName);
                }

                recordKey.SetValue("UserKey", userKey);
                recordKey.Close();
            }
        }

        /// <summary>
        /// With no stored BackupDirectory the default folder under the Personal folder is used and
        /// saved; the folder is created if missing before the path is returned.
        /// </summary>
        public string GetRecordFolderPath()
        {
            string path = (string)ConfigurationRegistry.GetData("SetInfo", "BackupDirectory");

            if(path == null)
            {
                //실제 경로는 Personal
                string personalPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                path = personalPath + "\\S-NET pro\\RecordData";

                SetRecordFolderPath(path);
            }

            if(System.IO.Directory.Exists(path) == false)
            {
                System.IO.Directory.CreateDirectory(path);
            }

            return path;
        }

        public void SetRecordFolderPath(string path)
        {
            ConfigurationRegistry.SetData("SetInfo", "BackupDirectory", path);
        }

        /// <summary>
        /// Defaults to 10, which is written back on the first read so later reads find a stored
        /// value.
        /// </summary>
        public int GetExcelRecordInterval()
        {
            int tmpInterval = 10;
            object tmp;

            tmp = ConfigurationRegistry.GetData("SetInfo", "ExcelRecordInterval");

            if (tmp == null)
            {
                ConfigurationRegistry.SetData("SetInfo", "ExcelRecordInterval", tmpInterval);
            }
            else
            {
                tmpInterval = (int)tmp;
            }
            return tmpInterval;
        }

        /// <summary>
        /// Also updates a running ExcelRecordService, so the new interval applies without a
        /// restart.
        /// </summary>
        public void SetExcelRecordInterval(int interval)
        {
            ConfigurationRegistry.SetData("SetInfo", "ExcelRecordInterval", interval);

            if (ServiceManager.ExcelRecordService != null)
            {
                ServiceManager.ExcelRecordService.Interval = interval;
            }
        }

        /// <summary>
        /// The limit is in megabytes; the default of 500 is written back on the first read.
        /// </summary>
        public int GetRecordFolderSize()
        {
            int tmpSize = 500;  //default size = 500 megabytes;
            object tmp;

            tmp = ConfigurationRegistry.GetData("SetInfo", "RecordFolderSize");

            if(tmp == null)
            {
                ConfigurationRegistry.SetData("SetInfo", "RecordFolderSize", tmpSize);
            }
            else
            {
                tmpSize = (int)tmp;
            }
            return tmpSize;
        }

        public void SetRecordFolderSize(int size)
        {
            ConfigurationRegistry.SetData("SetInfo", "RecordFolderSize", size);
        }

        public void SetAutoRecordEnable(bool enable)
        {
            ConfigurationRegistry.SetData("SetInfo", "AutoRecord", enable);
        }

        /// <summary>
        /// Defaults to true and writes it back; a stored value is taken as a string that bool.Parse
        /// accepts, such as "True".
        /// </summary>
        public bool GetAutoRecordEnable()
        {
            bool enable = true;    //default enable
            object tmp;

            tmp = ConfigurationRegistry.GetData("SetInfo", "AutoRecord");

            if(tmp == null)
            {
                ConfigurationRegistry.SetData("SetInfo", "AutoRecord", enable);
            }
            else
            {
                enable = bool.Parse((string)tmp);
            }

            return enable;
        }

		/// <summary>
		/// Returns null when no project key was saved or no loaded project has that key.
		/// </summary>
		public Project GetProjectFromRecentlySaved()
		{
            Project determindedPrj = null;
            string savedProjectKey = (string)ConfigurationRegistry.GetData("SetInfo", "Project");

            if (savedProjectKey != null)
            {
                determindedPrj = GetProjectByKey(savedProjectKey);
            }

            return determindedPrj;
		}

		/// <summary>
		/// Writes the Project value straight to the current user's registry, creating the subkey
		/// when it is missing.
		/// </summary>
		public void SaveRecentlyUsedProject(Project savingProject)
		{
            //registry modification
            string keystring = "Software\\S-NET pro\\SetInfo";
            Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(keystring, true);

            if (rk == null)
            {
                rk = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(keystring);
            }

            rk.SetValue("Project", savingProject.Key);
            rk.Close();
		}

		/// <summary>
		/// The stored UserKey must equal the derived key as eight uppercase hex digits, e.g.
		/// 0x1A2B3C gives "001A2B3C"; a match means USER, and anything else, including no key,
		/// means TRY_USER.
		/// </summary>
		public UserInfo VerifyUser()
		{
            uint volumeSerialNumber = UserAuthentication.GetVolumeSerial("C");
            string userKey = GetUserKeyRegistry("Software\\S-NET pro\\SetInfo");

            uint key = UserAuthentication.EncryptByTripleXor(volumeSerialNumber, CRYPTO_METHOD.REVERSE_VOLUME);    //Xor Algorigthm

            if (userKey == string.Format("{0,8:X8}", key))
            {
                //this program running on user mode
                return UserInfo.USER;
            }

            return UserInfo.TRY_USER;
		}
		#endregion Public methods

		#region Private methods
        /// <summary>
        /// Port names are sorted as strings; the saved port wins if it is still present, otherwise
        /// the number from the first name, e.g. COM3 and COM1 with saved 5 give the number from
        /// "COM1".
        /// </summary>
        private int DeterminePort()
        {
            List<string> tmpPortList =
                                  new List<string>(SerialPort.GetPortNames());
            tmpPortList.Sort();

            if (tmpPortList.Count == 0)
            {
                return -1;
            }

            object tmp = ConfigurationRegistry.GetData("SetInfo", "SerialPort");

            if (tmp != null)
            {
                int tmpPortNum;
                foreach (string item in tmpPortList)
                {
                    tmpPortNum = StringConvert.ExtractValidPortNum(item);

                    if (tmpPortNum == (int)tmp)
                    {
                        return (int)tmp;
                    }
                }
            }

            return StringConvert.ExtractValidPortNum(tmpPortList[0]);
        }

		/// <summary>
		/// Returns false after a warning when the Projects folder or .dvp files are missing;
		/// otherwise true, even if every project is filtered out.
		/// </summary>
		private bool GenerateProjects()
		{
			// 프로그램 실행시 projects에 속해있고 지역에 맞는 project로 _categories를 생성한다.
			bool existKor = false;
			string projectsFolderPath;

			projectsFolderPath = Application.StartupPath + "\\Projects";
			if (!System.IO.Directory.Exists(projectsFolderPath))
			{
				MessageBox.Show(LocalText.GetInstance().GetAppText("MainMenu_MsgProjectFolderNotExist"), LocalText.GetInstance().GetAppText("Idiom_ProgramName"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}

            string[] dvpFiles = System.IO.Directory.GetFiles(projectsFolderPath, "*.dvp");

			if (dvpFiles.Length == 0)
			{
				MessageBox.Show(LocalText.GetInstance().GetAppText("MainMenu_MsgProjectFileNotExist"), LocalText.GetInstance().GetAppText("Idiom_ProgramName"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}

            foreach (string eachfilepath in dvpFiles)
			{
				// prj파일에 들어있는 제조사의 지역을 확인하고 지역에 맞는 것만 출력하기 위해
				// categories을 모두 훑으면서 해당 지역의 제조사가 있는지 확인
				existKor = false;

                Project prj = Project.Parse(Application.StartupPath, eachfilepath);

				// "All Region" turns the region filter off; otherwise a project is kept only if
				// its RegionKeys contains the current region's key.
				if (this._marketDivision.GetCurrentRegion().Key != "All Region"
					&& !prj.RegionKeys.Contains(_marketDivision.GetCurrentRegion().Key))
				{
					continue;
				}

				//check valid file
				if (!FileControl.ValidProtocolFile(prj.ProtocolRulePath) ||
					!FileControl.ValidDisplayFile(prj.DisplayRulePath))
				{
					SystemLogger.WriteLine("Not valid: " + prj.ProtocolRulePath + " / " + prj.DisplayRulePath, false);
					continue;
				}

				// A category is created only when no existing one has the project's name, so names
				// stay unique and each project lands in exactly one category.
				foreach (ProjectCategory eachCategory in _categories)
				{
					if (eachCategory.CategoryName == prj.Category)
					{
						existKor = true;
						eachCategory.Projects.Add(prj);
					}
				}

				if (!existKor)
				{
					ProjectCategory pCategory = new ProjectCategory();
					pCategory.CategoryName = prj.Category;
					pCategory.CategoryKey = "Category_" + prj.Category;
					pCategory.Projects.Add(prj);
					_categories.Add(pCategory);
				}
			}
			return true;
		}

        private void DeleteSettingDirIfVersionModified()
        {
            // Reads the UserKey value of the "Version" subkey; a missing subkey gives
            // string.Empty, which differs from _version and so also triggers the wipe.
            string tempVer = GetUserKeyRegistry("Version");
            // Any difference from the stored version, or no stored value, removes the Setting
            // folder and then writes the new version; a failure to delete leaves the old version,
            // so the next start tries again.
            if (tempVer == null || _version != tempVer)
            {
                string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\S-NET pro\\Setting";
                try
                {
                    if (System.IO.Directory.Exists(path)) System.IO.Directory.Delete(path, true);
                    SetUserKeyRegistry("Version", _version);
                }
                catch (Exception e1)
                {
                }
            }
        }

		/// <summary>
		/// Logs and then throws when the file is missing, so construction cannot continue without
		/// market division data.
		/// </summary>
		private void GenerateMarketDivision()
        {
            string folderPath;
            //get market division pref setting file
            folderPath = Application.StartupPath + "\\Projects\\MarketDivisionInfo.xml";

            if (System.IO.File.Exists(folderPath) == false)
            {
                SystemLogger.WriteLine(folderPath + " " + LocalText.GetInstance().GetAppText("MainMenu_MsgFileNotExist"), true);
                throw new ApplicationException(folderPath + " " + LocalText.GetInstance().GetAppText("MainMenu_MsgFileNotExist"));
            }

            _marketDivision = MarketDivisionPref.Read(folderPath);
		}

        /// <summary>
        /// 기록 폴더가 최대 용량을 넘으면 오래된 파일부터 삭제
        /// </summary>
        private void DeleteOversizeInRecordFolder()
        {
            long maxRecordFileSize = this.GetRecordFolderSize();
            string folderPath = this.GetRecordFolderPath();
            long folderSize = 0;
            // Converts megabytes to bytes, e.g. 500 gives 524,288,000.
            long sizeBound = maxRecordFileSize * 1024 * 1024;   //Mega * 1Kilo * 1Kilo;
            string[] files;
            // Keyed by last write time so iteration runs oldest first; AddToSortList moves
            // clashing times apart.
            SortedList<DateTime, System.IO.FileInfo> sortedList = new SortedList<DateTime, System.IO.FileInfo>();    

            files = System.IO.Directory.GetFiles(folderPath, "*.*", System.IO.SearchOption.AllDirectories);

            System.IO.FileInfo f;

            foreach (string fileName in files)
            {
                f = new System.IO.FileInfo(fileName);
                folderSize += f.Length;
                AddToSortList(sortedList, f.LastWriteTime, f);
            }

            // The number of bytes to free, e.g. a 530 MB folder against a 500 MB limit gives 30
            // MB; files are then counted oldest first until their total reaches that amount.
            long difference = folderSize - sizeBound;

            if (difference <= 0)
            {
                return;
            }

            //find overed data limit
            int overedIndex = -1;
            long tmpSum = 0;
            foreach (System.IO.FileInfo eachFile in sortedList.Values)
            {
                tmpSum += eachFile.Length;
                if (tmpSum >= difference)
                {
                    // Every entry up to and including this position is deleted below.
                    overedIndex = sortedList.IndexOfValue(eachFile);

                    break;
                }
            }

            if (overedIndex < 0)
            {
                return;
            }

            //delete file
            for (int i = 0; i <= overedIndex; ++i)
            {
                f = sortedList.Values[i];
                // A file that cannot be deleted is skipped, and the remaining files are still
                // tried.
                try
                {
                    System.IO.File.Delete(f.FullName);
                }
                catch (Exception e)
                {
                }
            }

            //delete folder
            string[] dirs = System.IO.Directory.GetDirectories(folderPath, "*.", System.IO.SearchOption.AllDirectories);

            foreach (string str in dirs)
            {
                System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(str);
                try
                {
                    int dirFilesCount = di.GetFiles("*.*", System.IO.SearchOption.AllDirectories).Length;

                    if (dirFilesCount == 0)
                    {
                        System.IO.Directory.Delete(str, true);
                    }
                }
                catch(Exception e)
                {

                }
            }
        }

        /// <summary>
        /// A clashing time is retried 1 ms later, recursively, e.g. three files written at
        /// 10:00:00.000 get keys .000, .001 and .002, so all are kept in rough age order.
        /// </summary>
        private void AddToSortList(SortedList<DateTime, System.IO.FileInfo> fileSortList, DateTime sortTime, System.IO.FileInfo f)
        {
            if (fileSortList.ContainsKey(sortTime))
            {
                AddToSortList(fileSortList, sortTime.AddMilliseconds(1), f);
            }
            else
            {
                fileSortList.Add(sortTime, f);
            }
        }
		#endregion
	}
}
