/*
 * Presents the Windows registry as a file tree, with keys as folders and named values as files,
 * addressed like "/reg/HKEY_CURRENT_USER/Software/App/Name". Most operations strip the prefix with
 * SanitizePath, and PathSplit then cuts the path into hive, key and value name for GetRegistryKey
 * and the Microsoft.Win32 API. Reads go through FileGet and writes through FileSetObject.
 * Existence checks search a FolderList result. The mac argument is never consulted for permission.
 */
using Microsoft.Win32;
using System;

namespace Pelmevel.Base
{
    public class FileReg : FileInterface
    {
        private const String ClassName = "FileReg";
        public FileReg()
        {

            
        }
        /// <summary>
        /// Sanitizing first lets both "/reg/HKEY_..." and "/HKEY_..." match the "HK" prefix.
        /// </summary>
        public bool Competentie(string path)
        {
            path = SanitizePath(path);
            return path.StartsWith("HK");
        }
        public InfoRetLong FileDate(MAC mac, String path)
        {
            path = SanitizePath(path);
            return new InfoRetLong(0);
        }

        public InfoRetBool FileExist(MAC mac, String path)
        {
            path = SanitizePath(path);
            return Exist(mac, path, false, true);
        }

        /// <summary>
        /// Lists the location that GetPath(path, "./") gives and looks for the name s[2] among the
        /// entries. The folders and files flags choose subkeys or values. CompareTo is
        /// case-sensitive, so "Name" does not match "name".
        /// </summary>
        private InfoRetBool Exist(MAC mac, String path, bool folders, bool files)
        {
            InfoTransfertConsole IT = new InfoTransfertConsole();
            ArrayString sr = FolderList(mac, IT, new VFS().Extends.GetPath(path, "./"), folders, files);
            if (sr.noFault())
            {
                String[] s = PathSplit(path);

                for (int i = 0; i < sr.Size(); i++)
                    if (sr.Get(i).CompareTo(s[2]) == 0)
                        return new InfoRetBool(true);

                return new InfoRetBool(false);
            }

            return new InfoRetBool(FileReg.ClassName, "Exist", "Unable to explore", sr);
        }

        /// <summary>
        /// Length in characters of the value's text form; a missing value gives 0.
        /// </summary>
        public InfoRetLong FileSize(MAC mac, String path)
        {
            path = SanitizePath(path);
            return new InfoRetLong(FileGet(path).Length);
        }

        /// <summary>
        /// Opens or creates the key s[1], which is everything between the hive and the last
        /// separator. The last segment is therefore not created: "HKEY_CURRENT_USER/Software/App/x"
        /// creates Software\App.
        /// </summary>
        public InfoRet FolderMake(MAC mac, String path)
        {
            path = SanitizePath(path);
            String[] s = PathSplit(path);

            RegistryKey key = GetRegistryKey(s[0]);
            try
            {
                key = key.OpenSubKey(s[1], true);

                if (key == null)
                {
                    key = GetRegistryKey(s[0]);
                    key = key.CreateSubKey(s[1]);
                }

                return new InfoRet();
            }
            catch (System.Exception e)
            {
                return new InfoRet(FileReg.ClassName, "FolderMake", path + " " + e.Message, true);
            }
        }

        public InfoRetBool FolderExist(MAC mac, String path)
        {
            path = SanitizePath(path);
            return Exist(mac, path, true, false);
        }

        /// <summary>
        /// For key s[1], opened read-only, lists value names when files is set, then subkey names
        /// when folders is set. A path with fewer than two separators splits into empty parts and
        /// is rejected as not valid.
        /// </summary>
        public ArrayString FolderList(MAC mac, InfoTransfert IT, String path, bool folders, bool files)
        {
            path = SanitizePath(path);

            IT.SetStart();

            ArrayString AS = new ArrayString();
            String[] ps = PathSplit(path);

            if (ps[0].Length != 0)
            {
                RegistryKey key = GetRegistryKey(ps[0]);
                key = key.OpenSubKey(ps[1]);

                if (key != null)
                {
                    String[] s = null;
                    if (files)
                    {
                        try
                        {
                            s = key.GetValueNames();
                        }
                        catch (System.Exception e)
                        {
                            return new ArrayString(FileReg.ClassName, "FolderList", path + " " + e.Message, true);
                        }

                        if (s != null)
                        {
                            for (int i = 0; i < s.Length; i++)
                                AS.Add(s[i]);
                        }
                        s = null;
                    }

                    if (folders)
                    {
                        try
                        {
                            s = key.GetSubKeyNames();
                        }
                        catch (System.Exception e)
                        {
                            return new ArrayString(FileReg.ClassName, "FolderList", path + " " + e.Message, true);
                        }

                        if (s != null)
                        {
                            for (int i = 0; i < s.Length; i++)
                                AS.Add(s[i]);
                        }
                    }
                }
                else return new ArrayString(FileReg.ClassName, "FolderList", "not opening subkey", true);
            }
            else return new ArrayString(FileReg.ClassName, "FolderList", "not valid path [" + path + "]", true);

            return AS;
        }

