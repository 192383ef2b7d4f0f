/*
 * Shuts the back end down on a background thread named "jobClose". It stops ScanHub first, then
 * stops the engines through EnginesManager with a MAC named "clamd", the same name jobClamd
 * started them with. After that it calls Application.Exit to close the window message loops.
 */
using OpenAVServiceMode.Antivirus;
using OpenAVServiceMode.Antivirus.EngineManager;
using Pelmevel.Base;
using OpenAVServiceMode.Antivirus.EnginesScanner;
using System.Threading;
using System.Windows.Forms;

namespace MultiAntivirusSingleUse
{
    /// <summary>
    /// for close all
    /// </summary>
    class jobClose
    {
        public void Start()
        {
            Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(Job));
            thread.IsBackground = true;
            thread.Name = "jobClose";
            thread.Start();
        }

        void Job()
        {
            MAC mac = new MAC("clamd");

            // HUBS //
            //::::::://
            OpenAVServiceMode.Antivirus.ScanHub.Stop();

            // ENGINES Stop//
            //::::::::::::::://
            EnginesManager em = new EnginesManager();
            em.Stop(mac);

            Application.Exit();
        }
    }
}
