using System;

namespace OpenAVServiceMode.Antivirus.Profiles
{
 using Pelmevel.Base;
 public class Thunderbird
 {
 /**
  * Files stored in the Thunderbird profiles folder are not scanned
  * on real time requests.
  *
  * @param path the file path to test
  * @return false if the path is inside a Thunderbird profile
  */
    public static bool CanScan(string path)
    {
        // Only forward-slash paths with this exact casing match; backslash paths always pass.
        if (path.StartsWith("C:/Users/") && path.Contains("/AppData/Roaming/Thunderbird/Profiles/"))
        {
        return false;
        }
        else
        return true;


    }
    }
}
