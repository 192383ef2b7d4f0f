using OpenAVServiceMode.Antivirus;
using OpenAVServiceMode.Antivirus.EnginesScanner;
using Xunit;

namespace MultiAntivirusSingleUse.Tests
{
    [Collection("clamd")]
    public class J07ScriptRulesTests
    {
        [Fact]
        public void J7_BatchWithDecodePairIsVirus()
        {
            ScanSingle scan = new ScanSingle(1);
            scan.Scan(Dirs.NewFile("run.bat", "@echo off\r\ncertutil -decode in.b64 out.exe\r\n"));
            Assert.True(scan.isVirus());
            Assert.Equal("PelmevelPrecognitive", scan.GetAntivirusName());
            Assert.Contains("certutil&&-decode", scan.GetVirusName());
        }

        static PelmevelPrecognitive Scan(string path)
        {
            PelmevelPrecognitive engine = new PelmevelPrecognitive();
            Assert.True(engine.Scan(new ScanRequestGeneric(1, path)).noFault());
            return engine;
        }

        [Theory]
        [InlineData("a.bat", "taskkill /im x.exe", true, false)]
        [InlineData("a.bat", "netsh advfirewall firewall add rule", true, false)]
        [InlineData("a.bat", "netsh interface show", false, false)]
        [InlineData("a.vbs", "shutdown /s", false, true)]
        [InlineData("a.txt", "taskkill /im x.exe", false, false)]
        [InlineData("a.js", "new ActiveXObject('WScript.Shell')", true, false)]
        public void DenyRulesAreVirusSuspectRulesSuspectPairsNeedBothParts(string name, string content, bool virus, bool suspect)
        {
            PelmevelPrecognitive engine = Scan(Dirs.NewFile(name, content));
            Assert.Equal(virus, engine.isVirus());
            Assert.Equal(suspect, engine.isSuspectet());
        }

        // A virus under these folders is reported as a suspect; no file can sit at a drive-letter
        // path here, so the path test is checked alone.
        [Theory]
        [InlineData("C:\\Program Files\\a\\x.bat", true)]
        [InlineData("C:\\Program Files (x86)\\x.bat", true)]
        [InlineData("/C:/Windows/x.bat", true)]
        [InlineData("C:\\Users\\x.bat", false)]
        [InlineData("c:\\windows\\x.bat", false)]
        public void SpecialPaths(string path, bool special)
        {
            Assert.Equal(special, new PelmevelPrecognitive().IsSpecialPath(new ScanRequestGeneric(1, path)));
        }

        [Fact]
        public void AnEngineKeepsNothingOfItsLastScan()
        {
            PelmevelPrecognitive engine = Scan(Dirs.NewFile("a.bat", "taskkill /im x.exe"));
            Assert.True(engine.isVirus());
            Assert.True(engine.Scan(new ScanRequestGeneric(1, Dirs.NewFile("b.bat", "echo hi"))).noFault());
            Assert.False(engine.isVirus());
            ClamdScan clamd = new ClamdScan();
            Assert.True(clamd.Scan(new ScanRequestGeneric(1, Dirs.NewFile("e.com", Dirs.Eicar))).noFault());
            Assert.True(clamd.isVirus());
            Assert.True(clamd.Scan(new ScanRequestGeneric(1, Dirs.NewTemp() + "\\none.com")).noFault());
            Assert.False(clamd.isVirus());
        }

        [Fact]
        public void ScriptOver512KbIsSuspect()
        {
            PelmevelPrecognitive big = Scan(Dirs.NewFile("big.bat", new string('a', 512 * 1024 + 1)));
            Assert.True(big.isSuspectet());
            Assert.Equal("Script suspected for command(s): Suspicious size, possible obfuscation", big.getVirusName());
            Assert.False(Scan(Dirs.NewFile("small.bat", new string('a', 512 * 1024))).isSuspectet());
        }
    }
}
