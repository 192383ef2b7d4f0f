/*
 * Describes one application entry that Popolarity.List fills; every field starts as an empty
 * string, and the copy constructor copies all six.
 */
namespace MultiAntivirus.WebIntegration {

	using Pelmevel.Base;

	internal class InfoPopolarity {
	
		public InfoPopolarity() {
			
		}
		
		public InfoPopolarity(InfoPopolarity ext) {

			name = ext.name;
			path =  ext.path;
			author = ext.author;
			version = ext.version;
			md = ext.md;
			crc = ext.crc;
		}

		public string name = "";
		public string path = "";
		public string author = "";
		public string version = "";
		public string md = "";
		public string crc = "";
	}
}
