using System;
using System.Text.RegularExpressions;
using System.Globalization;

namespace BrimerelFisher.Xcalibur.HomePage.Controls
{
    public static class Validator
    {
        /// <summary>
        /// Culture values are read once when the class is first used; later changes to
        /// CurrentCulture are not seen here.
        /// </summary>
        private static readonly CultureInfo CurrentCultureInfo = CultureInfo.CurrentCulture;
        private static readonly NumberFormatInfo NumberFormat = CurrentCultureInfo.NumberFormat;
        private static readonly char Separator = Convert.ToChar("-", CurrentCultureInfo);
        /// <summary>
        /// Convert.ToChar requires a one-character string, so a list or decimal separator longer
        /// than one character makes the type initializer throw.
        /// </summary>
        private static readonly char ListSeparator = Convert.ToChar(CultureInfo.CurrentCulture.TextInfo.ListSeparator, CurrentCultureInfo);
        private static readonly char WildcardChar = Convert.ToChar("*", CurrentCultureInfo);
        private static readonly char DecimalSeparator = Convert.ToChar(NumberFormat.NumberDecimalSeparator, CurrentCultureInfo);
        private static readonly char ExponentChar = Convert.ToChar("e", CurrentCultureInfo);
        /// <summary>
        /// The culture's decimal separator is backslash-escaped so '.' is matched literally.
        /// Unfinished input such as ".", "1.", "2e" or "2e-" is accepted so a value stays typable
        /// one key at a time, and the exponent takes at most three digits. '*' stands for the
        /// maximum on either side, and the dash is optional so the first value can be typed before
        /// it.
        /// </summary>
        private static readonly string NegDoubleRangeExp = "\\A(?:([-+]?([0-9]*\\" + DecimalSeparator + "[0-9]*" + "|" + "[0-9]+" + "|" +
                                                                    "\\" + DecimalSeparator + "[0-9]+)(([eE][-+]?)?\\d{0,3})" +
                                                                "|[*])-?((([-+]?([0-9]*\\" + DecimalSeparator + "[0-9]*" + "|" + "[0-9]+" + "|" +
                                                                    "\\" + DecimalSeparator + "[0-9]+)(([eE][-+]?)?\\d{0,3}))" +
                                                                "?|[-+])|[*]))\\z";
        private static readonly string NegDoubleExp = "\\A(?:(([-+]?([0-9]*\\" + DecimalSeparator + "[0-9]*" + "|" + "[0-9]+" + "|" +
                                                                    "\\" + DecimalSeparator + "[0-9]+)(([eE][-+]?)?\\d{0,3})|[-+]))|[*])\\z";
        private static readonly string PosDoubleRangeExp = "\\A(?:(([0-9]*\\" + DecimalSeparator + "[0-9]*" + "|" + "[0-9]+" + "|" + "\\" +
                                                                    DecimalSeparator + "[0-9]+)(([eE][-+]?)?\\d{0,3})|[*])-?((([0-9]*\\" + DecimalSeparator + "[0-9]*" + "|" + "[0-9]+" + "|" +
                                                                    "\\" + DecimalSeparator + "[0-9]+)(([eE][-+]?)?\\d{0,3})|[*]))?)\\z";
        private static readonly string PosDoubleExp = "\\A(?:(([0-9]*\\" + DecimalSeparator + "[0-9]*" + "|" + "[0-9]+" + "|" + "\\" +
                                                                    DecimalSeparator + "[0-9]+)(([eE][-+]?)?\\d{0,3})|[*]))\\z";
        /// <summary>
        /// Evaluates each key to validate integer that user enters into the control
        /// returns true for valid key,false for invalid key
        /// </summary>
        public static bool ValidateKeyForInteger(char key, string text, int min, int max)
        {
            string exp = string.Empty;
            // Control keys such as backspace always pass. Apart from this test the key is not
            // used; the pattern is matched against text as passed in.
            if (char.IsControl(key))
            {
                return true;
            }
            // Only sign handling depends on the bounds: both signs when the range spans zero, only
            // '-' when min is negative and max is at most 0, none when min is non-negative. Other
            // combinations, such as min non-negative with max 0, leave exp empty and every
            // non-control key is rejected.
            if (min < 0 && max > 0)
            {
                exp = "^([-+]?\\d*)$";
            }
            else if (min < 0 && max <= 0)
            {
                exp = "^([-]?\\d*)$";
            }
            else if (min >= 0 && max > 0)
            {
                exp = "^(\\d*)$";
            }            
            return RegEval(exp, text);
        }
        /// <summary>
        /// evaluates expected pattern to validate integer range.
        /// returns true if expected pattern is validated,returns false in other cases
        /// </summary>
        public static bool ValidateKeyForIntegerRange(char key, string text, int min, int max, int maxItemLength, int maxNumberOfRanges, int selectionStart)
        {
            bool valid = false;
            string exp = string.Empty;
            const string negIntExp = "^([-+]?\\d*|[*])$";
            const string posIntExp = "^(\\d*|[*])$";
            // The second value may still be empty, so "5-" is accepted while typing.
            const string negIntRangeExp = "^([-+]?\\d*|[*])-(([-+]?\\d*)?|[*])$";
            const string posIntRangeExp = "^(\\d*|[*])-((\\d*)?|[*])$";
            
            if (char.IsControl(key))
            {
                return true;
            }
            // Null becomes empty so Contains, Split and Length below can be called.
            if (string.IsNullOrEmpty(text))
            {
                text = string.Empty;
            }
            // A list separator is accepted as the first one when more than one range is allowed
            // and text is not empty. Once separators exist, it is accepted while the item count is
            // at most maxNumberOfRanges. With no separator yet and the first test failing, it
            // falls through to the pattern test.
            if (key.Equals(ListSeparator))
            {
                if (maxNumberOfRanges > 1 && text.Length > 0)
                {
                    if (!text.Contains(ListSeparator.ToString()))
                    {
                        return true;
                    }
                }
                if (text.Contains(ListSeparator.ToString()))
                {
                    if (text.Split(ListSeparator).Length <= maxNumberOfRanges)
                    {
                        return true;
                    }
                    return false;
                }
            }
            // With maxNumberOfRanges below 1, valid stays false and every non-control key is
            // rejected.
            if (maxNumberOfRanges >= 1)
            {
                int actualPosition;
                string numberToTest;
                GetListSeparatedText(text, selectionStart, out numberToTest, out actualPosition);
                int index;
                string[] splittedString = GetNumbersToTest(numberToTest, out index);
                var regExForRange = string.Empty;
                var regEx = string.Empty;
                if (min < 0 && max > 0)
                {
                    regEx = negIntExp;
                    regExForRange = negIntRangeExp;
                }
                else if (min < 0 && max <= 0)
                {
                    regEx = "^([-]?\\d*|[*])$";
                    regExForRange = "^([-]?\\d*|[*])-(([-]?\\d*)?|[*])$";
                }
                else if (min >= 0 && max > 0)
                {
                    regEx = posIntExp;
                    regExForRange = posIntRangeExp;
                }
                // splittedString[1] is empty when the item has no range dash, so the later length
                // test only limits the value after the dash.
                if (actualPosition <= index && splittedString[0].Length <= maxItemLength)
                {
                    exp = GetRegEx(numberToTest, regEx, regExForRange);
                }
          
                if (actualPosition > index && (splittedString[1].Length <= maxItemLength))
                {
                    exp = GetRegEx(numberToTest, regEx, regExForRange);
                }

                if (key.Equals(WildcardChar)) //For '*'
                {
                    exp = GetRegEx(numberToTest, regEx, regExForRange);
                }
                valid = RegEval(exp, numberToTest);
            }
            return valid;
        }
        /// <summary>
        /// returns the list item at the selection position and the position within that item.
        /// </summary>
        private static void GetListSeparatedText(string text, int selectionStart, out string numberToTest, out int actualPosition)
        {
            // Maps the caret onto one list item. With ',' as list separator, "1-5,10-20" and
            // selectionStart 7 give numberToTest "10-20" and actualPosition 3, because the first
            // item plus its separator takes 4 characters. A caret past the end falls back to the
            // first item, with actualPosition equal to selectionStart.
            string[] items = SplitListItems(text);
            int actPos = 0;
            actualPosition = 0;
            numberToTest = string.Empty;
            bool isFind = false;
            if (items != null)
            {
                foreach (string s in items)
                {
                    actPos += s.Length;
                    if (selectionStart <= actPos)
                    {
                        numberToTest = s;
                        actPos -= s.Length;
                        actualPosition = selectionStart - actPos;
                        isFind = true;
                        break;
                    }
                    actPos++;
                }
            }
            if (!isFind)
            {
                if (items != null)
                {
                    numberToTest = items[0];
                }
                actualPosition = selectionStart;
            }
        }
        /// <summary>
        /// Splits one list item at its range dash. A '-' counts only when it is not the first
        /// character and follows a digit or '*', so a leading sign or an exponent sign stays part
        /// of the number. For example, "-5--3" gives "-5" and "-3" with actualPosition 2, while
        /// "1e-3" is not split and gives actualPosition 4, the item length. Without a dash the
        /// second part stays empty.
        /// </summary>
        private static string [] GetNumbersToTest(string text, out int actualPosition)
        {
            string[] numbers = new string[2];
            numbers[0] = string.Empty;
            numbers[1] = string.Empty;
            bool isfind = false;
            int j;
            for (j = 0; j < text.Length; j++)
			{
                if (j != 0 && text[j].Equals(Separator))
			    {
                    if (char.IsDigit(text[j - 1]) || text[j - 1].Equals(WildcardChar))
                    {
                        numbers[0] = text.Substring(0, j);
                        int index = j;
                        if (index + 1 != text.Length)
                        {
                            index++;
                            numbers[1] = text.Substring(index);
                        }
                        isfind = true;
                        break;
                    }
			    }
			}
            actualPosition = j;
            if (!isfind)
            {
                numbers[0] = text;
            }
            return numbers;
        }
        private static string[] SplitListItems(string text)
        {
            string[] items;
            if (text.Contains(ListSeparator.ToString()))
            {
                items = text.Split(ListSeparator);
            }
            else
            {
                items = new string[1];
                items[0] = text;
            }
            return items;
        }
        /// <summary>
        /// evaluates expected pattern to validate Double.
        /// returns true if expected pattern is validated,returns false in other cases
        /// </summary>
        public static bool ValidateKeyForDouble(char key, string text, double min, bool precisionLock, string format)
        {
            // format is read as one leading character followed by a digit count, so "F3" gives 3
            // decimal places. Null or empty keeps 2, and a non-numeric tail makes Convert.ToInt32
            // throw FormatException.
            int decimalLength = 2;
            if (!string.IsNullOrEmpty(format))
            {
                decimalLength = Convert.ToInt32(format.Remove(0, 1), CurrentCultureInfo);
            }
            if (char.IsControl(key))
            {
                return true;
            }
            string exp;
            if (min < 0)
            {
                // Locked patterns cap digits after the decimal separator at decimalLength,
                // unlocked ones allow any count. With decimalLength 2, "1.234" is rejected when
                // locked and accepted when not.
                exp = "\\A(?:([-+]?((([0-9]*\\" + DecimalSeparator + @"\d{0,"+ decimalLength +
                                       "})|([0-9]+)|\\" + DecimalSeparator + @"\d{0,"+ decimalLength +
                                       "})([eE][-+]?\\d{0,3})?)?))\\z";

                if (!precisionLock)
                {
                    exp = "\\A(?:(([-+]?([0-9]*\\" + DecimalSeparator + "[0-9]*" + "|" + "[0-9]+" + "|" + "\\" + DecimalSeparator +
                            "[0-9]+)(([eE][-+]?)?\\d{0,3})|[-+])))\\z";
                }
            }
            else
            {
                exp = "\\A(?:(([0-9]*\\" + DecimalSeparator + @"\d{0,"+ decimalLength +
                                       "})|([0-9]+)|(\\" + DecimalSeparator + @"\d{0,"+ decimalLength +
                                       "})([eE][-+]?\\d{0,3})?))\\z";
                if (!precisionLock)
                {
                    exp = "\\A(?:(([0-9]*\\" + DecimalSeparator + "[0-9]*" + "|" + "[0-9]+" + "|" + "\\" + DecimalSeparator +
                                "[0-9]+)(([eE][-+]?)?\\d{0,3})))\\z";
                }
            }            
            return RegEval(exp, text);
        }
        
