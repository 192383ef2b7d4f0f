/*
 * Records one detection: the path, the name given to the threat and the antivirus that reported
 * it. A private flag tells a confirmed virus from a suspect. SetVirus and SetSuspect fill all
 * three fields and set that flag, and toString renders them on one line.
 */
namespace MultiAntivirus.AntivirusData {

	using System.Text;

	/**
	 * Info of an virus found by a Antivirus
	 */
	public class InfoVirus {
		
		public string path;
		public string virusName;
		public string antivirusName;
		
		public InfoVirus() {
			
		}
		
		public InfoVirus(InfoVirus ext) {
			path = ext.path;
			virusName = ext.virusName;
			antivirusName = ext.antivirusName;
			// The flag is private, so this copy constructor is how it passes between instances.
			cisVirus = ext.cisVirus;
		}
		
		public bool isSuspect() {
			return !cisVirus;
		}
		
		public bool isVirus() {
			return cisVirus;
		}
		
		public void SetVirus(string fpath, string fantivirusname, string fvirusname) {
			path = fpath;
			virusName = fvirusname;
			antivirusName = fantivirusname;
			
			cisVirus = true;
		}
		
		public void SetSuspect(string fpath, string fantivirusname, string fvirusname) {
			path = fpath;
			virusName = fvirusname;
			antivirusName = fantivirusname;
			
			cisVirus = false;
		}

		/// <summary>
		/// For example, path a.exe, name X and engine Y marked as a virus give "a.exe virus name: X
		/// found by: Y".
		/// </summary>
		public string toString() {

			StringBuilder ret = new StringBuilder();

			ret.Append( path );

			if ( cisVirus )
				ret.Append( " virus name: " );
			else
				ret.Append( " suspect name: " );

			ret.Append( virusName );

			ret.Append( " found by: " );

			ret.Append( antivirusName );

			return ret.ToString();
		}
		
		// variables
		
		private bool cisVirus = false;
	}
}
