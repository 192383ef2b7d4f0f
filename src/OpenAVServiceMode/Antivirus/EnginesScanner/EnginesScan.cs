/*
 * Combines the enabled scan engines behind one EngineInterface and records the first verdict. The
 * constructor picks engines from static switches: ClamAV and the precognitive engine by default,
 * the game engine and the LAN precognitive hub only when their switches are set, and AMSI when
 * AmsiManager reports it enabled; first boot also starts the batch scanner. Scan runs, in list
 * order, each engine that can handle the request's kind, stops at the first virus, and joins
 * engine faults into one returned fault. The verdict fields answer the getters until the next
 * Scan.
 */
using Pelmevel.Base;
using OpenAVServiceMode.Antivirus.EngineManager;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;

namespace OpenAVServiceMode.Antivirus.EnginesScanner
{
  public class EnginesScan : EngineInterface
  {
    bool cIsVirus;
    bool cIsSuspected;
    string cVirusName;
    string cAntiVirusName;

    /// <summary>
    /// Static, so values set on first boot carry into every later instance.
    /// </summary>
    private static bool cacheUseClamAv = true;
    private static bool cacheUsePelmevelPrecognitive = true;
    private static bool cacheUsePelmevelPrecognitiveLAN = false;
    private static bool cacheUsePelmevelGamekiller = false;

    private const string ClassName = "EnginesScan";
    private List<EngineInterface> engines = new List<EngineInterface>();

    public EnginesScan(bool isFirstBoot)
    {
      if (isFirstBoot)
      {
        cacheUseClamAv = true;
        cacheUsePelmevelGamekiller = false;
        cacheUsePelmevelPrecognitive = true;
        new EnginePelmevel.batch.ScanBatch().Start();
      }
      cAntiVirusName = "Multiple Engine";
      if (cacheUseClamAv)
      {
        engines.Add(new ClamdScan());
      }
      if (cacheUsePelmevelGamekiller)
      {
        engines.Add(new PelmevelGameEngine());
      }
      if (cacheUsePelmevelPrecognitive)
      {
        engines.Add(new PelmevelPrecognitive());
      }
      if (cacheUsePelmevelPrecognitiveLAN)
      {
        engines.Add(new Precognitive.HubLanPrecognitive());
      }
      if (AmsiManager.IsEnabled())
      {
        engines.Add(new AmsiScan());
      }
    }
    public string getEngineName()
    {
      return cAntiVirusName;
    }
    public InfoRet Scan(ScanRequestInterface FileToScan)
    {
      // A null request is reported as a bug and returns success, leaving the verdict fields as
      // they were.
      if (FileToScan == null)
      {
        new Report().Bug(ClassName, "Scan", "File to scan object is null");
        return new InfoRet();
      }
      StringBuilder sb = new StringBuilder();
      cIsVirus = false;
      cIsSuspected = false;
      cAntiVirusName = "Multiple Engine";
      cVirusName = null;
      bool Error = false;
      // Only a virus ends the loop. A suspect does not, so a later engine can overwrite the
      // suspect name, or report a virus while cIsSuspected stays true.
      for (int i = 0; i < engines.Count && cIsVirus == false; i++)
      {
        // EventScanStart fires once for each engine tried, including one that cannot handle this
        // request kind.
        FileToScan.EventScanStart();
        if ((FileToScan.isScanFile() && engines[i].CanScanFile()) ||
            (FileToScan.isScanString() && engines[i].CanScanString()) ||
            (FileToScan.isScanRegistry() && engines[i].CanScanRegistry()))
        {
          // Verdict getters are read only after a fault-free Scan by the same engine, since each
          // engine keeps its last result in its own fields.
          InfoRet iRet = engines[i].Scan(FileToScan);
          if (iRet.noFault())
          {
            if (engines[i].isVirus())
            {
              cAntiVirusName = engines[i].getEngineName();
              cVirusName = engines[i].getVirusName().Trim();
              cIsVirus = true;
            }
            else if (engines[i].isSuspectet())
            {
              cAntiVirusName = engines[i].getEngineName();
              cIsSuspected = true;
              cVirusName = engines[i].getVirusName().Trim();
            }
          }
          else
          {
            // A fault does not stop the loop: later engines still run, and any verdict already set
            // stays set while the fault is returned.
            Error = true;
            sb.AppendLine(iRet.getFault());
          }
        }
      }
      if (Error)
        return new InfoRet(ClassName, "Scan", sb.ToString(), false);
      else
        return new InfoRet();
    }
    public bool isVirus()
    {
      return cIsVirus;
    }
    public string getVirusName()
    {
      return cVirusName;
    }
    public string getAntiVirusName()
    {
      return getEngineName();
    }
    public bool CanScanRegistry()
    {
      return true;
    }
    public bool isSuspectet()
    {
      return cIsSuspected;
    }
    public bool CanScanString()
    {
      return true;
    }
    public bool CanScanFile()
    {
      return true;
    }
    /// <summary>
    /// Fixed answers: every finding is reported as found in a file, whatever the request kind.
    /// </summary>
    public bool WasFoundInFile()
    {
      return true;
    }
    public bool WasFoundInString()
    {
      return false;
    }
    public bool WasFoundInReg()
    {
      return false;
    }
  }
}
