// Stand-in for the host's common helpers (CommonManager.GetCallStackInfo).
using System.Diagnostics;

namespace Millennium.Common
{
    public static class CommonManager
    {
        /// <summary>The caller's call stack, one frame a line.</summary>
        public static string GetCallStackInfo()
        {
            return new StackTrace(1, true).ToString();
        }
    }
}
