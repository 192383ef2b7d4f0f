using System;
using System.Text;
using System.Diagnostics;
using System.Threading;
using System.Collections.Generic;
using System.IO;

using OpenAVServiceMode.Antivirus.EnginesScanner;
using OpenAVServiceMode.Antivirus.AntivirusProtocol;
using OpenAVServiceMode.Antivirus.Profiles;
using OpenAVServiceMode.IntegrationSamba;
namespace OpenAVServiceMode.Antivirus
{
    using Pelmevel.Base;


/**
 * This class is a main cerebral center of Detection.
 * It acknowledge and accepte all scan requests.
 * It processes for detecting viruses.
 * </p>
 * File that should not be scan in Filesystem :
 * <ul>
 *   <li>C:/windows/temp/openavascan-*</li>
 *   <li>C:/Users/*ntuser.dat</li>
 * </ul>
 */
    public class ScanHub
    {
        /// <summary>
        /// Pending requests; this list object is also the lock that guards it, and JobsProcess
        /// holds it while picking the next job.
        /// </summary>
        private static List<ScanRequestInterface> jobS = new List<ScanRequestInterface>();//stock de tous les scans
        /// <summary>
        /// Requests handed to a scan thread; a request is removed by UUID when its scan finishes,
        /// and this list is the lock for runningThreads too.
        /// </summary>
        private static List<ScanRequestInterface> jobSscanning = new List<ScanRequestInterface>();//tous les scans encours
        private static int maxThreads;

        private static ArrayString cacheExludedFile;
        private static ArrayString cacheExludedFolder;
        private static ArrayString cacheExludedExtension;
        private static ArrayString cacheAcceptFile;
        private static ArrayString cacheAcceptFolder;
        private static ArrayString cacheAcceptExtension;

        public ScanHub() { }

        public static int SizeWaitingForScan()
        {
            int _r;
            lock (jobS)
            {
                _r = jobS.Count;
            }
            return _r;
        }
        public static int SizeScanning()
        {
            int _r;
            lock (jobSscanning)
            {
                _r = jobSscanning.Count;
            }
            return _r;
        }


        public static List<ScanRequestInterface> GetJobS()
        {
            List<ScanRequestInterface> _r = new List<ScanRequestInterface>();
            lock (jobS)
            {
                for (int _i = 0; _i < jobS.Count; _i++) _r.Add(jobS[_i]);
            }
            return _r;
        }
        public static List<ScanRequestInterface> GetJobSscanning()
        {
            List<ScanRequestInterface> _r = new List<ScanRequestInterface>();
            lock (jobSscanning)
            {
                for (int _i = 0; _i < jobSscanning.Count; _i++) _r.Add(jobSscanning[_i]);
            }
            return _r;
        }

        /**
       *Set max thread for all AntivirusHub system.
       *</p>
       *the function will chekc and modify the variable
       *if saveit is true then the conf file will be upggrate
       *and if system restart
       *the value will be kept for next time
       *<p>
       *@param t the value of the new threads
       *@param saveit if true the value of new thread will be use next time open
       */
        public static bool SetMaxThread(int t, bool saveit)
        {
            bool _r = false;

            // The accepted range is 1 to 1024, the same range InitMaxThreads keeps on the next
            // load.
            if (t > 0 && t < 1025)
            {
                lock (maxThreadLocker)
                {
                    maxThreads = t;
                    if (saveit)
                    {

                        ConfFile _conf = new ConfFile(new MAC("ScanHub"), Module.LocalPath("conf/openav/threads"), t);
                        _conf.Set(t);
                    }
                }
                _r = true;
            }
            return _r;

        }

        /**
         *get the number of running thread
         *<p>
         *@return number of running thread
         */
        public static int GetMaxThread()
        {
            int _r;
            lock (maxThreadLocker)
            {
                _r= maxThreads;
            }
            // Zero means Start has not run yet, so the limit is loaded lazily on first use.
            if (_r == 0)
            {
                InitMaxThreads();
                lock (maxThreadLocker)
                {
                    _r = maxThreads;
                }
            }


            // Battery limits are applied on each call and never stored, so the saved value returns
            // once on mains power: for example 8 becomes 2 on battery, or 1 when the battery is
            // low.
            if (PerformanceProfile.IsOnBattery())
            {
                if (PerformanceProfile.IsOnBatteryLow())
                    _r = 1;
                else
                    if (_r > 2) _r = 2;
            }
            return _r;

        }


