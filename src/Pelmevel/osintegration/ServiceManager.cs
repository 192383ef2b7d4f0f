using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Threading;

using Pelmevel.Base;

namespace Pelmevel.osintegration  {
	/// <summary>
	/// Drives Windows services mostly through sc.exe; the advapi32 imports are declared but the
	/// methods shown here do not call them.
	/// </summary>
	public class ServiceManager  {
		private const string ClassName="ServiceManager";
		private string _servicePath;
		private string _serviceName;
		private string _serviceDisplayName;

		[DllImport("advapi32.dll", EntryPoint="OpenSCManager")]
	    public static extern IntPtr OpenSCManager(string lpMachineName, string lpSCDB, int scParameter);

	    [DllImport("Advapi32.dll", EntryPoint="CreateService")]
	    public static extern IntPtr CreateService(IntPtr SC_HANDLE, string lpSvcName, string lpDisplayName,
	                                              int dwDesiredAccess, int dwServiceType, int dwStartType,
	                                              int dwErrorControl, string lpPathName, string lpLoadOrderGroup,
	                                              int lpdwTagId, string lpDependencies, string lpServiceStartName,
	                                              string lpPassword);

	    [DllImport("advapi32.dll")]
	    public static extern void CloseServiceHandle(IntPtr SCHANDLE);

	    [DllImport("advapi32.dll")]
	    public static extern int StartService(IntPtr SVHANDLE, int dwNumServiceArgs, string lpServiceArgVectors);

	    [DllImport("advapi32.dll", SetLastError = true)]
	    public static extern IntPtr OpenService(IntPtr SCHANDLE, string lpSvcName, int dwNumServiceArgs);

	    [DllImport("advapi32.dll")]
	    public static extern int DeleteService(IntPtr SVHANDLE);

	    [DllImport("kernel32.dll")]
	    public static extern int GetLastError();

	    /// <summary>
	    /// Strips embedded double quotes before wrapping, so a value can never end the quoted
	    /// argument early; null becomes an empty quoted string.
	    /// </summary>
	    private string QuoteArg(string value){
	        return "\"" + (value ?? "").Replace("\"","") + "\"";
	    }

	    /// <summary>
	    /// Matching is exact and case-sensitive on the service key name, not the display name.
	    /// </summary>
	    public bool isInstalledService(string svcName) {
	        foreach (ServiceController SC in ServiceController.GetServices()) {
	            if (SC.ServiceName == svcName) {
	                return true;
	            }
	        }
	        return false;
	    }

	    public InfoRet InstallService(string svcPath, string svcName, string svcDispName) {
	        return InstallService(svcPath, svcName, svcDispName, false);
	    }

	    /// <summary>
	    /// svcDispName is not passed to sc.exe, so the display name comes from whatever sc create
	    /// applies by default.
	    /// </summary>
	    public InfoRet InstallService(string svcPath, string svcName, string svcDispName, bool runAsRoot) {
	        try {
	            FileTask FT=new FileTask();
	            MAC cmac=new MAC(ClassName);
	            // sc.exe needs the space after "binPath=" and "start="; without it the option is
	            // not parsed.
	            string cmd = "create " + QuoteArg(svcName) + " binPath= " + QuoteArg(svcPath) + " start= auto";
	            InfoRetString IRS=FT.Execute(cmac, "sc.exe", cmd, null);
	            if (IRS.noFault()) {
	                if (runAsRoot){
	                    // Waits before reconfiguring so the freshly created service is available
	                    // to sc config.
	                    Thread.Sleep(2000);
	                    // If this step fails the service stays installed under its default account
	                    // and the error is returned.
	                    IRS = FT.Execute(cmac, "sc.exe", "config " + QuoteArg(svcName)  + " obj= \"LocalSystem\"", null);
	                    if (IRS.noFault()) return new InfoRet();
	                    return new InfoRet(ClassName,"InstallService",IRS);
	                }
	                return new InfoRet();
	            } else return new InfoRet(ClassName,"InstallService",IRS);
	        } catch (Exception E){
	            return new InfoRet(ClassName,"InstallService",E.Message,true);
	        }
	    }

	    /// <summary>
	    /// autorestore is not used; this overload behaves the same as the four-argument one.
	    /// </summary>
	    public InfoRet InstallService(string svcPath, string svcName, string svcDispName, bool runAsRoot, bool autorestore) {
	        try {
	            FileTask FT=new FileTask();
	            MAC cmac=new MAC(ClassName);
	            string cmd = "create " + QuoteArg(svcName) + " binPath= " + QuoteArg(svcPath) + " start= auto";
	            InfoRetString IRS=FT.Execute(cmac, "sc.exe", cmd, null);
	            if (IRS.noFault()) {
	                if (runAsRoot){
	                    Thread.Sleep(2000);
	                    IRS = FT.Execute(cmac, "sc.exe", "config " + QuoteArg(svcName)  + " obj= \"LocalSystem\"", null);
	                    if (IRS.noFault()) return new InfoRet();
	                    return new InfoRet(ClassName,"InstallService",IRS);
	                }
	                return new InfoRet();
	            } else return new InfoRet(ClassName,"InstallService",IRS);
	        } catch (Exception E){
	            return new InfoRet(ClassName,"InstallService",E.Message,true);
	        }
	    }

