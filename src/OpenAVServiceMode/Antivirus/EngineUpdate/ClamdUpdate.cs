/*
 * Keeps the ClamAV signature database current by writing a freshclam.conf and running
 * freshclam.exe as a child process. Initialization builds the config text from a fixed public
 * mirror list, an empty LAN mirror list, database and log paths under the module's clamav folder,
 * and a RAM check, then writes it through VFS. UpdateNowAndReturn runs freshclam, turns its
 * progress bars into a 0 to 100 percent, and reports whether the run ended complete; the
 * constructor can start it on a background thread. The static Working flag and WorkingProgress
 * byte are shared by all instances and guarded by one static lock, so ApiIsWorking and
 * ApiGetPercent can be polled from other threads during a run.
 */
using Pelmevel.Base;
using Pelmevel.osintegration;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace OpenAVServiceMode.Antivirus.EngineUpdate
{
  public class ClamdUpdate : EngineUpdateInterface
  {
    /// <summary>
    /// Static, so the single-run guard covers every instance; it is only read or written under
    /// locker.
    /// </summary>
    private static bool Working = false;
    /// <summary>
    /// Last percent parsed from freshclam's output, 0 to 100; it is reset to 0 when a run starts.
    /// </summary>
    private static byte WorkingProgress = 0;
    private static object locker = new object();
    const string ClassName = "ClamdUpdate";

    public ClamdUpdate(bool startNow)
    {
      // Working is checked here only as a shortcut, since UpdateNowAndReturn repeats the check
      // under the lock before claiming the run; with startNow the constructor returns at once and
      // the update runs on the new thread.
      if (startNow)
        lock (locker)
          if (!Working)
          {
            Thread th = new Thread(UpdateNow);
            th.Start();
          }
    }
    /// <summary>
    ///   Initialization create conf for update engine
    /// </summary>
    public InfoRet Initialization(MAC mac)
    {
      VFS vfs = new VFS();
      string DirPath = Module.LocalPath("clamav/");
      // LocalPath is given forward slashes; they are swapped for the OS separator so the paths
      // written into the config are native.
      DirPath = DirPath.Replace('/', Path.DirectorySeparatorChar);
      // dbDir becomes the module's clamav folder plus a nested clamav folder, which is what
      // DatabaseDirectory is set to below.
      string dbDir = DirPath + "clamav";

      /* Create a clean freshclam.conf */
      StringBuilder sb = new StringBuilder();
      sb.Append("DNSDatabaseInfo current.cvd.clamav.net");
      sb.Append("\n");
      // Each public mirror becomes one DatabaseMirror line; with the current list that is a single
      // line for database.clamav.net.
      ArrayString ar = GetMirrorList();
      for (int i = 0; i < ar.Size(); i++)
      {
        sb.Append("DatabaseMirror ");
        sb.Append(ar.Get(i));
        sb.Append("\n");
      }
      // LAN mirrors become PrivateMirror lines; the list comes back empty, so none are written.
      ar = LocalAreaNetworkMirror();
      for (int i = 0; i < ar.Size(); i++)
      {
        sb.Append("PrivateMirror ");
        sb.Append(ar.Get(i));
        sb.Append("\n");
      }
      // Both paths are wrapped in double quotes so a directory containing spaces stays one value.
      sb.Append("\nDatabaseDirectory \"" + dbDir + "\"\n");
      sb.Append("UpdateLogFile \"" + DirPath + "update.log\"\n");
      sb.Append("LogVerbose true\n");
      sb.Append("CompressLocalDatabase no\n");
      sb.Append("Bytecode yes\n");
      InfoOs os = new InfoOs();
      // Below 5000 MB of RAM the TestDatabases option is written as no; at or above it the line is
      // left out.
      if (os.RamMB() < 5000)
        sb.Append("TestDatabases no\n");

      // The config goes to freshclam.conf in the module's clamav folder, not inside dbDir; a write
      // fault is wrapped with this class and method name.
      InfoRet iRet = vfs.FileSet(mac, Module.LocalPath("clamav/freshclam.conf"), sb.ToString());
      if (iRet.noFault())
        return new InfoRet();
      return new InfoRet(ClassName, "Initialization", iRet);
    }
    public ArrayString LocalAreaNetworkMirror()
    {
      ArrayString ar = new ArrayString();

      return ar;
    }
    public ArrayString GetMirrorList()
    {
      ArrayString ar = new ArrayString();
      ar.Add("database.clamav.net");

      return ar;
    }
    public string Nation()
    {
      return "it";
    }

    /// <summary>
    ///   Update the engine now, than return
    /// </summary>
    private void UpdateNow()
    {
      // The background thread has no caller to supply a MAC, so one is built from ClassName.
      MAC mac = new MAC(ClassName);
      UpdateNowAndReturn(mac);
    }
    /// <summary>
    ///   Update the engine now, when done return
    /// </summary>
    public InfoRet UpdateNowAndReturn(MAC mac)
    {

      // Only one update runs at a time; if one is already active this returns success at once
      // without waiting for it. Working is tested and set under one lock.
      bool start;
      lock (locker) { start = !Working; if (start) { Working = true; WorkingProgress = 0; } }
      if (start)
      {
        VFS vfs = new VFS();
        // freshclam.exe is taken from the VFS "mybin" path, not from the folder Initialization
        // writes the config into.
        string dbDir = vfs.Extends.GetPath(mac, "mybin") + "clamav/";
        dbDir = dbDir.Replace('/', Path.DirectorySeparatorChar);
        int exitCode = -1;
        try
        {
          using (Process process = new Process())
          {
            process.StartInfo.FileName = dbDir + "freshclam.exe";
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            process.StartInfo.ErrorDialog = true;
            // Output is redirected, which needs UseShellExecute false, so the loop below can read
            // freshclam's progress line by line.
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.UseShellExecute = false;

            process.EnableRaisingEvents = true;
            process.Start();
            // The loop ends when freshclam closes its output; reading to the end also keeps the
            // pipe drained so the child does not block on a full buffer.
            while (!process.StandardOutput.EndOfStream)
            {
              string line = process.StandardOutput.ReadLine();
              // A progress line has '[' at index 28 and ']' at index 54, enclosing 25 cells at
              // indices 29 to 53. The first '>' found sets the percent at roughly 4 points per
              // cell, from 0 at index 29 to 100 at index 53; for example '>' at index 36 gives 29.
              // A bar with no '>' leaves the previous value.
              if (line.Length > 54 && line[28] == '[' && line[54] == ']')
              {
                lock (locker)
                {
                  if (line[29] == '>') WorkingProgress = 0;
                  else if (line[30] == '>') WorkingProgress = 4;
                  else if (line[31] == '>') WorkingProgress = 8;
                  else if (line[32] == '>') WorkingProgress = 12;
                  else if (line[33] == '>') WorkingProgress = 16;
                  else if (line[34] == '>') WorkingProgress = 20;
                  else if (line[35] == '>') WorkingProgress = 24;
                  else if (line[36] == '>') WorkingProgress = 29;
                  else if (line[37] == '>') WorkingProgress = 33;
                  else if (line[38] == '>') WorkingProgress = 37;
                  else if (line[39] == '>') WorkingProgress = 41;
                  else if (line[40] == '>') WorkingProgress = 45;
                  else if (line[41] == '>') WorkingProgress = 49;
                  else if (line[42] == '>') WorkingProgress = 54;
                  else if (line[43] == '>') WorkingProgress = 58;
                  else if (line[44] == '>') WorkingProgress = 62;
                  else if (line[45] == '>') WorkingProgress = 66;
                  else if (line[46] == '>') WorkingProgress = 70;
                  else if (line[47] == '>') WorkingProgress = 75;
                  else if (line[48] == '>') WorkingProgress = 79;
                  else if (line[49] == '>') WorkingProgress = 83;
                  else if (line[50] == '>') WorkingProgress = 87;
                  else if (line[51] == '>') WorkingProgress = 91;
                  else if (line[52] == '>') WorkingProgress = 95;
                  else if (line[53] == '>') WorkingProgress = 100;
                }
              }
            }
            // Blocks this thread until freshclam exits, so ExitCode can be read next.
            process.WaitForExit();    //blocco nel thread
            exitCode = process.ExitCode;
            process.Close();
          }
        }
        catch (Exception e)
        {
          // Clearing Working on any failure, such as freshclam.exe missing at Start, lets a later
          // call begin a new run.
          lock (locker) { Working = false; }
          return new InfoRet(ClassName, "UpdateNowAndReturn", e.Message, false);
        }

        lock (locker)
        {
          Working = false;
          // freshclam exits with 0 when the database is updated or already up to date, and an
          // up-to-date run prints no bar. Otherwise the update counts as done only if the last
          // bar seen reached 100; a run that ends earlier reports "Not end update".
          if (exitCode == 0) WorkingProgress = 100;
          if (WorkingProgress == 100)
            return new InfoRet();
          return new InfoRet(ClassName, "UpdateNowAndReturn", "Not end update", false);
        }

      }
      return new InfoRet();
    }
    /// <summary>
    /// Read under locker, like every other access to the shared state.
    /// </summary>
    public byte ApiGetPercent(MAC mac)
    {
      lock (locker)
        return WorkingProgress;
    }
    public bool ApiIsWorking(MAC mac)
    {
      lock (locker)
        return Working;
    }
  }
}
