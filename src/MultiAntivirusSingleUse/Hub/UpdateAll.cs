namespace MultiAntivirusSingleUse.Hub {

	using System.Threading;

	using Pelmevel.Base;
	
	using OpenAVServiceMode.Antivirus.EngineUpdate;

	/// <summary>
	/// Runs a single signature refresh of the ClamAV engine and reports its outcome through static
	/// fields.
	/// </summary>
	internal class UpdateAll {
	
		/// <summary>
		/// Runs the refresh on the calling thread and blocks until it ends.
		/// </summary>
		public InfoRet StartAndWait() {
			Job();
			
			if ( DidJobAllOk() ) {
				return new InfoRet();
			}
			else
				return new InfoRet(
						"UpdateAll",
						"StartAndWait",
						GetError(),
						false );
		}
		
		public void Start() {
			// The run is not ended from here until Job ends it.
			lock( locker ) {
				endJob = false;
			}
			// Background thread, so an unfinished refresh does not keep the process alive at exit.
			Thread thr = new Thread( Job );
			thr.IsBackground = true;
			thr.Start();
		}
		
		public bool DidEndJob() {
			
			bool ret;
			
			lock( locker ) {				
				ret = endJob;
			}
			
			return ret;
		}
		
		/// <summary>
		/// An empty error means success; check DidEndJob first, since this is also true before Job
		/// has run.
		/// </summary>
		public bool DidJobAllOk() {
			
			bool ret;
			
			lock( locker ) {				
				ret = errJob.Length == 0;
			}
			
			return ret;
		}
		
		public string GetError() {
			
			string ret;
			
			lock( locker ) {				
				ret = errJob;
			}
			
			return ret;
		}
		
		/// <summary>
		/// Clears the last run's status first, then sets endJob in both branches; errJob is set
		/// only when the update reports a fault.
		/// </summary>
		public void Job() {
			
			lock( locker ) {				
				endJob = false;
				errJob = "";
			}
			
			MAC mac = new MAC("update");
			
			ClamdUpdate updateClamav = new ClamdUpdate(false);
			updateClamav.Initialization(mac);
			InfoRet infoa = updateClamav.UpdateNowAndReturn(mac);
			
			if ( infoa.noFault() ) {
				lock( locker ) {				
					endJob = true;
				}
			} else {
				lock( locker ) {				
					endJob = true;
					errJob = infoa.getFault();
				}
			}
		}
		
		

			/// <summary>
			/// Static, so every UpdateAll instance shares one status.
			/// </summary>
			public static bool endJob = false;
			public static string errJob = "";
			private static object locker = new object();
		
	}
}
