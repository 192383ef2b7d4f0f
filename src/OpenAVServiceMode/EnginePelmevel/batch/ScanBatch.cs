using Pelmevel.Base;
using OpenAVServiceMode.Precognitive;
using System;
using System.Data.SqlTypes;
using System.Linq;
using System.Windows.Forms;

namespace OpenAVServiceMode.EnginePelmevel.batch
{
    class ScanBatch
    {

        private static ArrayString deny = new ArrayString();
        private static ArrayString suspect = new ArrayString();
        private static ArrayString suspectParanoid = new ArrayString();

        private bool Paranoid()
        {
            return false;
        }

        private ArrayString OperationDisk()
        {
            ArrayString f1 = new ArrayString();
            f1.Add(".GetDrive");
            return f1;
        }

        private ArrayString OperationDecode()
        {
            ArrayString f1 = new ArrayString();
            f1.Add("certutil&&-decode");
            f1.Add("FromBase64String");
            return f1;
        }

        private ArrayString OperationPower()
        {
            ArrayString f1 = new ArrayString();
            f1.Add("shutdown");
            f1.Add("reboot");
            f1.Add("poweroff");
            return f1;
        }
        private ArrayString OperationVBS()
        {
            ArrayString f1 = new ArrayString();
            f1.Add(".vbs");
            return f1;
        }

        private ArrayString OperationWrite()
        {
            ArrayString f1 = new ArrayString();
            f1.Add("fwrite");
            f1.Add("ren");
            f1.Add("Out-File");
            f1.Add(".WriteLine");
            f1.Add(".Move");
            f1.Add(".MoveFile");
            f1.Add(".CreateTextFile");
            return f1;
        }

        private ArrayString OperationDelete()
        {
            ArrayString f1 = new ArrayString();
            f1.Add("del ");
            f1.Add(".DeleteFile");
            return f1;
        }

        private ArrayString OperationAttribute()
        {
            ArrayString f1 = new ArrayString();
            f1.Add("attrib ");
            return f1;
        }

        private ArrayString OperationSecurity()
        {
            ArrayString f1 = new ArrayString();
            f1.Add("netsh&&firewall");
            return f1;
        }

        private ArrayString OperationProcess()
        {
            ArrayString f1 = new ArrayString();
            f1.Add("taskkill");
            f1.Add("Get-ProcAddress");
            f1.Add("Get-DelegateType");
            f1.Add("OpenProcess");
            f1.Add("GetProcAddress");
            f1.Add("GetProcAddressEx");
            f1.Add("GetProcAddressA");
            f1.Add("VirtualAllocEx");
            f1.Add("VirtualAlloc");
            f1.Add("WriteProcessMemory");
            f1.Add("GetDelegateForFunctionPointer");
            f1.Add("CloseHandle");
            f1.Add("RtlCreateUserThread");
            f1.Add("LoadLibraryA");
            f1.Add("LoadLibrary");
            f1.Add(".Modules");
            f1.Add("OpenThreadToken");
            f1.Add("NtCreateThreadEx");
            f1.Add("NtCreateThread");
            f1.Add("Win32_Process");

            return f1;
        }


        private ArrayString OperationProcessMostCommon()
        {
            ArrayString f1 = new ArrayString();
            f1.Add("Invoke");
            return f1;
        }


        private ArrayString OperationPortScan()
        {
            ArrayString f1 = new ArrayString();
            f1.Add("netsh&&firewall");
            return f1;
        }

        private ArrayString OperationReg()
        {
            ArrayString f1 = new ArrayString();
            f1.Add("REG");
            f1.Add("HKLM");
            f1.Add("HKEY");
            return f1;
        }

        public void Start()
        {
            lock (deny)
            {
                if (!deny.isEmpty()) deny.Clear();
                if (!AllowDecode()) deny.Add(OperationDecode());
                if (!AllowShutdown()) deny.Add(OperationPower());
                if (!AllowVBS()) deny.Add(OperationVBS());
                if (Paranoid())
                {
                    if (!AllowFilewrite()) deny.Add(OperationWrite());
                    if (!AllowFiledel()) deny.Add(OperationDelete());
                }
                if (!AllowAttrib()) deny.Add(OperationAttribute());
                if (!AllowWindowsSecDisable()) deny.Add(OperationSecurity());
                if (!AllowProcess()) deny.Add(OperationProcess());
                if (!AllowProcessCommon()) deny.Add(OperationProcessMostCommon());
                if (!AllowPoerscan()) deny.Add(OperationPortScan());
                if (!AllowReg()) deny.Add(OperationReg());
            }
            lock (suspect)
            {
                if (!suspect.isEmpty()) suspect.Clear();
                if (AllowDecode()) suspect.Add(OperationDecode());
                if (AllowShutdown()) suspect.Add(OperationPower());
                if (AllowVBS()) suspect.Add(OperationVBS());
                if (Paranoid())
                {
                    if (AllowFilewrite()) suspect.Add(OperationWrite());
                    if (AllowFiledel()) suspect.Add(OperationDelete());
                }
                else
                {
                    if (AllowFilewrite()) suspectParanoid.Add(OperationWrite());
                    if (AllowFiledel()) suspectParanoid.Add(OperationDelete());
                }
                if (AllowAttrib()) suspect.Add(OperationAttribute());
                if (AllowWindowsSecDisable()) suspect.Add(OperationSecurity());
                if (AllowProcess()) suspect.Add(OperationProcess());
                if (AllowProcessCommon()) suspect.Add(OperationProcessMostCommon());
                if (AllowPoerscan()) suspect.Add(OperationPortScan());
                if (AllowReg()) suspect.Add(OperationReg());
            }
        }

