using System;

using OpenAVServiceMode.Antivirus.AntivirusProtocol;
namespace OpenAVServiceMode.Antivirus
{
    using OpenAVServiceMode.Antivirus.AntivirusProtocol;
    using Pelmevel.Base;



    public class ScanRequestGeneric : ScanRequestInterface
    {

        /// <summary>
        /// Locks on its own per-instance object, so it is independent of the ScanHub list locks.
        /// </summary>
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
        private string cpath;
        private bool cforceScanning = false;
        private int cpriority;
        private bool cIsScanning = false;
        private string uuid = "";
        private readonly object lockerScanHub = new object();


        public ScanRequestGeneric(int priority, string path, bool forcescan)
        {
            cpriority = priority;
            // A leading slash marks a forward-slash path: "/C:/a/b.txt" becomes "C:\a\b.txt".
            if (path.StartsWith("/"))
                cpath = path.Substring(1).Replace("/", "\\");
            else
                cpath = path;
            cforceScanning = forcescan;
        }

        public ScanRequestGeneric(int priority, string path)
        {
            cpriority = priority;
            if (path.StartsWith("/"))
                cpath = path.Substring(1).Replace("/", "\\");
            else
                cpath = path;
            cforceScanning = false;
        }

        /**
         * Path of file
         * @return path
         */
        public string PathGet() { return cpath; }

        /**
         * Come from to say the scan starts
         */
        public void EventScanStart() { }
        /**
         * Come from to say if the scan is done
         * isVirus : if virus found
         */
        public void EventScanEnd(bool isVirus, bool isSuspect) { }
        /**
         * Priority of scan
         * @return high = 0, normal =1, low = 2
         */
        public int GetPriority() { return cpriority; }
        /**
         * Force to scan
         * @return true to force sacn
         */
        public bool IsForcedToScan()
        {
            return cforceScanning;
        }


        /**
         * analitic description
         * @param the the antivirusname that found a virus
         * @param desc description of virus
         */
        public void EventScanDesc(string avname, string desc)
        {
        }

        /// <summary>
        /// Always true, so ScanHub runs the path filters and duplicate checks on this request.
        /// </summary>
        public bool isScanFile()
        {
            return true;
        }
        public bool isScanString()
        {
            return false;
        }
        /**
         *return the string to scan or empty string
         *
         *@return empty string
         */
        public string StringGet()
        {
            return "";
        }

        /**
         *return extension of file or empty string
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
