using OpenAVServiceMode.Antivirus.EnginesScanner;
using Pelmevel.Base;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace OpenAVServiceMode.Antivirus.EngineManager
{
  /// <summary>
  /// Runs clamav/clamd.exe from the program folder and watches it: active while it answers a ping,
  /// started again while it is down (no database yet, or it died).
  /// </summary>
  public static class ClamdManager
  {
    private const string ClassName = "ClamdManager";
    private static Process clamd;
    private static bool active = false;
    private static bool watching = false;
    private static readonly object locker = new object();

    public static bool isActive()
    {
      lock (locker)
        return active;
    }

    public static void Start()
    {
      lock (locker)
      {
        if (watching) return;
        watching = true;
      }
      Thread thread = new Thread(Watch);
      thread.Name = "clamdWatch";
      thread.IsBackground = true;
      thread.Start();
    }

    /// <summary>
    /// Ends the watch, then asks clamd to shut down and waits for it to end.
    /// </summary>
    public static void Stop()
    {
      Process p;
      lock (locker)
      {
        watching = false;
        active = false;
        p = clamd;
      }
      new ClamStat().Shutdown();
      try
      {
        if (p != null && !p.WaitForExit(10000)) p.Kill();
      }
      catch (Exception e)
      {
        Report.SError(ClassName, "Stop", e.Message);
      }
    }

    private static void Watch()
    {
      ClamStat stat = new ClamStat();
      while (true)
      {
        lock (locker)
        {
          if (!watching) return;
          if (clamd == null || clamd.HasExited) clamd = Run();
        }
        bool online = stat.isClamdAnswering();
        lock (locker)
          active = watching && online;
        Thread.Sleep(1000);
      }
    }

    private static string Local(string file)
    {
      return Module.LocalPath("clamav/" + file).Replace('/', Path.DirectorySeparatorChar);
    }

    private static Process Run()
    {
      MAC mac = new MAC(ClassName);
      StringBuilder sb = new StringBuilder();
      sb.Append("TCPSocket " + Module.PortClamd() + "\n");
      sb.Append("TCPAddr 127.0.0.1\n");
      // The folder that freshclam.conf names, written by ClamdUpdate.Initialization.
      sb.Append("DatabaseDirectory \"" + Local("clamav") + "\"\n");
      sb.Append("LogFile \"" + Local("clamd.log") + "\"\n");
      sb.Append("Foreground yes\n");
      // PUA signatures are loaded, since ClamdScan reports them as suspects.
      sb.Append("DetectPUA yes\n");
      InfoRet iRet = new VFS().FileSet(mac, Module.LocalPath("clamav/clamd.conf"), sb.ToString());
      if (!iRet.noFault())
      {
        Report.SError(ClassName, "Run", iRet);
        return null;
      }
      try
      {
        ProcessStartInfo start = new ProcessStartInfo(Local("clamd.exe"), "-c \"" + Local("clamd.conf") + "\"");
        start.UseShellExecute = false;
        start.CreateNoWindow = true;
        Process p = Process.Start(start);
        PerformanceProfile profile = new PerformanceProfile();
        if (profile.ClamdLowPriority()) p.PriorityClass = ProcessPriorityClass.Idle;
        else if (profile.ClamdUnderNormalPriority()) p.PriorityClass = ProcessPriorityClass.BelowNormal;
        else if (profile.ClamdNormalPriority()) p.PriorityClass = ProcessPriorityClass.Normal;
        return p;
      }
      catch (Exception e)
      {
        Report.SError(ClassName, "Run", e.Message);
        return null;
      }
    }
  }
}
