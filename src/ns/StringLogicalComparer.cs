/*
 * Orders strings in natural order. Runs of digits are compared by numeric value, and letters are
 * compared ignoring case. `NumericComparer` adapts this to the non-generic `IComparer` used by
 * untyped sorts. `Compare` walks both strings in step and hands each pair of digit runs to
 * `CompareNum`, which uses `ScanNumEnd` to find each run's extent and its first non-zero digit.
 */
using System;
using System.Collections;

namespace ns
{
    public class NumericComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            if (x is string && y is string)
            {
                return StringLogicalComparer.Compare((string)x, (string)y);
            }
            else
            {
                // Nulls and other objects come first, as StringLogicalComparer orders null.
                return StringLogicalComparer.Compare(x as string, y as string);
            }
        }
    }

    public class StringLogicalComparer
    {
        /// <summary>
        /// Order of precedence: null first, then empty, then strings starting with neither a letter
        /// nor a digit. After that come the others, compared character by character.
        /// </summary>
        public static int Compare(string s1, string s2)
        {
            if (s1 == null && s2 == null)
            {
                return 0;
            }
            else if (s1 == null)
            {
                return -1;
            }
            else if (s2 == null)
            {
                return 1;
            }
            else if (s1.Equals(string.Empty) && s2.Equals(string.Empty))
            {
                return 0;
            }
            else if (s1.Equals(string.Empty))
            {
                return -1;
            }
            else if (s2.Equals(string.Empty))
            {
                return 1;
            }

            bool isLetterOrDigit1 = char.IsLetterOrDigit(s1, 0);
            bool isLetterOrDigit2 = char.IsLetterOrDigit(s2, 0);

            if (isLetterOrDigit1 && !isLetterOrDigit2)
            {
                return 1;
            }
            if (!isLetterOrDigit1 && isLetterOrDigit2)
            {
                return -1;
            }

            int pos1 = 0;
            int pos2 = 0;
            int result = 0;

            // Letters sort after other non-digit characters, and digits sort before any non-digit.
            // When one string runs out first, it is the smaller. So "file2" < "file10" because the
            // runs 2 and 10 are compared as numbers.
            do
            {
                bool isDigit1 = char.IsDigit(s1, pos1);
                bool isDigit2 = char.IsDigit(s2, pos2);

                if (!isDigit1 && !isDigit2)
                {
                    bool isLetter1 = char.IsLetter(s1, pos1);
                    bool isLetter2 = char.IsLetter(s2, pos2);

                    if ((isLetter1 && isLetter2) || (!isLetter1 && !isLetter2))
                    {
                        if (isLetter1 && isLetter2)
                        {
                            result = char.ToLower(s1[pos1]).CompareTo(char.ToLower(s2[pos2]));
                        }
                        else
                        {
                            result = s1[pos1].CompareTo(s2[pos2]);
                        }

                        if (result != 0)
                        {
                            return result;
                        }
                    }
                    else if (isLetter1 && !isLetter2)
                    {
                        return 1;
                    }
                    else if (!isLetter1 && isLetter2)
                    {
                        return -1;
                    }
                }
                else if (isDigit1 && isDigit2)
                {
                    // `CompareNum` moves `pos1` and `pos2` to the last digit of each run. The runs
                    // can differ in length, for example "007" against "7", so the two positions
                    // may no longer match after this.
                    result = CompareNum(s1, ref pos1, s2, ref pos2);

                    if (result != 0)
                    {
                        return result;
                    }
                }
                else if (isDigit1)
                {
                    return -1;
                }
                else if (isDigit2)
                {
                    return 1;
                }

                pos1++;
                pos2++;

                if ((pos1 >= s1.Length) && (pos2 >= s2.Length))
                {
                    return 0;
                }
                else if (pos1 >= s1.Length)
                {
                    return -1;
                }
                else if (pos2 >= s2.Length)
                {
                    return 1;
                }
            }
            while (true);
        }

        /// <summary>
        /// Compares by count of significant digits, then digit by digit, then by total run length.
        /// "9" &lt; "10" because 1 significant digit &lt; 2. For "007" against "7" the values tie,
        /// and the run with more leading zeros sorts first, giving -1.
        /// </summary>
        private static int CompareNum(string s1, ref int i1, string s2, ref int i2)
        {
            int nzStart1 = i1;
            int nzStart2 = i2;
            int end1 = i1;
            int end2 = i2;

            ScanNumEnd(s1, i1, ref end1, ref nzStart1);
            ScanNumEnd(s2, i2, ref end2, ref nzStart2);

            int start1 = i1;
            i1 = end1 - 1;
            int start2 = i2;
            i2 = end2 - 1;

            int nzLength1 = end1 - nzStart1;
            int nzLength2 = end2 - nzStart2;

            if (nzLength1 < nzLength2)
            {
                return -1;
            }
            else if (nzLength1 > nzLength2)
            {
                return 1;
            }

            // The lengths of significant digits are equal here, so both indexes stay in range.
            // `i1` is the last digit of run 1.
            for (int j1 = nzStart1, j2 = nzStart2; j1 <= i1; j1++, j2++)
            {
                int result = s1[j1].CompareTo(s2[j2]);

                if (result != 0)
                {
                    return result;
                }
            }

            int length1 = end1 - start1;
            int length2 = end2 - start2;

            if (length1 == length2)
            {
                return 0;
            }
            else if (length1 > length2)
            {
                return -1;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Sets `end` to one past the digit run and `nzStart` to its first non-zero digit. For
        /// "a0012b" with `start` 1, `nzStart` becomes 3 and `end` becomes 5. An all-zero run leaves
        /// `nzStart` equal to `end`.
        /// </summary>
        private static void ScanNumEnd(string s, int start, ref int end, ref int nzStart)
        {
            nzStart = start;
            end = start;
            bool countZeros = true;

            while (char.IsDigit(s, end))
            {
                if (countZeros && s[end].Equals('0'))
                {
                    nzStart++;
                }
                else
                {
                    countZeros = false;
                }

                end++;

                // Stops at the string's end so that `char.IsDigit` is never called with an index
                // past the last character.
                if (end >= s.Length)
                {
                    break;
                }
            }
        }
    }
}