        public static bool ValidateKeyForDoubleRange(char key, string text, double min, double max, int maxLength, int maxNumberOfRanges, int selectionStart, bool precisionLock, string format)
        {
            if (char.IsControl(key))
            {
                return true;
            }
            bool valid = false;
            string exp = string.Empty;
            int decimalLength = 2;
            if (!string.IsNullOrEmpty(format))
            {
                decimalLength = Convert.ToInt32(format.Remove(0, 1), CurrentCultureInfo);
            }
            if (string.IsNullOrEmpty(text))
            {
                text = string.Empty;
            }
            if (key.Equals(ListSeparator))
            {
                if (maxNumberOfRanges > 1 && text.Length > 0)
                {
                    if (!text.Contains(ListSeparator.ToString()))
                    {
                        return true;
                    }
                }
                if (text.Contains(ListSeparator.ToString()))
                {
                    if (text.Split(ListSeparator).Length <= maxNumberOfRanges)
                    {
                        return true;
                    }
                    return false;
                }
            }
            if (maxNumberOfRanges >= 1)
            {
                int actualPosition;
                string numberToTest;
                GetListSeparatedText(text, selectionStart, out numberToTest, out actualPosition);
                int index;
                string[] splittedString = GetNumbersToTest(numberToTest, out index);
                var regExForRange = string.Empty;
                var regEx = string.Empty;
                // Pattern sets follow the bound signs as in the integer case. Other combinations
                // leave both patterns empty and the key is rejected.
                if (min < 0d && max > 0d)
                {
                    regEx = "\\A(?:([-+]?((([0-9]*\\" + DecimalSeparator + @"\d{0,"+ decimalLength +
                                       "})|([0-9]+)|\\" + DecimalSeparator + @"\d{0,"+ decimalLength +
                                       "})([eE][-+]?\\d{0,3})?)?|[*]))\\z";
                    regExForRange = "\\A(?:([-+]?([0-9]*\\" + DecimalSeparator + @"[0-9]{0,"+ decimalLength +
                            "}|[0-9]+|\\" + DecimalSeparator + @"[0-9]{0,"+ decimalLength +
                            "})(([eE][-+]?\\d{0,3})?)|[*])-?(([-+]?([0-9]*\\" + DecimalSeparator + @"[0-9]{0,"+ decimalLength +
                            "}|[0-9]+|\\" + DecimalSeparator + @"[0-9]{0,"+ decimalLength +
                            "})(([eE][-+]?\\d{0,3})?))?|[-+]|[*]))\\z";

                    if (!precisionLock)
                    {
                        regEx = NegDoubleExp;
                        regExForRange = NegDoubleRangeExp;
                    }
                }
                else if (min < 0d && max <= 0d)
                {
                    regEx = "\\A(?:([-]?((([0-9]*\\" + DecimalSeparator + @"\d{0,"+ decimalLength + 
                            "})|([0-9]+)|\\" + DecimalSeparator + @"\d{0,"+ decimalLength +
                            "})([eE][-+]?\\d{0,3})?)?|[*]))\\z";
                    regExForRange = "\\A(?:([-]?([0-9]*\\" + DecimalSeparator + @"[0-9]{0,"+ decimalLength +
                                       "}|[0-9]+|\\" + DecimalSeparator + @"[0-9]{0,"+ decimalLength +
                                       "})(([eE][-+]?\\d{0,3})?)|[*])-?(([-]?([0-9]*\\" + DecimalSeparator + @"[0-9]{0,"+ decimalLength +
                                       "}|[0-9]+|\\" + DecimalSeparator + @"[0-9]{0,"+ decimalLength +
                                       "})(([eE][-+]?\\d{0,3})?))?|[-]|[*]))\\z";
                    if (!precisionLock)
                    {
                        regEx ="\\A(?:(([-]?([0-9]*\\" + DecimalSeparator + "[0-9]*" + "|" + "[0-9]+" + "|" + "\\" + DecimalSeparator + "[0-9]+)(([eE][-+]?)?\\d{0,3})|[-]))|[*])\\z";
                        regExForRange ="\\A(?:([-]?([0-9]*\\" + DecimalSeparator + "[0-9]*" + "|" + "[0-9]+" + "|" + "\\" + DecimalSeparator + "[0-9]+)(([eE][-+]?)?\\d{0,3})|[*])-?((([-]?([0-9]*\\" + DecimalSeparator + "[0-9]*" + "|" + "[0-9]+" + "|" + "\\" + DecimalSeparator + "[0-9]+)(([eE][-+]?)?\\d{0,3}))?|[-])|[*]))\\z";
                    }
                }
                else if (min >= 0d && max > 0d)
                {
                    regEx = "\\A(?:(((([0-9]*\\" + DecimalSeparator + @"\d{0,"+ decimalLength +
                                       "})|([0-9]+)|\\" + DecimalSeparator + @"\d{0,"+ decimalLength +
                                       "})([eE][-+]?\\d{0,3})?)?|[*]))\\z";
                    regExForRange = "\\A(?:(([0-9]*\\" + DecimalSeparator + @"[0-9]{0,"+ decimalLength+
                                "}|[0-9]+|\\" + DecimalSeparator + @"[0-9]{0,"+ decimalLength +
                                "})(([eE][-+]?\\d{0,3})?)|[*])-?((([0-9]*\\" + DecimalSeparator + @"[0-9]{0,"+ decimalLength +
                                "}|[0-9]+|\\" + DecimalSeparator + @"[0-9]{0,"+ decimalLength +
                                "})(([eE][-+]?\\d{0,3})?))?|[*]))\\z";
                    if (!precisionLock)
                    {
                        regEx = PosDoubleExp;
                        regExForRange = PosDoubleRangeExp;
                    }
                }
                exp = ExpectedValue(maxLength, exp, actualPosition, numberToTest,
                             splittedString, index, regExForRange, regEx);

                valid = RegEval(exp, numberToTest);
            }
            return valid;
        }

