/*
 * Posts a found virus's name, an uploaded content string, and the hook and engine that found it to
 * a remote service, then maps the reply to an InfoRet.
 */
namespace MultiAntivirus.WebIntegration {
	using Pelmevel.Base;

	using MultiAntivirus.AntivirusData;

	internal class StatisticsVirus {

		private const string ClassName = "StatisticsVirus";

		public InfoRet AddFound(
				  string virusname
				, string uploadbase64
				, string discoverhook
				, string discoverengine
			) {
			ArrayPost posts = new ArrayPost();
			
			Curl curl = new Curl();
			
			posts.Add("CMD", "virfoundadd" );
			posts.Add("VIRNAME", virusname );
			posts.Add("UPLOADFILE", uploadbase64 );
			posts.Add("HOOK", discoverhook );
			posts.Add("ENGINE", discoverengine );
			
			InfoRetString ret = curl.CurlPost( new MAC( "http" ),
				"https://www.avportal.example/vhosts/avportal/apistatisticvirus.php",
				posts );
			
			// A transport fault is wrapped unchanged. A reply with no result element reports that
			// the XML answer is not valid. A result other than exactly "ok" becomes the error
			// message.
			if ( ret.noFault() ) {
				XML xml = new XML( ret );
				
				if ( xml.SubExist( "result" ) ) {
					xml = xml.Sub( "result" );
					if ( xml.toString() == "ok" ) {
						return new InfoRet();
					} else
						return new InfoRet(
							ClassName,
							"AddFound",
							xml.toString(),
							false );
				} else
					return new InfoRet(
						ClassName,
						"AddFound",
						"xml answer not valid",
						false );
			} else
				return new InfoRet(
					ClassName,
					"AddFound",
					ret );
		}

	}
}
