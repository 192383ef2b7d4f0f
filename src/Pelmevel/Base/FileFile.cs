/*
 * Maps slash-rooted virtual paths onto the local Windows file system and wraps each System.IO call
 * so that failures come back as result objects instead of exceptions. Most public operations first
 * ask the mac object for list, read or write permission on the unsanitized path, then convert it
 * with SanitizePath and call the framework. Several operations reuse FileExist and FolderExist to
 * confirm their own effect afterwards, and FileRename builds a new path and delegates to FileMove.
 * Those helpers expect the leading-slash form, so FileSet and FileSetStream rebuild it for the
 * parent folder.
 */
using System;
using System.IO;
using System.Linq;

namespace Pelmevel.Base
{
    public class FileFile : FileInterface
    {
        /// <summary>
        /// Tag passed as the first argument of every error result built here, naming this class as
        /// the source.
        /// </summary>
        private const String ClassName = "FileFile";
        /// <summary>
        /// Drops one leading slash and turns every remaining slash into a backslash, so
        /// "/C:/data/a.txt" becomes "C:\data\a.txt". The output never contains a slash, so
        /// sanitizing an already sanitized path returns it unchanged.
        /// </summary>
        public String SanitizePath(String path)
        {
            if (path.StartsWith("/"))
                path = path.Substring(1);

            return path.Replace('/', '\\');
        }

        /// <summary>
        /// True for any path that starts with a slash.
        /// </summary>
        public bool Competentie(string path)
        {
            return path.StartsWith("/");
        }

        public InfoRetString Informations(MAC mac, String path)
        {
            return new InfoRetString("");
        }

        /// <summary>
        /// LastWriteTime is local time, and wrapping it in DateTimeOffset applies the local offset,
        /// so the Unix seconds are UTC-based. For example, a write at 12:00 local time in a UTC+2
        /// zone yields the seconds of 10:00 UTC. A missing file and a read failure each give their
        /// own error message.
        /// </summary>
        public InfoRetLong FileDate(MAC mac, String path)
        {
            if (mac.CanFileList(path))
            {
                path = SanitizePath(path);
                if (File.Exists(path))
                {
                    try
                    {
                        FileInfo Fi = new FileInfo(path);
                        DateTime DT = Fi.LastWriteTime;
                        return new InfoRetLong(new DateTimeOffset(DT).ToUnixTimeSeconds());
                    }
                    catch(System.Exception e)
                    {
                        return new InfoRetLong(FileFile.ClassName, "FileDate", "Unable to get file date [" + path + "] with error [" + e.Message + "]", true);
                    }
                }
                else return new InfoRetLong(FileFile.ClassName, "FileDate", "File not found [" + path + "]", true);
            }

            return new InfoRetLong(FileFile.ClassName, "FileDate", mac, path);
        }

        /// <summary>
        /// No permission check is made here. The directory creation time is converted to Unix
        /// seconds the same way as in FileDate.
        /// </summary>
        public Time FolderCreation(string path)
        {
            path = SanitizePath(path);
            if (Directory.Exists(path))
            {
                try
                {
                    DirectoryInfo Dir = new DirectoryInfo(path);
                    DateTime DT = Dir.CreationTime;
                    return new Time(new DateTimeOffset(DT).ToUnixTimeSeconds());
                }
                catch (System.Exception e)
                {
                    return new Time(FileFile.ClassName, "FolderCreation", e.Message, false);
                }
            }
            else return new Time(FileFile.ClassName, "FolderCreation", "Folder not exist [" + path + "]", false);
        }
        /// <summary>
        /// Only files count, so a directory at the path yields false. File.Exists returns false
        /// rather than throwing for most unusable paths, so such paths also come back as a plain
        /// false.
        /// </summary>
        public InfoRetBool FileExist(MAC mac, String path)
        {
            if (mac.CanFileList(path))
            {
                path = SanitizePath(path);
                try
                {
                    return new InfoRetBool(File.Exists(path));
                }
                catch (System.Exception e)
                {
                    return new InfoRetBool(FileFile.ClassName, "FileExist", e.Message, true);
                }
            }

            return new InfoRetBool(FileFile.ClassName, "FileExist", mac, path);
        }
        /// <summary>
        /// Appends s plus a line terminator and creates the file when it is absent. The using block
        /// closes the writer before success is reported, so the text is flushed. A missing parent
        /// folder is not created and surfaces as an error result.
        /// </summary>
        public InfoRet FileAppend(MAC mac, string path, string s)
        {
            if (mac.CanFileWrite(path))
            {
                path = SanitizePath(path);
                try
                {
                    using (System.IO.StreamWriter sw = File.AppendText(path))
                    {
                        sw.WriteLine(s);
                    }
                }
                catch (System.Exception e)
                {
                    return new InfoRet(FileFile.ClassName, "FileAppend", e.Message, true);
                }

                return new InfoRet();
            }

            return new InfoRet(FileFile.ClassName, "FileAppend", mac, path);
        }
        /// <summary>
        /// The FileStream is handed to the returned reader and not closed here. FileShare.Read lets
        /// other readers open the file meanwhile. On failure the caller still gets a stream object:
        /// an empty StreamReaderVariable whose fault is set through ReturnInit.
        /// </summary>
        public GeneralProposeInputStream FileGetStream(MAC mac, String path)
        {
            if (mac.CanFileRead(path))
            {
                path = SanitizePath(path);
                try
                {
                    return new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read));
                }
                catch (System.Exception e)
                {
                    StreamReaderVariable s = new StreamReaderVariable("");
                    s.ReturnInit(FileFile.ClassName, "FileGetStream", "Csharp [" + e.Message + "]", false);
                    return s;
                }
            }

