using System;
using System.Collections.Generic;
using System.IO;

namespace Pelmevel.Base  {
	/// <summary>
	/// Hands each path to the first backend that claims it; a path that none claims, such as a
	/// plain "C:\a" or "\tmp\a", goes to FileFile.
	/// </summary>
	public class VFS  {
		private const string ClassName="VFS";
		private FileInterface[] backends=new FileInterface[] {new FileHttp(),new FileTask(),new FileReg(),new FileFile()};

		public VFSExtends Extends=new VFSExtends();

		internal FileInterface Backend(string path) {
			foreach (FileInterface fi in backends)
				if (fi.Competentie(path)) return fi;
			return backends[backends.Length-1];
		}
		public InfoRetBool FileExist(MAC mac,string path) {
			return Backend(path).FileExist(mac,path);
		}
		public InfoRetBool FolderExist(MAC mac,string path) {
			return Backend(path).FolderExist(mac,path);
		}
		public InfoRet FileSet(MAC mac,string path,string s) {
			return Backend(path).FileSet(mac,path,s);
		}
		public InfoRetLong FileSize(MAC mac,string path) {
			return Backend(path).FileSize(mac,path);
		}
		/// <summary>
		/// The whole content as text.
		/// </summary>
		public InfoRetString FileGet(MAC mac,string path) {
			GeneralProposeInputStream s=Backend(path).FileGetStream(mac,path);
			InfoRetString r=new InfoRetString("");
			try {
				if (s.noFault()) r.retVar=s.toString();
				else r.ReturnInit(ClassName,"FileGet","on ["+path+"]",s);
			} catch (Exception e) {
				r.ReturnInit(ClassName,"FileGet","on ["+path+"] "+e.Message,false);
			}
			return r;
		}
		public ArrayString GetTreeOnlyFiles(MAC mac,InfoTransfert IT,string path) {
			return GetTree(mac,IT,path,false,true,new string[] {},new string[] {});
		}
		/// <summary>
		/// Full paths below path: folders, and files whose name ends with one of onlyExt (all of
		/// them when it is empty). Links and folders in excluded are not entered, nor is a folder
		/// that cannot be listed.
		/// </summary>
		public ArrayString GetTree(MAC mac,InfoTransfert IT,string path,bool folders,bool files,string[] excluded,string[] onlyExt) {
			ArrayString found=new ArrayString();
			Stack<string> toVisit=new Stack<string>();
			toVisit.Push(path.EndsWith("/") ? path : path+"/");
			while (toVisit.Count!=0) {
				string dir=toVisit.Pop();
				IT.SetOperationName(dir);
				FileInterface fi=Backend(dir);
				ArrayString names=fi.FolderList(mac,IT,dir,false,files);
				for (int i=0;files && names.noFault() && i<names.Size();i++)
					if (onlyExt.Length==0 || Array.Exists(onlyExt,e => names.Get(i).EndsWith(e)))
						found.Add(dir+names.Get(i));
				names=fi.FolderList(mac,IT,dir,true,false);
				for (int i=0;names.noFault() && i<names.Size();i++) {
					string sub=dir+names.Get(i)+"/";
					if (Array.IndexOf(excluded,sub)!=-1 || IsLink(dir+names.Get(i))) continue;
					if (folders) found.Add(sub);
					toVisit.Push(sub);
				}
			}
			return found;
		}
		private bool IsLink(string path) {
			try {
				return (File.GetAttributes(new FileFile().SanitizePath(path)) & FileAttributes.ReparsePoint)!=0;
			} catch (Exception) {
				return true;
			}
		}
	}

	/// <summary>
	/// Path helpers reached through VFS.Extends.
	/// </summary>
	public class VFSExtends  {
		/// <summary>
		/// With "mybin", the program's own folder in VFS form ending with "/" ("//opt/app/" here,
		/// "C:/app/" on Windows); with "./", the folder holding path.
		/// </summary>
		public string GetPath(MAC mac,string what) {
			string dir=AppDomain.CurrentDomain.BaseDirectory.Replace('\\','/');
			if (!dir.EndsWith("/")) dir+="/";
			return dir.StartsWith("/") ? "/"+dir : dir;
		}
		public string GetPath(string path,string what) {
			int i=Math.Max(path.LastIndexOf('/'),path.LastIndexOf('\\'));
			return path.Substring(0,i+1);
		}
		/// <summary>
		/// The last part of path, without its extension when cutExtension.
		/// </summary>
		public string GetFileName(string path,bool cutExtension) {
			string name=path.Substring(Math.Max(path.LastIndexOf('/'),path.LastIndexOf('\\'))+1);
			return cutExtension ? Path.GetFileNameWithoutExtension(name) : name;
		}
	}
}
