/*
 * Records a suspect file by passing its path and a description to PrecognitiveLog, then returns an
 * empty InfoRet whatever AddLog returns.
 */
using Pelmevel.Base;

namespace OpenAVServiceMode.Precognitive
{
    class PrecognitiveAction
    {

        public InfoRet AddSuspect(ref string file,ref string info)
        {
            PrecognitiveLog log = new PrecognitiveLog();
            log.AddLog(file, info);
            return new InfoRet();
        }
    }
}
