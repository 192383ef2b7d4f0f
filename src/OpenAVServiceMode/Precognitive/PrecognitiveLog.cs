/*
 * Writes one Suspect entry through Report.SLog as the description, an arrow, then the file, e.g.
 * packed->C:\a.exe, and returns an empty InfoRet.
 */
using Pelmevel.Base;

namespace OpenAVServiceMode.Precognitive
{
    public class PrecognitiveLog
    {
        private const string ClassName = "PrecognitiveLog";



        public InfoRet AddLog(string file ,string info)
        {
            VFS vfs = new VFS();
            MAC mac = new MAC(ClassName);
            Report.SLog("Suspect", info +"->"+ file);
                return new InfoRet();
        }
    }

   
}
