/*
 * Reports a fixed edition flag: isGovVersion always returns false.
 */
using System;

namespace MultiAntivirusSingleUse
{
    class Edition
    {
        public static Boolean isGovVersion()
        {
            return false;
        }
    }
}
