/*
 * Declares a class with only an empty constructor and no other members.
 */
using Pelmevel.Base;
using Microsoft.Win32;
using System.Management;

namespace OpenAVServiceMode.Antivirus.EnginesScanner
{
  public class PelmevelRegistryScan
  {
    public PelmevelRegistryScan()
    {

    }

  }
}
