namespace Pelmevel.Base  {
	/// <summary>
	/// One setting stored as text in the file at its path; the default is given while the file is
	/// absent or does not hold a value of the asked type.
	/// </summary>
	public class ConfFile  {
		private MAC mac;
		private string path;
		private string def;

		public ConfFile(string fpath,int fdef) {
			Initialize(new MAC("ConfFile"),fpath,fdef.ToString());
		}
		public ConfFile(MAC fmac,string fpath,int fdef) {
			Initialize(fmac,fpath,fdef.ToString());
		}
		public ConfFile(MAC fmac,string fpath,string fdef) {
			Initialize(fmac,fpath,fdef);
		}
		public ConfFile(MAC fmac,string fpath,bool fdef) {
			Initialize(fmac,fpath,fdef ? "true" : "false");
		}
		/// <summary>
		/// Points this object at another setting.
		/// </summary>
		public void Initialize(MAC fmac,string fpath,string fdef) {
			mac=fmac;
			path=fpath;
			def=fdef;
		}
		public InfoRet Set(int v) {
			return new VFS().FileSet(mac,path,v.ToString());
		}
		private string Get() {
			VFS vfs=new VFS();
			if (!vfs.FileExist(mac,path).retVar) return def;
			InfoRetString s=vfs.FileGet(mac,path);
			return s.noFault() ? s.retVar.Trim() : def;
		}
		public int GetInt() {
			int r;
			if (int.TryParse(Get(),out r)) return r;
			int.TryParse(def,out r);
			return r;
		}
		public bool GetBool() {
			string s=Get().ToLower();
			if (s=="true" || s=="1") return true;
			if (s=="false" || s=="0") return false;
			return def=="true";
		}
	}
}
