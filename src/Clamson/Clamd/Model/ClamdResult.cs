/*
 * Holds a scan outcome: the list of infected files and a flag that the constructor sets once, true
 * only when that list is non-null and non-empty.
 */
using System.Collections.Generic;

namespace Clamson.Clamd.Model
{
    /// <summary>
    /// Represents the result of a scan
    /// </summary>
    public class ClamdResult
    {
        public bool HasVirus { get; private set; }

        public List<InfectedFile> InfectedFiles { get; set; }

        public ClamdResult(List<InfectedFile> infectedFiles)
        {
            InfectedFiles = infectedFiles;

            if (infectedFiles != null && infectedFiles.Count > 0)
                HasVirus = true;
            else
                HasVirus = false;
        }
    }
}
