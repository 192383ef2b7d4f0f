using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Pelmevel.Base;
using Xunit;

namespace MultiAntivirusSingleUse.Tests
{
    public class J11VfsTests
    {
        static readonly MAC mac = new MAC("test");
        static readonly InfoTransfertConsole it = new InfoTransfertConsole();

        /// <summary>
        /// A local folder's VFS path: "/" and its absolute path.
        /// </summary>
        static string VfsDir()
        {
            // The trailing "/" lets tests append names directly.
            return "/" + Dirs.NewTemp().Replace('\\', '/') + "/";
        }

        [Fact]
        public void J11_LocalFilesThroughVfs()
        {
            VFS vfs = new VFS();
            string dir = VfsDir();
            FileInterface files = vfs.Backend(dir);
            Assert.True(vfs.FileSet(mac, dir + "sub/a.txt", "one").noFault());
            Assert.True(files.FileAppend(mac, dir + "sub/a.txt", "two").noFault());
            // Read back, the text is "onetwo" followed by one line ending.
            Assert.Equal("onetwo" + Environment.NewLine, vfs.FileGet(mac, dir + "sub/a.txt").retVar);
            // "onetwo" is 6 bytes and the line ending adds one, so 7 bytes where the newline is
            // one character.
            Assert.Equal(7, vfs.FileSize(mac, dir + "sub/a.txt").retVar);
            // FileDate is in Unix seconds and must fall within the last minute.
            Assert.InRange(DateTimeOffset.UtcNow.ToUnixTimeSeconds() - files.FileDate(mac, dir + "sub/a.txt").retVar, 0, 60);
            // The local backend takes a bare new name, and the file stays in sub/.
            Assert.True(files.FileRename(mac, dir + "sub/a.txt", "b.txt").noFault());
            FileFile local = (FileFile)files;
            Assert.True(local.FileCopy(mac, dir + "sub/b.txt", dir + "sub/c.txt").noFault());
            Assert.True(files.FolderMake(mac, dir + "other").noFault());
            Assert.True(local.FileMove(mac, dir + "sub/c.txt", dir + "other/d.txt").noFault());
            // Names come back relative to the listed folder.
            Assert.Equal(new[] { "b.txt" }, files.FolderList(mac, it, dir + "sub/", false, true).toArray());
            // Full paths come back. The prefix is cut and the paths sorted ordinally so the check
            // does not depend on listing order.
            Assert.Equal(new[] { "other/d.txt", "sub/b.txt" }, vfs.GetTreeOnlyFiles(mac, it, dir).toArray().Select(p => p.Substring(dir.Length)).OrderBy(p => p, StringComparer.Ordinal));
            Assert.True(files.FileKill(mac, dir + "sub/b.txt").noFault());
            Assert.False(vfs.FileExist(mac, dir + "sub/b.txt").retVar);
            Assert.True(vfs.FolderExist(mac, dir + "other").retVar);
        }

        [Fact]
        public void TreeKeepsExtensionsAndSkipsLinks()
        {
            string dir = VfsDir();
            VFS vfs = new VFS();
            vfs.FileSet(mac, dir + "a/x.com", "1");
            vfs.FileSet(mac, dir + "a/y.txt", "2");
            vfs.FileSet(mac, dir + "b/z.com", "3");
            // Substring(1) drops the leading "/" of the VFS path to get the plain path. "c" has no
            // ".com" extension.
            File.Create(dir.Substring(1) + "c").Close();
            Process.Start("ln", "-s " + dir.Substring(1) + "a " + dir.Substring(1) + "link").WaitForExit();
            // Expected: b/ is excluded, y.txt and c fail the extension filter, and the link is not
            // followed. That leaves a/ and a/x.com, with folders ending in "/".
            ArrayString found = vfs.GetTree(mac, it, dir, true, true, new[] { dir + "b/" }, new[] { ".com" });
            Assert.Equal(new[] { dir + "a/", dir + "a/x.com" }, found.toArray().OrderBy(p => p, StringComparer.Ordinal));
        }

        [Theory]
        [InlineData("http://host/a", typeof(FileHttp))]
        [InlineData("https://host/a", typeof(FileHttp))]
        [InlineData("process.123", typeof(FileTask))]
        [InlineData("/reg/HKEY_CURRENT_USER/Software/a", typeof(FileReg))]
        [InlineData("HKEY_LOCAL_MACHINE/Software/a", typeof(FileReg))]
        [InlineData("//tmp/a.txt", typeof(FileFile))]
        [InlineData("\\tmp\\a.txt", typeof(FileFile))]
        public void VfsPicksBackendByPathForm(string path, Type backend)
        {
            Assert.IsType(backend, new VFS().Backend(path));
        }

