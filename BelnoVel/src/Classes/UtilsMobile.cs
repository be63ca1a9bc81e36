using System;
using System.Linq;

namespace BelnoVel.Classes
{
    /// <summary>
    /// Helpers shared by the screens and view models.
    /// </summary>
    public class UtilsMobile
    {
        private static readonly Random Rnd = new Random();

        /// <summary>
        /// The Portuguese tax number (NIF) check: nine digits, a valid first digit or prefix, and
        /// the last digit the mod 11 check digit of the first eight.
        /// </summary>
        public static bool ValidateNIF(string NIF)
        {
            if (string.IsNullOrWhiteSpace(NIF) || NIF.Length != 9 || !NIF.All(char.IsDigit))
            {
                return false;
            }
            if (!"1235689".Contains(NIF[0]) && !new[] { "45", "70", "71", "72", "74", "75", "77", "79" }.Contains(NIF.Substring(0, 2)))
            {
                return false;
            }
            int Sum = 0;
            for (int i = 0; i < 8; i++)
            {
                Sum += (NIF[i] - '0') * (9 - i);
            }
            int Check = 11 - (Sum % 11);
            if (Check >= 10)
            {
                Check = 0;
            }
            return Check == NIF[8] - '0';
        }

        /// <summary>
        /// A random text of letters and digits, used as the password of accounts made from a
        /// social sign-in.
        /// </summary>
        public static string RandomString(int Length)
        {
            const string Chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            return new string(Enumerable.Range(0, Length).Select(i => Chars[Rnd.Next(Chars.Length)]).ToArray());
        }
    }
}