        public bool AllowPoerscan()
        {
            return false;
        }

        public bool AllowDecode()
        {
            return false;
        }

        public bool AllowShutdown()
        {
            return true;
        }
        public bool AllowVBS()
        {
            return true;
        }

        public bool AllowFilewrite()
        {
            return true;
        }
        public bool AllowFiledel()
        {
            return true;
        }

        public bool AllowAttrib()
        {
            return true;
        }



        public bool AllowProcess()
        {
            return false;
        }
        public bool AllowProcessCommon()
        {
            return true;
        }

        public bool AllowReg()
        {
            return true;
        }

        public bool AllowDisableDisk()
        {
            return false;
        }
        public bool AllowWindowsSecDisable()
        {
            return false;
        }


        private static void FixIfNecessary()
        {
            bool f;

            lock (deny)
            {
                f = deny.isEmpty();
            }

            if (f)
            {
                lock (suspect)
                {
                    f = suspect.isEmpty();
                }
                if (f)
                {
                    new ScanBatch().Start();

                }
            }
        }

        public static bool isVirus(ref string bat)
        {
            FixIfNecessary();
            lock (deny)
            {
                for (int i = 0; i < deny.Size(); i++)
                {
                    if (deny.Get(i).Contains("&&"))
                    {
                        bool f = true;
                        var underby = new ArrayString(deny.Get(i), "&&");
                        for (int j = 0; j < underby.Size() & f; j++)
                        {
                            if (!bat.Contains(underby.Get(j))) f = false;
                        }
                        if (f) return true;
                    }
                    else if (bat.Contains(deny.Get(i)))
                    {
                        return true;
                    }
                }
            }

            return false;

        }

        public static string GetVirus(ref string bat)
        {
            FixIfNecessary();
            lock (deny)
            {
                for (int i = 0; i < deny.Size(); i++)
                {
                    if (deny.Get(i).Contains("&&"))
                    {
                        bool f = true;
                        var underby = new ArrayString(deny.Get(i), "&&");
                        for (int j = 0; j < underby.Size() & f; j++)
                        {
                            if (!bat.Contains(underby.Get(j))) f = false;
                        }
                        if (f) return deny.Get(i);
                    }
                    else if (bat.Contains(deny.Get(i)))
                    {
                        return deny.Get(i);
                    }
                }
            }

            return "";

        }

        public static bool isSuspect(ref string bat)
        {
            FixIfNecessary();
            lock (suspect)
            {
                for (int i = 0; i < suspect.Size(); i++)
                {
                    if (suspect.Get(i).Contains("&&"))
                    {
                        bool f = true;
                        var underby = new ArrayString(suspect.Get(i), "&&");
                        for (int j = 0; j < underby.Size() & f; j++)
                        {
                            if (!bat.Contains(underby.Get(j))) f = false;
                        }
                        if (f) return true;
                    }
                    else if (bat.Contains(suspect.Get(i)))
                    {
                        return true;
                    }
                }
            }

            return false;

        }

        public static string GetSuspect(ref string bat)
        {
            FixIfNecessary();
            lock (suspect)
            {
                for (int i = 0; i < suspect.Size(); i++)
                {
                    if (suspect.Get(i).Contains("&&"))
                    {
                        bool f = true;
                        var underby = new ArrayString(suspect.Get(i), "&&");
                        for (int j = 0; j < underby.Size() & f; j++)
                        {
                            if (!bat.Contains(underby.Get(j))) f = false;
                        }
                        if (f) return suspect.Get(i);
                    }
                    else if (bat.Contains(suspect.Get(i)))
                    {
                        return suspect.Get(i);
                    }
                }
            }

            return "";

        }

    }
}
