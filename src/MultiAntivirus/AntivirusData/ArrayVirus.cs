/*
 * Keeps a list of InfoVirus records. Add and Get copy each record, so the stored object and the
 * caller's object stay separate. AddUnsafe and GetUnsafe share the caller's object instead.
 * toString joins each record's text with newlines.
 */
namespace MultiAntivirus.AntivirusData {
	using System.Text;
	using System.Collections.Generic;

	public class ArrayVirus {
		public ArrayVirus() {
	
		}

		/// <summary>
		/// Each entry comes through ext.Get, so the new list holds its own copies.
		/// </summary>
		public ArrayVirus(ArrayVirus ext) {
			
			for ( int i = 0; i < ext.Size(); i++ ) {
				act.Add( ext.Get( i ) );
			}
		}

		public int Size() {
	
			return act.Count;
		}

		public void Add(InfoVirus info) {
	
			act.Add( new InfoVirus( info ) );
		}

		public InfoVirus Get(int i) {
	
			return new InfoVirus( act[i] );
		}
		
		public void AddUnsafe(InfoVirus info) {
	
			act.Add( info );
		}

		public InfoVirus GetUnsafe(int i) {
			return act[i];
		}
	

		public bool isEmpty() {

			return act.Count == 0;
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

		// variables

		private List<InfoVirus> act = new List<InfoVirus>();
		
	}
}
