/*
 * Runs the updates of every enabled scan engine behind one EngineUpdateInterface. The constructor
 * reads the per-engine switch files under conf/engines and builds the list; only the clamav switch
 * adds an engine, and the giesagamekiller switch adds none. Each method then walks that list:
 * updates run one after another on the caller's thread, faults are joined, progress is the first
 * nonzero engine percent, and working is true if any engine is.
 */
using Pelmevel.Base;
using OpenAVServiceMode.Antivirus.EnginesScanner;
using System.Collections.Generic;

namespace OpenAVServiceMode.Antivirus.EngineUpdate
{
  public class EnginesUpdate : EngineUpdateInterface
  {
    const string ClassName = "EnginesUpdate";
    private List<EngineUpdateInterface> engines = new List<EngineUpdateInterface>();
    public EnginesUpdate(MAC mac)
    {
      string confDir = Module.LocalPath("conf/engines/");
      string defVal = "true";
      ConfFile conf = new ConfFile(mac, confDir + "clamav", true);
      if (conf.GetBool())
      {
        engines.Add(new ClamdUpdate(false));
      }
      conf.Initialize(mac, confDir + "giesagamekiller", defVal);
      if (conf.GetBool())
      {
      }
    }

    public InfoRet UpdateNowAndReturn(MAC mac)
    {
      string faults = string.Empty;
      InfoRet iR = null;
      byte failures = 0;
      for (byte I = 0; I < engines.Count; I++)
      {
        iR = engines[I].UpdateNowAndReturn(mac);
        if (!iR.noFault())
        {
          failures++;
          if (faults.Length == 0)
            faults += iR.getFault();
          else
            faults += "\n" + iR.getFault();
        }
      }
      // Zero failures return success, exactly one wraps an InfoRet, and two or more return the
      // collected faults separated by newlines.
      if (failures == 0)
        return new InfoRet();
      else if (failures == 1)
        return new InfoRet(ClassName, "UpdateNowAndReturn", iR);
      return new InfoRet(ClassName, "UpdateNowAndReturn", faults, false);
    }
    public byte ApiGetPercent(MAC mac)
    {
      byte Ret;
      for (byte I = 0; I < engines.Count; I++)
      {
        Ret = engines[I].ApiGetPercent(mac);
        if (Ret > 0)
          return Ret;
      }
      return 0;
    }
    public bool ApiIsWorking(MAC mac)
    {
      bool Ret = false;
      for (byte I = 0; I < engines.Count; I++)
        if (engines[I].ApiIsWorking(mac))
          Ret = true;
      return Ret;
    }

    /// <summary>
    /// Engine initialization faults are only reported through Report.SError; this method still
    /// returns success.
    /// </summary>
    public InfoRet Initialization(MAC mac)
    {
      for (byte I = 0; I < engines.Count; I++)
      {
        InfoRet iR = engines[I].Initialization(mac);
        if (!iR.noFault())
        {
          Report.SError(ClassName, "Initialize", iR);
        }
      }
      return new InfoRet();
    }
  }
}
