using System;
using System.Threading;
using System.Windows.Forms;
using Pelmevel.Base;
using OpenAVServiceMode.Antivirus;
using OpenAVServiceMode.Antivirus.AntivirusProtocol;

namespace MultiAntivirusSingleUse
{
    static class Program
    {
        /// <summary>
        /// Arguments are the extensions to scan, e.g. ".com .bat"; none scans every file.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            new Module();
            new jobUpdate().Start();
            new jobClamd().Start();

            ArrayString extensions = new ArrayString();
            foreach (string arg in args) extensions.Add(arg);
            Thread scan = new Thread(() =>
            {
                // jobClamd raises the loading status after ScanHub.Start, which canScan needs.
                while (Module.LoadingStatus() < 3) Thread.Sleep(500);
                new Hub.ScanFiles().Start(extensions);
            });
            scan.IsBackground = true;
            scan.Start();

            Application.Run(new FormScheduler());

            // The window is closed: jobClose stops the hub and the engines, and its Application.Exit
            // ends this second message loop.
            new jobClose().Start();
            Application.Run();

            Console.WriteLine(AntivirusAttack.GetVPath().toString());
            Console.WriteLine(AntivirusSuspect.GetVPath().toString());
        }
    }
}
