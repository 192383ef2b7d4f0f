using System;
using System.IO;
using System.Linq;
using System.Threading;
using MultiAntivirus.WebIntegration;
using MultiAntivirusSingleUse.Hub;
using Pelmevel.Base;
using Xunit;

namespace MultiAntivirusSingleUse.Tests
{
    /// <summary>
    /// Runs against the stand-in portal that stubs/portal/setup.sh starts.
    /// </summary>
    public class J10PortalTests
    {
        /// <summary>
        /// Each call gives 32 new hex digits, so entries left on the portal by earlier runs cannot
        /// satisfy the asserts.
        /// </summary>
        static string Unique()
        {
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// Polls up to 300 times at 100 ms, about 30 seconds at most. On timeout it returns without
        /// failing, so the asserts that follow report the failure.
        /// </summary>
        static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 300 && !condition(); i++) Thread.Sleep(100);
        }

        [Fact]
        public void J10_SubmitFileHubSendsFilesThatIdListGivesBack()
        {
            string a = Dirs.NewFile("a.exe", "first " + Unique());
            // Bytes whose base64 holds "+" and "/", and a file of a few hundred KB.
            string b = Dirs.NewFile("b.exe", "");
            File.WriteAllBytes(b, new byte[] { 0xfb, 0xff, 0xbf }.Concat(Guid.NewGuid().ToByteArray()).ToArray());
            // 300 * 1024 characters plus the 32 from Unique() make a file of 307,232 bytes.
            string c = Dirs.NewFile("c.exe", new string('c', 300 * 1024) + Unique());
            SubmitFileHub hub = new SubmitFileHub();
            hub.Add(a);
            hub.Add(b);
            hub.Add(c);
            WaitFor(() => !hub.IsSending());
            Suspected suspected = new Suspected();
            ArrayString ids = suspected.IdList();
            Assert.True(ids.noFault(), ids.getFault());
            string all = "";
            // Every listed suspect is joined into one text, so each file is found by content
            // whatever the order and whatever else the portal holds.
            for (int i = 0; i < ids.Size(); i++) all += suspected.GetBase64(ids.Get(i)).retVar + "\n";
            Assert.Contains(Convert.ToBase64String(File.ReadAllBytes(a)), all);
            Assert.Contains(Convert.ToBase64String(File.ReadAllBytes(b)), all);
            Assert.Contains(Convert.ToBase64String(File.ReadAllBytes(c)), all);
        }

        [Fact]
        public void SubmitUrlHubSendsAddressesWithQuery()
        {
            string url = "http://bad.example/x.php?a=" + Unique() + "&b=2";
            SubmitUrlHub hub = new SubmitUrlHub();
            hub.Add(url);
            WaitFor(() => !hub.IsSending());
            ArrayString urls = new SuspectedUrl().UrlList();
            Assert.True(urls.noFault());
            Assert.Contains(url, urls.toArray());
            string note = "seen #" + Unique() + " & kept=whole";
            Assert.True(new SuspectedUrl().UrlApp("phishing & co", url + "&c=3", note).noFault());
            // The stored record must keep the category, the address with its extra "&c=3" and the
            // note, with "&", "=" and "#" as sent.
            Assert.Contains("\"CATEGORY\": \"phishing & co\", \"SUSPECTED\": \"" + url + "&c=3\", \"NOTE\": \"" + note + "\"", File.ReadAllText("/var/lib/avportal/state.json"));
        }

        [Fact]
        public void RepeatIsSuccessAndListGivesBackWhatWasSent()
        {
            Popolarity popolarity = new Popolarity();
            string md = Unique();
            Assert.True(popolarity.AddApp("code", "app & co", "C:\\app.exe", "a=b", "1.0", md, "crc").noFault());
            // Sending the same entry a second time must still report no fault.
            Assert.True(popolarity.AddApp("code", "app & co", "C:\\app.exe", "a=b", "1.0", md, "crc").noFault());
            ArrayPopolarity list = popolarity.List();
            bool found = false;
            for (int i = 0; i < list.Size(); i++)
                found |= list.Get(i).md == md && list.Get(i).crc == "crc" && list.Get(i).path == "C:\\app.exe" && list.Get(i).name == "app & co" && list.Get(i).author == "a=b";
            Assert.True(found);
        }

        [Fact]
        public void ErrorTextComesBack()
        {
            InfoRet missing = new Popolarity().AddApp("code", "", "p", "a", "1", Unique(), "crc");
            Assert.False(missing.noFault());
            Assert.Contains("Error: missing APPNAME", missing.getFault());
            InfoRet noName = new StatisticsVirus().AddFound("", "", "hook", "ClamAV");
            Assert.Contains("virus name is empty", noName.getFault());
            Assert.True(new StatisticsVirus().AddFound("Eicar-Test-Signature", "", "hook", "ClamAV").noFault());
            InfoRetString unknown = new Suspected().GetBase64("no-such-id");
            Assert.Contains("Error: suspect not found", unknown.getFault());
        }

        [Fact]
        public void HugeSuspectsGoAsOnePostOrOneEach()
        {
            ArrayHugeSuspected items = new ArrayHugeSuspected();
            for (int i = 0; i < 2; i++)
            {
                InfoHugeSuspected item = new InfoHugeSuspected();
                item.md = Unique();
                item.base64 = "QUJD";
                item.path = "C:\\big" + i + ".exe";
                items.Add(item);
            }
            SusptectedHuge huge = new SusptectedHuge();
            Assert.True(huge.FileAdd(items).noFault());
            Assert.True(huge.FileAdd1(items).noFault());
            // An item with no fields set must be refused.
            Assert.False(huge.FileAdd(new InfoHugeSuspected()).noFault());
        }

        [Fact]
        public void ProblemReachesPortal()
        {
            // A value ending in a backslash must not escape the quote around it on curl's command line.
            string desc = "scan stops " + Unique() + " in C:\\ProgramData\\MultiAV\\";
            // Each backslash is doubled and the closing quote follows. For example, a value ending
            // in "MultiAV\" must appear as "MultiAV\\" followed by a quote.
            string stored = desc.Replace("\\", "\\\\") + "\"";
            new ApiProblems("scanner", desc).SendProblem();
            WaitFor(() => File.ReadAllText("/var/lib/avportal/state.json").Contains(stored));
            Assert.Contains(stored, File.ReadAllText("/var/lib/avportal/state.json"));
        }

        [Fact]
        public void ReplyRules()
        {
            XML reply = new XML(new InfoRetString("<result>already in the database</result><list>1\n2</list>"));
            Assert.True(reply.SubExist("list"));
            Assert.Equal("already in the database", reply.Sub("result").toString(""));
            // Result text other than "true" reads as false, not as the default.
            Assert.False(reply.Sub("result").toBool(false));
            Assert.True(new XML(new InfoRetString("<result>true</result>")).Sub("result").toBool(false));
            // Only an element with exactly this name counts, so "list" does not match "list123".
            Assert.False(reply.SubExist("list123"));
            // A missing element gives back the default passed in.
            Assert.Equal("", reply.Sub("error").toString(""));
            // A reply built as failed has no elements at all.
            Assert.False(new XML(new InfoRetString("c", "m", "down", false)).SubExist("result"));
        }
    }
}
