/*
 * Sends a problem category and description to a remote service as a form post. The post runs on a
 * new thread, so SendProblem returns at once and the reply is discarded.
 */
namespace MultiAntivirus.WebIntegration {
	using System.Threading;
	

	using Pelmevel.Base;
	

	internal class ApiProblems {
	
		private const string ClassName = "ApiProblems";
		private const string VfsUrl = "https://www.avportal.example/vhosts/avportal/problems.php";

		public ApiProblems(string fcategory, string fdesc) {
	
			category = fcategory;
			desc = fdesc;
		}

		public void SendProblem() {
			// The thread is not marked as background, so a post still running can keep the process
			// alive until it ends.
			Thread thr = new Thread( Job );
			thr.Start();
		}
		
		public void Job() {

			ArrayPost posts = new ArrayPost();
			
			posts.Add( "cmd", "viste.add" );
			posts.Add( "viste", "problems" );
			posts.Add( "name", category );
			posts.Add( "desc", desc );
			
			Curl curl = new Curl();
			
			curl.CurlPost(
				new MAC( ClassName ),
				VfsUrl,
				posts);
		}
		
		// variables

		private string category;
		private string desc;
	}
}
