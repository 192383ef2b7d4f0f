/*
 * Matches batch-script text against keyword lists to decide whether it is malicious or only
 * suspicious. Start fills the shared static lists deny and suspect from operation groups: a group
 * goes to deny when its Allow method returns false and to suspect when it returns true. The write
 * and delete groups are additionally gated by Paranoid. The static checks first call
 * FixIfNecessary, which runs Start only when both lists are empty, then scan one list while
 * holding its lock. An entry joined with && matches only if every part appears in the text; any
 * other entry matches as a case-sensitive substring.
 */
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

        /// <summary>
        /// Shared by all instances and guarded by locking the list object itself; Start rebuilds
        /// it, and the static checks read it.
        /// </summary>
        private static ArrayString deny = new ArrayString();
        private static ArrayString suspect = new ArrayString();
        private static ArrayString suspectParanoid = new ArrayString();

        /// <summary>
        /// While this returns false, Start puts the write and delete groups in neither deny nor
        /// suspect.
        /// </summary>
        private bool Paranoid()
        {
            return false;
        }

        private ArrayString OperationDisk()
        {
            ArrayString operations = new ArrayString();
            operations.Add(".GetDrive");
            return operations;
        }

        private ArrayString OperationDecode()
        {
            ArrayString operations = new ArrayString();
            // && joins parts that must all occur: certutil alone does not match, but certutil
            // together with -decode anywhere in the text does.
            operations.Add("certutil&&-decode");
            operations.Add("FromBase64String");
            return operations;
        }

        private ArrayString OperationPower()
        {
            ArrayString operations = new ArrayString();
            operations.Add("shutdown");
            operations.Add("reboot");
            operations.Add("poweroff");
            return operations;
        }
        private ArrayString OperationVBS()
        {
            ArrayString operations = new ArrayString();
            operations.Add(".vbs");
            return operations;
        }

        private ArrayString OperationWrite()
        {
            ArrayString operations = new ArrayString();
            operations.Add("fwrite");
            operations.Add("ren");
            operations.Add("Out-File");
            operations.Add(".WriteLine");
            operations.Add(".Move");
            operations.Add(".MoveFile");
            operations.Add(".CreateTextFile");
            return operations;
        }

        private ArrayString OperationDelete()
        {
            ArrayString operations = new ArrayString();
            // The trailing space means del matches only when a space directly follows it, so a
            // word like delay does not match.
            operations.Add("del ");
            operations.Add(".DeleteFile");
            return operations;
        }

        private ArrayString OperationAttribute()
        {
            ArrayString operations = new ArrayString();
            operations.Add("attrib ");
            return operations;
        }

        private ArrayString OperationSecurity()
        {
            ArrayString operations = new ArrayString();
            operations.Add("netsh&&firewall");
            return operations;
        }

        private ArrayString OperationProcess()
        {
            ArrayString operations = new ArrayString();
            operations.Add("taskkill");
            operations.Add("Get-ProcAddress");
            operations.Add("Get-DelegateType");
            operations.Add("OpenProcess");
            operations.Add("GetProcAddress");
            operations.Add("GetProcAddressEx");
            operations.Add("GetProcAddressA");
            operations.Add("VirtualAllocEx");
            operations.Add("VirtualAlloc");
            operations.Add("WriteProcessMemory");
            operations.Add("GetDelegateForFunctionPointer");
            operations.Add("CloseHandle");
            operations.Add("RtlCreateUserThread");
            operations.Add("LoadLibraryA");
            operations.Add("LoadLibrary");
            operations.Add(".Modules");
            operations.Add("OpenThreadToken");
            operations.Add("NtCreateThreadEx");
            operations.Add("NtCreateThread");
            operations.Add("Win32_Process");

            return operations;
        }


        private ArrayString OperationProcessMostCommon()
        {
            ArrayString operations = new ArrayString();
            // Substring match, so any text containing Invoke matches, including longer names that
            // begin with it.
            operations.Add("Invoke");
            return operations;
        }


        private ArrayString OperationPortScan()
        {
            ArrayString operations = new ArrayString();
            operations.Add("netsh&&firewall");
            return operations;
        }

        private ArrayString OperationReg()
        {
            ArrayString operations = new ArrayString();
            // Matching is case-sensitive, so lowercase reg or hklm in a script does not hit these
            // entries.
            operations.Add("REG");
            operations.Add("HKLM");
            operations.Add("HKEY");
            return operations;
        }

        /// <summary>
        /// Both blocks test the same Allow results with opposite signs, so each group lands in
        /// exactly one list. With the current values, deny gets the decode, security, process and
        /// port-scan groups, and suspect gets the power, VBS, attribute, common-process and
        /// registry groups.
        /// </summary>
        public void Start()
        {
            // Each list is locked only while it is rebuilt, so a check running between the two
            // blocks can see the new deny together with the old suspect.
            lock (deny)
            {
                // Clearing first lets Start run again without adding every entry a second time.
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
                if (!AllowPortscan()) deny.Add(OperationPortScan());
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
                if (AllowPortscan()) suspect.Add(OperationPortScan());
                if (AllowReg()) suspect.Add(OperationReg());
            }
        }

        public bool AllowPortscan()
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


        /// <summary>
        /// Builds the lists lazily on first use. Start runs only when deny and suspect are both
        /// empty, so lists filled by an earlier Start are kept. The emptiness checks and Start are
        /// not done under one lock, so two callers can both run Start; because Start clears before
        /// adding, the lists end up the same.
        /// </summary>
        private static void FixIfNecessary()
        {
            bool empty;

            lock (deny)
            {
                empty = deny.isEmpty();
            }

            if (empty)
            {
                lock (suspect)
                {
                    empty = suspect.isEmpty();
                }
                if (empty)
                {
                    new ScanBatch().Start();

                }
            }
        }

        /// <summary>
        /// Walks deny in order and returns true at the first match. For an &amp;&amp; entry, every
        /// part built from it must appear in the text: with certutil&amp;&amp;-decode, the text
        /// certutil -decode a b matches, but certutil -encode a b does not.
        /// </summary>
        public static bool isVirus(ref string bat)
        {
            FixIfNecessary();
            lock (deny)
            {
                for (int i = 0; i < deny.Size(); i++)
                {
                    if (deny.Get(i).Contains("&&"))
                    {
                        bool allFound = true;
                        var parts = new ArrayString(deny.Get(i), "&&");
                        // The non-short-circuit & still ends the loop once allFound is false,
                        // because the whole condition is evaluated again on each pass.
                        for (int j = 0; j < parts.Size() & allFound; j++)
                        {
                            if (!bat.Contains(parts.Get(j))) allFound = false;
                        }
                        if (allFound) return true;
                    }
                    else if (bat.Contains(deny.Get(i)))
                    {
                        return true;
                    }
                }
            }

            return false;

        }

        /// <summary>
        /// Same search as isVirus, but it returns the matching deny entry itself, e.g.
        /// certutil&amp;&amp;-decode, so the caller can name the rule that fired. An empty string
        /// means no match.
        /// </summary>
        public static string GetVirus(ref string bat)
        {
            FixIfNecessary();
            lock (deny)
            {
                for (int i = 0; i < deny.Size(); i++)
                {
                    if (deny.Get(i).Contains("&&"))
                    {
                        bool allFound = true;
                        var parts = new ArrayString(deny.Get(i), "&&");
                        for (int j = 0; j < parts.Size() & allFound; j++)
                        {
                            if (!bat.Contains(parts.Get(j))) allFound = false;
                        }
                        if (allFound) return deny.Get(i);
                    }
                    else if (bat.Contains(deny.Get(i)))
                    {
                        return deny.Get(i);
                    }
                }
            }

            return "";

        }

        /// <summary>
        /// Same matching as isVirus, but over suspect. Because Start puts each group in only one
        /// list, text can match both lists only through different entries.
        /// </summary>
        public static bool isSuspect(ref string bat)
        {
            FixIfNecessary();
            lock (suspect)
            {
                for (int i = 0; i < suspect.Size(); i++)
                {
                    if (suspect.Get(i).Contains("&&"))
                    {
                        bool allFound = true;
                        var parts = new ArrayString(suspect.Get(i), "&&");
                        for (int j = 0; j < parts.Size() & allFound; j++)
                        {
                            if (!bat.Contains(parts.Get(j))) allFound = false;
                        }
                        if (allFound) return true;
                    }
                    else if (bat.Contains(suspect.Get(i)))
                    {
                        return true;
                    }
                }
            }

            return false;

        }

        /// <summary>
        /// Returns the first matching suspect entry, or an empty string when none matches; for
        /// example, text containing shutdown yields shutdown.
        /// </summary>
        public static string GetSuspect(ref string bat)
        {
            FixIfNecessary();
            lock (suspect)
            {
                for (int i = 0; i < suspect.Size(); i++)
                {
                    if (suspect.Get(i).Contains("&&"))
                    {
                        bool allFound = true;
                        var parts = new ArrayString(suspect.Get(i), "&&");
                        for (int j = 0; j < parts.Size() & allFound; j++)
                        {
                            if (!bat.Contains(parts.Get(j))) allFound = false;
                        }
                        if (allFound) return suspect.Get(i);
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
