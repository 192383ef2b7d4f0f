/*
 * Checks executables against the list held by PelmevelGameEngineManage by reading each .exe file's
 * version-resource product name with FileVersionInfo and passing it to isInsidedefinitions. Only
 * files are accepted, since the Can methods refuse strings and the registry. Scan stores the match
 * in cIsVirus, and the four Get helpers each return one field of the same version resource.
 */
using Pelmevel.Base;
using OpenAVServiceMode.Antivirus.EngineManager;
using System;
using System.Diagnostics;
using System.Security.Cryptography;

namespace OpenAVServiceMode.Antivirus.EnginesScanner
{
  public class PelmevelGameEngine : EngineInterface
  {
    private PelmevelGameEngineManage en;

    private bool cIsVirus;

    private const string ClassName = "PelmevelGameEngine";

    public PelmevelGameEngine()
    {
      en = new PelmevelGameEngineManage();
      cIsVirus = false;
    }
    public string getEngineName()
    {
      return ClassName;
    }

    public InfoRet Scan(ScanRequestInterface FileToScan)
    {
      // The path is read without checking isScanFile, because CanScanFile is what makes
      // EnginesScan call this engine.
      string FilePath = FileToScan.PathGet();

      try
      {
        // The extension test ignores case, so "APP.EXE" is checked too; any other file clears the
        // result.
        if (FilePath.ToLower().EndsWith(".exe"))
          cIsVirus = en.isInsidedefinitions(GetExeProductName(FilePath));
        else
          cIsVirus = false;
      }
      catch (Exception e)
      {
        // Errors from reading the version resource, such as a missing file, come back as a fault
        // carrying the exception text.
        return new InfoRet(ClassName, "Scan", e.Message, false);
      }
      return new InfoRet();
    }

    public bool isVirus()
    {
      return false;
    }
    public bool isSuspectet()
    {
      return false;
    }

    public string getVirusName()
    {
      // The same name is given whatever definition matched.
      return "Application denied";
    }

    //--------------------------------------------------------------------------------------
    public string GetExeProductVersion(string path)
    {
      System.Diagnostics.FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(path);
      return fvi.ProductVersion;
    }

    //--------------------------------------------------------------------------------------
    public string GetExeDescription(string path)
    {
      System.Diagnostics.FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(path);
      return fvi.FileDescription;
    }

    //--------------------------------------------------------------------------------------
    public string GetExeProductName(string path)
    {
      System.Diagnostics.FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(path);
      return fvi.ProductName;
    }

    //--------------------------------------------------------------------------------------
    public string GetExeCompanyName(string path)
    {
      System.Diagnostics.FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(path);
      return fvi.CompanyName;
    }

    public bool CanScanRegistry()
    {
      return false;
    }
    public bool CanScanString()
    {
      return false;
    }
    public bool CanScanFile()
    {
      return true;
    }
  }
}
