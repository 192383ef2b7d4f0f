namespace OpenAVServiceMode.Antivirus
{
  /// <summary>
  /// A request that ScanHub queues and the engines scan: a file, a string or a registry entry.
  /// </summary>
  public interface ScanRequestInterface
  {
    string PathGet();
    string StringGet();
    string ExtensionGet();
    int GetPriority();
    bool IsForcedToScan();
    bool isScanFile();
    bool isScanString();
    bool isScanRegistry();
    void EventScanStart();
    void EventScanEnd(bool isVirus, bool isSuspect);
    void EventScanDesc(string avname, string desc);
    void GenerateUUID();
    string GetUUID();
    bool isRunning();
    void SetRunning();
  }
}