        /// <summary>
        /// Copies the value to s, whose prefix FileSet strips, and deletes the source only after
        /// the copy succeeds.
        /// </summary>
        public InfoRet FileRename(MAC mac, String path, String s)
        {
            path = SanitizePath(path);
            InfoRet a = FileCopy(mac, path, s);
            if (a.noFault())
            {
                InfoRet b = FileKill(mac, path);
                if (b.noFault())
                    return new InfoRet();
                else return new InfoRet(FileReg.ClassName, "FileRename", "Unable to make a copy", b);
            }
            else return new InfoRet(FileReg.ClassName, "FileRename", "Unable to make a copy", a);
        }

        /// <summary>
        /// The value is read as text and written through the string overload, so the copy is a
        /// string value whatever kind the source had.
        /// </summary>
        private InfoRet FileCopy(MAC mac, String path, String s)
        {
            InfoRet s2 = FileSet(mac, s, FileGet(path));

            if (s2.noFault())
                return new InfoRet();
            else return new InfoRet(FileReg.ClassName, "FileCopy", "Unable to write", s2);
        }

        public InfoRet FileSet(MAC mac, String path, String s)
        {
            path = SanitizePath(path);

            return FileSetObject(path, s, RegistryValueKind.String);
        }

        public InfoRet FileSet(MAC mac, String path, int s)
        {
            path = SanitizePath(path);

            return FileSetObject(path, s, RegistryValueKind.DWord);
        }

        /// <summary>
        /// Appends s with no separator and rewrites the result as a string value: "ab" plus "c"
        /// gives "abc". A missing value starts from an empty string.
        /// </summary>
        public InfoRet FileAppend(MAC mac, String path, String s)
        {
            path = SanitizePath(path);
            String s2 = FileGet(path);
            s2 += s;
            return FileSet(mac, path, s2);
        }

        public bool FileSet(MAC mac, String path, byte[] s)
        {
            path = SanitizePath(path);

            return FileSetObject(path, s, RegistryValueKind.Binary).noFault();
        }
        public GeneralProposeOutputStream FileSetStream(MAC mac, String path)
        {
            path = SanitizePath(path);
            return null;
        }
        /// <summary>
        /// Opens key s[1] for writing, creating it when missing, then stores o under the value name
        /// s[2] with the given kind. A hive that GetRegistryKey does not recognize goes straight to
        /// the error result.
        /// </summary>
        private InfoRet FileSetObject(String path, Object o, Microsoft.Win32.RegistryValueKind keyType)
        {
            String[] s = PathSplit(path);

            RegistryKey key = GetRegistryKey(s[0]);

            if (key != null)
            {
                key = key.OpenSubKey(s[1], true);

                if (key == null)
                {
                    key = GetRegistryKey(s[0]);
                    key = key.CreateSubKey(s[1]);
                }

                try
                {
                    key.SetValue(s[2], o, keyType);
                    return new InfoRet();
                }
                catch (System.Exception e)
                {
                    return new InfoRet(FileReg.ClassName, "FileSet", path + "=" + o.ToString() + " " + e.Message, true);
                }
            }

            return new InfoRet(FileReg.ClassName, "FileSet", path + "=" + o.ToString(), true);
        }

        /// <summary>
        /// A missing key gives an empty string. A read failure is reported through Report().Bug and
        /// also yields an empty string, as does an absent value. Byte arrays are decoded as ASCII.
        /// </summary>
        private String FileGet(String path)
        {
            String[] s = PathSplit(path);

            RegistryKey key = GetRegistryKey(s[0]);

            key = key.OpenSubKey(s[1]);

            if (key == null)
                return String.Empty;

            Object o = null;
            try
            {
                o = key.GetValue(s[2]);
            }
            catch (System.Exception e)
            {
                new Report().Bug(FileReg.ClassName, "FileGet", path + " " + e.Message);
            }

            // DWORD and binary values, which FileSet writes too, are read as text.
            if (o is byte[])
                return System.Text.Encoding.ASCII.GetString((byte[])o);
            else if (o != null)
                return o.ToString();
            else
                return String.Empty;

        }

