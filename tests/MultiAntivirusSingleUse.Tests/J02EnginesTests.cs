using System.Diagnostics;
using System.IO;
using System.Threading;
using Clamson.Clamd;
using OpenAVServiceMode.Antivirus;
using OpenAVServiceMode.Antivirus.EngineManager;
using Xunit;

namespace MultiAntivirusSingleUse.Tests
{
    [Collection("clamd")]
    public class J02EnginesTests
    {
        static bool WaitFor(System.Func<bool> condition)
        {
            for (int i = 0; i < 600 && !condition(); i++) Thread.Sleep(100);
            return condition();
        }

        [Fact]
        public void J2_JobClamdStartsHubAndClamdFromProgramFolder()
        {
            Assert.True(ClamdManager.isActive());
            Assert.True(new ClamdClient("127.0.0.1", Module.PortClamd()).Ping());
            string conf = File.ReadAllText(Module.LocalPath("clamav/clamd.conf").Substring(1));
            Assert.Contains("TCPSocket 33100", conf);
            Assert.Contains("clamav/clamav", conf);
            // ScanHub.Start loaded the default rules: .log files are refused.
            Assert.False(ScanHub.canScan(Dirs.NewFile("a.log", "x")));
            // jobClamd raises the loading status once the engines are up.
            Assert.True(WaitFor(() => Module.LoadingStatus() >= 2));
        }

        static string Pgrep()
        {
            ProcessStartInfo start = new ProcessStartInfo("pgrep", "-x clamd");
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            using (Process p = Process.Start(start)) return p.StandardOutput.ReadToEnd().Trim();
        }

        [Fact]
        public void WatchStartsClamdAgainWhenItDies()
        {
            string before = Pgrep();
            Assert.NotEqual("", before);
            Process.Start("kill", before).WaitForExit();
            Assert.True(WaitFor(() => !ClamdManager.isActive()));
            Assert.True(WaitFor(() => ClamdManager.isActive()));
            Assert.NotEqual(before, Pgrep());
        }
    }
}
