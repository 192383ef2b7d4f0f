using System;

namespace Pelmevel.Base  {
	public class GString  {
		private string act="";

		public GString() {
		}
		public GString(string s) {
			act=s;
		}
		/// <summary>
		/// Hex digits only, so the code can stand inside an XML element name.
		/// </summary>
		public void initRandomUUID() {
			initRandomUUID(1);
		}
		/// <summary>
		/// n random codes joined into one.
		/// </summary>
		public void initRandomUUID(int n) {
			act="";
			for (int i=0;i<n;i++) act+=Guid.NewGuid().ToString("N");
		}
		/// <summary>
		/// Text that is not an integer gives 0.
		/// </summary>
		public int ParseIntFlexible() {
			int r;
			if (act!=null && int.TryParse(act.Trim(),out r)) return r;
			return 0;
		}
		public string toString() {
			return act;
		}
	}
}
