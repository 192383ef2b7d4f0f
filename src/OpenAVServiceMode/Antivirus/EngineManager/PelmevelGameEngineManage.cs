using Pelmevel.Base;

namespace OpenAVServiceMode.Antivirus.EngineManager
{
  /// <summary>
  /// The game definitions: product names, one per line, in conf/engines/gamedefinitions.
  /// </summary>
  public class PelmevelGameEngineManage
  {
    public bool isInsidedefinitions(string productName)
    {
      if (productName == null) return false;
      InfoRetString defs = new VFS().FileGet(new MAC("PelmevelGameEngineManage"), Module.LocalPath("conf/engines/gamedefinitions"));
      return defs.noFault() && new ArrayString(defs.retVar.Replace("\r", ""), "\n").Contain(productName);
    }
  }
}
