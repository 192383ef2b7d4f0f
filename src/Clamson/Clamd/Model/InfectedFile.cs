/*
 * Pairs a file name with the virus name reported for it; only the constructor sets either value.
 */
namespace Clamson.Clamd.Model
{
    public class InfectedFile
    {
        public string FileName { get; private set; }
        public string VirusName { get; private set; }

        public InfectedFile(string file, string virus)
        {
            FileName = file;
            VirusName = virus;
        }
    }
}
