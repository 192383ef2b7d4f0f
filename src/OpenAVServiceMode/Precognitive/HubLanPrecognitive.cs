/*
 * Engine that sends a file's path to a remote scan service by running curl. Scan acts only on file
 * requests and calls AskServer. AskServer takes the server IP from PrecognitiveConf and posts the
 * command, a random code and the path. curl's output is read asynchronously and discarded. Only a
 * failure to run curl comes back as a fault.
 */
using System;
using System.Diagnostics;
using System.Net.Mime;
using System.Net.Sockets;
using System.Security.Policy;
using System.Text.RegularExpressions;
using PelmevelFramework1.Base;
using Pelmevel.Base;


namespace OpenAVServiceMode.Precognitive
{
    class HubLanPrecognitive : Antivirus.EnginesScanner.EngineInterface
    {
        private const String ClassName = "HubLanPrecognitive";
        private const bool useCurl = true;

        private bool cisVirus= false;
        private bool cisSuspected= false;
        private String cvirusName = "Precognitive suspect";

        public bool CanScanRegistry()
        {
            return false;
        }

        public String getEngineName()
        {
            return "PelmevelPrecognitiveLAN";
        }

        public String getVirusName()
        {
            return cvirusName;
        }

        public bool isSuspectet()
        {
            return cisSuspected;
        }

        public bool isVirus()
        {
            return cisVirus;
        }

        public InfoRet Scan(OpenAVServiceMode.Antivirus.ScanRequestInterface FileToScan)
        {

            if (FileToScan.isScanFile())
            {
                InfoRet r = AskServer(FileToScan.PathGet());
                if (!r.noFault())
                {
                   return new InfoRet(ClassName, "Scan", r);

                }
            }
            return new InfoRet();
        }

        public InfoRet AskServer(string path)
        {
            RndCode rnd = new RndCode();
            
            PrecognitiveConf conf = new PrecognitiveConf();
            string url;
            string ipServer = conf.GetIpServer();
            string tlsOption = "";

            // An empty IP means no LAN server is set, and PrecognitiveConf starts empty, so the
            // fixed address is used until IpServerSet is called. With an IP, -k lets curl accept
            // that server's certificate without verification.
            if (ipServer.Length == 0)
            {
                url = "https://www.avlab.example/vhosts/web/apiav.php";
            }
            else
            {
                url = "https://" + ipServer + "/gui/vhosts/openav/apiav.php";
                tlsOption = "-k ";
            }

            if (useCurl)
            {
                try
                {
                    Process p = new Process();
                    p.StartInfo.FileName = "curl";
                    // Each value sits inside double quotes and goes through EscapeArgument, so
                    // quotes or trailing backslashes in a path can't end the argument early.
                    p.StartInfo.Arguments = tlsOption + "--data \"CMD=file.scan\" --data \"APPRND=" + rnd.Code() +
                                            "\" --data \"FILE=" + EscapeArgument(path) + "\" \"" + EscapeArgument(url) + "\"";
                    p.StartInfo.UseShellExecute = false;
                    p.StartInfo.RedirectStandardOutput = true;
                    p.StartInfo.RedirectStandardError = true;
                    p.StartInfo.CreateNoWindow = true;
                    p.OutputDataReceived += new DataReceivedEventHandler(OutputHandler);
                    p.ErrorDataReceived += new DataReceivedEventHandler(OutputHandler);
                    p.Start();
                    // Both streams are drained asynchronously so that curl can't stall on a full
                    // pipe before WaitForExit returns.
                    p.BeginOutputReadLine();
                    p.BeginErrorReadLine();
                    p.WaitForExit();
                    p.Close();

                }
                catch (Exception ex)
                {
                    // Reached only when Process throws, e.g. when curl is not on PATH; curl's exit
                    // code does not affect the result.
                    return new InfoRet(ClassName, "AskServer", "curl: " + ex.Message, false);
                }
            }

            return new InfoRet();
        }

        /// <summary>
        /// Quotes a value for a Windows command line inside double quotes. Backslashes before a
        /// quote are doubled and the quote becomes \", and trailing backslashes are doubled. For
        /// example, C:\dir\ becomes C:\dir\\, a\"b becomes a\\\"b, and null becomes an empty
        /// string.
        /// </summary>
        private static string EscapeArgument(string value)
        {
            if (string.IsNullOrEmpty(value)) return value ?? "";
            string escaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            return Regex.Replace(escaped, @"(\\+)$", @"$1$1");
        }

        private static void OutputHandler(object sendingProcess, DataReceivedEventArgs outLine)
        {
            
        }

        public bool CanScanString()
        {
            return false;
        }

        public bool CanScanFile()
        {
            return true;
        }

    }
}
