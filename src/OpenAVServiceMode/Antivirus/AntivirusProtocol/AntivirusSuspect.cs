/*
 * Keeps one process-wide list of suspect results, separate from the detection list: each
 * construction adds an entry through SetSuspect, and the static readers test or copy it under its
 * own lock.
 */
using MultiAntivirus.AntivirusData;

namespace OpenAVServiceMode.Antivirus.AntivirusProtocol
{
 class AntivirusSuspect
 {
 private static ArrayVirus found = new ArrayVirus();
 /// <summary>
 /// ScanHub builds one for each suspect result and also one for each scan that threw, with
 /// "ScanHub" as the engine and the error text as the name.
 /// </summary>
 public AntivirusSuspect(string engine, string virusName, string path, bool isFile, bool isString, bool isReg)
 {
   lock (found)
   {
   MultiAntivirus.AntivirusData.InfoVirus v = new InfoVirus();
   v.SetSuspect(path, engine, virusName);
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
