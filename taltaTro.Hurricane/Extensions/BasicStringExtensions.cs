/*
 * Extension helpers for strings: bytes and Base64 through the platform's default encoding,
 * culture-dependent number and date parsing, joining arrays, and cutting text out between markers
 * or from the right end. ExtractFromRight is built on Left and Right, which return an empty string
 * instead of throwing when asked for more characters than exist.
 */
using System;
using System.Text;

namespace taltaTro.Hurricane.Extensions
{
    public static class BasicStringExtensions
    {
        /// <summary>
        /// The bytes depend on Encoding.Default, so the same string can give different bytes on
        /// different platforms, and ToBase64 inherits this.
        /// </summary>
        public static byte[] ToByteArray(this string data)
        {
            return Encoding.Default.GetBytes(data);
        }

        /// <summary>
        /// Skips null and empty entries and puts the separator after every kept entry, including
        /// the last, so {"a","","b"} with "," gives "a,b,"; an empty array gives an empty string.
        /// </summary>
        public static string ToStringList(this string[] thisString, string separator)
        {
            var returnString = string.Empty;
            foreach (var s in thisString)
            {
                if (string.IsNullOrEmpty(s)) continue;

                returnString += s + separator;
            }
            return returnString;
        }

        public static string ToBase64(this string data)
        {
            return Convert.ToBase64String(data.ToByteArray());
        }

        /// <summary>
        /// These Parse-based converters throw on null, malformed or out-of-range input and read the
        /// current culture's formats.
        /// </summary>
        public static Int32 ToInt32(this string data)
        {
            return Int32.Parse(data);
        }

        public static Int64 ToInt64(this string data)
        {
            return Int64.Parse(data);
        }

        public static Int16 ToInt16(this string data)
        {
            return Int16.Parse(data);
        }

        public static Int32 ToInt(this string data)
        {
            return Int32.Parse(data);
        }

        public static Single ToSingle(this string data)
        {
            return Single.Parse(data);
        }

        public static float ToFloat(this string data)
        {
            return float.Parse(data);
        }

        public static double ToDouble(this string data)
        {
            return double.Parse(data);
        }

        public static TimeSpan ToTimeSpan(this string data)
        {
            return TimeSpan.Parse(data);
        }

        public static DateTime ToDateTime(this string data)
        {
            return DateTime.Parse(data);
        }

        public static string Extract(this string thisString, string firstEncounterMatch, string secondEncounterMatch)
        {
            return thisString.Extract(firstEncounterMatch, secondEncounterMatch, 0);
        }

        /// <summary>
        /// Returns the text between the first begin marker at or after position count and the next
        /// end marker after it; for "&lt;a&gt;xyz&lt;/a&gt;" with "&lt;a&gt;" and "&lt;/a&gt;",
        /// begin is 0 and end is 6, so the 3 characters from index 3 give "xyz".
        /// </summary>
        public static string Extract(this string thisString, string firstEncounterMatch, string secondEncounterMatch, int count)
        {
            if (string.IsNullOrEmpty(thisString))
            {
                return string.Empty;
            }

            var dataLength = thisString.Length;
            var beginDataTag = firstEncounterMatch;
            var endDataTag = secondEncounterMatch;
            var beginTagLength = beginDataTag.Length;
            var endTagLength = endDataTag.Length;

            var beginDataIndex = thisString.IndexOf(beginDataTag, count);
            var endDataIndex = thisString.IndexOf(endDataTag, beginDataIndex + beginTagLength);

            // An empty end marker means everything up to the end of the string is taken.
            if (endTagLength == 0)
            {
                endDataIndex = dataLength;
            }

            // A missing begin or end marker, or nothing between the two markers, yields an empty
            // string instead of an exception.
            if (beginDataIndex < 0 || dataLength < endDataIndex - (beginDataIndex + beginTagLength) || endDataIndex - (beginDataIndex + beginTagLength) < 1)
            {
                return string.Empty;
            }

            return thisString.Substring(beginDataIndex + beginTagLength, endDataIndex - (beginDataIndex + beginTagLength));
        }

        /// <summary>
        /// Slides a window the marker's length leftward from the end, so the last occurrence wins
        /// and the text after it is returned; "a/b/c" with "/" gives "c". No match gives an empty
        /// string.
        /// </summary>
        public static string ExtractFromRight(this string data, string firstEncounterMatch)
        {
            var length = firstEncounterMatch.Length;

            if (length > data.Length)
            {
                return string.Empty;
            }

            for (var i = 0; i < data.Length; i++)
            {
                if (data.Right(length + i).Left(length) == firstEncounterMatch)
                {
                    return data.Right(i);
                }
            }

            return string.Empty;
        }

        public static string Left(this string data, int index)
        {
            return index > data.Length ? string.Empty : data.Substring(0, index);
        }

        public static string Right(this string data, int index)
        {
            return index > data.Length ? string.Empty : data.Substring(data.Length - index, index);
        }

    }
}
