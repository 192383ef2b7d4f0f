namespace Pelmevel.Base  {
	/// <summary>
	/// Permission object that each class makes with its own name; the file classes ask it before
	/// each operation. No policy is held, so every operation is granted.
	/// </summary>
	public class MAC  {
		private string name;

		public MAC(string fname) {
			name=fname;
		}
		public bool CanFileList(string path) { return true; }
		public bool CanFileRead(string path) { return true; }
		public bool CanFileWrite(string path) { return true; }
		public bool CanRemoteFileList(string path) { return true; }
		public bool CanRemoteFileRead(string path) { return true; }
		public bool CanExecute(string path) { return true; }
		public string toString() {
			return name;
		}
	}
}
