using System.Threading;

using OpenAVServiceMode.Antivirus.AntivirusProtocol;

namespace OpenAVServiceMode.Antivirus
{
    using Pelmevel.Base;

/* *
 * This class is an execptional scan system.                  <br>
 * Once an file has been scanned and the result is sent back. <br>
 * This function usualy serve to run an unicaly scanning      <br>

 * This class is blocking, the scan trigged is synchrone. this is why this class is called single.

 * usualy use to scan path fixed                              <br>

 * For exemple to scan mozillat per session,                  <br>
 * usualy we scan the value parameter in compositeProfile     <br>
 * this parameter has to be scanned only once for open session<br>
 */
    public class ScanSingle : ScanRequestInterface
    {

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
        private string path;
        private object locker;
        private bool done;
        private bool cisVirus;
        private bool cisSuspect;
        private int cpriority;
        private bool cIsScanning = false;
        private string uuid = "";
        private string virusname = "";
        private string antivirusname = "";
        private readonly object lockerScanHub = new object();
        /**
         *contructor
         *@param fpriority priority of scan
         */
        public ScanSingle(int fpriority)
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
            // AddRequest runs on a worker thread while this thread polls the done flag every 200
            // ms.
            Thread _th = new Thread(new ThreadStart(this.StartThread));
            _th.IsBackground = true;
            _th.Start();
            do
            {
                lock (locker)
                {
                    _d = done;
                }
                Thread.Sleep(200);
            } while (!_d);

            lock (locker)
            {
                // Resetting done lets the same instance be scanned again; results from the
                // previous run stay until the next EventScanEnd.
                done = false;
            }
            return new InfoRet();
        }


        public void StartThread()
        {
            // Passing this instance means ScanHub calls its EventScanEnd and EventScanDesc; a
            // refused request ends the wait here.
            if (!ScanHub.AddRequest(this)) EventScanEnd(false, false);
        }





        //-------------------------------
        /**
         * Check if there is virus
         * @return true if virus detected
         *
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
         * Path of file
         * @return path
         */
        public string PathGet() { return path; }
        /**
         * Come from to say the scan starts
         */
        public void EventScanStart() { }
        /**
         * Come from to say if the scan is done
         * isVirus : if virus found
         */
        public void EventScanEnd(bool fisVirus, bool fisSuspected)
        {
            lock (locker)
            {
                cisVirus = fisVirus;
                cisSuspect = fisSuspected;
                // Set last under the lock, so a caller that sees done also sees both result flags.
                done = true;
            }
        }
        /**
         * Priority of scan
         * @return high = 0, normal =1, low = 2
         */
        public int GetPriority() { return cpriority; }
        /**
         *Woong? thr result if any virus found, looks locally is result chec
         *@return the virus name
         */
        public string GetVirusName()
        {
            return virusname;
        }
        /**
         *Woong? thr result if any virus found, looks locally is result chec
         *@return teh anti virus nake
         */
        public string GetAntivirusName()
        {
            return antivirusname;
        }
        public bool IsForcedToScan()
        {
            return true;
        }
        /**
         * analitic description
         * @param the antivirusname that found a virus
         * @param desc description of virus
         */
        public void EventScanDesc(string avname, string desc)
        {
            lock (locker)
            {
                antivirusname = avname;
                virusname = desc;
            }
        }
        public bool isScanFile()
        {
            return true;
        }
        public bool isScanString()
        {
            return false;
        }
        /**
         *return string of empty string
         *
         *@return empty string
         */
        public string StringGet()
        {
            return "";
        }

        /**
         *return extension or empty string
         *
         *@return extension of file including "."  or empty string
         */
        public string ExtensionGet()
        {
            return "";
        }
        public bool isScanRegistry()
        {
            return false;
        }
    }
}
