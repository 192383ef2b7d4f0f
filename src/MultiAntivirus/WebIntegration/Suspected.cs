/*
 * Sends suspect files to a remote service and reads them back. FileAdd posts a file's content as
 * base64 along with its details. IdList fetches the listed entries, and GetBase64 fetches one
 * entry's content by id. Each reply is parsed as XML, and a missing expected element becomes an
 * error that includes the service's error text when present.
 */
namespace MultiAntivirus.WebIntegration {
	using System;
	using System.IO;

	using Pelmevel.Base;

	using MultiAntivirus.AntivirusData;

	internal class Suspected {

		private const string ClassName = "Suspected";
		private const string VfsUrl = "https://www.avportal.example/vhosts/avportal/apiprecongitiveav.php";


		public InfoRet FileAdd(
				string license,
				string path,
				string panictype,
				string email,
				string note ) {
		
			string base64;
			// A file that cannot be read, for any reason, is still posted, with an empty base64
			// field instead of an exception.
			try {
				byte[] bytes = File.ReadAllBytes( path);
				base64 = Convert.ToBase64String(bytes);
			} catch( Exception ) {
				base64 = "";
			}
			
			MAC mac = new MAC( ClassName );
			
			// Posted as a form, so the base64 travels encoded in the body rather than the address;
			// the two lists are parallel, the n-th name pairing with the n-th value.
			ArrayString contentIsName = new ArrayString();
			ArrayString contentIsContent = new ArrayString();
			contentIsName.Add( "CMD" );
			contentIsContent.Add( "suspectadd" );
			contentIsName.Add( "APPRND" );
			contentIsContent.Add( license );
			contentIsName.Add( "SUSPECTEDBASE64" );
			contentIsContent.Add( base64 );
			contentIsName.Add( "PANICTYPE" );
			contentIsContent.Add( panictype );
			contentIsName.Add( "EMAIL" );
			contentIsContent.Add( email );
			contentIsName.Add( "NOTE" );
			contentIsContent.Add( note );
			contentIsName.Add( "HIDEHELP" );
			contentIsContent.Add( "true" );
			
			InfoRetString retf = new WebPost().SendPost( mac, VfsUrl, contentIsName, contentIsContent );
			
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
		/// Returns the text of the reply's base64 element as it arrives; the content is not decoded
		/// here.
		/// </summary>
		public InfoRetString GetBase64(string id) {
			
			VFS vfs = new VFS();
			MAC mac = new MAC( ClassName );
			
			InfoRetString retf = vfs.FileGet( mac,
				VfsUrl + "?" +
				"CMD=suspectget&" +
				"SUSPECTID=" + id + "&" +
				"HIDEHELP=true"
			);
			
			XML xml = new XML( retf );
			
			if ( xml.SubExist( "base64" ) ) {
				return new InfoRetString( xml.Sub( "base64" ).toString() );
			} else {
				string err = "Error";
				if ( xml.SubExist( "error" ) ) {
					err = err + ": " + xml.Sub( "error" ).toString();
				} 
				
				return new InfoRetString( ClassName, "GetBase64",
					err,
					false );
			}
		}



		public ArrayString IdList() {
			
			VFS vfs = new VFS();
			MAC mac = new MAC( ClassName );
			
			InfoRetString retf = vfs.FileGet( mac,
				VfsUrl + "?" +
				"CMD=suspectlist&" +
				"HIDEHELP=true"
			);
			
			XML xml = new XML( retf );
			
			if ( xml.SubExist( "list" ) ) {
				// Splits the list element's text at each newline into one entry per line.
				ArrayString array = new ArrayString( xml.Sub( "list" ).toString() , "\n" );
				array.KillEmptyOrSpace();
				return array;
			} else {
				string err = "Error";
				if ( xml.SubExist( "error" ) ) {
					err = err + ": " + xml.Sub( "error" ).toString();
				} 
				
				return new ArrayString( ClassName, "IdList",
					err,
					false );
			}
		}
	}
}
