/*
 * Flags script text by three case-sensitive substrings: win32_, schtasks.exe and WScript.Shell.
 * IsVirus is true if any of them appears. GetVirusName checks them in the same order and names the
 * first one found, so text with both win32_ and WScript.Shell reports win32 call, and text with
 * none gives Unknow.
 */
using System;
using System.Data.SqlTypes;
using System.Linq;
using PelmevelFramework1.Base;
using Pelmevel.Base;


namespace OpenAVServiceMode.EnginePelmevel.javascript
{
    class ScanJavaScript
    {
        public static bool IsVirus(ref string js)
        {
            if (js.Contains("win32_") || js.Contains("schtasks.exe"))
            {
                return true;

            }
            else if (js.Contains("WScript.Shell"))
            {

                return true;
            }

            return false;
        }

        public static string GetVirusName(ref string js)
        {
            if (js.Contains("win32_"))
            {
                return "win32 call";
            }
            else if (js.Contains("schtasks.exe"))
            {
                return "schtasks.exe";
            }
            else if (js.Contains("WScript.Shell"))
            {

                return "WScript.Shell";
            }

            return "Unknow";
        }
    }
}
