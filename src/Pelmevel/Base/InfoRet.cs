using System;

namespace Pelmevel.Base  {
	/// <summary>
	/// A result that is either success or a fault; getFault is "" for success and never empty for a
	/// fault.
	/// </summary>
	public interface InfoRetInterface  {
		bool noFault();
		string getFault();
	}

	/// <summary>
	/// Keeps the fault text of a result. The text names class and method, then the message and the
	/// fault it wraps, if any.
	/// </summary>
	public class InfoRetClass : InfoRetInterface  {
		private string fault="";

		public void ReturnInit() {
			fault="";
		}
		public void ReturnInit(string ClassName,string method,string err,bool bug) {
			fault=ClassName+"."+method+": "+err;
		}
		public void ReturnInit(string ClassName,string method,string err,InfoRetInterface otherError) {
			fault=ClassName+"."+method+": "+err+" ["+otherError.getFault()+"]";
		}
		public void ReturnInit(string ClassName,string method,MAC otherError,string path) {
			fault=ClassName+"."+method+": access refused by MAC ["+otherError.toString()+"] on ["+path+"]";
		}
		public void ReturnInit(string ClassName,string method,InfoRetInterface otherError) {
			fault=ClassName+"."+method+": ["+otherError.getFault()+"]";
		}
		/// <summary>
		/// Takes over the fault of other, if it has one; a success leaves this result unchanged.
		/// </summary>
		public void CloneErrorHereIfWas(InfoRetInterface other) {
			if (!other.noFault()) fault=other.getFault();
		}
		public bool noFault() {
			return fault.Length==0;
		}
		public string getFault() {
			return fault;
		}
	}

	public class InfoRet : InfoRetClass  {
		public InfoRet() {
			ReturnInit();
		}
		public InfoRet(string ClassName,string method,string err,bool bug) {
			ReturnInit(ClassName,method,err,bug);
		}
		public InfoRet(string ClassName,string method,string err,InfoRetInterface otherError) {
			ReturnInit(ClassName,method,err,otherError);
		}
		public InfoRet(string ClassName,string method,MAC otherError,string path) {
			ReturnInit(ClassName,method,otherError,path);
		}
		public InfoRet(string ClassName,string method,InfoRetInterface otherError) {
			ReturnInit(ClassName,method,otherError);
		}
	}

	public class InfoRetString : InfoRetClass  {
		/// <summary>
		/// A field, so callers can pass it by ref; "" on a fault.
		/// </summary>
		public string retVar="";

		public InfoRetString(string s) {
			ReturnInit();
			retVar=s;
		}
		public InfoRetString(string ClassName,string method,string err,bool bug) {
			ReturnInit(ClassName,method,err,bug);
		}
		public InfoRetString(string ClassName,string method,MAC otherError,string path) {
			ReturnInit(ClassName,method,otherError,path);
		}
		public string toString() {
			return retVar;
		}
	}

	public class InfoRetBool : InfoRetClass  {
		public bool retVar=false;

		public InfoRetBool(bool b) {
			ReturnInit();
			retVar=b;
		}
		public InfoRetBool(string ClassName,string method,string err,bool bug) {
			ReturnInit(ClassName,method,err,bug);
		}
		public InfoRetBool(string ClassName,string method,string err,InfoRetInterface otherError) {
			ReturnInit(ClassName,method,err,otherError);
		}
		public InfoRetBool(string ClassName,string method,MAC otherError,string path) {
			ReturnInit(ClassName,method,otherError,path);
		}
	}

	public class InfoRetLong : InfoRetClass  {
		public long retVar=0;

		public InfoRetLong(long l) {
			ReturnInit();
			retVar=l;
		}
		public InfoRetLong(string ClassName,string method,string err,bool bug) {
			ReturnInit(ClassName,method,err,bug);
		}
		public InfoRetLong(string ClassName,string method,MAC otherError,string path) {
			ReturnInit(ClassName,method,otherError,path);
		}
		public InfoRetLong(string ClassName,string method,InfoRetInterface otherError) {
			ReturnInit(ClassName,method,otherError);
		}
	}

	/// <summary>
	/// A moment in Unix seconds, or a fault.
	/// </summary>
	public class Time : InfoRetClass  {
		public long retVar=0;

		public Time(long unixSeconds) {
			ReturnInit();
			retVar=unixSeconds;
		}
		public Time(string ClassName,string method,string err,bool bug) {
			ReturnInit(ClassName,method,err,bug);
		}
	}
}
