using System;
using System.IO;
using OpenAVServiceMode.Antivirus;
using Xunit;

namespace MultiAntivirusSingleUse.Tests
{
    [Collection("clamd")]
    public class J08ScanRulesTests
    {
        static string Local(string path)
        {
            return Module.LocalPath(path).Substring(1);
        }

        static void WithRules(string rules, Action test)
        {
            Directory.CreateDirectory(Local("conf"));
            File.WriteAllText(Local("conf/scanrules"), rules);
            ScanHub.Start();
            try { test(); }
            finally
            {
                File.Delete(Local("conf/scanrules"));
                ScanHub.Start();
            }
        }

        [Fact]
        public void J8_ExceptionsAndThreadLimitAreKept()
        {
            // An exception spares its file, whatever the case it is given in, and no other.
            string a = Dirs.NewFile("a.txt", "x");
            string b = Dirs.NewFile("b.txt", "x");
            ScanHub.AddException(a.ToUpper());
            try
            {
                Assert.False(ScanHub.canScan(a));
                Assert.True(ScanHub.canScan(b));
            }
            finally
            {
                ScanHub.RemoveException(a.ToUpper());
            }
            Assert.True(ScanHub.canScan(a));

            Assert.True(ScanHub.SetMaxThread(7, true));
            Assert.True(ScanHub.SetMaxThread(3, false));
            Assert.Equal(3, ScanHub.GetMaxThread());
            ScanHub.Start();
            Assert.Equal(7, ScanHub.GetMaxThread());
            Assert.Equal("7", File.ReadAllText(Local("conf/openav/threads")).Trim());
            File.Delete(Local("conf/openav/threads"));
            ScanHub.Start();
        }

        [Theory]
        [InlineData(0, false)]
        [InlineData(1, true)]
        [InlineData(1024, true)]
        [InlineData(1025, false)]
        public void ThreadLimitRange(int threads, bool accepted)
        {
            int before = ScanHub.GetMaxThread();
            Assert.Equal(accepted, ScanHub.SetMaxThread(threads, false));
            Assert.Equal(accepted ? threads : before, ScanHub.GetMaxThread());
            ScanHub.Start();
        }

        [Fact]
        public void SavedLimitIsKeptUpTo1024ElseThreePerProcessor()
        {
            ScanHub.SetMaxThread(600, true);
            ScanHub.Start();
            Assert.Equal(600, ScanHub.GetMaxThread());
            File.WriteAllText(Local("conf/openav/threads"), "1025");
            ScanHub.Start();
            Assert.Equal(Environment.ProcessorCount * 3, ScanHub.GetMaxThread());
            File.Delete(Local("conf/openav/threads"));
            ScanHub.Start();
        }

        [Theory]
        [InlineData("\\tmp\\clamav-1\\x.exe")]
        [InlineData("C:\\System Volume Information\\x")]
        [InlineData("c:\\windows\\temp\\openavascan-1")]
        [InlineData("C:\\Users\\bob\\NTUSER.DAT")]
        public void BuiltInRefusals(string path)
        {
            Assert.False(ScanHub.canScan(path));
        }

        [Fact]
        public void MissingFileAndFolderAreRefused()
        {
            string dir = Dirs.NewTemp();
            Assert.False(ScanHub.canScan(dir));
            Assert.False(ScanHub.canScan(dir + "\\none.txt"));
            Assert.False(ScanHub.canScan(null));
        }

        [Fact]
        public void ExclusionRulesWinOverAcceptRules()
        {
            string dir = Dirs.NewTemp().ToLower();
            string keep = dir + "\\keep.txt";
            File.WriteAllText(keep, "x");
            File.WriteAllText(dir + "\\skip.bin", "x");
            File.WriteAllText(dir + "\\file.txt", "x");
            Directory.CreateDirectory(dir + "\\sub");
            File.WriteAllText(dir + "\\sub\\in.txt", "x");
            WithRules("EEX:.bin\nEFI:" + dir + "\\file.txt\nEFL:" + dir + "\\sub\n", () =>
            {
                Assert.True(ScanHub.canScan(keep));
                Assert.False(ScanHub.canScan(dir + "\\skip.bin"));
                Assert.False(ScanHub.canScan(dir + "\\file.txt"));
                Assert.False(ScanHub.canScan(dir + "\\sub\\in.txt"));
                // Without the default rules, .log files pass.
                Assert.True(ScanHub.canScan(Dirs.NewFile("a.log", "x")));
            });
            WithRules("AFL:" + dir + "\\sub\nAEX:.txt\n", () =>
            {
                Assert.True(ScanHub.canScan(dir + "\\sub\\in.txt"));
                Assert.False(ScanHub.canScan(keep));
            });
            WithRules("AEX:.txt\n", () =>
            {
                Assert.True(ScanHub.canScan(keep));
                Assert.False(ScanHub.canScan(dir + "\\skip.bin"));
            });
        }

        [Fact]
        public void ProfileMustBeKnown()
        {
            Assert.True(new PerformanceProfile().SetProfile("gamer").noFault());
            Assert.False(new PerformanceProfile().SetProfile("turbo").noFault());
        }
    }
}
