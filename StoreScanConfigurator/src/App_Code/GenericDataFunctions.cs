/*
 * Static helpers that turn loosely typed input (objects, strings, price text, time-of-day strings
 * and device identifiers) into typed values or reformatted strings, mostly by returning a fixed
 * fallback instead of throwing when parsing fails. The class has no fields, so the methods share
 * no state and can be called in any order. SplitPrice calls RemoveCurrencySymbol and
 * AddColonsToMacAddr calls RemoveColonsFromMacAddr. Other helpers read an image file into an
 * inline tag, draw cryptographic random bytes, or measure time until a clock time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Security.Cryptography;
using System.Windows;

namespace StoreScanConfigurator.App_Code {
    public static class GenericDataFunctions {

        /// <summary>
        /// Parses the object's text with the current culture and returns default(DateTime),
        /// 0001-01-01 00:00, when it is not a date; a null argument throws at ToString instead of
        /// falling back.
        /// </summary>
        public static DateTime ConvertObjectToDate(object objDate) {
            DateTime dtDate;
            if (!DateTime.TryParse(objDate.ToString(), out dtDate)) {
                dtDate = new DateTime();
            }

            return dtDate;
        }

        /// <summary>
        /// Same fallback as the object overload, but a null string simply fails TryParse and yields
        /// default(DateTime).
        /// </summary>
        public static DateTime ConvertStringToDate(string strDate) {
            DateTime dtDate;
            if (!DateTime.TryParse(strDate, out dtDate)) {
                dtDate = new DateTime();
            }

            return dtDate;
        }

        /// <summary>
        /// Matching is exact and case-sensitive on English names, so "sunday", "Sun" or null leave
        /// the out-of-range value (DayOfWeek)(-1), which callers must test for.
        /// </summary>
        public static DayOfWeek ConvertStringToDayOfWeek(string dayOfWeekString) {
            DayOfWeek convertedDayOfWeek = (DayOfWeek)(-1);
            switch(dayOfWeekString) {
                case "Sunday":
                    convertedDayOfWeek = DayOfWeek.Sunday;
                    break;
                case "Monday":
                    convertedDayOfWeek = DayOfWeek.Monday;
                    break;
                case "Tuesday":
                    convertedDayOfWeek = DayOfWeek.Tuesday;
                    break;
                case "Wednesday":
                    convertedDayOfWeek = DayOfWeek.Wednesday;
                    break;
                case "Thursday":
                    convertedDayOfWeek = DayOfWeek.Thursday;
                    break;
                case "Friday":
                    convertedDayOfWeek = DayOfWeek.Friday;
                    break;
                case "Saturday":
                    convertedDayOfWeek = DayOfWeek.Saturday;
                    break;
            }
            return convertedDayOfWeek;
        }
        /// <summary>
        /// Returns null for null or empty input, a one-item list holding the whole input when the
        /// delimiter is empty or absent, and otherwise every piece, empty ones included: "a,,b"
        /// split on "," gives ["a", "", "b"].
        /// </summary>
        public static List<string> ConvertStringToList(string nonList, string delimiter) {
            List<string> newList = null;
            string[] stringArray = null;

            if (!string.IsNullOrEmpty(nonList)) {
                newList = new List<string>();
                // If there is no direct match for the delimiter... 
                if (string.IsNullOrEmpty(delimiter) || nonList.IndexOf(delimiter) == -1) {
                    newList.Add(nonList);
                }
                else {
                    if (delimiter.Length > 1) {
                        stringArray = nonList.Split(new string[] { delimiter }, StringSplitOptions.None);
                    }
                    else {
                        // A one-character delimiter splits on that char; longer delimiters need
                        // the string[] overload above.
                        stringArray = nonList.Split(delimiter.ToCharArray()[0]);
                    }
                    newList = stringArray.ToList();
                }
            }

            return newList;
        }

        /// <summary>
        /// Same as the overload above but passes splitOptions through, e.g. RemoveEmptyEntries
        /// turns "a,,b" into ["a", "b"]; the single-item path ignores the options.
        /// </summary>
        public static List<string> ConvertStringToList(string nonList, string delimiter, StringSplitOptions splitOptions) {
            List<string> newList = null;
            string[] stringArray = null;

            if (!string.IsNullOrEmpty(nonList)) {
                newList = new List<string>();
                // If there is no direct match for the delimiter... 
                if (string.IsNullOrEmpty(delimiter) || nonList.IndexOf(delimiter) == -1) {
                    newList.Add(nonList);
                }
                else {
                    if (delimiter.Length > 1) {
                        stringArray = nonList.Split(new string[] { delimiter }, splitOptions);
                    }
                    else {
                        stringArray = nonList.Split(new char[] { delimiter.ToCharArray()[0] }, splitOptions);
                    }
                    newList = stringArray.ToList();
                }
            }

            return newList;
        }

        /// <summary>
        /// Joins with the delimiter between items only, so ["a", "b"] with ";" gives "a;b"; a null
        /// or empty list returns null because the loop never assigns, and += treats null pieces as
        /// empty.
        /// </summary>
        public static string ConvertListToString(List<string> list, string delimiter) {
            string stringList = null;
            if (list != null) {
                for (int i = 0, n = list.Count; i < n; i++) {
                    if (i > 0) {
                        stringList += delimiter;
                    }
                    stringList += list[i];
                }
            }
            return stringList;
        }

        /// <summary>
        /// Returns -1 on failure, so a real input of "-1" cannot be told apart from bad input; use
        /// the fallback overload when -1 is valid.
        /// </summary>
        public static int ConvertStringToInt32(string value) {
            int intValue = 0;
            if (!int.TryParse(value, out intValue)) {
                intValue = -1;
            }
            return intValue;
        }

        public static int ConvertStringToInt32(string value, int fallbackValue) {
            int intValue = 0;
            if (!int.TryParse(value, out intValue)) {
                intValue = fallbackValue;
            }
            return intValue;
        }

        /// <summary>
        /// A null argument throws at ToString rather than returning -1.
        /// </summary>
        public static int ConvertObjectToInt32(object obj) {
            int intValue = 0;
            if (!int.TryParse(obj.ToString(), out intValue)) {
                intValue = -1;
            }

            return intValue;
        }

        public static int ConvertObjectToInt32(object obj, int fallbackValue) {
            int intValue = 0;
            if (!int.TryParse(obj.ToString(), out intValue)) {
                intValue = fallbackValue;
            }

            return intValue;
        }

        /// <summary>
        /// bool.TryParse accepts only "true" or "false" in any letter case, with surrounding
        /// whitespace allowed; "1" or "yes" return the fallback.
        /// </summary>
        public static bool ConvertStringToBool(string value, bool fallback) {
            bool boolValue = false;
            if (!bool.TryParse(value, out boolValue)) {
                boolValue = fallback;
            }

            return boolValue;
        }

        /// <summary>
        /// Unparsable input, including null, gives 0, and parsing follows the current culture's
        /// decimal separator.
        /// </summary>
        public static double ConvertStringToDouble(string value) {
            double doubleValue = 0;
            if (!double.TryParse(value, out doubleValue)) {
                doubleValue = 0;
            }

            return doubleValue;
        }

        public static float ConvertStringToFloat(string value) {
            float floatValue = 0;
            if (!float.TryParse(value, out floatValue)) {
                floatValue = 0;
            }

            return floatValue;
        }

        /// <summary>
        /// Every int converts to double exactly.
        /// </summary>
        public static double ConvertIntToDouble(int value) {
            double doubleValue = 0;
            try {
                doubleValue = value;
            }
            catch {
                doubleValue = 0;
            }

            return doubleValue;
        }
        /// <summary>
        /// Returns null for null or empty input; "abc" gives "c".
        /// </summary>
        public static string GetLastChar(string value) {
            string lastchar = null;
            if (!string.IsNullOrEmpty(value)) {
                int len = value.Length;
                lastchar = value[len - 1].ToString();
            }
            return lastchar;
        }

        /// <summary>
        /// Each character takes 4 fresh random bytes read as a uint, reduced modulo the set length:
        /// with charSet "ABC" a draw of 10 gives 10 % 3 = 1, so 'B'. An empty charSet throws on the
        /// modulo; length 0 returns "".
        /// </summary>
        public static string GetRandomString(int length, string charSet) {
            char[] charsetArray = new char[length];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create()) {
                byte[] buffer = new byte[4];
                for (int i = 0; i < charsetArray.Length; i++) {
                    random.GetBytes(buffer);
                    charsetArray[i] = charSet[(int)(BitConverter.ToUInt32(buffer, 0) % (uint)charSet.Length)];
                }
            }

            return new string(charsetArray);
        }

        /// <summary>
        /// Embeds the whole file as base64 in an img tag whose MIME subtype is the extension
        /// without its dot, so "logo.png" gives "data:image/png;base64,...". Height or width of 0
        /// or less, and a null or empty style, leave that attribute out; a missing file throws from
        /// File.ReadAllBytes.
        /// </summary>
        public static string GetDataURL(string imgFile, int height, int width, string style) {
            string endOfTag;
            string imgString;
            string imgHeight;
            string imgWidth;
            if (!string.IsNullOrEmpty(style)) {
                endOfTag = " style=\"" + style + "\" />";
            }
            else {
                endOfTag = " />";
            }

            if (height <= 0) {
                imgHeight = "";
            }
            else {
                imgHeight = " height=\"" + height.ToString() + "\"";
            }
            if (width <= 0) {
                imgWidth = "";
            }
            else {
                imgWidth = " width=\"" + width.ToString() + "\"";
            }
            imgString = "<img src=\"data:image/" + Path.GetExtension(imgFile).Replace(".", "") + ";base64," + Convert.ToBase64String(File.ReadAllBytes(imgFile)) + "\"" + imgHeight + imgWidth + endOfTag;
            return imgString;
        }

        /// <summary>
        /// Reads the text as a 16-bit hex number, so "41" gives 'A'; non-hex text or a value above
        /// FFFF throws.
        /// </summary>
        public static char HexToChar(string hex) {
            return (char)ushort.Parse(hex, System.Globalization.NumberStyles.HexNumber);
        }

        /// <summary>
        /// Returns the time left until the next occurrence of the given clock time, or zero when
        /// the text is not a TimeSpan. Example: at 22:00, "06:30" gives -15:30 for today, which is
        /// negative, so tomorrow's 06:30 is used and 8:30 returned.
        /// </summary>
        public static TimeSpan GetTimeDifferenceFromNow(string targetTime, bool targetNextDay) {
            TimeSpan parsedTimeSpan;
            DateTime startDate;
            DateTime endDate;
            TimeSpan difference = new TimeSpan();
            try {
                if (!TimeSpan.TryParse(targetTime, out parsedTimeSpan)) {
                    return new TimeSpan(0);
                }
            }
            catch (Exception) {
                return new TimeSpan(0);
            }

            // Both ends are built on today's midnight so the subtraction compares clock times on
            // one calendar day.
            startDate = DateTime.Today.AddTicks(DateTime.Now.TimeOfDay.Ticks);
            endDate = DateTime.Today.AddTicks(parsedTimeSpan.Ticks);

            // A brand new date, representing tomorrow with the target time
            DateTime targetNextDayDate = DateTime.Today.AddDays(1);
            targetNextDayDate = targetNextDayDate.AddTicks(parsedTimeSpan.Ticks);
            difference = endDate.Subtract(startDate);
            // A target equal to now gives zero, not a negative span, so it stays today.
            // targetNextDay forces tomorrow even for a later time: at 10:00, "12:00" with true
            // gives 26:00. The non-short-circuit | evaluates both operands, which changes nothing
            // here.
            if (difference < new TimeSpan(0) | targetNextDay) {
                difference = targetNextDayDate.Subtract(startDate);
            }
            return difference;
        }

        /// <summary>
        /// True only for two non-null arrays of equal length with equal bytes at every index; two
        /// empty arrays match, while any null gives false.
        /// </summary>
        public static bool BytesEqual(byte[] file1, byte[] file2) {
            if ((file1 != null && file2 != null) && file1.Length == file2.Length) {
                for (int i = 0; i < file1.Length; i++) {
                    if (file1[i] != file2[i]) {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the text after the last forward slash: "dir/a.txt" gives "a.txt". No slash, or a
        /// slash only at index 0 as in "/a.txt", returns null; backslashes are not separators and a
        /// null path throws.
        /// </summary>
        public static string GetFileNameFromPath(string filePath) {
            string fileName = null;
            int lastSlash = filePath.LastIndexOf("/");
            if (lastSlash > 0) {
                fileName = filePath.Substring(lastSlash + 1);
            }
            return fileName;
        }

        /// <summary>
        /// Removes at most one leading and one trailing double quote: "\"abc\"" becomes "abc", and
        /// a lone quote becomes "". Null or empty input returns null.
        /// </summary>
        public static string TrimQuotesFromString(string original) {
            string trimmed = null;
            try {
                if (!string.IsNullOrEmpty(original)) {
                    trimmed = original;
                    if (trimmed.StartsWith("\"")) {
                        trimmed = trimmed.Remove(0, 1);
                    }
                    if (trimmed.EndsWith("\"")) {
                        trimmed = trimmed.Remove(trimmed.Length - 1);
                    }
                }
            }
            catch {
                trimmed = null;
            }
            return trimmed;
        }

        /// <summary>
        /// Matches the literal escape text backslash-r and backslash-n, not real control
        /// characters. The pair is replaced first so "a\\r\\nb" becomes "a b" with one space rather
        /// than two.
        /// </summary>
        public static string ReplaceCrnl(string originalString) {
            string replacedString = originalString;
            if (!string.IsNullOrEmpty(originalString)) {
                if (replacedString.IndexOf("\\r\\n") != -1) {
                    replacedString = replacedString.Replace("\\r\\n", " ");
                }
                if (replacedString.IndexOf("\\r") != -1) {
                    replacedString = replacedString.Replace("\\r", " ");
                }
                if (replacedString.IndexOf("\\n") != -1) {
                    replacedString = replacedString.Replace("\\n", " ");
                }
            }
            return replacedString;
        }

        /// <summary>
        /// Drops leading characters until the first digit, '.' (46) or ',' (44): "$12.50" gives
        /// "12.50" and "USD 3,99" gives "3,99". The loop walks the original string while removing
        /// one character from the copy for each skipped one; an input with no such character ends
        /// as "".
        /// </summary>
        public static string RemoveCurrencySymbol(string priceString) {
            string trimmedString = priceString;
            if (!string.IsNullOrEmpty(priceString)) {
                foreach (char c in priceString) {
                    if (char.IsNumber(c) || (c == 46) || (c == 44)) {
                        // found our first numeric or delimeter!
                        break;
                    }
                    else {
                        // Remove the first char and loop again. 
                        trimmedString = trimmedString.Remove(0, 1);
                    }
                }
            }
            return trimmedString;
        }

        /// <summary>
        /// Returns [whole part, fractional part, separator], preferring the last '.' over any ','.
        /// "$1,234.50" gives ["1,234", "50", "."], "€3,99" gives ["3", "99", ","], "5." gives ["5",
        /// "00", "."] and "7" gives ["7", "00", "."]. Null or empty input returns null.
        /// </summary>
        public static string[] SplitPrice(string priceString) {
            string[] splitPriceArray = new string[3];
            string trimmedPriceString = null;
            if (!string.IsNullOrEmpty(priceString)) {
                int delimIndex = 0;
                trimmedPriceString = RemoveCurrencySymbol(priceString);
                if (trimmedPriceString.LastIndexOf('.') != -1) {
                    delimIndex = trimmedPriceString.LastIndexOf('.');
                    if (delimIndex == (trimmedPriceString.Length - 1)) {
                        // No cents value
                        splitPriceArray[0] = trimmedPriceString.Substring(0, delimIndex);
                        splitPriceArray[1] = "00";
                    }
                    else {
                        splitPriceArray[0] = trimmedPriceString.Substring(0, delimIndex);
                        splitPriceArray[1] = trimmedPriceString.Substring(delimIndex + 1);
                    }
                    splitPriceArray[2] = ".";

                }
                else if (trimmedPriceString.LastIndexOf(',') != -1) {
                    delimIndex = trimmedPriceString.LastIndexOf(',');
                    if (delimIndex == (trimmedPriceString.Length - 1)) {
                        // No cents value
                        splitPriceArray[0] = trimmedPriceString.Substring(0, delimIndex);
                        splitPriceArray[1] = "00";
                    }
                    else {
                        splitPriceArray[0] = trimmedPriceString.Substring(0, delimIndex);
                        splitPriceArray[1] = trimmedPriceString.Substring(delimIndex + 1);
                    }
                    splitPriceArray[2] = ",";
                }
                else {
                    // No cents or currency values.
                    splitPriceArray[0] = trimmedPriceString;
                    splitPriceArray[1] = "00";
                    splitPriceArray[2] = ".";
                }

            }
            else {
                splitPriceArray = null;
            }
            return splitPriceArray;
        }

        /// <summary>
        /// Right-pads with '0' to 12 characters, so "ABC123" becomes "ABC123000000"; longer input
        /// is kept unchanged, and null or empty returns null.
        /// </summary>
        public static string PadSerialNumForLicensing(string serialno) {
            string paddedSerial = null;
            if (!string.IsNullOrEmpty(serialno)) {
                int serialLength = serialno.Length;
                int paddingLength = 12 - serialLength;

                if (paddingLength > 0) {
                    for (int i = 0; i < paddingLength; i++) {
                        serialno += "0";
                    }
                }
                paddedSerial = serialno;
            }

            return paddedSerial;
        }

        /// <summary>
        /// Drops every ':' and '-', so "aa-bb:cc" gives "aabbcc". Null or empty input returns null,
        /// and so does input made only of separators, because nothing is ever appended to the null
        /// result.
        /// </summary>
        public static string RemoveColonsFromMacAddr(string strChars) {
            string macAddr = null;
            if (!string.IsNullOrEmpty(strChars)) {
                char[] targetChars = strChars.ToCharArray();
                if (strChars.Length > 0) {
                    foreach (char character in targetChars) {
                        if (character != ':' && character != '-') {
                            macAddr += character.ToString();
                        }
                    }
                }
                else {
                    macAddr = null;
                }
            }
            return macAddr;
        }

        /// <summary>
        /// Builds a pair-grouped address, e.g. "a1b2c3d4e5f6" gives "a1:b2:c3:d4:e5:f6". Any colons
        /// or dashes are stripped first, so the character loop only ever sees digits.
        /// </summary>
        public static string AddColonsToMacAddr(string strChars) {
            // A null argument throws here. Input made only of separators becomes null after
            // stripping and then throws at ToArray.
            if (strChars.IndexOf(':') != -1 || strChars.IndexOf('-') != -1) {
                strChars = RemoveColonsFromMacAddr(strChars);
            }

            string macAddr = null;
            char[] targetChars = strChars.ToArray();
            string tempChars = null;

            if (strChars.Length > 0) {
                int counter = 0;
                foreach (char character in targetChars) {
                    if (character != ':') {
                        counter++;
                    }
                    else {
                        macAddr += character.ToString();
                    }
                    // Every second character closes a pair: for "a1b2", 'a' waits in tempChars,
                    // '1' appends "a1:", then "b2:" follows, giving "a1:b2:". With odd length the
                    // last character stays in tempChars and is dropped, so "a1b" gives "a1".
                    if (counter == 2) {
                        macAddr += tempChars + character + ":";
                        counter = 0;
                        tempChars = null;
                    }
                    else {
                        tempChars += character.ToString();
                    }
                }
                // Removes the colon after the final pair. A one-character input never appends
                // anything, so macAddr is still null here and this line throws; empty input goes
                // to the else branch and returns null.
                if (macAddr[macAddr.Length - 1] == ':') {
                    macAddr = macAddr.Remove(macAddr.Length - 1);
                }
            }
            else {
                macAddr = null;
            }

            return macAddr;
        }
    }
}
