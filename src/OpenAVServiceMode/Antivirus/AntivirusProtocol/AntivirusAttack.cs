/*
 * Keeps one process-wide list of confirmed detections: each construction adds an entry through
 * SetVirus, and the static readers test or copy that same list under its own lock.
 */
using MultiAntivirus.AntivirusData;
namespace OpenAVServiceMode.Antivirus.AntivirusProtocol
{
 public class AntivirusAttack
 {
 private static ArrayVirus found = new ArrayVirus();
 /// <summary>
 /// Creating an instance is the act of recording; ScanHub.ThreadScan builds one for each virus it
 /// finds and discards the object.
 /// </summary>
 public AntivirusAttack(string engine, string virusName, string path, bool isFile, bool isString, bool isReg)
 {
   lock (found)
   {
   MultiAntivirus.AntivirusData.InfoVirus v = new InfoVirus();
   v.SetVirus(path, engine, virusName);
   found.AddUnsafe(v);
   }
   }
   public static bool ExistV()
   {
   bool _r;
   lock (found)
   {
     _r = !found.isEmpty();
   }
   return _r;
   }
   /**
    *return a copy , to be ot concurrent from a thread to an other thated
    */
    public static ArrayVirus GetVPath()
    {
    ArrayVirus _r;
    lock (found)
    {
      _r = new ArrayVirus(found);
    }
    return _r;
    }
 }
}
