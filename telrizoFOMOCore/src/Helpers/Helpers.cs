/*
 * Builds a short-lived shared secret from the current UTC time cut into two-minute windows, and
 * checks a given secret against the current and the previous window.
 */
using Shark.Utilities;
using System;
using System.Linq;

namespace telrizo.FOMO.Core.Helpers
{
    public class Helpers
    {
        public static int MinuteGrouper(decimal minute)
        {
            return (int)Math.Floor(minute / 2);
        }
        public static string Create_OAuthSecret(int windowsBack = 0)
        {
            var tm = DateTime.UtcNow.AddMinutes(-2 * windowsBack);
            return Cryptor.ToBase64(string.Join("-", tm.Year, tm.Month, tm.Day, tm.Hour, MinuteGrouper(tm.Minute)));
        }
        public static bool Check_OAuthSecret(string secret)
        {
            // Accepting the previous window keeps a secret made just before a window boundary
            // valid.
            return secret == Create_OAuthSecret() || secret == Create_OAuthSecret(1);
        }
    }
}
