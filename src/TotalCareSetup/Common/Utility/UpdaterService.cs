/*
 * Schedules update checks, runs them through external VersionManager executables, and mirrors
 * their progress into a bindable Status property. The constructor restores the last check time
 * from a Version.ini in a per-machine data folder. It then starts an hourly timer and watches a
 * status file that the external process writes. Each timer tick uses UpdateFrequency and lastCheck
 * to decide whether a check is due, probes connectivity by downloading a file, and records the new
 * check time. It then either sets CHECKDUE for a subscriber to act on or launches the checker
 * directly. Commands go to the external process by writing an action file, and results come back
 * only through the status file watcher.
 */
using System;
using System.Windows;
using Microsoft.Win32;
using System.Threading;
using System.Diagnostics;
using System.Net;
using System.Timers;
using System.ComponentModel;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.IO;
using System.Text;

namespace TotalCareSetup.Common.Utility
{
    /// <summary>
    /// Timer and file watcher callbacks run on worker threads, so Status changes and their
    /// PropertyChanged events can arrive off the thread that created this object.
    /// </summary>
    public class UpdaterService: INotifyPropertyChanged
    {
        /// <summary>
        /// NEVER stops every timer-driven check; only CheckNow still runs one.
        /// </summary>
        public enum UpdaterServiceFrequencyEnum 
        {
            NEVER,
            WEEKLY,
            MONTHLY
        }

        /// <summary>
        /// Values are also parsed from the text of the status file, so these names must match what
        /// the external process writes, letter for letter, since Enum.TryParse is called
        /// case-sensitively.
        /// </summary>
        public enum UpdaterServiceStatusEnum
        {
            OK,
            CHECKDUE,
            CHECKING,
            PENDING,
            DOWNLOADING,
            RESTART,
            INSTALLING,
            DONE,
            CANCEL,
            UPTODATE
        }

        private Process    versionManagerProcess = null;
        private FileSystemWatcher statusFileWatcher = null;
        private string     versionManagerExe = AppDomain.CurrentDomain.BaseDirectory + "VersionManager.exe";
        /// <summary>
        /// StartUpdating runs this executable for the CheckOnly action and VersionManager.exe for
        /// every other action, both from the application's base directory.
        /// </summary>
        private string     versionCheckManagerExe = AppDomain.CurrentDomain.BaseDirectory + "VersionManagerCheck.exe";
        private string     versionManagerPath = AppDomain.CurrentDomain.BaseDirectory;
        private string     versionStatusDirPath = null;
        private const string versionStatusFileName = "AdvisorVersionStatus.txt";
        private const string versionActionFileName = "AdvisorVersionAction.txt";
        private string     versionManagerExeIni = null;
        /// <summary>
        /// One 255-character buffer, reused for every ini read by both the constructor and the
        /// watcher callback.
        /// </summary>
        private StringBuilder statusStringBuilder = new StringBuilder (255);

        private RegistryKey baseRegistryKey = Registry.CurrentUser; /* HKCU */
        /// <summary>
        /// Stays at DateTime.MinValue when Version.ini has no LastCheck, so a WEEKLY or MONTHLY
        /// schedule treats the first tick as due.
        /// </summary>
        private DateTime    lastCheck;

