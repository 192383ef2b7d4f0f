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

     * The data scanned are only in memory no pysical file require for scan               <br>
     */
    class ScanSingleString : ScanRequestInterface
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
        private string str;
        private string ext;
        private object locker;
        private bool done;
        private bool cisVirus;
        private bool cisSuspect;
        private int cpriority;
        private string descsrc = "";
        private bool cIsScanning = false;
        private string uuid = "";
        private string virusname = "";
        private string antivirusname = "";
        private readonly object lockerScanHub = new object();

        /**
         *contructor
         *@param fpriority priority of scan
         *
         * str should'nt contain many time the same data(like log file) but many thread find he same virus AND
         * same string in one test
         */
        public ScanSingleString(int fpriority)
        {
            locker = new object();
            done = false;
            cpriority = fpriority;
        }

        public void SetDescriptionSource(string src)
        {
            // Returned by PathGet and used as the path for duplicate checks in ScanHub, recorded
            // detections and GUI lists.
            descsrc = src;
        }

        /**
         *@param string the data to scan
         *@param string(like .txt) extension the extension of string, chat should not be containged as "txt", empty if no extension ,the string scanned has no file to test extension
         *@return ok , if something occured time=to=time
         */
        public InfoRet ScanString(string fstr, string fext)
        {
            str = fstr;
            // The extension is kept as given and passed on through ExtensionGet.
            ext = fext;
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
                // Polls the done flag every 150 ms until EventScanEnd sets it; there is no
                // timeout.
                Thread.Sleep(150);
            } while (!_d);

            lock (locker)
            {
                // Resetting done lets the instance be reused for another string.
                done = false;
            }
            return new InfoRet();
        }


        public void StartThread()
        {
            ScanHub.AddRequest(this);
        }





        //-------------------------------
        /**
         * Get the result of sacn,
         * check the result after @see ScanSingleString.ScanString has returned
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
         * Description of the source of the data
         * @return description source
         */
        public string PathGet() { return descsrc; }


        public string StringGet()
        {
            return str;
        }

        public string ExtensionGet()
        {
            return ext;
        }
        /**
         * Come from to say the scan starts
         */
        public void EventScanStart()
        {

        }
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
                // Set last under the lock so the result flags are visible once ScanString sees
                // done.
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

        /// <summary>
        /// False here, together with isScanString returning true, makes ScanHub skip path filtering
        /// for this request.
        /// </summary>
        public bool isScanFile()
        {
            return false;
        }
        public bool isScanString()
        {
            return true;
        }
        public bool isScanRegistry()
        {
            return false;
        }

    }
}
