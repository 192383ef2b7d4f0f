/*
 * Holds a list of InfoPopolarity records together with the error state inherited from
 * InfoRetClass, so Popolarity.List can return either the parsed records or an error. Add and Get
 * copy each record, so stored records are not shared with callers.
 */
namespace MultiAntivirus.WebIntegration {
	using System.Collections.Generic;

	using Pelmevel.Base;

	internal class ArrayPopolarity : InfoRetClass, InfoRetInterface {
	
		private List<InfoPopolarity> act;

		public ArrayPopolarity() {
			ReturnInit();
			
			act = new List<InfoPopolarity>();
		}

		public ArrayPopolarity(string ClassName, string method, string err, bool bug) {
			
			act = new List<InfoPopolarity>();

			ReturnInit( ClassName, method, err, bug );
		}

		public ArrayPopolarity(string ClassName, string method, string err, InfoRetInterface otherError) {
			
			act = new List<InfoPopolarity>();
			
			ReturnInit( ClassName, method, err, otherError );
		}

		public ArrayPopolarity(string ClassName, string method, MAC otherError, string path) {
			
			act = new List<InfoPopolarity>();

			ReturnInit( ClassName, method, otherError, path );
		}

		public ArrayPopolarity(string ClassName, string method, InfoRetInterface otherError) {
			
			act = new List<InfoPopolarity>();
			
			ReturnInit( ClassName, method, otherError );
		}
		/// <summary>
		/// A null source leaves an empty list set up as the default constructor does. Otherwise
		/// each record is copied and any error held by the source is carried over.
		/// </summary>
		public ArrayPopolarity(ArrayPopolarity src) {

			ReturnInit();
			
			act = new List<InfoPopolarity>();
			
			if ( src != null ) {

				for( int i = 0; i < src.Size(); i++ )
					act.Add( src.Get( i ) );

				CloneErrorHereIfWas( src );
			}
		}
		
		public int Size() {

			return act.Count;
		}
		
		public void Add(InfoPopolarity ext) {
			
			act.Add( new InfoPopolarity( ext ) );
		}
		
		public InfoPopolarity Get(int i) {

			return new InfoPopolarity( act[i] );
		}
	}
}