        /// <summary>
        /// A pattern is chosen only while the part holding the caret is within maxLength. A part
        /// containing lowercase 'e' skips the length limit so exponents can still be typed. When no
        /// branch applies, exp comes back as passed in, empty from the caller, and RegEval then
        /// rejects the key.
        /// </summary>
        private static string ExpectedValue(int maxLength, string exp, int actualPosition, string numberToTest, string[] splittedString, int index, string regexForRange, string regex)
        {
            if (actualPosition <= index && splittedString[0].Length <= maxLength)
            {
                if (!splittedString[0].Contains(ExponentChar.ToString()))
                {
                    exp = GetRegEx(numberToTest, regex, regexForRange);
                }
            }
            if (actualPosition <= index)
            {
                if (splittedString[0].Contains(ExponentChar.ToString()))
                {
                    exp = GetRegEx(numberToTest, regex, regexForRange);
                }
            }
            if (actualPosition > index && (splittedString[1].Length <= maxLength))
            {
                if (!splittedString[1].Contains(ExponentChar.ToString()))
                {
                    exp = GetRegEx(numberToTest, regex, regexForRange);
                }
            }
            if (actualPosition > index)
            {
                if (splittedString[1].Contains(ExponentChar.ToString()))
                {
                    exp = GetRegEx(numberToTest, regex, regexForRange);
                }
            }
            return exp;
        }

        /// <summary>
        /// Uses the two-value pattern only when the item holds a range dash by the same rule as
        /// GetNumbersToTest, otherwise the single-value pattern.
        /// </summary>
        private static string GetRegEx(string numberToTest, string regex, string regexForRange)
        {
            string exp = string.Empty;
            bool isFind = false;
            for (int j = 0; j < numberToTest.Length; j++)
            {
                if (j != 0 && numberToTest[j].Equals(Separator))
                {
                    if (char.IsDigit(numberToTest[j - 1]) || numberToTest[j - 1].Equals(WildcardChar))
                    {
                        exp = regexForRange;
                        isFind = true;
                        break;
                    }
                }
            }
            if (!isFind)
            {
                exp = regex;
            }
            return exp;
        }
        /// <summary>
        /// checks the expected pattern with supplied text 
        /// returns true if exists else returns false
        /// </summary>
        private static bool RegEval(string pattern, string range)
        {
            // An empty pattern matches every string, so the second test is what turns an unset
            // pattern into a rejected key.
            return new Regex(pattern).IsMatch(range) && !string.IsNullOrEmpty(pattern);
        }
    }
} 
