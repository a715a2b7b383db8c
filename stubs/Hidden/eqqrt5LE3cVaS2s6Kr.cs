// Stand-in for the obfuscator's hidden-string reader that the project lacks. The strings it
// would return are not decoded here: every call throws, and no feature goes through it.
using System;

namespace e5d1OZESgxkHKTAiuF
{
    internal static class eqqrt5LE3cVaS2s6Kr
    {
        internal static string e8Z2cyNK3(int index)
        {
            throw new NotSupportedException("hidden string " + index + " is not available");
        }
    }
}
