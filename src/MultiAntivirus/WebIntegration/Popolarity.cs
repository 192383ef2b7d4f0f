/*
 * Talks to a remote service over GET requests. AddApp registers an application with its details,
 * List fetches the registered applications, and AppGet returns an empty array without sending a
 * request. Each reply is parsed as XML. When the expected element is missing, the call returns an
 * error that includes the service's error text if the reply has one.
 */
namespace MultiAntivirus.WebIntegration {
	using System.Web;

	using Pelmevel.Base;

	using MultiAntivirus.AntivirusData;

	internal class Popolarity {

		private const string ClassName = "Popolarity";
		private const string VfsUrl = "https://www.avportal.example/vhosts/avportal/apiprecongitiveav.php";


		public InfoRet AddApp(
				string appcode,
				string appname,
				string apppath,
				string appauth,
				string appversion,
				string md,
				string crc) {
		
			VFS vfs = new VFS();
			MAC mac = new MAC( ClassName );
			
			// Each value is URL-encoded, so a path or name containing spaces or & keeps its own
			// place in the query.
			InfoRetString retf = vfs.FileGet( mac,
				VfsUrl + "?" +
				"CMD=popolarityadd&" +
				"APPCODE=" + HttpUtility.UrlEncode( appcode ) + "&" +
				"APPNAME=" + HttpUtility.UrlEncode( appname ) + "&" +
				"APPPATH=" + HttpUtility.UrlEncode( apppath ) + "&" +
				"APPAUTHOR=" + HttpUtility.UrlEncode( appauth ) + "&" +
				"APPVERSION=" + HttpUtility.UrlEncode( appversion ) + "&" +
				"APPHASHCRC=" + HttpUtility.UrlEncode( crc ) + "&" +
				"APPHASHMD=" + HttpUtility.UrlEncode( md ) + "&" +
				"HIDEHELP=true" );
			
			XML xml = new XML( retf );
			
			if ( xml.SubExist( "result" ) ) {
				XML result = xml.Sub( "result" );
				
				// A result that reads true, or exactly "already in the database", counts as
				// success, so an entry that already exists is not treated as an error.
				if( result.toBool( false ) || result.toString("").CompareTo( "already in the database" ) == 0 ) {
					return new InfoRet();
				}
			}
			
			// The failure text is "Error" alone, or "Error: " followed by the reply's error
			// element.
			string err = "Error";
			if ( xml.SubExist( "error" ) ) {
				err = err + ": " + xml.Sub( "error" ).toString();
			} 
			
			return new InfoRet( ClassName, "AddApp",
				err,
				false );
		}



		public ArrayPopolarity List() {
			
			// The random code is sent with the request, and the reply must hold an element named
			// list plus that code; otherwise an empty list is returned with the error.
			GString rnd = new GString();
			rnd.initRandomUUID( 1 );

			VFS vfs = new VFS();
			MAC mac = new MAC( ClassName );
			
			InfoRetString retf = vfs.FileGet( mac,
				VfsUrl + "?" +
				"CMD=popolaritylist&" +
				"RNDCODE=" + rnd.toString() + "&" +
				"HIDEHELP=true" );
			
			XML xml = new XML( retf );
			
			if ( xml.SubExist( "list" + rnd.toString() ) ) {

				ArrayPopolarity ret = new ArrayPopolarity( );
				
				ArrayString lines = new ArrayString( xml.Sub( "list" + rnd.toString() ).toString(), "\n" );
				lines.Trim();
				
				// The trimmed text holds six lines per application, in the order name, path,
				// author, version, crc, md; for example, twelve lines give two records.
				for( int i = 0; i < lines.Size() ; i += 6 ) {
					InfoPopolarity info = new InfoPopolarity();
					
					info.name = lines.Get( i );
					info.path = lines.Get( i + 1 );
					info.author = lines.Get( i + 2 );
					info.version = lines.Get( i + 3 );
					info.crc = lines.Get( i + 4 );
					info.md = lines.Get( i + 5 );
					
					ret.Add( info );
				}
				return ret;				
			} else {
				string err = "Error";
				if ( xml.SubExist( "error" ) ) {
					err = err + ": " + xml.Sub( "error" ).toString();
				} 
				
				return new ArrayPopolarity( ClassName, "List",
					err,
					false );
			}
		}


		public ArrayString AppGet(string appname,
				string appauth,
				string appversion ) {
			return new ArrayString();
		}
		
	}
}
