using System.Text;

namespace Pelmevel.Base  {
	/// <summary>
	/// Posts name and value pairs as a form with the curl program and returns the reply.
	/// </summary>
	public class Curl  {
		private const string ClassName="Curl";

		public InfoRetString CurlPost(MAC mac,string url,ArrayPost posts) {
			// Each pair goes inside a quoted argument, so a quote in it would end the argument.
			if (posts.ContainEndscape())
				return new InfoRetString(ClassName,"CurlPost","A post holds a quote ["+url+"]",false);
			StringBuilder args=new StringBuilder("-s");
			for (int i=0;i<posts.Size();i++) {
				// Backslashes right before the closing quote are doubled, or they would escape it.
				string pair=posts.Get(i).toString();
				args.Append(" --data-urlencode \""+pair+new string('\\',pair.Length-pair.TrimEnd('\\').Length)+"\"");
			}
			args.Append(" \""+url+"\"");
			return new FileTask().Execute(mac,"curl",args.ToString(),null);
		}
	}
}
