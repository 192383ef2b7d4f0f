using Pelmevel.Base;

namespace OpenAVServiceMode.Antivirus.EnginesScanner
{
  /// <summary>
  /// One scan engine; after Scan it tells whether it found a virus or a suspect, and its name.
  /// </summary>
  public interface EngineInterface
  {
    bool CanScanFile();
    bool CanScanString();
    bool CanScanRegistry();
    InfoRet Scan(ScanRequestInterface FileToScan);
    bool isVirus();
    bool isSuspectet();
    string getEngineName();
    string getVirusName();
  }
}