        [Fact]
        public void HttpPagesAreReadAndListed()
        {
            // Binding port 0 and stopping at once yields a free port number for HttpListener,
            // which needs a fixed one.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            string page = "<html><a href=\"a.txt\">a</a> <a href=\"sub/\">sub</a></html>";
            using (HttpListener server = new HttpListener())
            {
                server.Prefixes.Add("http://127.0.0.1:" + port + "/");
                server.Start();
                new Thread(() =>
                {
                    // Serves exactly four requests: one read, one listing and two existence
                    // checks.
                    for (int i = 0; i < 4; i++)
                    {
                        HttpListenerContext c = server.GetContext();
                        // An empty body stands for a page that FileExist must report as missing.
                        byte[] body = Encoding.UTF8.GetBytes(c.Request.Url.AbsolutePath.EndsWith("/empty") ? "" : page);
                        c.Response.OutputStream.Write(body, 0, body.Length);
                        c.Response.Close();
                    }
                }) { IsBackground = true }.Start();
                string url = "http://127.0.0.1:" + port + "/files/";
                Assert.Equal(page, new VFS().FileGet(mac, url).retVar);
                ArrayString list = new VFS().Backend(url).FolderList(mac, it, url, true, true);
                // The page's links become the listing in page order, and folder links keep their
                // "/".
                Assert.Equal(new[] { "a.txt", "sub/" }, list.toArray());
                Assert.True(new VFS().FileExist(mac, url).retVar);
                Assert.False(new VFS().FileExist(mac, url + "empty").retVar);
            }
        }

        [Fact]
        public void RegistryValuesSetReadAndKilled()
        {
            // A new GUID gives each run its own key.
            string key = "/reg/HKEY_CURRENT_USER/Software/MultiAvTest" + Guid.NewGuid().ToString("N") + "/";
            VFS vfs = new VFS();
            FileInterface reg = vfs.Backend(key);
            Assert.True(vfs.FileSet(mac, key + "name", "value").noFault());
            Assert.Equal("value", vfs.FileGet(mac, key + "name").retVar);
            Assert.True(vfs.FileExist(mac, key + "name").retVar);
            Assert.False(vfs.FileExist(mac, key + "other").retVar);
            Assert.Equal(new[] { "name" }, reg.FolderList(mac, it, key, false, true).toArray());
            // A DWORD value is read as its number.
            Assert.True(((FileReg)reg).FileSet(mac, key + "count", 5).noFault());
            Assert.Equal("5", vfs.FileGet(mac, key + "count").retVar);
            Assert.True(reg.FileKill(mac, key + "count").noFault());
            Assert.True(reg.FileAppend(mac, key + "name", "+").noFault());
            Assert.True(vfs.FileSet(mac, key + "kept", "k").noFault());
            // Unlike the local backend, the registry takes the full target path.
            Assert.True(reg.FileRename(mac, key + "name", key + "renamed").noFault());
            Assert.Equal("value+", vfs.FileGet(mac, key + "renamed").retVar);
            Assert.True(reg.FileKill(mac, key + "renamed").noFault());
            // With "count" and "renamed" killed, only "kept" remains.
            Assert.Equal(new[] { "kept" }, reg.FolderList(mac, it, key, false, true).toArray());
        }

        [Theory]
        [InlineData("HKEY_CURRENT_USER/", "not valid path")]
        [InlineData("HKEY_CURRENT_USER/NoSuchKey1234/", "not opening subkey")]
        public void RegistryListNeedsHiveAndExistingKey(string path, string fault)
        {
            // A bare hive is refused as a path, and a missing subkey fails on opening.
            ArrayString list = new FileReg().FolderList(mac, it, path, true, true);
            Assert.Contains(fault, list.getFault());
        }

        [Fact]
        public void ProcessesListedRunAndKilled()
        {
            FileTask tasks = new FileTask();
            // The list cannot be empty, since this test's own process is running.
            Assert.False(tasks.FolderList(mac, it, "process.", true, true).isEmpty());
            Assert.Equal("hello world", tasks.Execute(mac, "echo", "hello world", null).retVar);
            Assert.False(tasks.Execute(mac, "no-such-program", "", null).noFault());
            // A program that reads its input, and one that fills standard error first, end.
            Task<InfoRetString> cat = Task.Run(() => tasks.Execute(mac, "cat", "", new[] { "typed" }));
            Assert.True(cat.Wait(10000));
            Assert.Equal("typed", cat.Result.retVar);
            // 200,000 bytes on standard error exceed a usual pipe buffer, yet the run must end,
            // and only standard output comes back.
            Task<InfoRetString> noisy = Task.Run(() => tasks.Execute(mac, "sh", "-c \"head -c 200000 /dev/zero >&2; echo done\"", null));
            Assert.True(noisy.Wait(10000));
            Assert.Equal("done", noisy.Result.retVar);
            Assert.False(new VFS().FileExist(mac, "process./no/such/program").retVar);
            using (Process sleep = Process.Start("sleep", "60"))
            {
                // A process path is "process." followed by its id.
                string path = "process." + sleep.Id;
                Assert.True(new VFS().FileExist(mac, path).retVar);
                Assert.True(tasks.FileKill(mac, path).noFault());
                // The kill must end the process within 5 s, after which its path no longer exists.
                Assert.True(sleep.WaitForExit(5000));
                Assert.False(new VFS().FileExist(mac, path).retVar);
            }
        }
    }
}
