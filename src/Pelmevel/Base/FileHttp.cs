/*
 * Exposes http and https URLs through the same FileInterface as the other handlers, but only reads
 * do real work. FileGetStream, FileDate and FileSize send a request through HttpWebRequest, while
 * writes, deletes and folder operations return fixed error results. FileExist and FolderList build
 * on FileGetStream and read the whole response body as text. Permissions go through the mac
 * object's remote list and remote read checks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

namespace Pelmevel.Base
{
    public class FileHttp : FileInterface
    {
        private const String ClassName = "FileHttp";
        public FileHttp()
        {

        }
        public FileHttp(VFSAntiVirus externalAntiviruss)
        {

        }

        public bool Competentie(string path)
        {
            return path.StartsWith("http://") || path.StartsWith("https");
        }

        /// <summary>
        /// The whole body is downloaded and read as text. The resource counts as missing when the
        /// body is empty or contains "404", "503" or "505" anywhere in it. A stream fault is
        /// wrapped into the result.
        /// </summary>
        public InfoRetBool FileExist(MAC mac, string path)
        {
            if (mac.CanRemoteFileList(path))
            {
                GeneralProposeInputStream s = FileGetStream(mac, path);
                if (s.noFault())
                {
                    String content = s.toString();
                    return new InfoRetBool(!(content.Length == 0 || content.Contains("404") || content.Contains("503") || content.Contains("505")));
                }

                return new InfoRetBool(FileHttp.ClassName, "FileExist", "Open the stream on url [" + path + "]", s);
            }

            return new InfoRetBool(FileHttp.ClassName, "FileExist", "MAC, emergency stop", true);
        }
        public InfoRet FileKill(MAC mac, string path)
        {
            return new InfoRet(FileHttp.ClassName, "FileKill", "Impossible operation over http on url [" + path + "]", true);
        }

        public InfoRet FolderMake(MAC mac, string path)
        {
            return new InfoRet(FileHttp.ClassName, "FolderMake", "Impossible operation over http on url [" + path + "]", true);
        }

        public InfoRetBool FolderExist(MAC mac, string path)
        {
            return new InfoRetBool(FileHttp.ClassName, "FolderExist", "Impossible operation over http on url [" + path + "]", true);
        }
        public InfoRet FileRename(MAC mac, string path, string s)
        {
            return new InfoRet(FileHttp.ClassName, "FileRename", "Impossible operation over http on url [" + path + "]", true);
        }
        public InfoRet FileSet(MAC mac, string path, string s)
        {
            return new InfoRet(FileHttp.ClassName, "FileSet", "Impossible operation over http on url [" + path + "]", true);
        }
        public GeneralProposeOutputStream FileSetStream(MAC mac, String path)
        {
            StreamWriter s = new StreamWriter(null);
            s.ReturnInit(FileHttp.ClassName, "FileSetStream", "Impossible operation over http on url [" + path + "]", true);
            return s;
        }
        /// <summary>
        /// ToFileTime gives a Windows file time (100-nanosecond intervals since 1601 UTC), not Unix
        /// seconds as in FileFile.FileDate. The response is closed before returning. A request
        /// failure, including an error status that GetResponse throws, becomes an error result.
        /// </summary>
        public InfoRetLong FileDate(MAC mac, string path)
        {
            if (mac.CanRemoteFileRead(path))
            {
                try
                {
                    HttpWebRequest httpReq = (HttpWebRequest)WebRequest.Create(path);
                    HttpWebResponse httpRes = (HttpWebResponse)httpReq.GetResponse();
                    long longVariable = httpRes.LastModified.ToFileTime();
                    httpRes.Close();
                    httpRes.Dispose();
                    return new InfoRetLong(longVariable);
                }
                catch (System.Exception e)
                {
                    return new InfoRetLong(FileHttp.ClassName, "FileDate", "Unable to get file size [" + path + "] with error [" + e.Message + "]", true);
                }
            }

            return new InfoRetLong(FileHttp.ClassName, "FileDate", mac, path);
        }

        /// <summary>
        /// The open response is handed to StreamReaderWebResponse and not closed here. A failed
        /// request yields an empty StreamReaderVariable carrying the error text.
        /// </summary>
        public GeneralProposeInputStream FileGetStream(MAC mac, String path)
        {
            if (mac.CanRemoteFileRead(path))
            {
                try
                {
                    HttpWebRequest httpReq = (HttpWebRequest)WebRequest.Create(path);
                    HttpWebResponse httpRes = (HttpWebResponse)httpReq.GetResponse();
                    return new StreamReaderWebResponse(httpRes);
                }
                catch (System.Exception e)
                {
                    StreamReaderVariable s = new StreamReaderVariable("");
                    s.ReturnInit(FileHttp.ClassName, "FileGetStream", "on url [" + path + "] the follow error [" + e.Message + "]", false);
                    return s;
                }
            }

            StreamReaderVariable s2 = new StreamReaderVariable("");
            s2.ReturnInit(FileHttp.ClassName, "FileGetStream", "MAC", true);
            return s2;
        }
        public InfoRet FileAppend(MAC mac, string path, string s)
        {
            return new InfoRet(FileHttp.ClassName, "FileAppend", "Not exist an equivalent in FileHttp", false);
        }
        public Time FolderCreation(string path)
        {
            return new Time(FileHttp.ClassName, "FolderCreation", "Not exist an equivalent in FileHttp", false);
        }
        /// <summary>
        /// Reads the Content-Length header from a full request. HttpWebResponse reports -1 when the
        /// server sends none, and that value is returned as the size.
        /// </summary>
        public InfoRetLong FileSize(MAC mac, string path)
        {
            if (mac.CanRemoteFileList(path))
            {
                try
                {
                    HttpWebRequest httpReq = (HttpWebRequest)WebRequest.Create(path);
                    HttpWebResponse httpRes = (HttpWebResponse)httpReq.GetResponse();
                    long longVariable = httpRes.ContentLength;
                    httpRes.Close();
                    httpRes.Dispose();
                    return new InfoRetLong(longVariable);
                }
                catch (System.Exception e)
                {
                    return new InfoRetLong(FileHttp.ClassName, "FileSize", "Unable to get file size [" + path + "] with error [" + e.Message + "]", true);
                }
            }

            return new InfoRetLong(FileHttp.ClassName, "FileSize", mac, path);
        }
        /// <summary>
        /// Parses the page at path as a directory listing. In an Apache page, detected by
        /// "&lt;address&gt;Apache", each table row's href text up to the quote-bracket becomes the
        /// name and loses a trailing slash. The row is a folder with alt="[DIR]" and a file with
        /// alt="[   ]", so href="docs/" with alt="[DIR]" adds "docs".
        /// </summary>
        public ArrayString FolderList(MAC mac, InfoTransfert IT, String path, bool folders, bool files)
        {
            if (mac.CanRemoteFileList(path))
            {
                GeneralProposeInputStream s = FileGetStream(mac, path);
                if (s.noFault())
                {
                    ArrayString AS = new ArrayString();
                    String content = s.toString();

                    if (content.Contains("<address>Apache"))
                    {
                        String[] lines = content.Split('\n');
                        for (int i = 0; i < lines.Length; i++)
                        {
                            if (lines[i].StartsWith("<tr><td valign=\"top\">"))
                            {
                                int x = lines[i].IndexOf("<a href=\"");
                                if (x != -1)
                                {
                                    x += "<a href=\"".Length;
                                    int y = lines[i].Substring(x).IndexOf("\">");
                                    if (y != -1)
                                    {
                                        String k = lines[i].Substring(x, y);
                                        if (k.EndsWith("/"))
                                            k = k.Substring(0, k.Length - 1);
                                        if (folders && (lines[i].Contains("alt=\"[DIR]\"")))
                                            AS.Add(k);
                                        if (files && lines[i].Contains("alt=\"[   ]\""))
                                            AS.Add(k);

                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Fallback: each href=" (6 characters, hence the +6) is read up to the
                        // next double quote. A link ending in "/" or "\" is a folder and keeps
                        // that ending, so href="img/" adds "img/"; anything else is a file.
                        // SetStart runs only on this branch, and SetEnd runs for both.
                        int[] Index = IndexOf(content, "href=\"");

                        IT.SetStart();
                        for (int j = 0; j < Index.Length; j++)
                        {
                            for (int k = Index[j] + 6; k < content.Length; k++)
                                if (content[k] == '"')
                                {
                                    String link = content.Substring(Index[j] + 6, k - Index[j] - 6);

                                    if (link.EndsWith("/") || link.EndsWith("\\"))
                                    {
                                        if (folders)
                                            AS.Add(link);
                                    }
                                    else if (files)
                                            AS.Add(link);

                                    break;
                                }

                            IT.SetPercent(j, Index.Length);
                        }
                    }

                    IT.SetEnd();
                    return AS;
                }

                return new ArrayString(FileHttp.ClassName, "FolderList", "Unable to open the stream[" + path + "]", s);
            }

            return new ArrayString(FileHttp.ClassName, "FolderList", "MAC, emergency stop [" + path + "]", true);
        }

        /// <summary>
        /// Returns every start position of search, resuming one past each hit, so overlapping
        /// matches are counted too. For the text xhref="a" href="b" the result is [1, 10].
        /// </summary>
        private int[] IndexOf(string s, string search)
        {
            System.Collections.Generic.List<int> intList = new System.Collections.Generic.List<int>();

            int lastFound = -1;

            do
            {
                lastFound = s.IndexOf(search, lastFound + 1);
                if (lastFound != -1) intList.Add(lastFound);
            } while (lastFound != -1);

            return intList.ToArray();
        }

        /// <summary>
        /// Returns a result without a fault for every path and action.
        /// </summary>
        public InfoRet HaveAccess(MAC mac, string path, char action)
        {
            return new InfoRet();
        }
        public InfoRetString Informations(MAC mac, String path)
        {
            return new InfoRetString("");
        }
    }
}
