using System;

namespace PelmevelFramework1.Base  {
	/// <summary>
	/// This installation's random code, made once per run.
	/// </summary>
	public class RndCode  {
		private static readonly string code=Guid.NewGuid().ToString("N");

		public string Code() {
			return code;
		}
	}
}
