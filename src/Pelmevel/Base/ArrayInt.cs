using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;

namespace Pelmevel.Base  {
	/// <summary>
	/// Integer list whose members each lock the inner list, so single calls are atomic but a
	/// sequence of calls is not.
	/// </summary>
	public class ArrayInt : InfoRetClass,InfoRetInterface  {
		private System.Collections.Generic.List<int> act;

		public ArrayInt(string s,string sep) {
			ReturnInit();
			act=new System.Collections.Generic.List<int>();
			ArrayString AS=new ArrayString(s,sep);
			for (int i=0;i<AS.Size();i++){
				// Each piece of s is parsed with ParseIntFlexible, so "1,x,3" still yields three
				// entries.
				act.Add(AS.GetGS(i).ParseIntFlexible());
			}
		}
		public ArrayInt() {
			ReturnInit();
			act=new System.Collections.Generic.List<int>();
		}
		public ArrayInt(string ClassName,string method,string err,bool bug){
			act=new System.Collections.Generic.List<int>();
			ReturnInit(ClassName,method,err,bug);
		}

		public ArrayInt(string ClassName,string method,string err,InfoRetInterface otherError){
			act=new System.Collections.Generic.List<int>();
			ReturnInit(ClassName,method,err,otherError);
		}

		public ArrayInt(string ClassName,string method,Pelmevel.Base.MAC otherError,string path){
			act=new System.Collections.Generic.List<int>();
			ReturnInit(ClassName,method,otherError,path);
		}

		public ArrayInt(string ClassName,string method,InfoRetInterface otherError){
			act=new System.Collections.Generic.List<int>();
			ReturnInit(ClassName,method,otherError);
		}

		/// <summary>
		/// Copies the values and also carries over any error state held by src; a null src gives an
		/// empty list.
		/// </summary>
		public ArrayInt(ArrayInt src){
			ReturnInit();
			act=new System.Collections.Generic.List<int>();
			if (src!=null){
				for (int i=0;i<src.Size();i++)
					act.Add(src.Get(i));
				CloneErrorHereIfWas(src);
			}
		}
		/// <summary>
		/// Items of e are read through its own lock one at a time, so e may change while being
		/// copied.
		/// </summary>
		public bool Add(ArrayInt e) {
			bool retV;
			lock (act) {
				// Refuses growth once Count reaches int.MaxValue, reporting false instead of
				// letting List throw.
				if (act.Count!=int.MaxValue){
					// The size is taken once, so adding a list to itself copies it once.
					for (int i=0,n=e.Size();i<n;i++)
						act.Add(e.Get(i));
					retV=true;
				} else retV=false;
			}
			return retV;
		}
		public int Get( int i) {
			int retV;
			lock (act) {
				retV=act[i];
			}
			return retV;
		}

		public bool Kill(int i){
			lock (act) {
				act.RemoveAt(i);
			}
			return true;
		}
		public bool KillItem(int n){
			lock (act) {
				// Removes only the first occurrence of the value, and returns true whether or not
				// it was found.
				act.Remove(n);
			}
			return true;
		}
		public int Size() {
			int retV;
			lock (act) {
				retV=act.Count;
			}
			return retV;
		}

		internal bool Exist(int pid) {
			bool ret;
			lock (act) {
				ret=act.Contains(pid);
			}
			return ret;
		}

		public bool Add(int e) {
			bool retV;
			lock (act) {
				if (act.Count!=int.MaxValue){
					act.Add(e);
					retV=true;
				} else retV=false;
			}
			return retV;

		}
		/// <summary>
		/// A duplicate counts as success and is not added again.
		/// </summary>
		public bool Add(int e,bool protectDuplicated) {
			bool retV;
			lock (act) {
				if (protectDuplicated){
					bool found=false;
					for (int i=0;!found && i<act.Count;i++)
						if (act[i]==e) found=true;
					if (found) return true;
				}
				if (act.Count!=int.MaxValue){
					act.Add(e);
					retV=true;
				} else retV=false;
			}
			return retV;

		}

		public bool Set(int i,int e) {
			lock (act) {
				act[i]=e;
			}
			return true;
		}

		public bool isEmpty(){
			return Size()==0;
		}
		public bool Contain(int s){
			bool ret=false;
			lock (act) {
				for (int i = 0; !ret && i < act.Count; i++)
					if (s==act[i]) ret=true;
			}
			return ret;
		}
		public int IndexOf(int s){
			int ret=-1;
			lock (act) {
				for (int i = 0; ret==-1 && i < act.Count; i++)
					if (s==act[i]) ret=i;
			}
			return ret;
		}
		public void Clear(){
			lock (act) {
				act.Clear();
			}
		}
		/// <summary>
		/// After this act is null, so any further call on the object throws.
		/// </summary>
		public void Dispose(){
			lock (act) {
				act.Clear();
				act=null;
			}
		}
		public int[] toArray(){
			int[] vec;
			lock (act) {
				vec=new int[act.Count];
				for (int i=0;i<act.Count;i++) {
					vec[i]=act[i];
				}
			}
			return vec;
		}
		/// <summary>
		/// Wraps every value in brackets, e.g. 1,2 gives "[1][2]".
		/// </summary>
		public string toString(){
			StringBuilder sb=new StringBuilder();
			lock (act) {
				for (int i=0;i<act.Count;i++) {
					sb.Append("[");
					sb.Append(act[i]);
					sb.Append("]");
				}
			}
			return sb.ToString();
		}

		public string toString(string sep){
			StringBuilder sb=new StringBuilder();
			lock (act) {
				for (int i=0;i<act.Count;i++) {
					if (i!=0) sb.Append(sep);
					sb.Append(act[i]);
				}
			}
			return sb.ToString();
		}
		public override string ToString(){
			return toString();
		}
	}
}