            StreamReaderVariable s2 = new StreamReaderVariable("");
            s2.ReturnInit(FileFile.ClassName, "FileGetStream", mac, path);
            return s2;
        }
        /// <summary>
        /// Replaces the whole content, because FileMode.Create truncates an existing file. Every
        /// "\n" is written as Environment.NewLine, so "a\nb" is stored as "a\r\nb" on Windows.
        /// </summary>
        public InfoRet FileSet(MAC mac, string path, String s)
        {
            if (mac.CanFileWrite(path))
            {
                try
                {
                    path = SanitizePath(path);
                    // The folder goes back to the "/" form that FolderExist and FolderMake take.
                    String folder = "/" + System.IO.Path.GetDirectoryName(path);
                    // Example: "/C:/data/out.txt" sanitizes to "C:\data\out.txt", and its parent
                    // is sent as "/C:\data", which FolderExist strips back to "C:\data". If
                    // FolderMake does not create the folder, the FileStream constructor throws and
                    // the catch returns the error result.
                    InfoRetBool b = FolderExist(mac, folder);
                    if (folder != null && folder.Length > 0 && !b.retVar)
                        FolderMake(mac, folder);

                    using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
                    {
                        using (System.IO.StreamWriter sw = new System.IO.StreamWriter(fs))
                        {
                            sw.Write(s.Replace("\n", System.Environment.NewLine));
                            sw.Flush();
                            sw.Close();
                        }
                        fs.Close();
                    }
                    return new InfoRet();
                }
                catch (System.Exception e)
                {
                    return new InfoRet(FileFile.ClassName, "FileSet", path + " " + e.Message, true);
                }
            }

            return new InfoRet(FileFile.ClassName, "FileSet", mac, path);
        }
        /// <summary>
        /// Prepares the parent folder as FileSet does, then hands a new truncating FileStream to
        /// the returned writer, which holds it from then on. On any failure the writer is built
        /// around null and carries the fault instead.
        /// </summary>
        public GeneralProposeOutputStream FileSetStream(MAC mac, String path)
        {
            if (mac.CanFileWrite(path))
            {
                try
                {
                    path = SanitizePath(path);
                    // The folder goes back to the "/" form that FolderExist and FolderMake take.
                    String folder = "/" + System.IO.Path.GetDirectoryName(path);
                    if (folder != null && folder.Length > 0)
                    {
                        InfoRetBool b = FolderExist(mac, folder);
                        if (!b.retVar)
                            FolderMake(mac, folder);
                    }

                    return new StreamWriter(new FileStream(path, FileMode.Create, FileAccess.Write));
                }
                catch (System.Exception e)
                {
                    StreamWriter s = new StreamWriter(null);
                    s.ReturnInit(FileFile.ClassName, "FileSetStream", path + " " + e.Message, true);
                    return s;
                }
            }

            StreamWriter s2 = new StreamWriter(null);
            s2.ReturnInit(FileFile.ClassName, "FileSetStream", mac, path);
            return s2;
        }
        /// <summary>
        /// FileExist receives the unsanitized path and repeats the list permission check, and any
        /// fault it reports is wrapped into the size result. Only after that is the path sanitized
        /// and FileInfo.Length read, in bytes.
        /// </summary>
        public InfoRetLong FileSize(MAC mac, String path)
        {
            if (mac.CanFileList(path))
            {
                InfoRetBool b = FileExist(mac, path);
                if (b.noFault())
                {
                    if (b.retVar)
                    {
                        path = SanitizePath(path);
                        try
                        {
                            FileInfo Fi = new FileInfo(path);
                            return new InfoRetLong(Fi.Length);
                        }
                        catch (System.Exception e)
                        {
                            return new InfoRetLong(FileFile.ClassName, "FileSize", "Unable to get file size [" + path + "] with error [" + e.Message + "]", false);
                        }
                    }
                    else return new InfoRetLong(FileFile.ClassName, "FileSize", "File not found [" + path + "]", false);
                }

                return new InfoRetLong(FileFile.ClassName, "FileSize", b);
            }

            return new InfoRetLong(FileFile.ClassName, "FileSize", mac, path);
        }

        /// <summary>
        /// Directory.CreateDirectory creates every missing level and does nothing when the folder
        /// exists, so repeating the call still succeeds. Success is then reported when FolderExist
        /// on the sanitized path returns no fault; SanitizePath leaves that path as it is.
        /// </summary>
        public InfoRet FolderMake(MAC mac, String path)
        {
            if (mac.CanFileWrite(path))
            {
                path = SanitizePath(path);
                try
                {
                    Directory.CreateDirectory(path);
                }
                catch (System.Exception e)
                {
                    return new InfoRet(FileFile.ClassName, "FolderMake", "on path [" + path + "]" + e.Message, true);
                }

                if (FolderExist(mac, path).noFault())
                    return new InfoRet();
                else return new InfoRet(FileFile.ClassName, "FolderMake", "Folder not madeon path [" + path + "]", true);
            }

            return new InfoRet(FileFile.ClassName, "FolderMake", mac, path);
        }
        /// <summary>
        /// Only directories count, so a file at the path yields false.
        /// </summary>
        public InfoRetBool FolderExist(MAC mac, String path)
        {
            if (mac.CanFileList(path))
            {
                path = SanitizePath(path);
                try
                {
                    return new InfoRetBool(Directory.Exists(path));
                }
                catch (System.Exception e)
                {
                    return new InfoRetBool(FileFile.ClassName, "FolderExist", e.Message, true);
                }
            }

            return new InfoRetBool(FileFile.ClassName, "FolderExist", mac, path);
        }

        /// <summary>
        /// Returns bare names, not full paths: all file names first, then all folder names. A
        /// request for the root "/" with folders set returns the single drive "C:". A folder that
        /// does not exist gives an empty list without a fault, while a failure during enumeration
        /// gives an error list.
        /// </summary>
        public ArrayString FolderList(MAC mac, InfoTransfert IT, String path, bool folders, bool files)
        {
            if (mac.CanFileList(path))
            {
                if (path.CompareTo("/") == 0 & folders)
                {
                    ArrayString AS = new ArrayString();
                    AS.Add("C:");
                    return AS;
                }

                path = SanitizePath(path);

                if (FolderExist(mac, path).retVar)
                {
                    DirectoryInfo Di = new DirectoryInfo(path);
                    FileInfo[] FileArray = null;
                    DirectoryInfo[] DirArray = null;
                    int DNumber = 0;
                    int FNumber = 0;
                    ArrayString names = new ArrayString();

                    try
                    {
                        if (files)
                        {
                            FileArray = Di.GetFiles("*");
                            FNumber = FileArray.Length;
                        }
                        if (folders)
                        {
                            DirArray = Di.GetDirectories("*");
                            DNumber = DirArray.Length;
                        }
                        if (files)
                        {
                            for (int j = 0; j < FileArray.Length; j++)
                            {
                                names.Add(FileArray[j].Name);
                                // Progress restarts for each group: with 4 files and 2 folders,
                                // SetPercent receives 0..3 of 4 and then 0..1 of 2.
                                IT.SetPercent(j, FileArray.Length);
                            }
                        }

                        if (folders)
                        {
                            for (int j = 0; j < DirArray.Length; j++)
                            {
                                names.Add(DirArray[j].Name);
                                IT.SetPercent(j, DirArray.Length);
                            }
                        }
                    }
                    catch (System.Exception e)
                    {
                        return new ArrayString(FileFile.ClassName, "FolderList", e.Message, false);
                    }

                    return names;
                }

                return new ArrayString();
            }

            ArrayString s2 = new ArrayString();
            s2.ReturnInit(FileFile.ClassName, "FolderList", mac, path);
            return s2;
        }

        /// <summary>
        /// Keeps the directory part of the virtual path, swaps the last segment for s and delegates
        /// to FileMove, which checks permissions again. Example: "/C:/data/a.txt" with s "b.txt"
        /// stops at the slash at index 8 and moves the file to "/C:/data/b.txt". With no slash
        /// after index 0 the loop ends at 0, and the target is "/" plus s.
        /// </summary>
        public InfoRet FileRename(MAC mac, String path, String s)
        {
            if (mac.CanFileRead(path) && mac.CanFileWrite(path))
            {
                InfoRetBool b = FileExist(mac, path);
                if (b.noFault())
                {
                    if (b.retVar)
                    {
                        int i = path.Length - 1;
                        while (i > 0 && path[i] != '/')
                            i--;
                        return FileMove(mac, path, path.Substring(0, i) + "/" + s);
                    }
                    else return new InfoRet(FileFile.ClassName, "FileRename", "Source file not found [" + path + "]", true);
                }

                // Any fault from FileExist is reported with this not-authorized message, whatever
                // its cause.
                return new InfoRet(FileFile.ClassName, "FileRename", "Not authorized on [" + path + "]", true);
            }

            return new InfoRet(FileFile.ClassName, "FileRename", mac, path);
        }
        /// <summary>
        /// Deletes a file, or otherwise a folder. Directory.Delete without the recursive flag
        /// throws on a non-empty folder. Success needs a follow-up check that no longer finds the
        /// entry; every other path reaches the shared not-found error.
        /// </summary>
        public InfoRet FileKill(MAC mac, String path)
        {
            if (mac.CanFileWrite(path))
            {
                path = SanitizePath(path);
                if (FileExist(mac, path).retVar)
                {
                    try
                    {
                        File.Delete(path);
                    }
                    catch (System.Exception e)
                    {
                        return new InfoRet(FileFile.ClassName, "FileKill", "for file [" + path + "] the error [" + e.Message + "]", true);
                    }

                    if (!FileExist(mac, path).retVar)
                        return new InfoRet();
                }
                else if (FolderExist(mac, path).retVar)
                {
                    try
                    {
                        Directory.Delete(path);
                    }
                    catch (System.Exception e)
                    {
                        return new InfoRet(FileFile.ClassName, "FileKill", "for folder [" + path + "] the error [" + e.Message + "]", true);
                    }

                    if (!FolderExist(mac, path).retVar)
                        return new InfoRet();
                }

                return new InfoRet(FileFile.ClassName, "FileKill", "(valid for Folder too)File not found [" + path + "]", true);
            }

            return new InfoRet(FileFile.ClassName, "FileKill", mac, path);
        }

        /// <summary>
        /// Needs read permission on the source and write permission on the destination.
        /// Two-argument File.Move throws when the destination exists, so an existing target becomes
        /// an error result. The move is confirmed with FileExist on the sanitized destination.
        /// </summary>
        public InfoRet FileMove(MAC mac, String path, String s)
        {
            if (mac.CanFileRead(path) && mac.CanFileWrite(s))
            {
                path = SanitizePath(path);
                s = SanitizePath(s);
                try
                {
                    File.Move(path, s);
                }
                catch (System.Exception e)
                {
                    return new InfoRet(FileFile.ClassName, "FileMove", "from [" + path + "] to [" + s + "] error [" + e.Message + "]", true);
                }

                if (FileExist(mac, s).retVar)
                    return new InfoRet();
                else return new InfoRet(FileFile.ClassName, "FileMove", "Destination file not found [" + s + "]", true);
            }

            return new InfoRet(FileFile.ClassName, "FileMove", mac, path);
        }
        /// <summary>
        /// Checks and confirmation work as in FileMove. Two-argument File.Copy also throws on an
        /// existing destination, and the source stays in place.
        /// </summary>
        public InfoRet FileCopy(MAC mac, String path, String s)
        {
            if (mac.CanFileRead(path) && mac.CanFileWrite(s))
            {
                path = SanitizePath(path);
                s = SanitizePath(s);
                try
                {
                    File.Copy(path, s);
                }
                catch (System.Exception e)
                {
                    return new InfoRet(FileFile.ClassName, "FileCopy", "from [" + path + "] to [" + s + "] error [" + e.Message + "]", true);
                }

                if (FileExist(mac, s).retVar)
                    return new InfoRet();
                else return new InfoRet(FileFile.ClassName, "FileCopy", "Destination file not found [" + s + "]", true);
            }

            return new InfoRet(FileFile.ClassName, "FileCopy", mac, path);
        }

        /// <summary>
        /// Returns a result without a fault for every path and action.
        /// </summary>
        public InfoRet HaveAccess(MAC mac, String path, char action)
        {
            return new InfoRet();
        }
    }
}