        public static void Start()
        {
            MAC _clazz = new MAC("ScanHub");
            // These are the default exclusion entries passed to ConfDb; each rule is a
            // four-character type prefix followed by its value.
            string[] _conf = new string[] {"EEX:.dat", "EEX:.pf", "EEX:.part", "EEX:.ost", "EEX:-wal", "EEX:-shm", "EEX:.log", "EEX:conf", "EEX:.1", "EEX:tmp", "EEX:.sqlite", "EEX:lock", "EEX:clamtmp", "EEX:.dbx", "EEX:.evt", "EEX:.ntf", "EEX:.tbb", "EEX:.vdi", "EEX:.vhd", "EEX:.vmdk" };
            ConfDb _scodb = new ConfDb(_clazz, Module.LocalPath("conf/scanrules"), _conf);

            // All six caches are filled here, and canScan dereferences the excluded caches without
            // a null check, so Start must run before any request is added.
            cacheExludedFile = _scodb.GetStartWith("EFI:", false);
            cacheExludedFolder = _scodb.GetStartWith("EFL:", false);
            cacheExludedExtension = _scodb.GetStartWith("EEX:", false);
            cacheAcceptFile = _scodb.GetStartWith("AFI:", false);
            cacheAcceptFolder = _scodb.GetStartWith("AFL:", false);
            cacheAcceptExtension = _scodb.GetStartWith("AEX:", false);

            InitMaxThreads();
        }
        private static void InitMaxThreads()
        {
            lock (maxThreadLocker)
            {
                // The default is three threads per processor, so 4 cores give 12.
                ConfFile _conf = new ConfFile(Module.LocalPath("conf/openav/threads"), (Environment.ProcessorCount * 3));
                maxThreads = _conf.GetInt();

                if (maxThreads <= 0 || maxThreads > 1024)
                {
                    maxThreads = (Environment.ProcessorCount * 3);
                    // Guards against a processor count of zero, which keeps at least one scan
                    // thread.
                    if (!(maxThreads > 0))
                        maxThreads = 1;
                }
            }
        }

        public static void Stop()
        {
        }


        //runtime manualy
        public static void AddException(string path)
        {
            // The entry goes into the excluded files, lower-cased as canScan compares them.
            cacheExludedFile.Add(path.ToLower());
        }
        public static void RemoveException(string path)
        {
            cacheExludedFile.Kill(path.ToLower());
        }



