using System;
using System.Text;
using System.Text.RegularExpressions;

namespace StringExtensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Returns the value of a tag.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="searchTag"></param>
        /// <returns></returns>
        public static string GetTagValue(this string source, string searchTag)
        {
            string tagEnd;

            //Find the beginning of the tag; No error checking
            int start = -1;
            // IndexOf finds the first occurrence only, so a value or an earlier tag that contains
            // the search text will be matched first.
            if ((start = source.IndexOf(searchTag)) != -1)
            {
                tagEnd = "<" + searchTag + "END>"; //build the end tag
                // If the end tag is missing, end is -1, the length goes negative, and Substring
                // throws ArgumentOutOfRangeException rather than the ArgumentException below.
                int end = source.IndexOf(tagEnd); //find the end
                // The value is taken to start one character after the tag name, so the tag is
                // expected to be followed by one delimiter such as '>'. For "<A>5<AEND>" searched
                // as "A", start is 1, the value starts at 3, and its length is 6 - 1 - 1 - 1 = 3,
                // giving "5<A". Because the end tag is built with its own '<', searchTag is passed
                // without brackets.
                return source.Substring(start + searchTag.Length + 1, end - start - searchTag.Length - 1);
            }
            else
            {
                throw new ArgumentException(String.Format("GetTagValue exception: TAG {0} not found.", searchTag));
            }
        }

        /// <summary>
        /// Returns the value of a tag.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="searchTag"></param>
        /// <returns></returns>
        public static string GetCfgTagValue(this string source, string searchTag)
        {
            string tagEnd;

            //Find the beginning of the tag; No error checking
            int start = -1;
            if ((start = source.IndexOf(searchTag)) != -1)
            {
                // This differs from GetTagValue only in the end tag it searches for, and it reuses
                // the same exception message.
                tagEnd = "</" + searchTag + ">"; //build the end tag
                int end = source.IndexOf(tagEnd); //find the end
                // The end tag here is the XML-style closing tag, so this reads
                // "<Name>value</Name>" when searchTag is "Name" given without its leading '<'.
                return source.Substring(start + searchTag.Length + 1, end - start - searchTag.Length - 1);
            }
            else
            {
                throw new ArgumentException(String.Format("GetTagValue exception: TAG {0} not found.", searchTag));
            }
        }
        /// <summary>
        /// Returns the left <count> characters of a string.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public static string Left(this string s, int count)
        {
            // Substring throws if count is negative or greater than the length, so these helpers
            // never pad or truncate short input.
            return s.Substring(0, count);
        }

        /// <summary>
        /// Returns the right <count> characters of a string.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public static string Right(this string s, int count)
        {
            return s.Substring(s.Length - count, count);
        }

        /// <summary>
        /// Returns a substring starting at <index> and containing <count> characters.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="index"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public static string Mid(this string s, int index, int count)
        {
            return s.Substring(index, count);
        }

        /// <summary>
        /// Converts a string to an integer.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static int ToInteger(this string s)
        {
            int value = 0;
            // A null, empty, out-of-range or non-numeric string makes TryParse fail, and 0 is
            // returned, so a real 0 cannot be told apart from a failed parse.
            Int32.TryParse(s, out value);
            return value;
        }

        /// <summary>
        /// Returns true if a string is an integer.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static bool IsInteger(this string s)
        {
            // This accepts an optional leading minus and ASCII digits only, with no '+', spaces or
            // length limit, so "99999999999" passes here but ToInteger returns 0 for it.
            Regex r = new Regex("^-[0-9]+$|^[0-9]+$");
            return r.Match(s).Success;
        }
        /// <summary>
        /// Extension method for strings. For example ("-", 20) would return '--------------------'.
        /// </summary>
        /// <param name="chatToRepeat"></param>
        /// <param name="repeat"></param>
        /// <returns></returns>
        public static string Repeat(this char chatToRepeat, int repeat)
        {
            return new string(chatToRepeat, repeat);
        }
        /// <summary>
        /// Extension method for strings. For example ("-", 20) would return '--------------------'.
        /// </summary>
        /// <param name="stringToRepeat"></param>
        /// <param name="repeat"></param>
        /// <returns></returns>
        public static string Repeat(this string stringToRepeat, int repeat)
        {
            // The capacity is only a size hint, and a negative repeat makes this constructor throw
            // before the loop runs.
            StringBuilder builder = new StringBuilder(repeat * stringToRepeat.Length);
            for (int i = 0; i < repeat; i++)
            {
                builder.Append(stringToRepeat);
            }
            return builder.ToString();
        }
    }
}
