/*
 * Holds process-wide settings for the antivirus module behind one shared lock: a loading status
 * counter and the local binary folder. Constructing a Module resolves that folder through VFS and
 * derives the clamav folder from it, so this must happen before ScanHub builds its configuration
 * paths.
 */
using System.IO;


using OpenAVServiceMode.Antivirus.EnginesScanner;
namespace OpenAVServiceMode.Antivirus
{
    using Pelmevel.Base;
    public class Module
    {

        public static int loadingStatus = 1;
        public static int PortClamd()
        {
            return 33100;
        }
        public static int LoadingStatus()
        {
            int _r;
            lock (locker)
            {
                _r = loadingStatus;
            }
            return _r;
        }
        /// <summary>
        /// These are instance methods, yet they change the static counter shared by every Module.
        /// </summary>
        public void AddLoadingStatus()
        {
            lock (locker)
            {
                loadingStatus++;
            }
        }

        public void SetLoadingStatus(int n)
        {
            lock (locker)
            {
                loadingStatus = n;
            }
        }

        public static string localPath;
        public static string clamPath;
        public static string LocalPath()
        {
            string _r;
            lock (locker)
            {
                _r = localPath;
            }
            return _r;
        }
        /// <summary>
        /// While localPath is still null, the concatenation yields append alone, e.g.
        /// "conf/scanrules".
        /// </summary>
        public static string LocalPath(string append)
        {
            string _r;
            lock (locker)
            {
                _r = localPath + append;
            }
            return _r;
        }
        private static object locker = new object();
        public Module()
        {
            MAC _clazz = new MAC("Module");
            VFS _vfs = new VFS();
            localPath = _vfs.Extends.GetPath(_clazz, "mybin");
            // For a localPath of "D:\bin\" this gives "D:\bin\clamav\", always ending with the
            // separator.
            clamPath = localPath + "clamav" + System.IO.Path.DirectorySeparatorChar;
        }
    }
}
