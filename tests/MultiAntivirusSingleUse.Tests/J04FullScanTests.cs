using System.Threading;
using OpenAVServiceMode.Antivirus.AntivirusProtocol;
using Pelmevel.Base;
using Xunit;

namespace MultiAntivirusSingleUse.Tests
{
    [Collection("clamd")]
    public class J04FullScanTests
    {
        [Fact]
        public void J4_ScanFilesWalksDrivesAndClamavFindsEicar()
        {
            string eicar = Dirs.NewFile("eicar.j4com", Dirs.Eicar);
            Dirs.NewFile("clean.j4com", "nothing here");
            ArrayString extensions = new ArrayString();
            extensions.Add(".j4com");
            Hub.ScanFiles scan = new Hub.ScanFiles();
            scan.Start(extensions);
            for (int i = 0; i < 1800 && !AntivirusAttack.GetVPath().toString().Contains(eicar); i++) Thread.Sleep(100);
            string found = AntivirusAttack.GetVPath().toString();
            Assert.Contains(eicar + " virus name: Eicar-Test-Signature", found);
            Assert.Contains("found by: ClamAV", found);
            Assert.DoesNotContain("clean.j4com", found);
        }
    }
}