        public GeneralProposeInputStream FileGetStream(MAC mac, String path)
        {
            path = SanitizePath(path);
            return new StreamReaderVariable(FileGet(path));
        }

        /// <summary>
        /// Deletes value s[2] from key s[1], opened for writing. A missing key makes OpenSubKey
        /// return null, and the resulting exception becomes the error result. Deletion is confirmed
        /// with FileExist on the already sanitized path.
        /// </summary>
        public InfoRet FileKill(MAC mac, String path)
        {
            path = SanitizePath(path);
            String[] s = PathSplit(path);

            RegistryKey key = GetRegistryKey(s[0]);

            if (key == null)
                return new InfoRet(FileReg.ClassName, "FileKill", "Unable to kill a key that do not exist", true);

            try
            {
                key.OpenSubKey(s[1], true).DeleteValue(s[2]);
            }
            catch (System.Exception e)
            {
                return new InfoRet(FileReg.ClassName, "FileKill", path + " " + e.Message, true);
            }

            InfoRetBool b = FileExist(mac, path);
            if (b.noFault())
            {
                if (!b.retVar)
                    return new InfoRet();
                else return new InfoRet(FileReg.ClassName, "FileKill", "The key already exist [" + path + "]", true);
            }
            else return new InfoRet(FileReg.ClassName, "FileKill", "Unable to detect the key [" + path + "]", b);
        }

        /// <summary>
        /// Chooses the hive by the first segment's prefix. Any other prefix is reported through
        /// Report().Bug and gives null.
        /// </summary>
        private RegistryKey GetRegistryKey(String path)
        {
            RegistryKey key = null;

            if (path.StartsWith("HKEY_LOCAL_MACHINE"))
                key = Registry.LocalMachine;
            else if (path.StartsWith("HKEY_CURRENT_USER"))
                key = Registry.CurrentUser;
            else if (path.StartsWith("HKEY_CLASSES_ROOT"))
                key = Registry.ClassesRoot;
            else if (path.StartsWith("HKEY_CURRENT_CONFIG"))
                key = Registry.CurrentConfig;
            else if (path.StartsWith("HKEY_USERS"))
                key = Registry.Users;
            else
                new Report().Bug(FileReg.ClassName, "GetRegistryKey", path + " not recognized");

            return key;
        }

        /// <summary>
        /// Splits at the first and last separator, either "/" or "\". For
        /// "HKEY_CURRENT_USER/Software/App/Name" this gives "HKEY_CURRENT_USER", "Software\App"
        /// (slashes turned into backslashes) and "Name". With fewer than two separators all three
        /// parts are empty.
        /// </summary>
        private String[] PathSplit(String path)
        {
            String[] s = new String[3];
            int p1 = 0;
            int p2 = 0;

            for (int i = 0; i < path.Length; i++)
                if (path[i] == '\\' || path[i] == '/')
                {
                    if (p1 == 0)
                        p1 = i;
                    else p2 = i;
                }

            if (p1 == 0 || p2 == 0)
            {
                for (int i = 0; i < s.Length; i++)
                    s[i] = String.Empty;
            }
            else
            {
                s[0] = path.Substring(0, p1);
                s[1] = path.Substring(p1 + 1, p2 - p1 - 1).Replace('/', '\\');
                s[2] = path.Substring(p2 + 1);
            }

            return s;
        }

        public InfoRet HaveAccess(MAC mac, String path, char action)
        {
            return new InfoRet();
        }
        public InfoRetString Informations(MAC mac, String path)
        {
            return new InfoRetString("");
        }
        /// <summary>
        /// Removes "/reg/" or else one leading "/", so "/reg/HKEY_USERS/x/y" becomes
        /// "HKEY_USERS/x/y". Other paths are returned as they are.
        /// </summary>
        private String SanitizePath(String path)
        {
            if (path.StartsWith("/reg/"))
                return path.Substring(5);
            else if (path.StartsWith("/"))
                return path.Substring(1);
            else return path;
        }

        public Time FolderCreation(string path)
        {
            return new Time(FileReg.ClassName, "FolderCreation", "Not exist an equivalent in FileReg", false);
        }
    }
}
