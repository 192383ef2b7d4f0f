using Pelmevel.Base;

namespace OpenAVServiceMode.Precognitive
{
    class PrecognitiveConf
    {


        public string GetIpServer()
        {
            return iperver;
        }

        public InfoRet IpServerSet(string ip)
        {
            iperver = ip;
            return new InfoRet();
        }

        private static bool cisenabled = false;
        private static string iperver = "";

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
