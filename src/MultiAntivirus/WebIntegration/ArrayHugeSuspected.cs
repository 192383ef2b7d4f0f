/*
 * Holds a list of InfoHugeSuspected records together with the error state inherited from
 * InfoRetClass. A method can therefore return either the records or an error built by one of the
 * error constructors. Add and Get copy each record, Kill removes one by index, and toString lists
 * one record per line.
 */
namespace MultiAntivirus.WebIntegration {

	using System.Collections.Generic;
	using System.Text;

	using Pelmevel.Base;

	internal class ArrayHugeSuspected : InfoRetClass, InfoRetInterface {
	
		private List<InfoHugeSuspected> act;

		public ArrayHugeSuspected() {
			ReturnInit();
			
			act = new List<InfoHugeSuspected>();
		}

		/// <summary>
		/// Each error constructor creates the empty list before passing the details to ReturnInit,
		/// so an error result still reports Size as zero.
		/// </summary>
		public ArrayHugeSuspected(string ClassName, string method, string err, bool bug) {
			
			act = new List<InfoHugeSuspected>();

			ReturnInit( ClassName, method, err, bug );
		}

		public ArrayHugeSuspected(string ClassName, string method, string err, InfoRetInterface otherError) {
			
			act = new List<InfoHugeSuspected>();
			
			ReturnInit( ClassName, method, err, otherError );
		}

		public ArrayHugeSuspected(string ClassName, string method, MAC otherError, string path) {
			
			act = new List<InfoHugeSuspected>();

			ReturnInit( ClassName, method, otherError, path );
		}

		public ArrayHugeSuspected(string ClassName, string method, InfoRetInterface otherError) {
			
			act = new List<InfoHugeSuspected>();
			
			ReturnInit( ClassName, method, otherError );
		}
		/// <summary>
		/// A null source leaves an empty list set up as the default constructor does. Otherwise
		/// each record is copied and any error held by the source is carried over.
		/// </summary>
		public ArrayHugeSuspected(ArrayHugeSuspected src) {

			ReturnInit();
			
			act = new List<InfoHugeSuspected>();
			
			if ( src != null ) {

				for( int i = 0; i < src.Size(); i++ )
					act.Add( src.Get( i ) );

				CloneErrorHereIfWas( src );
			}
		}
		
		public int Size() {

			return act.Count;
		}
		
		public void Add(InfoHugeSuspected ext) {
			
			act.Add( new InfoHugeSuspected( ext ) );
		}
		
		public InfoHugeSuspected Get(int i) {

			return new InfoHugeSuspected( act[i] );
		}
		
		public void Kill(int i) {

			act.RemoveAt( i );
		}

		public bool isEmpty() {

			return Size() == 0;
		}

		public string ToString {
			get {
				return toString();
			}
		}
		
		public string toString() {
			

			StringBuilder ret = new StringBuilder();
			for( int i = 0; i < act.Count; i++ ) {
				if ( i != 0 )
					ret.Append( "\n" );
				ret.Append( act[i].toString() );
			}

			return ret.ToString();
		}
	}
}
