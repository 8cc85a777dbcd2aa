/*
 * Offers two string extensions. Jumble is a reversible character swap driven by a table built once
 * in the static constructor. Truncate shortens text to a maximum length with an optional ending.
 */
using System.Collections.Generic;
using System.Text;

namespace ZaltaVel.Setup
{
    



    public static class StringExtensionMethods
    {

        /// <summary>
        /// Swaps one character for the next if it matches a character on the next line.
        /// </summary>
        static Dictionary<char, char> Lookup;

        /// <summary>
        /// Pairs the characters at equal positions of the two equal-length strings in both
        /// directions. The strings share no character, so no Add collides and every mapping points
        /// back to its partner.
        /// </summary>
        static StringExtensionMethods()
        {
            string capitals = @"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqr";
            string lowers = @"stuvwxyz1234567890!@#$%^&*()_+-={}[]|;:<>,.?";

            Lookup = new Dictionary<char, char>();
            for (int i = 0; i < capitals.Length; i++)
            {
                Lookup.Add(capitals[i], lowers[i]);
                Lookup.Add(lowers[i], capitals[i]);
            }
        }

        /// <summary>
        /// Swaps each character found in Lookup and copies the rest, such as spaces, unchanged.
        /// Applying Jumble twice returns the original text.
        /// </summary>
        public static string Jumble(this string source)
        {
            StringBuilder results = new StringBuilder();
            foreach (char c in source)
            {
                if (Lookup.ContainsKey(c))
                {
                    results.Append(Lookup[c]);
                }
                else
                {
                    results.Append(c);
                }
            }
            return results.ToString();
        }


        /// <summary>
        /// Null or empty input gives an empty string. Otherwise the ellipsis counts toward len:
        /// "abcdef".Truncate(4, "..") keeps 2 characters and gives "ab..".
        /// </summary>
        public static string Truncate(this string input, int len, string ellipsis = "")
        {
            if (string.IsNullOrEmpty(input))
                return string.Empty;
            if (input.Length > len)
            {
                return string.IsNullOrEmpty(ellipsis) ? input.Substring(0, len) : input.Substring(0, len - ellipsis.Length) + ellipsis;
            }
            return input;
        }


    }


}
