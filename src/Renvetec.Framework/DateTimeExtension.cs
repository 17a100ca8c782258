/*
 * Converts a DateTime to fractional seconds since the Unix epoch and treats Unspecified kinds as
 * local time.
 */
using System;

namespace Renvetec.Framework
{
    public static class DateTimeExtension
    {
        public static double GetUnixEpoch(this DateTime dateTime)
        {
            var unixEpoch = dateTime.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return unixEpoch.TotalSeconds;
        }
    }
}
