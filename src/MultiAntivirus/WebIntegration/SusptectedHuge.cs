/*
 * Uploads file entries to a remote service as form posts and maps each XML reply to an InfoRet.
 * Entries can go one post each, or as one post for a whole ArrayHugeSuspected. FileAdd1 calls the
 * single-entry FileAdd for every item and reports only whether any of them failed. The batch
 * FileAdd numbers each entry's fields by index.
 */
namespace MultiAntivirus.WebIntegration {
	using System;

	using Pelmevel.Base;

	using MultiAntivirus.AntivirusData;

	internal class SusptectedHuge {

		private const string ClassName = "SusptectedHuge";
		private const string VfsUrl = "https://www.avportal.example/vhosts/avportal/apiprecongitiveav.php";
		private const bool UseDotNet = true;

		
		public InfoRet FileAdd1(ArrayHugeSuspected ext) {

			// Every entry is sent even after a failure. The result says only whether all of them
			// succeeded and keeps no per-entry error text. An empty list counts as success.
			bool allOk = true;
			
			for( int i = 0; i < ext.Size(); i++ ) {
				InfoRet act = FileAdd( ext.Get( i ) );
				if ( ! act.noFault() )
					allOk = false;
			}
			
			if ( allOk )
				return new InfoRet();
			else
				return new InfoRet(
					ClassName,
					"FileAdd",
					"Error on sending",
					false );
		}
		

		public InfoRet FileAdd(ArrayHugeSuspected ext) {

			MAC mac = new MAC( ClassName );

			InfoRetString retf;
			
				WebPost web = new WebPost();
				
				ArrayString contentIsName = new ArrayString();
				ArrayString contentIsContent = new ArrayString();
				
				// TOT carries the entry count that matches the numbered groups below; with three
				// entries it is "3" and the fields run from MD0 to BASE2.
				contentIsName.Add( "TOT" );
				contentIsContent.Add( ext.Size().ToString() );
				
				
				contentIsName.Add( "CMD" );
				contentIsContent.Add( "panichugeadd" );
				
				contentIsName.Add( "APPRND" );
				// Only the first entry's appcode is posted, and an empty list posts an empty
				// string.
				if ( ! ext.isEmpty() )
					contentIsContent.Add( ext.Get(0).appcode );
				else
					contentIsContent.Add( "" );
				
				contentIsName.Add( "HIDEHELP" );
				contentIsContent.Add( "true" );

				for( int i = 0; i < ext.Size(); i++ ) {
					InfoHugeSuspected act = ext.Get( i );
					
					string iStr = i.ToString();

					// Names and values are added in the same order, which keeps the two lists
					// parallel; reordering either block would pair names with the wrong values.
					contentIsName.Add( "MD" + iStr );
					contentIsName.Add( "CRC" + iStr );
					contentIsName.Add( "PATH" + iStr );
					contentIsName.Add( "AUTHOR" + iStr );
					contentIsName.Add( "VERSION" + iStr );
					contentIsName.Add( "BASE" + iStr );
					
					contentIsContent.Add( act.md );
					contentIsContent.Add( act.crc );
					contentIsContent.Add( act.path );
					contentIsContent.Add( act.author );
					contentIsContent.Add( act.version );
					contentIsContent.Add( act.base64 );
				}
				retf = web.SendPost( mac, VfsUrl, contentIsName, contentIsContent );
			
			XML xml = new XML( retf );
			
			if ( xml.SubExist( "result" ) ) {
				XML result = xml.Sub( "result" );
				
				// Success follows the same rule as the single-entry FileAdd: a result of true, or
				// exactly "already in the database".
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
		
		public InfoRet FileAdd(InfoHugeSuspected info) {

			MAC mac = new MAC( ClassName );
			
			InfoRetString retf;
			
				ArrayString contentIsName = new ArrayString();
				ArrayString contentIsContent = new ArrayString();
				
				// These nine names line up by position with the nine values added below, so both
				// blocks must change together.
				contentIsName.Add( "CMD" );
				contentIsName.Add( "APPRND" );
				contentIsName.Add( "MD" );
				contentIsName.Add( "CRC" );
				contentIsName.Add( "PATH" );
				contentIsName.Add( "AUTHOR" );
				contentIsName.Add( "VERSION" );
				contentIsName.Add( "BASE" );
				contentIsName.Add( "HIDEHELP" );
			
				contentIsContent.Add( "panichugeadd" );
				contentIsContent.Add( info.appcode );
				contentIsContent.Add( info.md );
				contentIsContent.Add( info.crc );
				contentIsContent.Add( info.path );
				contentIsContent.Add( info.author );
				contentIsContent.Add( info.version );
				contentIsContent.Add( info.base64 );
				contentIsContent.Add( "true" );
				
				WebPost web = new WebPost();
				
				retf = web.SendPost( mac, VfsUrl, contentIsName, contentIsContent );
			
			XML xml = new XML( retf );
			
			if ( xml.SubExist( "result" ) ) {
				XML result = xml.Sub( "result" );
				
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

	}
}
