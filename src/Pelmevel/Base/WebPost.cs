using System;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

namespace Pelmevel.Base  {
	/// <summary>
	/// Posts parallel lists of names and values as a form with HttpWebRequest.
	/// </summary>
	public class WebPost  {
		private const string ClassName="WebPost";

		public InfoRetString SendPost(MAC mac,string url,ArrayString names,ArrayString values) {
			StringBuilder body=new StringBuilder();
			for (int i=0;i<names.Size();i++) {
				if (i!=0) body.Append("&");
				// Built outside the try, so values must hold at least as many items as names;
				// UrlEncode turns a space into "+".
				body.Append(HttpUtility.UrlEncode(names.Get(i))+"="+HttpUtility.UrlEncode(values.Get(i)));
			}
			try {
				byte[] data=Encoding.UTF8.GetBytes(body.ToString());
				HttpWebRequest req=(HttpWebRequest)WebRequest.Create(url);
				req.Method="POST";
				req.ContentType="application/x-www-form-urlencoded";
				// The length in UTF-8 bytes, which differs from the character count for non-ASCII
				// text.
				req.ContentLength=data.Length;
				using (Stream s=req.GetRequestStream()) s.Write(data,0,data.Length);
				// GetResponse throws WebException on an error status, which the catch turns into a
				// fault.
				using (HttpWebResponse res=(HttpWebResponse)req.GetResponse())
				using (System.IO.StreamReader sr=new System.IO.StreamReader(res.GetResponseStream()))
					return new InfoRetString(sr.ReadToEnd());
			} catch (Exception e) {
				return new InfoRetString(ClassName,"SendPost","on url ["+url+"] "+e.Message,false);
			}
		}
	}
}