        /// <summary>
        /// Helper class to talk to the external component and to the nw monitor
        /// </summary>
        public UpdaterService()
        {
            string programDataDir = Environment.GetEnvironmentVariable("ProgramData");

            // If for some reason the environment variable is missing, fall back to ProgramFiles
            if (programDataDir == null || programDataDir.Length == 0)
            {
                programDataDir = Environment.GetEnvironmentVariable("ProgramFiles");
            }
            versionStatusDirPath = programDataDir + "\\MellaDor\\IXVEVO Advisor";

            // Must run before the watcher's Path is set, because FileSystemWatcher rejects a
            // directory that does not exist; it does nothing if the folder is already there.
            Directory.CreateDirectory(versionStatusDirPath);
            versionManagerExeIni = versionStatusDirPath + "\\Version.ini";

            // Get LastCheck ticks from Version.ini
            int isgood = CInteropServices.GetPrivateProfileString("Properties", "LastCheck", "", statusStringBuilder, 255, versionManagerExeIni);
            if (isgood != 0)
            {
                string tickString = statusStringBuilder.ToString();
                long val_out = 0;

                // Unparsable text falls back to 0 ticks, which is the same as having no stored
                // value.
                if (!Int64.TryParse(tickString, out val_out))
                {
                    val_out = 0;
                }
                lastCheck = new DateTime(val_out);
            }

            // this timer checks for updates every hour (internally, we check for updates on our update frequency)
            updaterTimer = new System.Timers.Timer();
            updaterTimer.Elapsed += new ElapsedEventHandler(UpdateAdvisorTimerEventHandler);
            // The hourly tick only polls; the handler decides from UpdateFrequency whether a check
            // actually runs.
            updaterTimer.Interval = 3600000; //millisecs == 1 hr
            updaterTimer.AutoReset = true;
            updaterTimer.Enabled = true;

            Status = UpdaterServiceStatusEnum.OK;

            // watch IXVEVO Advisor status file to retrieve status from VersionManager
            statusFileWatcher = new FileSystemWatcher();
            statusFileWatcher.Path = versionStatusDirPath;
            // Only write-time changes, creation and deletion of the one status file reach
            // OnStatusFileChanged.
            statusFileWatcher.NotifyFilter = NotifyFilters.LastWrite;
            statusFileWatcher.Filter = versionStatusFileName;

            // Add event handler.
            statusFileWatcher.Changed += new FileSystemEventHandler(OnStatusFileChanged);
            statusFileWatcher.Created += new FileSystemEventHandler(OnStatusFileChanged);
            // On deletion the read finds no Status key, so Status is left unchanged.
            statusFileWatcher.Deleted += new FileSystemEventHandler(OnStatusFileChanged);

            // Begin watching.
            statusFileWatcher.EnableRaisingEvents = true;
        }

        private UpdaterServiceFrequencyEnum updateFrequency;
        private bool notifyUser;
        private UpdaterServiceStatusEnum status;

        public UpdaterServiceFrequencyEnum UpdateFrequency
        { 
            get
            {
                return this.updateFrequency;
            }
            set
            {
                if (this.updateFrequency != value)
                {
                    this.updateFrequency = value;
                    this.NotifyPropertyChanged("UpdateFrequency");
                }
            }
        }

        public bool NotifyUser
        { 
            get
            {
                return this.notifyUser;
            }
            set
            {
                if (this.notifyUser != value)
                {
                    this.notifyUser = value;
                    this.NotifyPropertyChanged("NotifyUser");
                }
            }
        }

        public UpdaterServiceStatusEnum Status
        { 
            get
            {
                return this.status;
            }
            set
            {
                if (this.status != value)
                {
                    this.status = value;
                    this.NotifyPropertyChanged("Status");
                }
            }
        }

        private System.Timers.Timer updaterTimer;