        /// <summary>
        /// The caller must hold the jobSscanning lock; paths are compared exactly, including case.
        /// </summary>
        private static bool ContainsAlreadyScanning(ScanRequestInterface job)
        {
            for (int _i = 0; _i < jobSscanning.Count; _i++)
            {
                if (jobSscanning[_i].PathGet().CompareTo(job.PathGet()) == 0)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// The caller must hold the jobS lock.
        /// </summary>
        private static bool ContainsAlreadyAdd(ScanRequestInterface job)
        {
            for (int _i = 0; _i < jobS.Count; _i++)
            {
                if (jobS[_i].PathGet().CompareTo(job.PathGet()) == 0)
                    return true;
            }
            return false;
        }


        /**
         *Add request to Scan a file
         *
         * @param priority 0=high , 1=normal , 2=low
         * @param string path file
         * @param bool forcetoScan
         */
        public static void AddRequest(int fPriority, string fPath, bool fFroceToScan)
        {
            AddRequest(new ScanRequestGeneric(fPriority, fPath, fFroceToScan));
        }

        /**
         *Add request to Scan a file
         * @param int priority 0=high , 1=normal , 2=low
         * @param string path file
         */
        public static void AddRequest(int fPriority, string fPath)
        {
            AddRequest(new ScanRequestGeneric(fPriority, fPath));
        }

        /**
         * Add request to Scan a file
         * @param job the job t0o scan
         * @return false if the request was refused
         */
        public static bool AddRequest(ScanRequestInterface job)
        {
            // A forced request skips the Thunderbird check but still goes through canScan below
            // when it is a file scan.
            if (job.IsForcedToScan() || job.isScanString() || Thunderbird.CanScan(job.PathGet()))
            {
                bool _shalladdq = true;
                //test if the request pririty should be added
                if (job.GetPriority() == 2 && PerformanceProfile.IsOnBattery() && PerformanceProfile.IsOnBatteryLow())
                {
                    _shalladdq = false;
                }

                //test if already exist;
                if (_shalladdq)
                {
                    lock (jobS)
                    {
                        // String scans bypass path filtering and duplicate checks; a file is
                        // queued only if canScan passes and the same path is not already waiting.
                        _shalladdq = (job.isScanString() || (job.isScanFile() && canScan(job.PathGet()) && (!ContainsAlreadyAdd(job))));
                    }
                }

                //test if already exist;
                if (_shalladdq)
                {
                    lock (jobSscanning)
                    {
                        // A file already being scanned is not queued again. This runs under a
                        // separate lock from the waiting check, so both checks are not atomic
                        // together.
                        _shalladdq = (job.isScanString() || (job.isScanFile() && (!ContainsAlreadyScanning(job))));
                    }
                }

                if (_shalladdq)
                {
                    lock (jobS)
                    {
                        jobS.Add(job);
                    }

                    // A fresh instance only lets the instance method run; all the state it uses is
                    // static.
                    new ScanHub().JobsProcess();
                    return true;
                }
            }
            return false;
        }
        /**
         *give a list of runing scan
         *@return list of path thta is running for a scan
         */
        public static ArrayString GetListScanningNow()
        {
            ArrayString _r = new ArrayString();
            lock (jobSscanning)
            {
                for (int _i = 0; _i < jobSscanning.Count; _i++)
                    _r.Add(jobSscanning[_i].PathGet());
            }

            return _r;
        }





        /**
         * Return true if file exist and isfileopen (open by an proces)
         * @param the file path to test
         * @return if file is open 
         *
         * if openAVserviceprofile isServer , will test the cache file open for samba
         * @return if file is in opensamba cache 
         */
        private bool IsFileOpened(string path)
        {
            // In server mode, a file recorded as open by Samba counts as open without touching the
            // disk.
            if (PerformanceProfile.IsServer() && SambaOpenFileCache.IsFileOpen(path))
            {
                return true;
            }
            else
            {
                bool _r = false;
                FileStream _fs = null;
                try
                {
                    try
                    {
                        // Exclusive read-write access fails with IOException while another process
                        // holds the file. On access denial, read-only is tried before the file is
                        // judged open.
                        _fs = System.IO.File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                    }
                    catch (UnauthorizedAccessException)
                    {
                        try
                        {
                            _fs = System.IO.File.Open(path, FileMode.Open, FileAccess.Read, FileShare.None);
                        }
                        catch (Exception)
                        {
                            _r = true;
                        }
                    }
                    catch (IOException)
                    {
                        // Only IOException and access errors are caught here; any other exception
                        // from File.Open passes to the caller.
                        _r = true;
                    }
                }
                finally
                {
                    if (_fs != null)
                    {
                        _fs.Close();
                        _fs.Dispose();
                    }
                }
                return _r;
            }
        }
        /**
         *Check if File Exist
         * @param file path
         * @return true if file exist
         */
        private bool IsFileExist(string path)
        {
            try
            {
                return File.Exists(path);
            }
            catch (Exception)
            {
                return false;
            }
        }


        /**
         * Scan file if file jobS.Count != 0 ans runningThreads<maxtheads
         */
        private void JobsProcess()
        {
            int _runningThreadsloc;
            ScanRequestInterface _job = null;

            int _maxLocalThreads = ScanHub.GetMaxThread();

            lock (jobS)
            {
                // The thread count is read and raised while jobS is held, so two concurrent calls
                // cannot both take the last free thread.
                lock (jobSscanning)
                {
                    _runningThreadsloc = runningThreads;
                }
                bool _loopcontinue;
                do
                {
                    _loopcontinue = false;
                    bool _canadd = _runningThreadsloc < _maxLocalThreads;
                    int _size = jobS.Count;
                    if (_size != 0 & _canadd)
                    {
                        //----Select job witch is higher priority
                        int _prio = jobS[0].GetPriority();
                        int _indexPrio = 0;
                        for (int n = 1; n < _size; n++)
                        {
                            if (jobS[n].GetPriority() < _prio)
                            {
                                _prio = jobS[n].GetPriority();
                                _indexPrio = n;
                            }
                        }

                        // Low-priority jobs are checked for existence and open state; higher
                        // priorities are started without either check.
                        if (_prio == 2)
                        {
                            if (IsFileExist(jobS[_indexPrio].PathGet()))
                            {
                                if (IsFileOpened(jobS[_indexPrio].PathGet()))
                                {
                                    bool bfind = false;
                                    // Finds the first queued file that is not open. If every file
                                    // is open, no job is started on this call.
                                    for (int n = 0; !bfind && n < jobS.Count; n++)
                                    {
                                        if (_prio != 2 || !IsFileOpened(jobS[n].PathGet()))
                                        {
                                            _job = jobS[n];
                                            jobS.RemoveAt(n);
                                            bfind = true;
                                        }
                                    }
                                }
                                else
                                {
                                    _job = jobS[_indexPrio];
                                    jobS.RemoveAt(_indexPrio);
                                }
                            }
                            else
                            {
                                // The missing file is dropped and selection repeats. The 300 ms
                                // sleep happens while jobS is locked, so AddRequest blocks
                                // meanwhile.
                                jobS.RemoveAt(_indexPrio);
                                _loopcontinue = true;
                                Thread.Sleep(300);
                            }
                        }
                        else
                        {
                            _job = jobS[_indexPrio];
                            jobS.RemoveAt(_indexPrio);
                        }
                    }
                } while (_loopcontinue);

                if (_job != null)
                {
                    lock (jobSscanning)
                    {
                        jobSscanning.Add(_job);
                        // Counted under the jobSscanning lock, the same lock GetRunningThreads and
                        // ThreadScan use.
                        runningThreads++;
                    }
                }
            }

            if (_job != null)
            {
                Thread _thread = new Thread(new ThreadStart(ThreadScan));
                _thread.IsBackground = true;
                _thread.Start();
            }
        }




        /**
        * This is the thread to envoke diferents anti virus sopftwares
        */
        private void ThreadScan()
        {
            ScanRequestInterface _job = null;
            lock (jobSscanning)
            {
                if (jobSscanning.Count != 0)
                {
                    bool _find = false;
                    // Each thread claims the first entry not yet marked running, so a thread may
                    // scan a job other than the one its JobsProcess call queued.
                    for (int n = 0; !_find && n < jobSscanning.Count; n++)
                    {
                        if (!jobSscanning[n].isRunning())
                        {
                            _find = true;
                            _job = jobSscanning[n];
                            jobSscanning[n].SetRunning();
                            // The UUID is set at claim time and used to remove exactly this entry
                            // afterwards, even when two entries share a path.
                            jobSscanning[n].GenerateUUID();
                        }
                    }
                }
                else
                    Report.SBug("ScanHub", "ThreadScan", "jobSscanning is empty");
            }

            EnginesScan _escan = null;
            string _fault = null;
            try
            {
                _escan = new EnginesScan(false);
                _escan.Scan(_job);
            }
            catch (Exception m)
            {
                Report.SBug("ScanHub", "ThreadScan", m.Message);
                Report.SBug("ScanHub", "ThreadScan", new StackTrace(m).ToString());
                _fault = "Scan failed: " + m.Message;
            }

            if (_job != null)
            {
                lock (jobSscanning)
                {
                    // Walks backwards so that RemoveAt does not shift entries still to be visited.
                    for (int n = jobSscanning.Count - 1; n >= 0; n--)
                    {
                        if (jobSscanning[n].GetUUID().CompareTo(_job.GetUUID()) == 0)
                        {
                            jobSscanning[n] = null;
                            jobSscanning.RemoveAt(n);
                        }
                    }

                    runningThreads--;
                }
            }

            if (_fault != null && _job != null)
            {
                // A scan that threw did not look at the request, so it is reported as a suspect
                // with the error, not as clean.
                _job.EventScanDesc("ScanHub", _fault);
                _job.EventScanEnd(false, true);
                new AntivirusSuspect("ScanHub", _fault, _job.PathGet(), _job.isScanFile(), _job.isScanString(), _job.isScanRegistry());
            }
            else if (_escan != null)
            {
                bool _isVirus = _escan.isVirus();
                bool _issuspectet = _escan.isSuspectet();
                // Ends the wait of a blocking ScanSingle* caller, which polls for this event.
                _job.EventScanEnd(_isVirus, _issuspectet);
                if (_isVirus)
                {
                    string _av = _escan.getAntiVirusName();
                    string _desc = _escan.getVirusName();
                    _job.EventScanDesc(_av, _desc);
                    // The constructor itself records the detection in a static list; the instance
                    // is not kept.
                    new AntivirusAttack( _av, _desc, _job.PathGet(), _escan.WasFoundInFile(), _escan.WasFoundInString(), _escan.WasFoundInReg());
                }
                else
                    if (_issuspectet)
                {
                    string _av = _escan.getAntiVirusName();
                    string _desc = _escan.getVirusName();
                    _job.EventScanDesc(_av, _desc);
                    new AntivirusSuspect( _av, _desc, _job.PathGet(), _escan.WasFoundInFile(), _escan.WasFoundInString(), _escan.WasFoundInReg());
                }
            }

            // Each finished scan starts at most one more job, which keeps the queue draining
            // without a dispatcher thread.
            JobsProcess();
        }
        public static int GetRunningThreads()
        {
            int _r;
            lock (jobSscanning)
            {
                _r = runningThreads;
            }
            return _r;
        }
        /**
         *List of all RUnning path
         *
         *
         */
        public static ArrayString GetRunningPath()
        {
            ArrayString _r = new ArrayString();
            lock (jobSscanning)
            {
                for (int _i = 0; _i < jobSscanning.Count; _i++)
                {
                    _r.Add(jobSscanning[_i].PathGet());
                }
            }
            return _r;
        }

        public static int GetInfoTotWaitingFor()
        {
            int _r;
            lock (jobS)
            {
                _r = jobS.Count;
            }
            return _r;
        }
        public static string toGui(int priority)
        {
            StringBuilder _r = new StringBuilder();
            lock (jobS)
            {
                for (int _i = 0; _i < jobS.Count; _i++)
                    if (jobS[_i].GetPriority() == priority)
                        _r.AppendLine(jobS[_i].PathGet());
            }
            return _r.ToString();
        }

        /**
         * This function has been created to centralize any path forbiden. before that, all external extends, mails conaint a call to this function
         * By this way, imformation will not be lost in scripts extends or mails and all not desired analysing will be avoid.
         * @param path 
         * @return 
         */
        public static bool canScan(string path)
        {
            if (path == null)
                return false;
            // Every rule below matches against the lower-cased path, so cached rule values only
            // match if they are lower case.
            path = path.ToLower();
            if (
                (path.Contains("\\temp\\clamav-"))
                || (path.Contains(":\\system volume information"))
                || (path.StartsWith("c:\\windows\\temp\\openavascan-"))
                || ((path.StartsWith("c:\\users\\") && path.EndsWith("\\ntuser.dat"))))
            {
                return false;
            }
            try
            {
                // Directories and paths whose attributes cannot be read, such as missing or denied
                // files, are refused.
                if ((System.IO.File.GetAttributes(path) & System.IO.FileAttributes.Directory) == System.IO.FileAttributes.Directory) { return false; }
            }
            catch (Exception)
            {
                return false;
            }

            // Exclusion rules run first and always win over acceptance rules.
            if (cacheExludedFile.Contain(path))
                return false;

            int _i = 0;
            // On ne scan pas les dossiers de la liste
            for (; _i < cacheExludedFolder.Size(); _i++)
                if (path.StartsWith(cacheExludedFolder.Get(_i)))
                    return false;

            _i = 0;
            // On ne scan pas l'extension des fichiers interdits si il y en a
            for (; _i < cacheExludedExtension.Size(); _i++)
                if (path.EndsWith(cacheExludedExtension.Get(_i)))
                    return false;

            // On test si on autorise l'acces a des fichiers spécifiques
            bool _allow = false;
            // An empty accept-file list allows everything; otherwise only an exact match passes,
            // and that match returns at once, skipping the folder and extension rules.
            if (cacheAcceptFile == null || cacheAcceptFile.Size() == 0)
                _allow = true;

            _i = 0;
            for (; !_allow && _i < cacheAcceptFile.Size(); _i++)
                if (path.CompareTo(cacheAcceptFile.Get(_i)) == 0)
                    return true;

            if (!_allow) return false;

            // On test si on autorise l'acces a des dossier specifiques
            if (cacheAcceptFolder == null || cacheAcceptFolder.Size() == 0)
                _allow = true;
            else _allow = false;

            _i = 0;
            for (; !_allow && _i < cacheAcceptFolder.Size(); _i++)
                if (path.StartsWith(cacheAcceptFolder.Get(_i)))
                    _allow = true;

            if (!_allow) return false;

            // On test si les extensions sont limites
            if (cacheAcceptExtension == null || cacheAcceptExtension.Size() == 0)
                return true;

            _i = 0;
            for (; _i < cacheAcceptExtension.Size(); _i++)
                if (path.EndsWith(cacheAcceptExtension.Get(_i)))
                    return true;

            return false;
        }

        private static int runningThreads = 0;
        private static readonly object maxThreadLocker = new object();
    }
}
