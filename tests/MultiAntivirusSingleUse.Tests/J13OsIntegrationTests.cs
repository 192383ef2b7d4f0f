using System;
using System.IO;
using Pelmevel.Base;
using Pelmevel.osintegration;
using Xunit;

namespace MultiAntivirusSingleUse.Tests
{
    public class J13OsIntegrationTests
    {
        [Fact]
        public void J13_AutostartServicesAndUser()
        {
            // A unique program name means no earlier install can already match.
            string exe = "/" + Dirs.NewFile("prog" + Guid.NewGuid().ToString("N") + ".exe", "x").Replace('\\', '/');
            UserMode mode = new UserMode();
            // Before installing, the program must not show as installed.
            Assert.False(mode.IsInstallForAllUser(exe, false).retVar);
            InfoRet ret = mode.CheckAndInstallForAllUser(exe, false);
            Assert.True(ret.noFault(), ret.getFault());
            InfoRetBool installed = mode.IsInstallForAllUser(exe, true);
            Assert.True(installed.noFault(), installed.getFault());
            Assert.True(installed.retVar);

            ServiceManager services = new ServiceManager();
            MAC mac = new MAC("test");
            string name = "mav" + Guid.NewGuid().ToString("N");
            Assert.True(services.InstallService("C:\\svc.exe", name, "Service").noFault());
            Assert.True(services.Start(mac, name).noFault());
            // Each List entry ends in ": " and the service name.
            Assert.Contains(": " + name, services.List().toArray());
            Assert.True(services.Stop(mac, name).noFault());
            Assert.True(services.Disable(mac, name).noFault());
            Assert.True(services.Enable(mac, name).noFault());
            Assert.True(services.UnInstallService(name).noFault());
            Assert.DoesNotContain(": " + name, services.List().toArray());

            Assert.Equal(Environment.UserName, new OsUsers().getRunningUser());
            // isRoot must agree with whether the test runs as root.
            Assert.Equal(Environment.UserName == "root", new OsUsers().isRoot());
        }

        [Fact]
        public void MissingProgramIsNotInstalled()
        {
            // A fresh empty folder makes sure the program file does not exist.
            string exe = "/" + Dirs.NewTemp().Replace('\\', '/') + "/missing.exe";
            InfoRet ret = new UserMode().CheckAndInstallForAllUser(exe, false);
            Assert.False(ret.noFault());
            Assert.Contains("do not exist", ret.getFault());
        }
    }
}
