using System;
using System.IO;

namespace OpenAVServiceMode.Antivirus.EngineManager
{
  public class AmsiManager
  {
    /// <summary>
    /// True only where the anti-malware scan interface exists (Windows with amsi.dll).
    /// </summary>
    public static bool IsEnabled()
    {
      return Environment.OSVersion.Platform == PlatformID.Win32NT && File.Exists(Path.Combine(Environment.SystemDirectory, "amsi.dll"));
    }
  }
}
