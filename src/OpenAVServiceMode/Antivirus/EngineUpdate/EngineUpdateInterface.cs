using Pelmevel.Base;

namespace OpenAVServiceMode.Antivirus.EngineUpdate
{
  /// <summary>
  /// The signature update of one engine.
  /// </summary>
  public interface EngineUpdateInterface
  {
    InfoRet Initialization(MAC mac);
    InfoRet UpdateNowAndReturn(MAC mac);
    byte ApiGetPercent(MAC mac);
    bool ApiIsWorking(MAC mac);
  }
}
