/*
 * Swaps characters through a fixed two-way substitution table built once in the static
 * constructor. Every pair is added in both directions, so jumbling a jumbled string returns the
 * original. Characters outside the table pass through unchanged, and null input returns null.
 */
using System.Collections.Generic;
using System.Text;

namespace ZaltaVel.OSA.App.Helpers
{
    public static class StringPasswordJumbler
    {
        static StringPasswordJumbler()
        {
            string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqr";
            string jumble = "stuvwxyz1234567890!@#$%^&*()_+-={}[]|;:<>,.?";
            Lookup = new Dictionary<char, char>();
            // The second string must be at least as long as the first, and no character may repeat
            // across them; otherwise indexing or Add throws and the type cannot initialize.
            for (int i = 0; i < chars.Length; i++)
            {
                Lookup.Add(chars[i], jumble[i]);
                Lookup.Add(jumble[i], chars[i]);
            }
        }

        private static Dictionary <char, char> Lookup;

        public static string? Jumble(this string source)
        {
            if (source == null) return null;
            StringBuilder ret = new ();

            foreach (char c in source)
            {
                if (Lookup.ContainsKey(c)) ret.Append(Lookup[c]);
                else ret.Append(c);
            }

            return ret.ToString();
        }

        /// <summary>
        /// Same mapping as Jumble, callable without extension syntax.
        /// </summary>
        public static string? JumbleString(string source)
        {
            if (source == null) return null;
            StringBuilder ret = new();

            foreach (char c in source)
            {
                if (Lookup.ContainsKey(c)) ret.Append(Lookup[c]);
                else ret.Append(c);
            }

            return ret.ToString();
        }
    }
}
