/*
 * Describes one file entry that SusptectedHuge sends; every field starts as an empty string. The
 * copy constructor copies all seven fields, and toString gives path, md and crc separated by
 * spaces.
 */
namespace MultiAntivirus.WebIntegration {

	internal class InfoHugeSuspected {
	
		public InfoHugeSuspected() {
			
		}
		
		public InfoHugeSuspected(InfoHugeSuspected ext) {

			crc = ext.crc;
			md =  ext.md;
			base64 = ext.base64;
			appcode = ext.appcode;
			path = ext.path;
			author = ext.author;
			version = ext.version;
		}

		public string toString() {

			return path + " " + md + " " + crc;
		}

		public string ToString {
			get {
				return toString();
			}
		}

	
		public string crc = "";
		public string md = "";
		public string base64 = "";
		public string appcode = "";
		public string path = "";
		public string author = "";
		public string version = "";
		
	}
}
