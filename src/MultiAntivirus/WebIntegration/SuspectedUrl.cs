/*
 * Reports a suspect URL, with its category and note, to a remote service and lists the reported
 * URLs. Both calls use GET requests, and their XML replies decide success or carry the service's
 * error text.
 */
namespace MultiAntivirus.WebIntegration {
	using System;
	using System.Web;

	using Pelmevel.Base;

	using MultiAntivirus.AntivirusData;

	internal class SuspectedUrl {

		private const string ClassName = "SuspectedUrl";
		private const string VfsUrl = "https://www.avportal.example/vhosts/avportal/apiprecongitiveav.php";


		public InfoRet UrlApp(
				string category,
				string url,
				string note) {

			// Encoded so any ?, &, = or # in the values cannot split the query string.
			category = HttpUtility.UrlEncode( category );
			url = HttpUtility.UrlEncode( url );
			note = HttpUtility.UrlEncode( note );
			
			VFS vfs = new VFS();
			MAC mac = new MAC( ClassName );
			
			InfoRetString retf = vfs.FileGet( mac,
				VfsUrl + "?" +
				"CMD=suspecturladd&" +
				"CATEGORY=" + category + "&" +
				"SUSPECTED=" + url + "&" +
				"NOTE=" + note + "&" +
				"HIDEHELP=true" );
			
			XML xml = new XML( retf );
			
			if ( xml.SubExist( "result" ) ) {
				XML result = xml.Sub( "result" );
				
				// A result that reads true, or exactly "already in the database", counts as
				// success, so an existing entry is not treated as an error.
				if( result.toBool( false ) || result.toString("").CompareTo( "already in the database" ) == 0 ) {
					return new InfoRet();
				}
			}
			
			string err = "Error";
			if ( xml.SubExist( "error" ) ) {
				err = err + ": " + xml.Sub( "error" ).toString();
			} 
			
			return new InfoRet( ClassName, "AddApp",
				err,
				false );
		}



		/// <summary>
		/// The reply must hold an element named list plus the random code, else an empty array is
		/// returned with the error.
		/// </summary>
		public ArrayString UrlList() {
			
			// Each call makes a new code, so the element name checked below belongs to this
			// request alone; with code C, the reply must contain listC.
			GString rnd = new GString();
			rnd.initRandomUUID();

			VFS vfs = new VFS();
			MAC mac = new MAC( ClassName );
			
			InfoRetString retf = vfs.FileGet( mac,
				VfsUrl + "?" +
				"CMD=suspecturllist&" +
				"RNDCODE=" + rnd.toString() + "&" +
				"HIDEHELP=true"
			);
			
			
			XML xml = new XML( retf );
			
			if ( xml.SubExist( "list" + rnd.toString() ) ) {
				// Splits the element's text at each newline into one entry per line.
				ArrayString array = new ArrayString( xml.Sub( "list" + rnd.toString() ).toString(), "\n" );
				array.KillEmptyOrSpace();
				return array;				
			} else {
				string err = "Error";
				if ( xml.SubExist( "error" ) ) {
					err = err + ": " + xml.Sub( "error" ).toString();
				} 
				
				return new ArrayString( ClassName, "UrlList",
					err,
					false );
			}
		}

	}
}
