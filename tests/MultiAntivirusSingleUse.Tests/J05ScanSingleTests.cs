using System.IO;
using OpenAVServiceMode.Antivirus;
using Xunit;

namespace MultiAntivirusSingleUse.Tests
{
    [Collection("clamd")]
    public class J05ScanSingleTests
    {
        [Fact]
        public void J5_ScanSingleWaitsForClamavResult()
        {
            ScanSingle scan = new ScanSingle(1);
            Assert.True(scan.Scan(Dirs.NewFile("e.com", Dirs.Eicar)).noFault());
            Assert.True(scan.isVirus());
            Assert.False(scan.isSuspect());
            Assert.Equal("ClamAV", scan.GetAntivirusName());
            Assert.StartsWith("Eicar-Test-Signature", scan.GetVirusName());
            // A folder with '~' in its name, such as a short name, is scanned too.
            string tilde = Dirs.NewTemp() + "\\admini~1";
            Directory.CreateDirectory(tilde);
            File.WriteAllText(tilde + "\\e.com", Dirs.Eicar);
            ScanSingle scan2 = new ScanSingle(1);
            Assert.True(scan2.Scan(tilde + "\\e.com").noFault());
            Assert.True(scan2.isVirus());
        }

        [Fact]
        public void CleanFileIsNeitherVirusNorSuspect()
        {
            ScanSingleAndForgote scan = new ScanSingleAndForgote(1);
            scan.Scan(Dirs.NewFile("clean.com", "hello"));
            Assert.False(scan.isVirus());
            Assert.False(scan.isSuspect());
        }

        [Fact]
        public void PuaReplyIsSuspectNotVirus()
        {
            ScanSingle scan = new ScanSingle(1);
            scan.Scan(Dirs.NewFile("tool.exe", "xx " + Dirs.Pua + " yy"));
            Assert.False(scan.isVirus());
            Assert.True(scan.isSuspect());
            Assert.StartsWith("PUA.", scan.GetVirusName());
        }

        [Theory]
        [InlineData("missing")]
        [InlineData("folder")]
        [InlineData("excluded")]
        public void RefusedPathEndsTheWait(string kind)
        {
            string path = kind == "missing" ? Dirs.NewTemp() + "\\none.com"
                : kind == "folder" ? Dirs.NewTemp() : Dirs.NewFile("x.log", Dirs.Eicar);
            ScanSingle scan = new ScanSingle(1);
            Assert.True(scan.Scan(path).noFault());
            Assert.False(scan.isVirus());
            ScanSingleAndForgote forgote = new ScanSingleAndForgote(1);
            Assert.True(forgote.Scan(path).noFault());
            Assert.False(forgote.isVirus());
        }
    }
}
