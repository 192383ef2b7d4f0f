using System.Net;

namespace Pelmevel.Base  {
	/// <summary>
	/// Reads the elements of a reply; a faulted reply has no elements.
	/// </summary>
	public class XML  {
		private string content;

		public XML(InfoRetString reply) {
			content=reply.noFault() ? reply.retVar : "";
		}
		private XML(string fcontent) {
			content=fcontent;
		}
		public bool SubExist(string name) {
			int start=content.IndexOf("<"+name+">");
			return start!=-1 && content.IndexOf("</"+name+">",start)!=-1;
		}
		/// <summary>
		/// The first element of that name; an empty element when there is none.
		/// </summary>
		public XML Sub(string name) {
			if (!SubExist(name)) return new XML("");
			int start=content.IndexOf("<"+name+">")+name.Length+2;
			return new XML(content.Substring(start,content.IndexOf("</"+name+">",start)-start));
		}
		public string toString() {
			return WebUtility.HtmlDecode(content);
		}
		public string toString(string def) {
			return content.Length==0 ? def : toString();
		}
		public bool toBool(bool def) {
			string s=toString().Trim().ToLower();
			if (s=="true" || s=="1") return true;
			if (s=="false" || s=="0") return false;
			return def;
		}
	}
}
