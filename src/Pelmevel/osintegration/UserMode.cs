using System;
using Pelmevel.Base;

namespace Pelmevel.osintegration  {
	/// <summary>
	/// Registers a program to start at boot for every user through the machine-wide Run key.
	/// </summary>
	public class UserMode {
		private const string ClassName="UserMode";
		/// <summary>
		/// Uses forward slashes because FileReg takes registry paths in that form; the value name
		/// is appended after the final slash.
		/// </summary>
		private const string RegLocalRun="HKEY_LOCAL_MACHINE/Software/Microsoft/Windows/CurrentVersion/Run/";

		 public UserMode() {
		 }

		private MAC getMacInstaller(){
		    return new MAC("App/AutoInstall");
		 }

		/// <summary>
		/// Writes the Run entry only when the check succeeds and reports it missing; a failed check
		/// stops without writing.
		/// </summary>
		public InfoRet CheckAndInstallForAllUser(string appPath,bool deepScan){
		    InfoRetBool IRB=IsInstallForAllUser(appPath,deepScan);
		    if (IRB.noFault()){
		        if (IRB.retVar) return new InfoRet();
		        else {
		            InfoRet IR2=InstallForAllUser(appPath);
		            if (IR2.noFault()) {
		                return new InfoRet();
		            } else return new InfoRet(ClassName,"CheckAndInstallForAllUser",IR2);
		        }
		    } else return new InfoRet(ClassName,"CheckAndInstallForAllUser",IRB);
		}

		/// <summary>
		/// The value name is the file name from appPath, with the false flag passed to GetFileName.
		/// </summary>
		public InfoRetBool IsInstallForAllUser(string appPath,bool deepScan){
	        string soft=new VFS().Extends.GetFileName(appPath,false);

	        FileReg FR=new FileReg();
	        try {
	            InfoRetBool IRB=FR.FileExist(getMacInstaller(),RegLocalRun+soft);
	            if (IRB.noFault()){
	                // A deep scan also requires the stored command to match the sanitized path
	                // exactly, with surrounding whitespace trimmed.
	                if (deepScan){
	                    string cm=FR.FileGetStream(getMacInstaller(),RegLocalRun+soft).toString();
	                    return new InfoRetBool(cm.Trim().CompareTo(SanitizePath(appPath))==0);
	                }
	                return new InfoRetBool(IRB.retVar);
	            }
	            return new InfoRetBool(ClassName,"IsInstallForAllUser","Unable to check if exist ["+SanitizePath(appPath)+"]",IRB);
	        } catch (Exception E) {
	            return new InfoRetBool(ClassName,"IsInstallForAllUser",E.Message,true);
	        }
	    }

	    /// <summary>
	    /// Refuses to register a path whose executable is not found, so no dangling Run entry is
	    /// written.
	    /// </summary>
	    public InfoRet InstallForAllUser(string appPath){
	        VFS VF=new VFS();
	        InfoRetBool IRB=VF.FileExist(getMacInstaller(),appPath);
	        if (IRB.noFault()){
	            if (IRB.retVar){
	                string soft=new VFS().Extends.GetFileName(appPath,false);
	                FileReg FR=new FileReg();
	                try {
	                    InfoRet IR=FR.FileSet(getMacInstaller(),RegLocalRun+soft,SanitizePath(appPath));
	                    if (IR.noFault()){
	                        return new InfoRet();
	                    }
	                    return new InfoRet(ClassName,"InstallForAllUser","Unable to write ["+soft+"] ["+SanitizePath(appPath)+"]",IR);
	                } catch (Exception E) {
	                    return new InfoRet(ClassName,"InstallForAllUser",E.Message,true);
	                }
	            } else return new InfoRet(ClassName,"InstallForAllUser","The exe to make it running at windows start up do not exist ["+appPath+"]",true);
	        } else return new InfoRet(ClassName,"InstallForAllUser",IRB);
	    }

	    private string SanitizePath(string path){
	        if (path.StartsWith("/")) path=path.Substring(1);
	        return path.Replace('/','\\');
	    }
	}
}
