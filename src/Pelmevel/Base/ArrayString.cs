using System;
using System.Collections.Generic;

namespace Pelmevel.Base  {
	/// <summary>
	/// String list whose members each lock the inner list, as ArrayInt does, with a result state.
	/// </summary>
	public class ArrayString : InfoRetClass,InfoRetInterface  {
		private System.Collections.Generic.List<string> act=new System.Collections.Generic.List<string>();

		public ArrayString() {
			ReturnInit();
		}
		/// <summary>
		/// Splits s on every sep; "a,,b" gives three items and a null s gives none.
		/// </summary>
		public ArrayString(string s,string sep) {
			ReturnInit();
			if (s!=null) act.AddRange(s.Split(new string[] {sep},StringSplitOptions.None));
		}
		public ArrayString(ArrayString src) {
			ReturnInit();
			act.AddRange(src.toArray());
			CloneErrorHereIfWas(src);
		}
		public ArrayString(string ClassName,string method,string err,bool bug) {
			ReturnInit(ClassName,method,err,bug);
		}
		public ArrayString(string ClassName,string method,string err,InfoRetInterface otherError) {
			ReturnInit(ClassName,method,err,otherError);
		}
		public ArrayString(string ClassName,string method,InfoRetInterface otherError) {
			ReturnInit(ClassName,method,otherError);
		}

		public bool Add(string e) {
			lock (act) {
				act.Add(e);
			}
			return true;
		}
		/// <summary>
		/// The source is copied first, so a list can be added to itself.
		/// </summary>
		public bool Add(ArrayString e) {
			string[] src=e.toArray();
			lock (act) {
				act.AddRange(src);
			}
			return true;
		}
		public string Get(int i) {
			lock (act) {
				return act[i];
			}
		}
		public GString GetGS(int i) {
			return new GString(Get(i));
		}
		public bool Set(int i,string e) {
			lock (act) {
				act[i]=e;
			}
			return true;
		}
		public int Size() {
			lock (act) {
				return act.Count;
			}
		}
		public bool Kill(int i) {
			lock (act) {
				act.RemoveAt(i);
			}
			return true;
		}
		/// <summary>
		/// Removes the first item equal to s.
		/// </summary>
		public bool Kill(string s) {
			lock (act) {
				return act.Remove(s);
			}
		}
		public void Clear() {
			lock (act) {
				act.Clear();
			}
		}
		public bool isEmpty() {
			return Size()==0;
		}
		/// <summary>
		/// Exact match of a whole item.
		/// </summary>
		public bool Contain(string s) {
			lock (act) {
				return act.Contains(s);
			}
		}
		public bool Exist(string s) {
			return Contain(s);
		}
		public void Trim() {
			lock (act) {
				for (int i=0;i<act.Count;i++) act[i]=act[i].Trim();
			}
		}
		public void KillEmptyOrSpace() {
			lock (act) {
				act.RemoveAll(s => s==null || s.Trim().Length==0);
			}
		}
		public string[] toArray() {
			lock (act) {
				return act.ToArray();
			}
		}
	}
}
