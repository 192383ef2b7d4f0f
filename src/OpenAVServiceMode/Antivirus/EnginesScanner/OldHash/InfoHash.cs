/*
 * Holds one hash record parsed from a "hash:size:name" line split on colons; a size that does not
 * parse becomes 0, and a line with fewer than three fields leaves hash and name null and size 0.
 */
using Pelmevel.Base;

namespace OpenAVServiceMode.Antivirus.EnginesScanner.OldHash
{
  class InfoHash
  {
    public string hash;
    public int size;
    public string name;

    public InfoHash()
    {
      hash = "";
      size = 0;
      name = "";
    }
    public InfoHash(string fromLine)
    {
      ArrayString ar = new ArrayString(fromLine, ":");
      if (ar.Size() > 2)
      {
        hash = ar.Get(0);
        if (!int.TryParse(ar.Get(1), out size))
        {
          size = 0;
        }
        name = ar.Get(2);
      }
    }
  }
}
