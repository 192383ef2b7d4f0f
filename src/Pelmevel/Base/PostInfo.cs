namespace Pelmevel.Base  {
	/// <summary>
	/// One name and value pair of a post.
	/// </summary>
	public class PostInfo  {
		public string name="";
		public string value="";

		public PostInfo() {
		}
		public PostInfo(PostInfo ext) {
			name=ext.name;
			value=ext.value;
		}
		public string toString() {
			return name+"="+value;
		}
		/// <summary>
		/// True when the pair holds a double quote, which would end a quoted command-line argument.
		/// </summary>
		public bool ContainEndscape() {
			return name.Contains("\"") || value.Contains("\"");
		}
	}
}
