using System;
using System.Runtime;

using System.Threading;
using System.IO;
using OpenAVServiceMode.Antivirus.AntivirusProtocol;

using System.DirectoryServices.ActiveDirectory;

namespace OpenAVServiceMode.Antivirus
{
    using Pelmevel.Base;
    /* *
     * This class is an execptional scan system.                  <br>
     * Once an file has been scanned the result is sent back.     <br>
     * This class is blocking, the scan trigged is synchrone.     <br>
     */
    internal class ScanSingleAndForgote : ScanRequestInterface
    {
        private string path;
        private object locker;
        private bool done;
        private bool cisVirus;
        private bool cisSuspect;
        private int cpriority;

        public void GenerateUUID()
        {
            lock (lockerScanHub)
            {
                GString _g = new GString();
                _g.initRandomUUID();
                uuid = _g.toString();
            }
        }
        public string GetUUID()
        {
            string _r;
            lock (lockerScanHub)
            {
                _r = uuid;
            }
            return _r;
        }
        public bool isRunning()
        {
            bool _r;
            lock (lockerScanHub)
            {
                _r = cIsScanning;
            }
            return _r;
        }
        public void SetRunning()
        {
            lock (lockerScanHub)
            {
                cIsScanning = true;
            }
        }
        private bool cIsScanning = false;
        private string uuid = "";
        private string antivirusname = "";
        private string virusname = "";
        private readonly object lockerScanHub = new object();




        /**
         *contructor
         *@param fpriority priority of scan
         */
        public ScanSingleAndForgote(int fpriority)
        {
            locker = new object();
            done = false;
            cpriority = fpriority;
        }


        /**
         *Start the scan,
         *this method is blocking.
         *
         *@param string fpath path to File to scan
         *@return ok , if something occured time=to=time
         */
        public InfoRet Scan(string fpath)
        {
            path = fpath;
            bool _d = false;
            Thread _th = new Thread(new ThreadStart(this.StartThread));
            _th.IsBackground = true;
            _th.Start();
            do
            {
                lock (locker)
                {
                    _d = done;
                }
                // Waits without a timeout; a request that ScanHub refuses ends it at once.
                Thread.Sleep(200);
            } while (!_d);

            // Reset so the same instance can be scanned again.
            lock (locker)
            {
                done = false;
            }
            return new InfoRet();
        }


        public void StartThread()
        {
            if (!ScanHub.AddRequest(this)) EventScanEnd(false, false);
        }





        //-------------------------------
        /**
         * Get the result of sacn,
         * check the result after @see ScanSingleAndForgote.Scan has returned
         *
         * @return true if virus detected
         */
        public bool isVirus()
        {
            return cisVirus;
        }

        public bool isSuspect()
        {
            return cisSuspect;
        }

        /**
         * Apth of file
         * @return path
         */
        public string PathGet() { return path; }

        /**
         * Come from to say the scan starts
         * @param avname the antivirus name
         */
        public void EventScanStart(string avname)
        {
            // Only this overload stores the engine name; the parameterless EventScanStart does
            // nothing.
            lock (locker)
            {
                antivirusname = avname;
            }
        }
        /**
         * Come from to say if the scan is done
         * isVirus : if virus found
         */
        public void EventScanEnd(bool fisVirus, bool fisSuspect)
        {
            lock (locker)
            {
                cisVirus = fisVirus;
                cisSuspect = fisSuspect;
                // Set after the result flags, inside the same lock the Scan loop reads it with.
                done = true;
            }
        }

        /**
         * Priority of scan
         * @return high = 0, normal =1, low = 2
         */
        public int GetPriority() { return cpriority; }

        public bool IsForcedToScan()
        {
            return true;
        }
        /**
         * analitic description
         * @param desc description of virus
         */
        public void EventScanDesc(string desc)
        {
            lock (locker)
            {
                virusname = desc;
            }
        }

        public string StringGet()
        {
            return "";
        }

        public string ExtensionGet()
        {
            string _r;
            // Takes the text from the last dot of the file name, so "C:\a.b\file" and a name with
            // no dot give "".
            int _i = path.LastIndexOf('.');
            if (_i == -1 || _i < path.LastIndexOfAny(new char[] { '\\', '/' }))
            {
                _r = "";
            }
            else
            {
                _r = path.Substring(_i);
            }
            return _r;
        }

        public bool isScanFile()
        {
            return true;
        }
        public bool isScanString()
        {
            return false;
        }
        public bool isScanRegistry()
        {
            return false;
        }

        public void EventScanStart()
        {
        }

        public void EventScanDesc(string avname, string desc)
        {
            lock (locker)
            {
                antivirusname = avname;
                virusname = desc;
            }
        }
    }
}
