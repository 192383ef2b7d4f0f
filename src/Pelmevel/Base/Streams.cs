using System.IO;
using System.Net;

namespace Pelmevel.Base  {
	/// <summary>
	/// A readable source with a result state; toString gives its whole content.
	/// </summary>
	public abstract class GeneralProposeInputStream : InfoRetClass,InfoRetInterface  {
		public abstract string toString();
	}

	/// <summary>
	/// A writable target with a result state.
	/// </summary>
	public abstract class GeneralProposeOutputStream : InfoRetClass,InfoRetInterface  {
	}

	/// <summary>
	/// Shadows System.IO.StreamReader inside Pelmevel.Base.
	/// </summary>
	public class StreamReader : GeneralProposeInputStream  {
		private Stream stream;

		public StreamReader(Stream s) {
			ReturnInit();
			stream=s;
		}
		public override string toString() {
			using (System.IO.StreamReader sr=new System.IO.StreamReader(stream)) {
				return sr.ReadToEnd();
			}
		}
	}

	public class StreamReaderVariable : GeneralProposeInputStream  {
		private string content;

		public StreamReaderVariable(string s) {
			ReturnInit();
			content=s;
		}
		public override string toString() {
			return content;
		}
	}

	public class StreamReaderWebResponse : GeneralProposeInputStream  {
		private HttpWebResponse response;

		public StreamReaderWebResponse(HttpWebResponse r) {
			ReturnInit();
			response=r;
		}
		public override string toString() {
			using (System.IO.StreamReader sr=new System.IO.StreamReader(response.GetResponseStream())) {
				string s=sr.ReadToEnd();
				response.Close();
				return s;
			}
		}
	}

	/// <summary>
	/// Shadows System.IO.StreamWriter inside Pelmevel.Base; a null stream is taken for a failed
	/// open.
	/// </summary>
	public class StreamWriter : GeneralProposeOutputStream  {
		private Stream stream;

		public StreamWriter(Stream s) {
			ReturnInit();
			stream=s;
		}
	}
}
