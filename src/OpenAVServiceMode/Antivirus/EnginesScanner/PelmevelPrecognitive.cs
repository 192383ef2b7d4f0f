/*
 * Looks for dangerous or suspect commands in script files and JavaScript strings by delegating to
 * ScanBatch and ScanJavaScript, and keeps the result in per-instance flags and a name for the
 * getters. Files ending in .bat, .ps, .ps1 or .vbs go through the batch checks, and .js files
 * through the JavaScript check; a virus under Program Files or Windows on drive C is lowered to
 * suspect. Batch-type scripts over 512 KB are also marked suspect by size while the static
 * stopBigBatch switch is on. A string is checked only when its extension ends in js.
 */
using Pelmevel.Base;
using System;
using System.Net.Cache;

namespace OpenAVServiceMode.Antivirus.EnginesScanner
{
  class PelmevelPrecognitive : EngineInterface
  {

    /// <summary>
    /// ClassName is a const, so it already has its value when this field initializer runs.
    /// </summary>
    MAC mac = new MAC(ClassName);
    const string ClassName = "PelmevelPrecognitive";
    VFS vfs = new VFS();
    /// <summary>
    /// These flags are reset at the start of each scan, so a hit is never carried to a later file.
    /// </summary>
    bool isvirusBat = false;
    bool issuspectBat = false;
    string virusname = "";

    public bool CanScanRegistry()
    {
      return false;
    }
    public string getEngineName()
    {
      return ClassName;
    }
    /// <summary>
    /// The suspect message is chosen first, but after Scan the two flags are never both true.
    /// </summary>
    public string getVirusName()
    {
      if (issuspectBat)
        return "Script suspected for command(s): " + virusname;
      else if (isvirusBat)
        return "Script with dangerous command(s): " + virusname;
      else
        return "Unknow virus";
    }

    public bool isSuspectet()
    {
      return issuspectBat;
    }
    public bool isVirus()
    {
      return isvirusBat;
    }
    /// <summary>
    /// Static and read under locker, so the big-script rule is on or off for every instance;
    /// nothing in this class changes it from true.
    /// </summary>
    static bool stopBigBatch = true;
    static object locker = new object();
    private bool IsBigBatchToRemove()
    {
      bool Ret;
      lock (locker)
      {
        Ret = stopBigBatch;
      }
      return Ret;
    }

    /// <summary>
    /// A leading '/' marks a forward-slash path such as "/C:/Windows/x.bat"; otherwise backslash
    /// paths like "C:\Windows\x.bat" are tested. The match is case-sensitive, so "c:\windows\" is
    /// not special.
    /// </summary>
    public bool IsSpecialPath(ScanRequestInterface FileToScan)
    {
      if (FileToScan.PathGet().StartsWith("/"))
      {
        if (FileToScan.PathGet().StartsWith("/C:/Program Files/") || FileToScan.PathGet().StartsWith("/C:/Program Files (x86)/"))
          return true;
        if (FileToScan.PathGet().StartsWith("/C:/Windows/"))
          return true;
      }
      else
      {
        if (FileToScan.PathGet().StartsWith("C:\\Program Files\\") || FileToScan.PathGet().StartsWith("C:\\Program Files (x86)\\"))
          return true;
        if (FileToScan.PathGet().StartsWith("C:\\Windows\\"))
          return true;
      }
      return false;

    }
    public InfoRet Scan(ScanRequestInterface FileToScan)
    {
      isvirusBat = false;
      issuspectBat = false;
      virusname = "";
      if (FileToScan.isScanFile())
      {
        // The size lookup doubles as the existence check: if it fails, nothing is read and Scan
        // returns success with no finding.
        InfoRetLong iRet = vfs.FileSize(mac, FileToScan.PathGet());
        if (iRet.noFault())
        {
          string lowerPath = FileToScan.PathGet().ToLower();
          // The extension is tested on the lower-cased path, so ".BAT" also counts.
          if (lowerPath.EndsWith(".bat") || lowerPath.EndsWith(".ps") || lowerPath.EndsWith(".ps1") || lowerPath.EndsWith(".vbs"))
          {
            InfoRetString iRS = vfs.FileGet(mac, FileToScan.PathGet());
            if (iRS.noFault())
            {
              // The content is passed by ref; the virus check comes first, and the suspect check
              // runs only when there is no virus.
              if (EnginePelmevel.batch.ScanBatch.isVirus(ref iRS.retVar))
              {
                isvirusBat = true;
                virusname = EnginePelmevel.batch.ScanBatch.GetVirus(ref iRS.retVar);
                // A virus found in a script under Program Files, Program Files (x86) or Windows on
                // C keeps its name but is reported as suspect.
                if (IsSpecialPath(FileToScan))
                {
                  isvirusBat = false;
                  issuspectBat = true;
                }
              }
              else if (EnginePelmevel.batch.ScanBatch.isSuspect(ref iRS.retVar))
              {
                issuspectBat = true;
                virusname = EnginePelmevel.batch.ScanBatch.GetSuspect(ref iRS.retVar);
              }
            }
          }
          if (lowerPath.EndsWith(".js"))
          {
            InfoRetString iRS = vfs.FileGet(mac, FileToScan.PathGet());
            if (iRS.noFault())
              if (EnginePelmevel.javascript.ScanJavaScript.IsVirus(ref iRS.retVar))
              {
                isvirusBat = true;
                virusname = EnginePelmevel.javascript.ScanJavaScript.GetVirusName(ref iRS.retVar);
                if (IsSpecialPath(FileToScan))
                {
                  isvirusBat = false;
                  issuspectBat = true;
                }
              }
          }
          // 512 * 1024 is 524288 bytes. A 600000-byte .bat with no virus becomes suspect with the
          // size message, replacing any suspect name found above, while a virus verdict is kept.
          if (iRet.retVar > (512 * 1024))
          {
            if (IsBigBatchToRemove() && (lowerPath.EndsWith(".bat") || lowerPath.EndsWith(".ps") || lowerPath.EndsWith(".ps1") || lowerPath.EndsWith(".vbs")))
            {
              if (!isvirusBat)
              {
                virusname = "Suspicious size, possible obfuscation";
                issuspectBat = true;
              }
            }
          }
        }

      }
      else if (FileToScan.isScanString())
      {
        // Only the ending is tested and case is not folded, so both "js" and ".js" match; strings
        // get no special-path lowering.
        string extension = FileToScan.ExtensionGet();
        if (extension.EndsWith("js"))
        {
          string code = FileToScan.StringGet();
          if (EnginePelmevel.javascript.ScanJavaScript.IsVirus(ref code))
          {
            isvirusBat = true;
            virusname = EnginePelmevel.javascript.ScanJavaScript.GetVirusName(ref code);
          }
        }
      }
      // Faults from reading the file are not returned; they only leave the flags clear.
      return new InfoRet();
    }
    public bool CanScanString()
    {
      return true;
    }
    public bool CanScanFile()
    {
      return true;
    }
  }
}
