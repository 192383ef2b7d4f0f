using System;
using System.IO;
using System.Threading;
using OpenAVServiceMode.Antivirus;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MultiAntivirusSingleUse.Tests
{
    /// <summary>
    /// A string scan request whose scan waits at EventScanStart until Release, so it stays in
    /// ScanHub's lists while a test looks at them.
    /// </summary>
    class HeldRequest : ScanRequestInterface
    {
        private readonly string path;
        private readonly ManualResetEvent release = new ManualResetEvent(false);
        private string uuid = "";
        private bool running;

        public HeldRequest(string path) { this.path = path; }
        public void Release() { release.Set(); }
        public string PathGet() { return path; }
        public string StringGet() { return ""; }
        public string ExtensionGet() { return ""; }
        public int GetPriority() { return 1; }
        public bool IsForcedToScan() { return true; }
        public bool isScanFile() { return false; }
        public bool isScanString() { return true; }
        public bool isScanRegistry() { return false; }
        public void EventScanStart() { release.WaitOne(); }
        public void EventScanEnd(bool isVirus, bool isSuspect) { }
        public void EventScanDesc(string avname, string desc) { }
        public void GenerateUUID() { uuid = Guid.NewGuid().ToString(); }
        public string GetUUID() { return uuid; }
        public bool isRunning() { return running; }
        public void SetRunning() { running = true; }
    }

    static class Dirs
    {
        public const string Eicar = @"X5O!P%@AP[4\PZX54(P^)7CC)7}$EICAR-STANDARD-ANTIVIRUS-TEST-FILE!$H+H*";
        /// <summary>
        /// The made-up PUA signature of the stand-in mirror.
        /// </summary>
        public const string Pua = "MULTIAV-MADE-UP-PUA-TOOL-MARKER";

        /// <summary>
        /// Writes a file in a new temporary folder and gives its backslash path.
        /// </summary>
        public static string NewFile(string name, string content)
        {
            string path = NewTemp() + "\\" + name;
            File.WriteAllText(path, content);
            return path;
        }

        /// <summary>
        /// The tests' folders; each run starts by removing the last run's.
        /// </summary>
        static readonly string root = Path.Combine(Path.GetTempPath(), "mav-tests");

        static Dirs()
        {
            if (Directory.Exists(root)) Directory.Delete(root, true);
        }

        /// <summary>
        /// A new empty folder under /tmp, in the backslash form that the program's callers use.
        /// </summary>
        public static string NewTemp()
        {
            string dir = Path.Combine(root, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir.Replace('/', '\\');
        }
    }
}
