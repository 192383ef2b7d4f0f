namespace Pelmevel.Base  {
	public class InfoOs  {
		/// <summary>
		/// Physical memory in MB.
		/// </summary>
		public long RamMB() {
			return (long)(new Microsoft.VisualBasic.Devices.ComputerInfo().TotalPhysicalMemory/(1024*1024));
		}
	}
}
