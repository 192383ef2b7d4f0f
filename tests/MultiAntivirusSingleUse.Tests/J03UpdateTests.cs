using System.IO;
using System.Threading;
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
            // Now the database is current: freshclam prints no bar and exits with 0.
            ret = new Hub.UpdateAll().StartAndWait();
            Assert.True(ret.noFault(), ret.getFault());
        }

        [Fact]
        public void RunThatNeverReaches100IsNotEndUpdateAndTheNextRunStartsClean()
        {
            string mirror = Local("clamav/mirror");
            File.Delete(Local("clamav/clamav/multiav.ndb"));
            Directory.Move(mirror, mirror + ".off");
            try
            {
                InfoRet ret = new ClamdUpdate(false).UpdateNowAndReturn(new MAC("test"));
                Assert.False(ret.noFault());
                Assert.Contains("Not end update", ret.getFault());
                Assert.Contains("Not end update", new Hub.UpdateAll().StartAndWait().getFault());
            }
            finally
            {
                Directory.Move(mirror + ".off", mirror);
            }
            Hub.UpdateAll update = new Hub.UpdateAll();
            update.Start();
            Assert.False(update.DidEndJob());
            for (int i = 0; i < 300 && !update.DidEndJob(); i++) Thread.Sleep(100);
            Assert.True(update.DidEndJob());
            Assert.True(update.DidJobAllOk(), update.GetError());
        }
    }
}
