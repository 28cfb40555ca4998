// Stand-in for the host's id generator (getUid6).
using System;
using System.Threading;

namespace MilleBridge
{
    public static class MilleBridgeUtility
    {
        private static long last;

        /// <summary>A new numeric id, unique within the process and increasing: milliseconds since 2000, bumped on a clash.</summary>
        public static string getUid6()
        {
            long now = (DateTime.UtcNow.Ticks - new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks) / TimeSpan.TicksPerMillisecond;
            long previous, next;
            do
            {
                previous = Interlocked.Read(ref last);
                next = Math.Max(now, previous + 1);
            }
            while (Interlocked.CompareExchange(ref last, next, previous) != previous);
            return next.ToString();
        }
    }
}
