/*
 * Exposes running processes through the FileInterface contract, so that a path such as
 * "process.1234" or an executable's full path stands for processes rather than a file. Most
 * operations first turn the path into process ids with GetIdAndRemovePrefix, then act on each id
 * through System.Diagnostics.Process. FileRename reads a command letter: "k" kills the matched
 * processes, "p" suspends them and "r" resumes them. After a kill, FileExist resolves the same
 * path again to report whether anything is still running. Listing, size, type and date map to
 * executable paths, virtual memory, base priority and start time, and Execute starts a new process
 * and captures its output.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Linq;
using System.Management;
namespace Pelmevel.Base
{
    /// <summary>
    /// Base classes
    /// </summary> 
    public class FileTask : FileInterface
    {
        /// <summary>
        /// Source name passed into the error results built below.
        /// </summary>
        private const string ClassName = "FileTask";
        /// <summary>
        /// Thread-level kernel32 calls used by SuspensionProcess, which opens a handle per thread,
        /// suspends or resumes that thread, and closes the handle.
        /// </summary>
        [DllImport("kernel32.dll")]
        static extern IntPtr OpenThread(ThreadAccess dwDesiredAccess, bool bInheritHandle, uint dwThreadId);

        [DllImport("kernel32.dll")]
        static extern uint SuspendThread(IntPtr hThread);

        [DllImport("kernel32.dll")]
        static extern int ResumeThread(IntPtr hThread);

        [DllImport("kernel32.dll")]
        static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// Access rights for OpenThread; SuspensionProcess asks only for SUSPEND_RESUME.
        /// </summary>
        public enum ThreadAccess : int
        {
            TERMINATE = (0x0001),
            SUSPEND_RESUME = (0x0002),
            GET_CONTEXT = (0x0008),
            SET_CONTEXT = (0x0010),
            SET_INFORMATION = (0x0020),
            QUERY_INFORMATION = (0x0040),
            SET_THREAD_TOKEN = (0x0080),
            IMPERSONATE = (0x0100),
            DIRECT_IMPERSONATION = (0x0200)
        }

        public FileTask()
        {
        }

        /// <summary>
        /// Claims paths carrying the "process." prefix; for example "process.1234" gives true and
        /// "C:\\app.exe" gives false.
        /// </summary>
        public bool Competentie(string path)
        {
            return path.StartsWith("process.");
        }

        /// <summary>
        /// Suspends (pause true) or resumes each thread of the process in turn. Ids 0 and 4 are
        /// skipped, and any exception, such as an id with no running process, ends the call
        /// silently. SuspendThread and ResumeThread change a per-thread suspend count, so pausing
        /// twice needs two resumes before the threads run again.
        /// </summary>
        public void SuspensionProcess(int PID, bool pause)
        {
            if (PID != 0 && PID != 4)
            {
                try
                {
                    using (Process pr = Process.GetProcessById(PID))
                    {
                        if (pr.ProcessName == string.Empty) return;
                        foreach (ProcessThread pT in pr.Threads)
                        {
                            IntPtr pOpenThread = OpenThread(ThreadAccess.SUSPEND_RESUME, false, (UInt32)pT.Id);

                            // A thread that cannot be opened, for example one that has already
                            // exited, is skipped and the loop goes on with the next thread.
                            if (pOpenThread == IntPtr.Zero)
                            {
                                continue;
                            }
                            if (pause)
                                SuspendThread(pOpenThread);
                            else
                                ResumeThread(pOpenThread);
                            // Each handle is closed as soon as its thread is handled, so no
                            // handles build up across the loop.
                            CloseHandle(pOpenThread);
                            pT.Dispose();
                        }
                    }
                }
                catch (Exception e)
                {
                }
            }
        }

        /// <summary>
        /// Looks up the executable path through a WMI query on Win32_Process, with fixed names for
        /// ids 4 and 0. If the query fails, the message goes to the console and an empty path comes
        /// back rather than an error result.
        /// </summary>
        public InfoRetString SanitizeProcessPath(int processId)
        {
            if (processId == 4)
            {
                return new InfoRetString(@"System");
            }
            else if (processId == 0)
            {
                return new InfoRetString(@"System Idle Process");
            }
            string exePath = "";
            // The id is an int, so the query is built by concatenation; for example, 1234 gives
            // "... WHERE ProcessId = 1234".
            string qry = "SELECT ExecutablePath,CommandLine FROM Win32_Process WHERE ProcessId = " + processId;
            try
            {
                using (var searcher = new ManagementObjectSearcher(qry))
                {
                    using (ManagementObjectCollection collection = searcher.Get())
                    {
                        using (ManagementObject thisObject = collection.Cast<ManagementObject>().FirstOrDefault())
                        {
                            // No row means no process has that id, so the still-empty path is
                            // returned.
                            if (thisObject == null)
                                return new InfoRetString(exePath);
                            exePath = (string)thisObject["ExecutablePath"];
                            if (exePath == null)
                                exePath = "";
                            else if (exePath.StartsWith(@"\\?\") && exePath.Length > 4)
                                exePath = exePath.Substring(4);
                            // For a Java launcher, the jar named after "-jar " is reported
                            // instead. For the command line "java.exe -jar app.jar x", the
                            // substring starts at p1+5 and runs for p2-p1-1 characters, giving
                            // "app.jar" with its extension.
                            if (exePath.EndsWith("javac.exe") || exePath.EndsWith("java.exe"))
                            {
                                string cl = (string)thisObject["CommandLine"];
                                int p1 = cl.IndexOf("-jar ");
                                int p2 = cl.IndexOf(".jar", p1 + 1);
                                if (p1 != -1 && p2 != -1)
                                {
                                    exePath = cl.Substring(p1 + 5, p2 - p1 - 5 + 4);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            return new InfoRetString(exePath);
        }

        /// <summary>
        /// Variant that reads the path from the process's main module instead of WMI. Failures come
        /// back as error results labelled "SanitizeProcessPath" rather than as an empty path.
        /// </summary>
        public InfoRetString SanitizeProcessPathOLD(int pid)
        {
            if (pid == 4)
            {
                return new InfoRetString(@"System");
            }
            else if (pid == 0)
            {
                return new InfoRetString(@"System Idle Process");
            }
            string path;
            try
            {
                using (Process p = Process.GetProcessById(pid))
                {
                    if (p != null && p.MainModule != null)
                    {
                        using (ProcessModule pm = p.MainModule)
                        {
                            if (pm != null)
                            {
                                Thread.Sleep(200);
                                path = "";
                                try
                                {
                                    path = pm.FileName;
                                }
                                catch (Exception e)
                                {
                                    path = "";
                                }
                                if (path != null)
                                {
                                    string cp = path.ToLower();
                                    if (cp.EndsWith("javac.exe") || cp.EndsWith("java.exe"))
                                    {
                                        string ag = p.StartInfo.Arguments;
                                        int p1 = ag.IndexOf("-jar ");
                                        int p2 = ag.IndexOf(".jar");
                                        if (p1 != -1 && p2 != -1)
                                        {
                                            path = path.Substring(p1 + 5, p2 - p1 - 5);
                                        }
                                    }
                                    return new InfoRetString(path);
                                }
                            }
                        }
                    }
                }
            }
            catch (NullReferenceException nre)
            {
                return new InfoRetString(ClassName, "SanitizeProcessPath", "Null in System.Diagnostics.ProcessModule.get_FileName()", false);
            }
            catch (Exception e)
            {
                return new InfoRetString(ClassName, "SanitizeProcessPath", e.Message, false);
            }
            // Reached when the process or its main module is null, or when FileName came back
            // null.
            return new InfoRetString(ClassName, "SanitizeProcessPath", "Null in System.Diagnostics.ProcessModule.get_FileName()", false);
        }

        /// <summary>
        /// Applies the first letter of command to every process the path matches; any other letter
        /// changes nothing. An exception for one id is swallowed, so the remaining ids are still
        /// handled.
        /// </summary>
        public InfoRet FileRename(MAC mac, string path, string command)
        {
            int[] ids = GetIdAndRemovePrefix(path);
            for (int pos = 0; pos < ids.Length; pos++)
            {
                if (command.StartsWith("k"))
                {
                    try
                    {
                        using (Process process = Process.GetProcessById(ids[pos]))
                        {
                            process.Kill();
                            // Kill returns before the process has ended, so wait for the check below.
                            process.WaitForExit(5000);
                        }
                    }
                    catch (Exception e)
                    {

                    }
                }
                else if (command.StartsWith("p")) SuspensionProcess(ids[pos], true);
                else if (command.StartsWith("r")) SuspensionProcess(ids[pos], false);
            }


            // Only a kill is checked afterwards. If the path still resolves to live processes, a
            // message result replaces the empty InfoRet.
            if (command.StartsWith("k"))
            {
                // The path is resolved again here. A numeric id checks the same id, while an
                // executable path rescans all processes, so a fresh instance of the same file also
                // counts as running.
                InfoRetBool ir = FileExist(mac, path);
                if (ir.noFault())
                {
                    if (ir.retVar) return new InfoRet(ClassName, "FileRename", "Process killed but already running", true);
                    else return new InfoRet();
                }
                else return new InfoRet(ClassName, "FileRename", ir);
            }
            else return new InfoRet();
        }

        public InfoRet FileKill(MAC mac, string path)
        {
            return FileRename(mac, path, "k");
        }

        /// <summary>
        /// The text s is used directly as the command letter of FileRename.
        /// </summary>
        public InfoRet FileMove(MAC mac, string path, string s)
        {
            return FileRename(mac, path, s);
        }

        public InfoRet FileAppend(MAC mac, string path, string s)
        {
            return new InfoRet(ClassName, "FileAppend", "Not exist an equivalent in FileHttp", false);
        }

        public InfoRet FileSet(MAC mac, string path, string s)
        {
            // When FileRename reports a fault, that result is replaced by one listing the accepted
            // letters.
            if (FileRename(mac, path, s).noFault()) return new InfoRet();
            else return new InfoRet(ClassName, "FileSet", "accepted only k,e,p,r", true);
        }

        public bool FileSet(MAC mac, string path, byte[] s)
        {
            // The bytes are decoded as ASCII and passed to the string overload; for example, the
            // bytes of "k" kill the matched processes.
            return FileSet(mac, path, Encoding.ASCII.GetString(s, 0, s.Length)).noFault();
        }

        public GeneralProposeOutputStream FileSetStream(MAC mac, string path)
        {
            return null;
        }

        /// <summary>
        /// Lists the executable path of every process except ids 0 and 4, reporting progress
        /// through IT for each process. Processes whose main module cannot be read are left out of
        /// the list.
        /// </summary>
        public ArrayString FolderList(MAC mac, InfoTransfert IT, string path, bool folders, bool files)
        {
            IT.SetStart();
            Process[] ps = Process.GetProcesses();
            ArrayString al = new ArrayString();
            for (int i = 0; i < ps.Length; i++)
            {
                IT.SetPercent(i, ps.Length);
                try
                {
                    if (ps[i].Id != 0 && ps[i].Id != 4)
                    {
                        string s = ps[i].MainModule.FileName;
                        // When the sixth character is ':', the first four characters are dropped,
                        // which strips a "\\?\" prefix; for example, "\\\\?\\C:\\x.exe" becomes
                        // "C:\\x.exe".
                        if (s.Length > 4 && s[5] == ':') s = s.Substring(4);
                        al.Add(s);
                    }
                }
                catch (Exception e)
                {

                }
                // Each Process from GetProcesses is disposed, whether or not reading it threw.
                ps[i].Dispose();
            }
            IT.SetEnd();
            return al;
        }

        /// <summary>
        /// Gives the main module path of the first matched process, or empty when nothing matches
        /// or the module cannot be read.
        /// </summary>
        private string FileGet(MAC mac, string path)
        {
            try
            {
                int[] ids = GetIdAndRemovePrefix(path);
                if (ids.Length > 0)
                {
                    using (Process process = Process.GetProcessById(ids[0]))
                    {
                        return process.MainModule.FileName;
                    }
                }
            }
            catch (Exception e)
            {

            }
            return string.Empty;
        }

        public GeneralProposeInputStream FileGetStream(MAC mac, string path)
        {
            // The stream wraps the executable path string itself, not the file's contents.
            return new StreamReaderVariable(FileGet(mac, path));
        }

        /// <summary>
        /// The size is the sum of VirtualMemorySize64 over all matched processes; for example,
        /// matches of 100 MB and 50 MB give 150 MB. A process that exits before it is read adds
        /// nothing.
        /// </summary>
        public InfoRetLong FileSize(MAC mac, string path)
        {
            long total = 0;
            try
            {
                int[] ids = GetIdAndRemovePrefix(path);
                for (int pos = 0; pos < ids.Length; pos++)
                {
                    try
                    {
                        using (Process process = Process.GetProcessById(ids[pos]))
                        {
                            total += process.VirtualMemorySize64;
                        }
                    }
                    catch (Exception e) { }

                }
                return new InfoRetLong(total);
            }
            catch (Exception e)
            {
                return new InfoRetLong(ClassName, "FileSize", @"Unable to get file size [" + path + "] with error [" + e.Message + "]", true);
            }
        }

        public string FileType(MAC mac, string path)
        {
            try
            {
                int[] ids = GetIdAndRemovePrefix(path);
                if (ids.Length > 0)
                {
                    using (Process process = Process.GetProcessById(ids[0]))
                    {
                        // The base priority of the first matched process serves as its type, for
                        // example "8".
                        return process.BasePriority.ToString();
                    }
                }
            }
            catch (Exception e)
            {

            }
            return string.Empty;
        }

        /// <summary>
        /// GetProcessById throws for an id with no running process, which turns into false here.
        /// </summary>
        public InfoRetBool FileExist(MAC mac, int id)
        {
            try
            {
                using (Process process = Process.GetProcessById(id))
                {
                    int cd = process.Id;
                }
            }
            catch (Exception e)
            {
                return new InfoRetBool(false);
            }
            return new InfoRetBool(true);
        }

        public Time FolderCreation(string path)
        {
            return new Time(ClassName, "FolderCreation", "Not exist an equivalent in FileTask", false);
        }

        /// <summary>
        /// Return if the specified task exist
        /// </summary> 
        public InfoRetBool FileExistByProcessName(string name)
        {
            // GetProcessesByName takes the name without its extension; for example, "notepad.exe"
            // becomes "notepad".
            if (name.EndsWith(".exe")) name = name.Substring(0, name.Length - 4);
            bool exists = false;
            try
            {
                Process[] processesByName = Process.GetProcessesByName(name);
                if (processesByName.Length > 0) exists = true;
                for (int pos = 0; pos < processesByName.Length; pos++)
                {
                    // The Process objects are disposed once they have been counted.
                    processesByName[pos].Dispose();
                }
            }
            catch (Exception e)
            {
                return new InfoRetBool(ClassName, "FileExistByProcessName", e.Message, false);
            }
            return new InfoRetBool(exists);
        }

        /// <summary>
        /// Return if specified file exist
        /// </summary> 
        public InfoRetBool FileExist(MAC mac, string path)
        {
            // Returns true only when at least one process matches and every matched id is still
            // alive when checked one by one.
            int[] ids = GetIdAndRemovePrefix(path);
            // A path that no running process matches does not exist.
            if (ids.Length == 0) return new InfoRetBool(false);
            for (int pos = 0; pos < ids.Length; pos++)
                if (FileExist(mac, ids[pos]).retVar == false) return new InfoRetBool(false);
            return new InfoRetBool(true);
        }

        /// <summary>
        /// Returns the start time of the first matched process as a Windows file time. If nothing
        /// matches, indexing the empty array throws, and the catch turns that into an error result.
        /// </summary>
        public InfoRetLong FileDate(MAC mac, string path)
        {
            try
            {
                long ret;
                using (Process process = Process.GetProcessById(GetIdAndRemovePrefix(path)[0]))
                {
                    ret = process.StartTime.ToFileTime();
                }
                return new InfoRetLong(ret);
            }
            catch (Exception e)
            {
                return new InfoRetLong(ClassName, "FileDate", @"Unable to get file date [" + path + "] with error [" + e.Message + "]", true);
            }
        }

        /// <summary>
        /// Strips "process." and then parses a path starting with a digit as a single id, so
        /// "process.1234" gives [1234]. Any other path is compared case-insensitively with every
        /// process's main module path, so "C:\\Tools\\a.exe" gives the ids of all its running
        /// instances. Processes whose module cannot be read are skipped.
        /// </summary>
        private int[] GetIdAndRemovePrefix(string path)
        {
            if (path.StartsWith("process.")) path = path.Substring(8);
            if (path.Length > 0 && char.IsNumber(path[0]))
            {
                return new[] { int.Parse(path) };
            }
            else
            {
                path = path.ToLower();
                Process[] ps = Process.GetProcesses();
                List<int> ids = new List<int>();
                for (int pos = 0; pos < ps.Length; pos++)
                {
                    try
                    {
                        string fileName = ps[pos].MainModule.FileName;
                        if (path == fileName.ToLower()) ids.Add(ps[pos].Id);
                    }
                    catch (Exception e) { }
                    ps[pos].Dispose();
                }
                return ids.ToArray();
            }
        }

        public InfoRet FileCopy(MAC mac, string path, string s)
        {
            return new InfoRet(ClassName, "FolderExist", "Not yet implemented", true);
        }

        public InfoRetBool FolderExist(MAC mac, string path)
        {
            return new InfoRetBool(ClassName, "FolderExist", "Not yet implemented", true);
        }

        public InfoRet FolderMake(MAC mac, string path)
        {
            return new InfoRet(ClassName, "FolderExist", "Not yet implemented", true);
        }

        /// <summary>
        /// Execute the specified path/command with the background
        /// </summary> 
        public InfoRetString Execute(MAC mac, string path, string args, string[] input)
        {
            // The leading slash is removed before mac.CanExecute, so the permission check sees the
            // same path that will be started.
            if (path.StartsWith("/")) path = path.Substring(1);
            if (mac.CanExecute(path))
            {
                // Separators become the platform's own, and the working directory is set to the
                // executable's folder.
                path = path.Replace('/', Path.DirectorySeparatorChar);
                string toret = string.Empty;
                try
                {
                    ProcessStartInfo start = new ProcessStartInfo(path);
                    start.Arguments = args;
                    start.WorkingDirectory = Path.GetDirectoryName(path);
                    start.UseShellExecute = false;
                    start.RedirectStandardOutput = true;
                    start.RedirectStandardError = true;
                    // Output is decoded with the OEM code page of the current culture, which
                    // console programs use on Windows.
                    start.StandardOutputEncoding = Encoding.GetEncoding(System.Globalization.CultureInfo.CurrentCulture.TextInfo.OEMCodePage);
                    start.StandardErrorEncoding = Encoding.GetEncoding(System.Globalization.CultureInfo.CurrentCulture.TextInfo.OEMCodePage);
                    // Standard input is redirected only when input lines are supplied.
                    if (input != null) start.RedirectStandardInput = true;
                    start.CreateNoWindow = true;
                    using (Process process = Process.Start(start))
                    {
                        // Standard error is read beside standard output, and the input is written
                        // and closed first, so neither side waits on the other.
                        Task<string> error = process.StandardError.ReadToEndAsync();
                        if (input != null)
                        {
                            for (int pos = 0; pos < input.Length; pos++)
                            {
                                process.StandardInput.WriteLine(input[pos]);
                            }
                            process.StandardInput.Close();
                        }
                        toret = process.StandardOutput.ReadToEnd().Trim();
                        // If standard output is only whitespace, standard error is returned
                        // instead; for example, a command that prints "not found" only to stderr
                        // returns "not found".
                        if (toret.Trim().Length == 0) toret = error.Result.Trim();
                    }
                    return new InfoRetString(toret);
                }
                catch (Exception e)
                {
                    return new InfoRetString(ClassName, "Execute", "Command [" + path + "] args [" + args + "] error [" + e.Message + "]", true);
                }
            }
            else return new InfoRetString(ClassName, "Execute", mac, path + " " + args);
        }

        public InfoRet HaveAccess(MAC mac, string path, char action)
        {
            // Grants every action on every path.
            return new InfoRet();
        }

        public InfoRetString Informations(MAC mac, string path)
        {
            return new InfoRetString(string.Empty);
        }
    }
}
