/*
 * Lists every file on every drive on a background thread, then hands each file that still exists
 * to ScanHub with priority 3. The list is built through VFS and optionally filtered by extension.
 * All state is static and guarded by locker, so every instance shares one scan and reports the
 * same progress. A poller can follow the phases: runningGetTree while listing, runningScan while
 * submitting, then endScan, which IsScanEnd(true) reads and clears.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Pelmevel.Base;
using OpenAVServiceMode.Antivirus;

namespace MultiAntivirusSingleUse.Hub
{
    class ScanFiles
    {
        /// <summary>
        /// index and tot hold the submitted position and the total of the current run. They are
        /// read through GetActualScanned and GetTot.
        /// </summary>
        static int index = 0;
        static int tot = 0;
        static readonly object locker = new object();
        /// <summary>
        /// Start copies the extension filter in here and Job reads it. When the filter is empty,
        /// Job takes every file.
        /// </summary>
        static Pelmevel.Base.ArrayString scanOnlyExtension = new Pelmevel.Base.ArrayString();
        /// <summary>
        /// The tree walks report their progress into info, which is read back through
        /// GetInfoOperationName and GetInfoOperationPercent without taking locker.
        /// </summary>
        static Pelmevel.Base.InfoTransfertConsole info = new Pelmevel.Base.InfoTransfertConsole();

        static bool runningGetTree = false;
        static bool runningScan = false;
        static bool endScan = false;

        public bool isRunningGetTree()
        {
            bool isit;
            lock (locker)
            {
                isit = runningGetTree;
            }
            return isit;
        }

        public bool isRunningScan()
        {
            bool isit;
            lock (locker)
            {
                isit = runningScan;
            }
            return isit;
        }

        /// <summary>
        /// endScan is cleared before the thread starts, so a poller does not mistake the previous
        /// run's end for this one.
        /// </summary>
        public void Start(ArrayString fscanOnlyExtension)
        {
            lock (locker)
            {
                endScan = false;
                scanOnlyExtension.Clear();
                scanOnlyExtension.Add(fscanOnlyExtension);
            }

            Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(Job));
            thread.IsBackground = true;
            thread.Start();
        }


        /// <summary>
        /// With reset true, the first call after a scan ends returns true and the next returns
        /// false. A poller therefore sees each end once.
        /// </summary>
        public bool IsScanEnd(bool reset)
        {
            bool val;
            lock (locker)
            {
                val = endScan;
                if (endScan && reset)
                    endScan = false;
            }
            return val;
        }

        public string GetInfoOperationName()
        {
            return info.GetOperationName();
        }

        public int GetInfoOperationPercent()
        {
            return info.GetPercent();
        }

        public int GetTot()
        {
            int retVal;
            lock (locker)
            {
                retVal = tot;
            }
            return retVal;
        }

        public int GetActualScanned()
        {
            int retVal;
            lock (locker)
            {
                retVal = index;
            }
            return retVal;
        }

        /// <summary>
        /// Turns each drive name into the VFS path form, so "C:\" becomes "/C:/".
        /// </summary>
        public ArrayString Disks()
        {
            ArrayString disks = new ArrayString();
            foreach (DriveInfo d in DriveInfo.GetDrives())
            {
                disks.Add("/" + d.Name.Replace("\\", "/"));
            }

            return disks;
        }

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
            MAC mac = new MAC("fastscan");
            VFS vfs = new VFS();

            // The filter is copied into a local under the lock, so a later Start cannot change it
            // in the middle of a walk.
            ArrayString scanOnlyExtensionlc = new ArrayString();
            ArrayString list = new ArrayString();
            lock (locker)
            {
                runningGetTree = true;
                scanOnlyExtensionlc.Add(scanOnlyExtension);
            }

            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                if (!scanOnlyExtensionlc.isEmpty())
                    list.Add(vfs.GetTree(mac, info, "/" + drive.Name.Replace("\\", "/"), false, true, new string[] { }, scanOnlyExtensionlc.toArray()));
                else //take al files
                    list.Add(vfs.GetTreeOnlyFiles(mac, info, "/" + drive.Name.Replace("\\", "/")));
            }
            int localTot;
            lock (locker)
            {
                // tot is set only after every drive is listed, so GetTot still returns the
                // previous total while the tree is being built.
                tot = list.Size();
                localTot = tot;
                runningGetTree = false;
                runningScan = true;
            }

            // The loop goes from the last entry to the first. index counts the entries already
            // handled: with localTot 5, i=4 sets index 0 and i=0 sets index 4.
            for (int i = localTot - 1; i >= 0; i--)
            {
                lock (locker)
                {
                    index = (localTot - i) - 1;
                }

                // Submission pauses in 2 s steps while more than 48 requests wait in ScanHub, so
                // the listing does not flood the hub's queue.
                while (ScanHub.SizeWaitingForScan() > 48)
                    System.Threading.Thread.Sleep(2000);

                // Files removed since the listing are skipped, but they still advance index.
                if (vfs.FileExist(mac, list.Get(i)).retVar)
                {
                    ScanHub.AddRequest(3, list.Get(i));
                }

                list.Kill(i);
            }

            lock (locker)
            {
                // index ends equal to tot, so GetActualScanned matches GetTot once endScan is
                // raised.
                index = localTot;
                runningScan = false;
                endScan = true;
            }
        }

    }
}
