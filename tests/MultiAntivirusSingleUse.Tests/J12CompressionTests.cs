using System.IO;
using Pelmevel.Base;
using Xunit;

namespace MultiAntivirusSingleUse.Tests
{
    public class J12CompressionTests
    {
        static readonly MAC mac = new MAC("test");

        [Fact]
        public void J12_FolderCompressedAndUnpackedByteEqual()
        {
            string dir = Dirs.NewTemp();
            string src = dir + "\\src";
            Directory.CreateDirectory(src);
            // Zero, 255 and CR LF would change under any text or line-ending conversion.
            byte[] data = new byte[] { 0, 1, 2, 255, 13, 10 };
            File.WriteAllBytes(src + "\\a.bin", data);
            Compression compression = new Compression();
            InfoTransfertConsole it = new InfoTransfertConsole();
            // Compress takes the folder in VFS form ("/" and forward slashes), while CompressFile
            // takes a plain path.
            Assert.True(compression.Compress(mac, it, "/" + src.Replace('\\', '/'), dir + "\\all.7z").noFault());
            Assert.True(compression.CompressFile(mac, it, src + "\\a.bin", dir + "\\one.7z").noFault());
            InfoRet ret = compression.Decompress(mac, it, dir + "\\all.7z", dir + "\\out");
            Assert.True(ret.noFault(), ret.getFault());
            // The folder archive unpacks with a.bin directly under out, not under src.
            Assert.Equal(data, File.ReadAllBytes(dir + "\\out\\a.bin"));
            Assert.True(compression.Decompress(mac, it, dir + "\\one.7z", dir + "\\out1").noFault());
            Assert.Equal(data, File.ReadAllBytes(dir + "\\out1\\a.bin"));
        }

        [Fact]
        public void FailedRunReturnsSevenZipText()
        {
            string dir = Dirs.NewTemp();
            InfoRet ret = new Compression().Decompress(mac, new InfoTransfertConsole(), dir + "\\none.7z", dir + "\\out");
            Assert.False(ret.noFault());
            // The fault carries 7-Zip's own output, from its banner to its scanning line.
            Assert.Contains("7zip error [7-Zip", ret.getFault());
            Assert.Contains("Scanning the drive for archives", ret.getFault());
        }
    }
}
