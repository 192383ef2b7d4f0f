/*
 * Record of one detected process: its id, name and executable path. It has a copy constructor used
 * by ArrayMiner, and toString gives the three fields tab-separated with the pid first, e.g. 1234,
 * tab, name, tab, path.
 */
using System.Linq;
using System.Text;

namespace OpenAVServiceMode.EnginePelmevel
{
    internal class MinerInfo
    {
        public string path, appname;
        public int pid;

        public MinerInfo()
        {
            path = "";
            appname = "";
            pid = 0;
        }

        public MinerInfo(MinerInfo ext)
        {
            this.path = ext.path;
            this.appname = ext.appname;
            this.pid = ext.pid;
        }

        public string toString()
        {
            StringBuilder build = new StringBuilder();
            build.Append(pid);
            build.Append("\t");
            build.Append(appname);
            build.Append("\t");
            build.Append(path);
            return build.ToString();
        }

    }


}
