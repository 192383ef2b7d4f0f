using System.IO;
using OpenAVServiceMode.Antivirus;
using OpenAVServiceMode.Antivirus.EngineUpdate;
using Pelmevel.Base;
using Xunit;

namespace MultiAntivirusSingleUse.Tests
{
    [Collection("clamd")]
    public class J03UpdateTests
    {
        static string Local(string path)
        {
            return Module.LocalPath(path).Substring(1);
        }

        [Fact]
        public void J3_UpdateAllWritesConfAndBringsDatabase()
        {
            File.Delete(Local("clamav/clamav/multiav.ndb"));
            InfoRet ret = new Hub.UpdateAll().StartAndWait();
            Assert.True(ret.noFault(), ret.getFault());
            Assert.True(File.Exists(Local("clamav/clamav/multiav.ndb")));
            Assert.Contains("DatabaseDirectory \"" + Local("clamav/clamav").Insert(0, "/") + "\"", File.ReadAllText(Local("clamav/freshclam.conf")));
            Assert.Equal(100, new ClamdUpdate(false).ApiGetPercent(new MAC("test")));
        }

        [Fact]
        public void RunThatNeverReaches100IsNotEndUpdate()
        {
            string mirror = Local("clamav/mirror");
            Directory.Move(mirror, mirror + ".off");
            try
            {
                InfoRet ret = new ClamdUpdate(false).UpdateNowAndReturn(new MAC("test"));
                Assert.False(ret.noFault());
                Assert.Contains("Not end update", ret.getFault());
            }
            finally
            {
                Directory.Move(mirror + ".off", mirror);
            }
        }
    }
}
