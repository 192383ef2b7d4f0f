/*
 * Scans a file's bytes or a request's string through AntiMalwareScanInterface and keeps the
 * verdict in cisVirus for isVirus to read afterwards. It has no suspect state and always gives the
 * same generic finding name. Scan resets the verdict first, so isVirus reflects only the most
 * recent Scan.
 */
using Pelmevel.Base;
using OpenAVServiceMode.Antivirus.EnginesScanner.amsi;
using System;
using System.IO;

namespace OpenAVServiceMode.Antivirus.EnginesScanner
{
  class AmsiScan : EngineInterface
  {
    bool cisVirus = false;

    public bool CanScanRegistry()
    {
      return false;
    }
    public bool CanScanString()
    {
      return true;
    }
    public bool CanScanFile()
    {
      return true;
    }

    public string getEngineName()
    {
      return "AMSI";
    }
    public string getVirusName()
    {
      return "Virus found by AMSI scanner";
    }
    public bool isSuspectet()
    {
      return false;
    }
    public bool isVirus()
    {
      return cisVirus;
    }
    /// <summary>
    /// Any exception from File.Exists is treated as the file being absent.
    /// </summary>
    private bool IsFileExist(string path)
    {
      try
      {
        return File.Exists(path);
      }
      catch (Exception)
      {
        return false;
      }

    }
    public InfoRet Scan(ScanRequestInterface FileToScan)
    {
      AntiMalwareScanInterface amsi = new AntiMalwareScanInterface();
      cisVirus = false;

      if (FileToScan.isScanFile())
      {
        // A missing file is skipped: no verdict is set and Scan still reports success.
        if (IsFileExist(FileToScan.PathGet()))
        {
          try
          {
            // The whole file is read into memory before it is passed to the scan call.
            byte[] buffer = File.ReadAllBytes(FileToScan.PathGet());
            cisVirus = amsi.CallAntimalwareScanInterface(buffer);
          }
          catch (Exception e)
          {
            return new InfoRet("AmsiScan", "Scan", e.Message, false);
          }
        }
      }
      else if (FileToScan.isScanString())
      {
        try
        {
          cisVirus = amsi.CallAntimalwareScanInterface(FileToScan.StringGet());
        }
        catch (Exception e)
        {
          return new InfoRet("AmsiScan", "Scan", e.Message, false);
        }

      }

      return new InfoRet();
    }
  }
}