	    /// <summary>
	    /// The caller's cmac is not used; a MAC built from the class name runs the command.
	    /// </summary>
	    public InfoRet Stop(MAC cmac,string svcName){
	        try {
	            FileTask FT=new FileTask();
	            MAC tmac=new MAC(ClassName);
	            string cmd = "STOP "+QuoteArg(svcName) ;
	            InfoRetString IRS=FT.Execute(tmac, "sc.exe", cmd, null);
	            if (IRS.noFault()) {
	                return new InfoRet();
	            } else return new InfoRet(ClassName,"InstallService",IRS);
	        } catch (Exception E){
	            return new InfoRet(ClassName,"InstallService",E.Message,false);
	        }
	    }

	    /// <summary>
	    /// Success only means sc.exe ran without fault; the raw output is echoed to the console.
	    /// </summary>
	    public InfoRet Start(MAC cmac,string svcName){
	        try {
	            FileTask FT=new FileTask();
	            MAC tmac=new MAC(ClassName);
	            string cmd = "START "+QuoteArg(svcName) ;
	            InfoRetString IRS=FT.Execute(tmac, "sc.exe", cmd, null);
	            if (IRS.noFault()) {
	                System.Console.WriteLine("SC ["+IRS.retVar+"]");
	                return new InfoRet();
	            } else return new InfoRet(ClassName,"InstallService",IRS);
	        } catch (Exception E){
	            return new InfoRet(ClassName,"InstallService",E.Message,false);
	        }
	    }

		public InfoRet Disable(MAC cmac,string svcName){
	        try {
	            FileTask FT=new FileTask();
	            MAC tmac = new MAC(ClassName);

	            string cmd="config "+QuoteArg(svcName)+" start= disabled";
	            InfoRetString IRS=FT.Execute(tmac, "sc.exe", cmd, null);
	            if (IRS.noFault()) {
	                return new InfoRet();
	            } else return new InfoRet(ClassName,"InstallService",IRS);
	        } catch (Exception E){
	            return new InfoRet(ClassName,"InstallService",E.Message,true);
	        }
	    }

	    public InfoRet Enable(MAC cmac,string svcName) {
	        try {
	            FileTask FT=new FileTask();
	            MAC tmac = new MAC(ClassName);

	            string cmd="config "+QuoteArg(svcName)+" start= auto";
	            InfoRetString IRS=FT.Execute(tmac, "sc.exe", cmd, null);
	            if (IRS.noFault()) {
	                return new InfoRet();
	            } else return new InfoRet(ClassName,"InstallService",IRS);
	        } catch (Exception E){
	            return new InfoRet(ClassName,"InstallService",E.Message,true);
	        }
	    }

	    /// <summary>
	    /// Returns only the name-bearing lines of "sc queryex", each cut to start at its colon.
	    /// </summary>
	    public ArrayString List() {
	        try {
	            FileTask FT=new FileTask();
	            MAC cmac=new MAC(ClassName);
	            string cmd="queryex state=all" ;

	            InfoRetString IRS=FT.Execute(cmac, "sc", cmd, null);
	            if (IRS.noFault()) {
	                ArrayString AS=new ArrayString(IRS.toString(),"\n");
	                // Walks backwards so Kill(i) does not shift the indexes still to be visited.
	                for (int i=AS.Size()-1;i>=0;i--)  {
	                    // Indented lines carry the per-service details and lines without a colon
	                    // carry no name, so both are dropped.
	                    if (AS.Get(i).StartsWith(" ") || AS.Get(i).StartsWith("\t") || AS.Get(i).IndexOf(":")==-1) AS.Kill(i);
	                    else {
	                        int x=AS.Get(i).IndexOf(":");
	                        // Keeps the colon itself; for "SERVICE_NAME: Foo" the stored value is
	                        // ": Foo" once trimmed.
	                        string newVal=AS.Get(i).Substring(x);
	                        AS.Set(i,newVal.Trim());
	                    }
	                }
	                return AS;
	            } else return new ArrayString(ClassName,"List",IRS);
	        } catch (Exception E){
	            return new ArrayString(ClassName,"List",E.Message,false);
	        }
	    }

	    public InfoRet UnInstallService(string svcName) {
	        try {
	            FileTask FT=new FileTask();
	            MAC cmac=new MAC(ClassName);
	            string cmd = "DELETE " + QuoteArg(svcName);
	            InfoRetString IRS=FT.Execute(cmac, "sc.exe", cmd, null);
	            if (IRS.noFault()) {
	                return new InfoRet();
	            } else return new InfoRet(ClassName,"UnInstallService",IRS);
	        } catch (Exception E){
	            return new InfoRet(ClassName,"UnInstallService",E.Message,true);
	        }
	    }

	    /// <summary>
	    /// Turns "/a/b.exe" into "a\b.exe": one leading slash is removed, then every slash becomes
	    /// a backslash.
	    /// </summary>
	    public string SanitizePath(string path){
	        if (path.StartsWith("/")) path=path.Substring(1);
	        return path.Replace('/','\\');
	    }
	}
}
