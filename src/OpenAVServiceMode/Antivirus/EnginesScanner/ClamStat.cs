/*
 * Talks to the local clamd over its TCP port to stop it, ping it or judge its load, and can kill
 * every process named clamd. isClamdOnline asks clamd for STATS and looks at lines whose first
 * word is a scan command: two-word lines count as connections, and any line of three or more words
 * sets att_max_sistema. The default limit is the scan hub's maximum thread count.
 */
using Clamson.Clamd;
using Pelmevel.Base;
using System;
using System.Diagnostics;

namespace OpenAVServiceMode.Antivirus.EnginesScanner
{
  class ClamStat
  {
    ClamdClient clamd;
    string ClassName = "ClamStat";

    public ClamStat()
    {
      clamd = new ClamdClient("127.0.0.1", Module.PortClamd());
    }
    public InfoRet Shutdown()
    {
      try
      {
        clamd.Shutdown();
        return new InfoRet();
      }
      catch (Exception e)
      {
        return new InfoRet(ClassName, "Shutdown", e.Message, false);
      }
    }
    public InfoRet Reset()
    {
      try
      {

        // Every process named clamd is killed, not only one started by this service; a failure on
        // one process is printed and the loop goes on.
        Process[] processes = Process.GetProcessesByName("clamd");

        foreach (Process process in processes)
        {
          try
          {
            process.Kill();
          }
          catch (Exception e1)
          {
            Console.WriteLine("error" + e1.Message);
          }
        }
      }
      catch (Exception e)
      {
        return new InfoRet(ClassName, "Reset", e.Message, false);
      }
      return new InfoRet();
    }
    public bool isClamdAnswering()
    {
      try
      {
        // Any connection error counts as not answering.
        return clamd.Ping();
      }
      catch (Exception)
      {
        return false;
      }
    }
    public bool isClamdOnline()
    {
      return isClamdOnline(ScanHub.GetMaxThread());
    }
    public bool isClamdOnline(int limitError)
    {
      string stats = string.Empty;
      try
      {
        stats = clamd.Stats();
      }
      catch (Exception e)
      {
        Report.SError(ClassName, "isClamdOnline", e.Message);
        return false;
      }
      int connections = 0;
      bool att_max_sistema = false;
      // Each STATS line is trimmed and split on spaces. With limitError 4, three two-word SCAN
      // lines give 3 connections and true; four give false unless some scan line has three or more
      // words.
      ArrayString ars = new ArrayString(stats, "\n");
      for (int i = 0; i < ars.Size(); i++)
      {
        string line = ars.Get(i).Trim();
        ArrayString arl = new ArrayString(line, " ");
        if (arl.Size() > 1)
          if (arl.Get(0).CompareTo("CONTSCAN") == 0 || arl.Get(0).CompareTo("SCAN") == 0 || arl.Get(0).CompareTo("CONTSCAN") == 0)
          {
            if (arl.Size() == 2)
            {
              connections++;
            }

            if (arl.Size() >= 3)
            {
              att_max_sistema = true;
            }
          }
      }

      return (connections < limitError || att_max_sistema);
    }
  }
}
