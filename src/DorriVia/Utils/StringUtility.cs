/*
 * Removes leading and trailing space characters from a StringBuilder. Only ' ' counts as
 * whitespace, so tabs and newlines stay.
 */
using System.Text;

namespace DorriVia.Utils
{
    public static class StringUtility
    {
        public static StringBuilder Trim(StringBuilder str)
        {
            // For example, "  ab " has its first non-space at index 2, so two characters are
            // removed, leaving "ab ". The last non-space is then at 1, which is below Length - 1 =
            // 2, so one trailing character is removed.
            int firstNonWhitespaceIndex = GetFirstNonWhitespaceIndex(str);
            if (firstNonWhitespaceIndex > 0)
            {
                str = str.Remove(0, firstNonWhitespaceIndex);
            }

            int lastNonWhitespaceIndex = GetLastNonWhitespaceIndex(str);
            if (lastNonWhitespaceIndex < str.Length - 1)
            {
                int targetLength = str.Length - (lastNonWhitespaceIndex + 1);
                str = str.Remove(lastNonWhitespaceIndex + 1, targetLength);
            }

            return str;
        }

        /// <summary>
        /// Returns Length - 1 when nothing is found. For an empty builder that is -1, so Trim
        /// removes nothing more.
        /// </summary>
        private static int GetLastNonWhitespaceIndex(StringBuilder str)
        {
            int index = str.Length - 1;

            for (int i = str.Length - 1; i >= 0; i--)
            {
                if (!str[i].Equals(' '))
                {
                    index = i;
                    break;
                }
            }

            return index;
        }

        private static int GetFirstNonWhitespaceIndex(StringBuilder str)
        {
            // An all-space string gives its length, so Trim removes all of it.
            int index = str.Length;

            for (int i = 0; i < str.Length; i++)
            {
                if (!str[i].Equals(' '))
                {
                    index = i;
                    break;
                }
            }

            return index;
        }

    }
}