        /// <summary>
        /// This periodically starts the VersionManager if any of the filter conditions is met
        /// One FC is that the last updated was installed more than updateFrequency ago
        /// The other FC is this is the first run.
        /// </summary>
        private void UpdateAdvisorTimerEventHandler(Object src, ElapsedEventArgs e)
        {
            DateTime now = DateTime.Now;
            DateTime referenceDate = now;

            // Works out when the next check is due. With WEEKLY and lastCheck on the 1st at 09:00,
            // the due time is the 8th at 09:00, so a tick at 10:00 on the 8th goes ahead. NEVER
            // uses now itself, which the test below always treats as not yet due.
            switch (this.updateFrequency)
            {
                case UpdaterServiceFrequencyEnum.NEVER:
                    referenceDate = now;
                    break;

                case UpdaterServiceFrequencyEnum.WEEKLY:
                    referenceDate = this.lastCheck.AddDays(7);
                    break;
                    
                case UpdaterServiceFrequencyEnum.MONTHLY:
                    referenceDate = this.lastCheck.AddMonths(1);
                    break;
            }

            // Check frequency before checking connectivity. (WEEKLY/MONTHLY)
            // CheckNow passes no timer event: the user asked, so it checks whatever the frequency.
            if (e != null && referenceDate >= now)
            {
                return;
            }

            // Check for internet connectivity
            string outString = System.Environment.GetEnvironmentVariable("temp") + "\\atishoukati.txt";

            try
            {
                using (WebClient webClient = new WebClient())
                {
                    webClient.DownloadFile("http://connectivity.example/atishoukati.txt", outString);
                }
            }
            catch
            {
                return;
            }


            // Only a successful connectivity probe advances lastCheck, and the value is saved as
            // ticks so the constructor can restore it.
            this.lastCheck = now;

            // save lastcheck to ini file
            CInteropServices.WritePrivateProfileString("Properties", "LastCheck", lastCheck.Ticks.ToString(), versionManagerExeIni);

            // if wanted, notify the user.
            if (this.NotifyUser == true)
            {
                // This branch starts no process; a subscriber to Status decides what happens next.
                this.Status = UpdaterServiceStatusEnum.CHECKDUE;

                // Scheduled updates flow:
                // 1. here
                // 2. UpdateManager user clicks
            }
            else //Just start the VersionManager - Ignore user preference.
            {
                StartUpdating("CheckOnly");
                // Scheduled updates flow:
                // 1. here
            }
        }

        /// <summary>
        /// Starts the external process without waiting for it; its progress comes back only through
        /// the status file.
        /// </summary>
        public void StartUpdating(string updateType)
        {
            ProcessStartInfo startInfo;
            
            if (updateType == "CheckOnly")
            {
                startInfo = new ProcessStartInfo(versionCheckManagerExe, updateType);
            }
            else
            {
                startInfo = new ProcessStartInfo(versionManagerExe, updateType);
            }

            startInfo.WorkingDirectory = this.versionManagerPath;
            this.versionManagerProcess = Process.Start(startInfo);
        }

        /// <summary>
        /// Runs on a watcher thread and may fire several times for one write; an unchanged Status
        /// does not raise PropertyChanged again.
        /// </summary>
        private void OnStatusFileChanged(object source, FileSystemEventArgs e)
        {
            string file = versionStatusDirPath + "\\" + versionStatusFileName;
            
            // Read status from ini file
            int result = CInteropServices.GetPrivateProfileString("Properties", "Status", "", statusStringBuilder, 255, file);
            if (result != 0)
            {
                string resultString = statusStringBuilder.ToString();
                // A status half-written or unknown is skipped; the next change of the file brings it
                UpdaterServiceStatusEnum resultStatus;
                // Numeric text also parses, so a file holding 3 sets PENDING.
                if (Enum.TryParse(resultString, out resultStatus))
                {
                    Status = resultStatus;
                }
            }
        }

        private void SetVersionManagerAction(string actionParam)
        {
            // The action file sits in the same folder as the status file that the watcher
            // observes.
            string actionFile = versionStatusDirPath + "\\" + versionActionFileName;
            CInteropServices.WritePrivateProfileString("Properties", "Action", actionParam, actionFile);    
        }

        public void CancelUpdating()
        {
            SetVersionManagerAction("CANCEL");
            // Status changes locally right away, while the external process sees the request only
            // when it reads the action file.
            this.Status = UpdaterServiceStatusEnum.CANCEL;
        }

        public void InstallUpdates()
        {
            // Unlike CancelUpdating, Status is not touched here; it changes only when the external
            // process updates the status file.
            SetVersionManagerAction("InstallUpdates");
        }

        public void CheckNow()
        {
            // The null ElapsedEventArgs makes the handler skip the frequency test; the
            // connectivity probe still applies, and a successful probe resets lastCheck.
            this.UpdateAdvisorTimerEventHandler(this, null);
        }
        
        #region INotifyPropertyChanged Member

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion
    }
}
