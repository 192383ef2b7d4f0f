/*
 * Start runs Job on a background thread, and Job sleeps for one second and returns.
 */
using System.Threading;

namespace MultiAntivirusSingleUse.ToScan
{
    class ScanMemory
    {
        static int index = 0;
        static int tot = 0;
        static readonly object locker = new object();

        public void Start(bool alsoDll)
        {
            Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(Job));
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Formats the shared counters under locker. For example, index 0 and tot 0 give "Send to
        /// ScanHub 0/0".
        /// </summary>
        string toString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            lock (locker)
            {
                sb.Append("Send to ScanHub ");
                sb.Append(index);
                sb.Append("/");
                sb.Append(tot);
            }
            return sb.ToString();
        }

        public void Job()
        {
            Thread.Sleep(1000);
        }

    }
}
