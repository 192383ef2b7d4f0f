/*
 * Keeps the precognitive settings in static fields, so every instance sees the same server IP.
 * IpServerSet changes the address AskServer uses on its next call, and an empty IP selects
 * AskServer's fixed default address.
 */
using Pelmevel.Base;

namespace OpenAVServiceMode.Precognitive
{
    class PrecognitiveConf
    {


        public string GetIpServer()
        {
            return ipServer;
        }

        public InfoRet IpServerSet(string ip)
        {
            ipServer = ip;
            return new InfoRet();
        }

        private static bool cisenabled = false;
        private static string ipServer = "";

        public bool EnableGet()
        {
            return false;
        }

        public InfoRet EnableSet(bool f)
        {
            cisenabled = f;
            return new InfoRet();
        }
    }
}
