namespace Pelmevel.Base  {
	/// <summary>
	/// Receives the progress of a long operation.
	/// </summary>
	public abstract class InfoTransfert  {
		public abstract void SetOperationName(string name);
		public abstract void SetPercent(int done,int tot);
		public abstract void SetStart();
		public abstract void SetEnd();
	}

	/// <summary>
	/// Keeps the operation name and percent for whoever polls them.
	/// </summary>
	public class InfoTransfertConsole : InfoTransfert  {
		private string operation="";
		private int percent=0;
		private readonly object locker=new object();

		public override void SetOperationName(string name) {
			lock (locker) operation=name;
		}
		public override void SetPercent(int done,int tot) {
			lock (locker) percent=tot>0 ? done*100/tot : 100;
		}
		public override void SetStart() {
			lock (locker) percent=0;
		}
		public override void SetEnd() {
			lock (locker) percent=100;
		}
		public string GetOperationName() {
			lock (locker) return operation;
		}
		public int GetPercent() {
			lock (locker) return percent;
		}
	}
}
