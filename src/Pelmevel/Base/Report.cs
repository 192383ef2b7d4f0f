using System;

namespace Pelmevel.Base  {
	/// <summary>
	/// Writes bugs, errors and log lines to the console's error stream.
	/// </summary>
	public class Report  {
		public void Bug(string ClassName,string method,string s) {
			SBug(ClassName,method,s);
		}
		public static void SBug(string ClassName,string method,string s) {
			// Everything goes to the error stream, so standard output keeps only what Program
			// prints.
			Console.Error.WriteLine("BUG "+ClassName+"."+method+": "+s);
		}
		public static void SError(string ClassName,string method,string s) {
			Console.Error.WriteLine("ERROR "+ClassName+"."+method+": "+s);
		}
		public static void SError(string ClassName,string method,InfoRetInterface err) {
			SError(ClassName,method,err.getFault());
		}
		public static void SLog(string ClassName,string s) {
			Console.Error.WriteLine("LOG "+ClassName+": "+s);
		}
	}
}
