/*
 * Answers profile questions for the scan queue: ScanHub uses IsOnBattery and IsOnBatteryLow to cap
 * threads and drop low-priority requests, and IsServer to consult the Samba open-file cache. These
 * static checks return fixed values, so the battery and server branches in ScanHub are not taken.
 * The clamd priority checks read one shared byte under locker.
 */
using System.Management;
using Microsoft.Win32;


using OpenAVServiceMode;
namespace OpenAVServiceMode.Antivirus
{
    using Pelmevel.Base;
    public class PerformanceProfile
    {
        private const string ClassName = "PerformanceProfile";
        /// <summary>
        /// The three checks below read 0 as low, 1 as under normal and 2 as normal; it starts at 0,
        /// so ClamdLowPriority returns true.
        /// </summary>
        private static byte clamdPriority = 0;
        private static readonly object locker = new object();

        public void Start(string act)
        {
            lock (locker)
            {
            }
        }

        public string GetProfile(MAC mac)
        {
            return "";
        }
        /// <summary>
        /// Only validates the name against AllProfiles: a match returns a default InfoRet, anything
        /// else a failed one, and nothing is stored.
        /// </summary>
        public InfoRet SetProfile(string profile)
        {
            if (AllProfiles().Exist(profile))
            {
                return new InfoRet();
            }
            else
                return new InfoRet(ClassName, "SetProfile", "", false);
        }


        public ArrayString AllProfiles()
        {
            // A fresh list is built on each call, so SetProfile's lookup always sees these five
            // names.
            ArrayString _r = new ArrayString();
            _r.Add("securest");
            _r.Add("performace");
            _r.Add("server");
            _r.Add("gamer");
            _r.Add("office");
            return _r;
        }
        public static bool IsPerformance()
        {
            return false;
        }
        public static bool ScanDlls()
        {
            return true;
        }
        public static bool IsServer()
        {
            return false;
        }
        public static bool IsOnBattery()
        {
            return false;
        }
        public static bool IsGamer()
        {
            return false;
        }
        public static bool IsOnBatteryLow()
        {
            return false;
        }
        public bool ClamdLowPriority()
        {
            bool _r;
            lock (locker)
            {
                _r = (clamdPriority == 0);
            }
            return _r;
        }
        public bool ClamdUnderNormalPriority()
        {
            bool _r;
            lock (locker)
            {
                _r = (clamdPriority == 1);
            }
            return _r;
        }
        public bool ClamdNormalPriority()
        {
            bool _r;
            lock (locker)
            {
                _r = (clamdPriority == 2);
            }
            return _r;
        }
        public static bool CanUseProxy()
        {
            return false;
        }
    }
}
