namespace Pelmevel.Base  {
	/// <summary>
	/// A rules file, one rule per line, each rule a 4-character prefix and its value; it holds the
	/// default rules while the file is absent.
	/// </summary>
	public class ConfDb  {
		private ArrayString rules;

		public ConfDb(MAC mac,string path,string[] defaults) {
			VFS vfs=new VFS();
			rules=new ArrayString();
			if (vfs.FileExist(mac,path).retVar) {
				rules=new ArrayString(vfs.FileGet(mac,path).retVar.Replace("\r",""),"\n");
				rules.KillEmptyOrSpace();
			} else
				foreach (string d in defaults) rules.Add(d);
		}
		/// <summary>
		/// The rules with that prefix, values as stored, the prefix cut unless keepPrefix.
		/// </summary>
		public ArrayString GetStartWith(string prefix,bool keepPrefix) {
			ArrayString r=new ArrayString();
			for (int i=0;i<rules.Size();i++)
				if (rules.Get(i).StartsWith(prefix))
					r.Add(keepPrefix ? rules.Get(i) : rules.Get(i).Substring(prefix.Length));
			return r;
		}
	}
}
