using Pelmevel.Base;

namespace OpenAVServiceMode.Antivirus.EngineManager
{
  /// <summary>
  /// Starts and stops the engines that run as their own process; ClamAV's daemon is started when
  /// conf/engines/clamav holds true, the setting EnginesUpdate reads too.
  /// </summary>
  public class EnginesManager
  {
    public void Start(MAC mac)
    {
      if (new ConfFile(mac, Module.LocalPath("conf/engines/clamav"), true).GetBool())
        ClamdManager.Start();
    }
    public void Stop(MAC mac)
    {
      ClamdManager.Stop();
    }
  }
}
