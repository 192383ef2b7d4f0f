/*
 * Periodically finds running processes whose command line contains --donate-level= and hands each
 * one to AntivirusAttack. StartService starts a background thread running Job, but only when the
 * pelmevel-antiminer setting reads true. Job waits for an interval chosen from the performance
 * profile, then calls GetMinerProcess. GetMinerProcess walks every process and asks WMI for its
 * command line through GetCommandLine. Matches are gathered in an ArrayMiner and reported one at a
 * time.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Threading;
using Microsoft.Win32;
using Pelmevel.Base;
using OpenAVServiceMode.Antivirus;
using OpenAVServiceMode.Antivirus.AntivirusProtocol;

namespace OpenAVServiceMode.EnginePelmevel
{
    class MinerDetect
    {
        private const string ClassName = "MinerDetect";
        public ConfFile ConfEnable(MAC mac)
        {
            return new ConfFile(mac, Module.LocalPath("engines/pelmevel-antiminer"), false);
        }

        public void StartService()
        { 
            
            if (ConfEnable(new MAC(ClassName)).GetBool())
            {
                Thread thread = new Thread(Job);
                thread.IsBackground = true;
                thread.Start();
            }
        }

        public void StopService()
        {

        }

      
        /// <summary>
        /// Interval in milliseconds: 600000 (10 minutes) for gamer, performance or low-battery
        /// profiles, 300000 (5 minutes) on battery or server, otherwise 180000 (3 minutes). The
        /// checks run in this order, so a machine on low battery gets 10 minutes even though it is
        /// also on battery.
        /// </summary>
        private int GetClock()
        { 
            if (PerformanceProfile.IsGamer() || PerformanceProfile.IsPerformance() || PerformanceProfile.IsOnBatteryLow())
            {
                return 600000;
            }else if (PerformanceProfile.IsOnBattery() || PerformanceProfile.IsServer())
            {
                return 300000;
            }
            else
            {
                return 180000;
            }

        }

        public void Job()
        {
            while (true)
            {
                // Sleeping comes first, so the first scan runs one interval after start.
                Thread.Sleep(GetClock());
                ArrayMiner ar = GetMinerProcess();
                    if (!ar.isEmpty())
                    {
                        for (int i = 0; i < ar.Size(); i++)
                        {
                            MinerInfo info = ar.Get(i);
                            new AntivirusAttack("pelmevel-anti-miner", info.appname, info.path, true, false, false);
                        }

                    }
            }
        }



        public ArrayMiner GetMinerProcess()
        {
            ArrayMiner minfo = new ArrayMiner();
            Process[] processes = Process.GetProcesses();
            foreach (Process proc in processes)
            {
                try
                {
                    // When WMI fails, GetCommandLine returns an empty string, which simply doesn't
                    // match. A null command line makes ToLower throw, and the catch below skips
                    // that process.
                    string fullcmd = GetCommandLine(proc).ToLower();
                    if (fullcmd.Contains("--donate-level="))
                    {
                        MinerInfo info = new MinerInfo();
                        info.appname = proc.ProcessName;
                        info.pid = proc.Id;
                        // MainModule throws for processes this service can't open; the catch then
                        // drops the process even if its command line matched.
                        info.path = proc.MainModule.FileName;
                        minfo.Add(info);
                    }
                }
                catch
                {
                }
                proc.Dispose();
            }
            return minfo;
        }



        public string GetCommandLine(Process process)
        {
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT CommandLine FROM Win32_Process WHERE ProcessId = " + process.Id))
                using (ManagementObjectCollection objects = searcher.Get())
                {
                    return objects.Cast<ManagementBaseObject>().SingleOrDefault()?["CommandLine"]?.ToString();
                }
            }
            catch
            {
            }
            return "";
        }
    }

 
    }
