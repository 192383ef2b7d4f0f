/*
 * Starts the scanning back end on a background thread named "jobClamd". Job starts ScanHub, starts
 * the engines through EnginesManager with a MAC named "clamd", and creates an EnginesScan. It then
 * waits 20 seconds and calls AddLoadingStatus. Because alreadyStart is static, a second Start on
 * any instance after the first does not start another thread.
 */
using OpenAVServiceMode.Antivirus;
using OpenAVServiceMode.Antivirus.EngineManager;
using Pelmevel.Base;
using OpenAVServiceMode.Antivirus.EnginesScanner;
using System.Threading;

namespace MultiAntivirusSingleUse
{
    class jobClamd
    {
        static readonly object locker = new object();
        static bool alreadyStart = false;

        public void Start()
        {
            bool started;

            lock (locker)
            {
                started = alreadyStart;
            }

            if (!started)
            {
                lock (locker)
                {
                    alreadyStart = true;
                }

                Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(Job));
                thread.Name = "jobClamd";
                thread.IsBackground = true;
                thread.Start();
            }
        }

        void Job()
        {
            MAC mac = new MAC("clamd");

            // HUBS //
            //::::::://
            OpenAVServiceMode.Antivirus.ScanHub.Start();

            // ENGINES Start//
            //::::::::::::::://
            EnginesManager em = new EnginesManager();
            em.Start(mac);
            
            // ENGINES Scanner Start//  //aspetto 20 secondi
            //:::::::::::::::::::::::://
            new EnginesScan(true);



            // AddLoadingStatus is therefore reported only 20000 ms after the engines and the
            // scanner were started.
            Thread.Sleep(20000);

            new OpenAVServiceMode.Antivirus.Module().AddLoadingStatus();
        }
    }
}
