/*
 * Runs an update on a background thread named "jobUpdate". It calls AddLoadingStatus before
 * UpdateAll.StartAndWait begins. Unlike jobClamd, there is no once-only guard, so each Start call
 * starts a new thread.
 */
using OpenAVServiceMode.Antivirus;
using OpenAVServiceMode.Antivirus.EngineManager;
using Pelmevel.Base;
using OpenAVServiceMode.Antivirus.EnginesScanner;
using System.Threading;

namespace MultiAntivirusSingleUse
{
    class jobUpdate
    {
        public void Start()
        {
            Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(Job));
            thread.IsBackground = true;
            thread.Name = "jobUpdate";
            thread.Start();
        }

        void Job()
        {
            MultiAntivirusSingleUse.Hub.UpdateAll updt = new MultiAntivirusSingleUse.Hub.UpdateAll();

            new OpenAVServiceMode.Antivirus.Module().AddLoadingStatus();

            updt.StartAndWait();
            
        }
    }
}
