using OpenAVServiceMode.Antivirus;
using Xunit;

namespace MultiAntivirusSingleUse.Tests
{
    [Collection("clamd")]
    public class J06ScanStringTests
    {
        [Fact]
        public void J6_ScanStringSendsTextToClamavInstream()
        {
            ScanSingleString scan = new ScanSingleString(1);
            scan.ScanString(Dirs.Eicar, ".txt");
            Assert.True(scan.isVirus());
            Assert.Equal("ClamAV", scan.GetAntivirusName());
            Assert.Equal("Eicar-Test-Signature.UNOFFICIAL", scan.GetVirusName());
        }

        [Theory]
        [InlineData(".js", true)]
        [InlineData(".txt", false)]
        public void JavaScriptRulesOnlyForJsExtension(string ext, bool virus)
        {
            ScanSingleString scan = new ScanSingleString(1);
            scan.ScanString("var sh = new ActiveXObject(\"WScript.Shell\");", ext);
            Assert.Equal(virus, scan.isVirus());
            if (virus) Assert.Contains("WScript.Shell", scan.GetVirusName());
        }
    }

    /// <summary>
    /// Outside the clamd collection: no clamd answers here.
    /// </summary>
    public class J06ScanStringWithoutClamdTests
    {
        [Fact]
        public void ScanThatFailsIsNotClean()
        {
            ScanSingleString scan = new ScanSingleString(1);
            Assert.True(scan.ScanString(Dirs.Eicar, ".txt").noFault());
            Assert.False(scan.isVirus());
            Assert.True(scan.isSuspect());
            Assert.StartsWith("Scan failed: ", scan.GetVirusName());
        }
    }
}
