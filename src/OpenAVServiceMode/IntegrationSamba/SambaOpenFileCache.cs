namespace OpenAVServiceMode.IntegrationSamba {

	public class SambaOpenFileCache {
		///<summary>Is file open</summary>
		///<param path="path">Full path</param>
		///<return>True is open</return>
		public static bool IsFileOpen(string path) {
			
			return false;
		}
		
	}
}
