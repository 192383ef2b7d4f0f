using System;
using System.Collections.Generic;
using System.Text;

namespace Pelmevel.Base  {
	/// <summary>
	/// List of PostInfo entries without locking, unlike ArrayInt.
	/// </summary>
	public class ArrayPost  {
		private System.Collections.Generic.List<PostInfo> act=new System.Collections.Generic.List<PostInfo>();

		public ArrayPost(){
		}
		/// <summary>
		/// Copies each entry taken from ext, so the new list shares no PostInfo objects with it.
		/// </summary>
		public ArrayPost(ArrayPost ext){
			for (int i=0;i<ext.Size();i++) {
				act.Add(ext.Get(i));
			}
		}
		public int Size(){
			return act.Count;
		}
		/// <summary>
		/// Get and GetUnsafe both hand out copies, so changing the result leaves the list
		/// untouched.
		/// </summary>
		public PostInfo Get(int i){
			return new PostInfo(act[i]);
		}
		public PostInfo GetUnsafe(int i){
			return new PostInfo(act[i]);
		}
		public void Add(PostInfo info){
			act.Add(new PostInfo(info));
		}
		public void Add(string name,string value){
			PostInfo info=new PostInfo();
			info.name=name;
			info.value=value;
			act.Add(info);
		}
		public void Add(string name,int value){
			PostInfo info=new PostInfo();
			info.name=name;
			info.value=""+value;
			act.Add(info);
		}
		public void Add(string name,bool value){
			PostInfo info=new PostInfo();
			info.name=name;
			if (value) info.value="true";
			else info.value="false";
			act.Add(info);
		}
		/// <summary>
		/// Updates every entry with that name, and adds nothing when none matches; a null stored
		/// name throws.
		/// </summary>
		public void Set(string name,string value){
			for (int i=0;i<act.Count;i++) {
				if (act[i].name.CompareTo(name)==0){
					act[i].value=value;
				}
			}
		}
		/// <summary>
		/// Joins entries with "\n", with no trailing newline.
		/// </summary>
		public string toString(){
			StringBuilder sb=new StringBuilder();
			for (int i=0;i<act.Count;i++) {
				if (i!=0) sb.Append("\n");
				sb.Append(act[i].toString());
			}
			return sb.ToString();
		}

		public bool ContainEndscape(){
			for (int i=0;i<act.Count;i++) {
				if (act[i].ContainEndscape()) {
					return true;
				}
			}
			return false;
		}

	}
}
