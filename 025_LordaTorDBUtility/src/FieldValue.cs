/*
 * Turns C# values into SQL literal text for the target database kind given by ConnectionType, so
 * callers can build statement text by concatenation. The single-value methods String, Int, Long,
 * Double, DateTime and Bool each return one literal; the plural methods take either a comma-joined
 * string or an array and return a comma-separated list of literals, or the keyword null when there
 * is nothing to write. String and both Strings overloads quote text through the private
 * QuoteString. Dates take one of three forms chosen by connection kind: #...# for Access and
 * Excel, a to_date call for Oracle, and single quotes for the rest. Format escapes LIKE wildcards
 * in text that is then passed to String. The class keeps no state, and every member is static.
 */
using System;
namespace LordaTor.DBUtility
{
    /// <summary>
    /// 表字段的值。
    /// </summary>
    public class FieldValue
    {
        /// <summary>
        /// 获得Null类型的字符串值
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string Null(string value)
        {
            // Both null and the empty string map to the SQL keyword null. Any other text is
            // returned exactly as given, with no quoting or escaping, so the caller must pass text
            // that is already a valid SQL literal or expression. Example: "42" gives 42, and ""
            // gives null.
            if (string.IsNullOrEmpty(value))
            {
                return "null";
            }
            else
            {
                return value;
            }
        }

        /// <summary>
        /// 获得字符串格式的值
        /// </summary>
        /// <param name="connectionType">数据库连接类型</param>
        /// <param name="value">字符串类型的值</param>
        /// <returns></returns>
        public static string String(ConnectionType connectionType, string value)
        {
            // Unlike Null, this method keeps null and empty apart. Null becomes the keyword null,
            // and the empty string becomes an empty quoted literal.
            if (value == null)
            {
                return "null";
            }
            else if (value == "")
            {
                return "''";
            }
            else
            {
                // Any other text is quoted and escaped for the connection kind. Example: O'Brien
                // becomes 'O''Brien' on every kind.
                return QuoteString(connectionType, value);
            }
        }

        /// <summary>
        /// 获得加引号并转义后的字符串
        /// </summary>
        /// <param name="connectionType">数据库连接类型</param>
        /// <param name="value">字符串类型的值</param>
        /// <returns></returns>
        private static string QuoteString(ConnectionType connectionType, string value)
        {
            // The value must not be null, since Replace is called on it. Only MySQL gets its
            // backslashes doubled, because MySQL reads a backslash in a string literal as an
            // escape by default. The other kinds keep backslashes as they are.
            if (connectionType == ConnectionType.MySql)
            {
                value = value.Replace("\\", "\\\\");
            }
            // Each single quote is doubled, the standard SQL way to put a quote inside a literal,
            // and the whole text is then wrapped in single quotes. Doubling quotes adds no
            // backslash, so the two replacements do not interfere. Example for MySQL: it's a\b
            // becomes 'it''s a\\b'.
            return "'" + value.Replace("'", "''") + "'";
        }

        /// <summary>
        /// 获得整型的值
        /// </summary>
        /// <param name="connectionType">数据库连接类型</param>
        /// <param name="value">整型的值</param>
        /// <returns></returns>
        public static string Int(ConnectionType connectionType, int value)
        {
            // The connection kind does not change the result. The number is written with
            // int.ToString() in the current culture and needs no quotes.
            return value.ToString();
        }

        /// <summary>
        /// 获得整型的值
        /// </summary>
        /// <param name="connectionType">数据库连接类型</param>
        /// <param name="value">整型的值</param>
        /// <returns></returns>
        public static string Long(ConnectionType connectionType, long value)
        {
            // Same as Int but for 64-bit values, so a number beyond the int range, such as
            // 3000000000, passes through whole. The connection kind is not used here.
            return value.ToString();
        }

        /// <summary>
        /// 获得浮点型的值
        /// </summary>
        /// <param name="connectionType">数据库连接类型</param>
        /// <param name="value">浮点型</param>
        /// <returns></returns>
        public static string Double(ConnectionType connectionType, double value)
        {
            // The text comes from double.ToString() in the invariant culture, so the decimal
            // separator is a dot whatever the thread culture.
            return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 获得日期时间型的值
        /// </summary>
        /// <param name="connectionType">数据库连接类型</param>
        /// <param name="value">日期时间型</param>
        /// <returns></returns>
        public static string DateTime(ConnectionType connectionType, System.DateTime value)
        {
            // Access and Excel take date literals between # signs, Oracle gets a to_date call, and
            // every other kind gets a quoted string. The date text comes from DateTime.ToString()
            // in the current culture, except Oracle's, which is written in the form its mask reads.
            if (connectionType == ConnectionType.Access ||
                connectionType == ConnectionType.Excel)
            {
                // DateTime.ToString() with no format uses the current culture's short date and
                // long time patterns, so the text between the # signs follows the thread culture.
                return "#" + value.ToString() + "#";
            }
            else if (connectionType == ConnectionType.Oracle)
            {
                // The .NET mask yyyy-MM-dd HH:mm:ss and Oracle's yyyy-mm-dd hh24:mi:ss describe
                // the same layout. In .NET, MM is the month and mm the minutes; in Oracle, mm is
                // the month and mi the minutes. HH and hh24 are both the 24-hour clock. The
                // invariant culture keeps the digits and separators fixed.
                return "to_date('" + value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + "','yyyy-mm-dd hh24:mi:ss')";
            }
            else
            {
                // MySQL and SQL Server get the culture-dependent text in single quotes, so the
                // layout sent follows the thread culture.
                return "'" + value.ToString() + "'";
            }
        }

        /// <summary>
        /// 获得日期时间型的值
        /// </summary>
        /// <param name="connectionType">数据库连接类型</param>
        /// <param name="value">日期时间型</param>
        /// <returns></returns>
        public static string DateTime(ConnectionType connectionType, DateTime? value)
        {
            // A null value gives the keyword null before any branch reads value.Value, which would
            // throw on an empty nullable.
            if (value == null)
            {
                return "null";
            } 
            // The three branches below repeat those of the non-nullable overload. A change to one
            // date form has to be made in both to keep them alike.
            if (connectionType == ConnectionType.Access ||
                connectionType == ConnectionType.Excel)
            {
                return "#" + value.Value.ToString() + "#";
            }
            else if (connectionType == ConnectionType.Oracle)
            {
                return "to_date('" + value.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + "','yyyy-mm-dd hh24:mi:ss')";
            }
            else
            {
                return "'" + value.Value.ToString() + "'";
            }
        }

        /// <summary>
        /// 获得布尔类型的值
        /// </summary>
        /// <param name="connectionType">数据库连接类型</param>
        /// <param name="value">布尔类型</param>
        /// <returns></returns>
        public static string Bool(ConnectionType connectionType, bool value)
        {
            // Access and Excel get the words True and False. Every other kind, Oracle included,
            // gets the digits 1 and 0.
            if (connectionType == ConnectionType.Access ||
                connectionType == ConnectionType.Excel)
            {
                if (value)
                {
                    return "True";
                }
                else
                {
                    return "False";
                }
            }
            else
            {
                if (value)
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
        }

        /// <summary>
        /// 获得字符串格式的值
        /// </summary>
        /// <param name="connectionType">数据库连接类型</param>
        /// <param name="value">用逗号连接的字符串格式的值</param>
        /// <returns></returns>
        public static string Strings(ConnectionType connectionType, string value)
        {
            // Null or empty input gives the keyword null here. This differs from String, which
            // writes '' for an empty string.
            if (string.IsNullOrEmpty(value))
            {
                return "null";
            }
            else
            {
                // Text without a comma is treated as one value. Text with a comma is split into
                // pieces, and each piece is quoted on its own.
                if (value.IndexOf(",") > -1)
                {
                    string stringValues = null;
                    // RemoveEmptyEntries drops the pieces between adjacent commas and at either
                    // end. Pieces are not trimmed, so spaces stay inside the quotes. Example: a,
                    // b,,c'd gives 'a',' b','c''d'. A comma can never be part of a value passed
                    // this way.
                    string[] stringValueArray = value.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    for (int index = 0; index < stringValueArray.Length; index++)
                    {
                        // stringValues starts as null, so the first piece is written without a
                        // leading comma and each later piece is appended after one.
                        if (stringValues == null)
                        {
                            stringValues = QuoteString(connectionType, stringValueArray[index]);
                        }
                        else
                        {
                            stringValues = stringValues + "," + QuoteString(connectionType, stringValueArray[index]);
                        }
                    }
                    // A value of only commas leaves no piece, and gives the keyword null.
                    return stringValues ?? "null";
                }
                else
                {
                    // A single value goes through the same quoting as String, so it's gives
                    // 'it''s'.
                    return QuoteString(connectionType, value);
                }
            }
        }

        /// <summary>
        /// 获得整型格式的值
        /// </summary>
        /// <param name="connectionType">数据库连接类型</param>
        /// <param name="value">用逗号连接的整型格式的值</param>
        /// <returns></returns>
        public static string Ints(ConnectionType connectionType, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return "null";
            }
            else
            {
                int intValue;
                // Pieces are checked with int.TryParse, which reads the current culture and allows
                // whitespace at either end. The text sent is the caller's piece as given, not the
                // parsed number. Pieces that do not parse are dropped without error.
                if (value.IndexOf(",") > -1)
                {
                    string intValues = null;
                    string[] intValueArray = value.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    for (int index = 0; index < intValueArray.Length; index++)
                    {
                        // Example: 1,x, 3,99999999999 gives 1, 3. The piece x does not parse and
                        // the last piece overflows int, so both are dropped, while the leading
                        // space of " 3" is kept.
                        if (int.TryParse(intValueArray[index], out intValue))
                        {
                            if (intValues == null)
                            {
                                intValues = intValueArray[index];
                            }
                            else
                            {
                                intValues = intValues + "," + intValueArray[index];
                            }
                        }
                    }
                    // If no piece parsed, the keyword null is returned instead of an empty list.
                    if (intValues == null)
                    {
                        return "null";
                    }
                    else
                    {
                        return intValues;
                    }
                }
                else
                {
                    // A single value follows the same rule: the original text is returned if it
                    // parses, and the keyword null otherwise. For example, abc gives null.
                    if (int.TryParse(value, out intValue))
                    {
                        return value;
                    }
                    else
                    {
                        return "null";
                    }
                }
            }
        }

        /// <summary>
        /// 获得浮点数格式的值
        /// </summary>
        /// <param name="connectionType">数据库连接类型</param>
        /// <param name="value">用逗号连接的浮点数格式的值</param>
        /// <returns></returns>
        public static string Doubles(ConnectionType connectionType, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return "null";
            }
            else
            {
                double doubleValue;
                // Same shape as Ints, but each piece is checked with double.TryParse, which reads
                // the current culture's number format. The piece is sent as the caller wrote it.
                // Because the input is split on commas first, no single piece can contain a comma,
                // whatever the culture's decimal separator.
                if (value.IndexOf(",") > -1)
                {
                    string doubleValues = null;
                    string[] doubleValueArray = value.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    for (int index = 0; index < doubleValueArray.Length; index++)
                    {
                        // Example: 1.5,x,2 gives 1.5,2 when the current culture reads a dot as the
                        // decimal separator.
                        if (double.TryParse(doubleValueArray[index], out doubleValue))
                        {
                            if (doubleValues == null)
                            {
                                doubleValues = doubleValueArray[index];
                            }
                            else
                            {
                                doubleValues = doubleValues + "," + doubleValueArray[index];
                            }
                        }
                    }
                    // If no piece parsed, the keyword null is returned.
                    if (doubleValues == null)
                    {
                        return "null";
                    }
                    else
                    {
                        return doubleValues;
                    }
                }
                else
                {
                    // A single value is returned as written if it parses, and as the keyword null
                    // if it does not.
                    if (double.TryParse(value, out doubleValue))
                    {
                        return value;
                    }
                    else
                    {
                        return "null";
                    }
                }
            }
        }

        /// <summary>
        /// 获得日期时间类型格式的值
        /// </summary>
        /// <param name="connectionType">数据库连接类型</param>
        /// <param name="value">用逗号连接的日期时间类型格式的值</param>
        /// <returns></returns>
        public static string DateTimes(ConnectionType connectionType, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return "null";
            }
            else
            {
                System.DateTime dateTimeValue;
                // Each kept piece gets one of the three date forms used by DateTime. The first
                // piece is written without a leading comma and the rest after one. If every piece
                // is rejected, the result is the keyword null.
                if (value.IndexOf(",") > -1)
                {
                    string dateTimeValues = null;
                    string[] dateTimeValueArray = value.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    for (int index = 0; index < dateTimeValueArray.Length; index++)
                    {
                        // A piece is kept only if DateTime.TryParse accepts it in the current
                        // culture. The original text is then wrapped for the connection kind, not
                        // the parsed value, except for Oracle, which gets the parsed value in the form
                        // its mask reads.
                        if (System.DateTime.TryParse(dateTimeValueArray[index], out dateTimeValue))
                        {
                            if (dateTimeValues == null)
                            {
                                if (connectionType == ConnectionType.Access ||
                                    connectionType == ConnectionType.Excel)
                                {
                                    dateTimeValues = "#" + dateTimeValueArray[index] + "#";
                                }
                                else if (connectionType == ConnectionType.Oracle)
                                {
                                    dateTimeValues = "to_date('" + dateTimeValue.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + "','yyyy-mm-dd hh24:mi:ss')";
                                }
                                else
                                {
                                    dateTimeValues = "'" + dateTimeValueArray[index] + "'";
                                }
                            }
                            else
                            {
                                if (connectionType == ConnectionType.Access ||
                                    connectionType == ConnectionType.Excel)
                                {
                                    dateTimeValues = dateTimeValues + ",#" + dateTimeValueArray[index] + "#";
                                }
                                else if (connectionType == ConnectionType.Oracle)
                                {
                                    dateTimeValues = dateTimeValues + ",to_date('" + dateTimeValue.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + "','yyyy-mm-dd hh24:mi:ss')";
                                }
                                else
                                {
                                    dateTimeValues = dateTimeValues + ",'" + dateTimeValueArray[index] + "'";
                                }
                            }
                        }
                    }
                    if (dateTimeValues == null)
                    {
                        return "null";
                    }
                    else
                    {
                        return dateTimeValues;
                    }
                }
                else
                {
                    // A single value is checked the same way, and text that DateTime.TryParse
                    // rejects gives the keyword null.
                    if (System.DateTime.TryParse(value, out dateTimeValue))
                    {
                        if (connectionType == ConnectionType.Access ||
                            connectionType == ConnectionType.Excel)
                        {
                            // Access and Excel keep the caller's own text between # signs, so it
                            // reaches the database in whatever layout the caller used.
                            return "#" + value + "#";
                        }
                        else if (connectionType == ConnectionType.Oracle)
                        {
                            // Oracle is the only kind that sends the parsed value rather than the
                            // caller's text.
                            return "to_date('" + dateTimeValue.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + "','yyyy-mm-dd hh24:mi:ss')";
                        }
                        else
                        {
                            // MySQL and SQL Server get the caller's text in single quotes. It is
                            // not passed through QuoteString, but it has already passed
                            // DateTime.TryParse.
                            return "'" + value + "'";
                        }
                    }
                    else
                    {
                        return "null";
                    }
                }
            }
        }

        /// <summary>
        /// 获得字符串格式的值
        /// </summary>
        /// <param name="connectionType">数据库连接类型</param>
        /// <param name="value">字符串格式的数组</param>
        /// <returns></returns>
        public static string Strings(ConnectionType connectionType, string[] value)
        {
            // A null or empty array maps to the keyword null. Elements are quoted and escaped one
            // by one, and the results are joined with commas.
            if (value == null || value.Length == 0)
            {
                return "null";
            }
            else
            {
                string stringValues = null;
                for (int index = 0; index < value.Length; index++)
                {
                    if (stringValues == null)
                    {
                        // QuoteString is called on each element directly, so no element may be
                        // null. An empty element becomes ''. Example: {a, it's} gives 'a','it''s'.
                        stringValues = QuoteString(connectionType, value[index]);
                    }
                    else
                    {
                        stringValues = stringValues + "," + QuoteString(connectionType, value[index]);
                    }
                }
                return stringValues;
            }
        }

        /// <summary>
        /// 获得整型格式的值
        /// </summary>
        /// <param name="connectionType">数据库连接类型</param>
        /// <param name="value">整型格式的数组</param>
        /// <returns></returns>
        public static string Ints(ConnectionType connectionType, int[] value)
        {
            // A null or empty array gives the keyword null. Otherwise each element is written with
            // int.ToString() and joined with commas, so {1, 22, 3} gives 1,22,3.
            if (value == null || value.Length == 0)
            {
                return "null";
            }
            else
            {
                string intValues = null;
                for (int index = 0; index < value.Length; index++)
                {
                    if (intValues == null)
                    {
                        intValues = value[index].ToString();
                    }
                    else
                    {
                        intValues = intValues + "," + value[index].ToString();
                    }
                }
                return intValues;
            }
        }

        /// <summary>
        /// 获得整型格式的值
        /// </summary>
        /// <param name="connectionType">数据库连接类型</param>
        /// <param name="value">整型格式的数组</param>
        /// <returns></returns>
        public static string Longs(ConnectionType connectionType, long[] value)
        {
            // Same as Ints(int[]) but for 64-bit elements. The variable intValues holds the long
            // text here.
            if (value == null || value.Length == 0)
            {
                return "null";
            }
            else
            {
                string intValues = null;
                for (int index = 0; index < value.Length; index++)
                {
                    if (intValues == null)
                    {
                        intValues = value[index].ToString();
                    }
                    else
                    {
                        intValues = intValues + "," + value[index].ToString();
                    }
                }
                return intValues;
            }
        }

        /// <summary>
        /// 获得浮点数格式的值
        /// </summary>
        /// <param name="connectionType">数据库连接类型</param>
        /// <param name="value">浮点数格式的数组</param>
        /// <returns></returns>
        public static string Doubles(ConnectionType connectionType, double[] value)
        {
            // Each element is written in the invariant culture, as Double does, so {1.5, 2} gives
            // 1.5,2 in any thread culture.
            if (value == null || value.Length == 0)
            {
                return "null";
            }
            else
            {
                string doubleValues = null;
                for (int index = 0; index < value.Length; index++)
                {
                    if (doubleValues == null)
                    {
                        doubleValues = value[index].ToString(System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        doubleValues = doubleValues + "," + value[index].ToString(System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
                return doubleValues;
            }
        }

        /// <summary>
        /// 获得日期时间类型格式的值
        /// </summary>
        /// <param name="connectionType">数据库连接类型</param>
        /// <param name="value">日期时间类型格式的数组</param>
        /// <returns></returns>
        public static string DateTimes(ConnectionType connectionType, System.DateTime[] value)
        {
            // Each element gets the same form DateTime would give it, and the forms are joined
            // with commas. With Oracle, two elements give two to_date calls separated by a comma.
            if (value == null || value.Length == 0)
            {
                return "null";
            }
            else
            {
                string dateTimeValues = null;
                for (int index = 0; index < value.Length; index++)
                {
                    if (dateTimeValues == null)
                    {
                        if (connectionType == ConnectionType.Access ||
                            connectionType == ConnectionType.Excel)
                        {
                            dateTimeValues = "#" + value[index].ToString() + "#";
                        }
                        else if (connectionType == ConnectionType.Oracle)
                        {
                            dateTimeValues = "to_date('" + value[index].ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + "','yyyy-mm-dd hh24:mi:ss')";
                        }
                        else
                        {
                            dateTimeValues = "'" + value[index].ToString() + "'";
                        }
                    }
                    else
                    {
                        if (connectionType == ConnectionType.Access ||
                            connectionType == ConnectionType.Excel)
                        {
                            dateTimeValues = dateTimeValues + ",#" + value[index].ToString() + "#";
                        }
                        else if (connectionType == ConnectionType.Oracle)
                        {
                            dateTimeValues = dateTimeValues + ",to_date('" + value[index].ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + "','yyyy-mm-dd hh24:mi:ss')";
                        }
                        else
                        {
                            dateTimeValues = dateTimeValues + ",'" + value[index].ToString() + "'";
                        }
                    }
                }
                return dateTimeValues;
            }
        }

        /// <summary>
        /// 获得日期时间类型格式的值
        /// </summary>
        /// <param name="connectionType">数据库连接类型</param>
        /// <param name="value">日期时间类型格式的数组</param>
        /// <returns></returns>
        public static string DateTimes(ConnectionType connectionType, DateTime?[] value)
        {
            if (value == null || value.Length == 0)
            {
                return "null";
            }
            else
            {
                string dateTimeValues = null;
                // Elements are read through .Value, so each element is expected to hold a date.
                for (int index = 0; index < value.Length; index++)
                {
                    if (dateTimeValues == null)
                    {
                        if (connectionType == ConnectionType.Access ||
                            connectionType == ConnectionType.Excel)
                        {
                            dateTimeValues = "#" + value[index].Value.ToString() + "#";
                        }
                        else if (connectionType == ConnectionType.Oracle)
                        {
                            dateTimeValues = "to_date('" + value[index].Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + "','yyyy-mm-dd hh24:mi:ss')";
                        }
                        else
                        {
                            dateTimeValues = "'" + value[index].Value.ToString() + "'";
                        }
                    }
                    else
                    {
                        if (connectionType == ConnectionType.Access ||
                            connectionType == ConnectionType.Excel)
                        {
                            dateTimeValues = dateTimeValues + ",#" + value[index].Value.ToString() + "#";
                        }
                        else if (connectionType == ConnectionType.Oracle)
                        {
                            dateTimeValues = dateTimeValues + ",to_date('" + value[index].Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + "','yyyy-mm-dd hh24:mi:ss')";
                        }
                        else
                        {
                            dateTimeValues = dateTimeValues + ",'" + value[index].Value.ToString() + "'";
                        }
                    }
                }
                return dateTimeValues;
            }
        }

        /// <summary>
        /// 获得格式化后的的值
        /// </summary>
        /// <param name="connectionType">数据库连接类型</param>
        /// <param name="value">字符串</param>
        /// <returns></returns>
        public static string Format(ConnectionType connectionType, string value)
        {
            // Null or empty input gives an empty string rather than null. The result is meant to
            // be part of a LIKE pattern that String then quotes, doubling its quotes (and, for
            // MySQL, its backslashes once more).
            if (string.IsNullOrEmpty(value))
            {
                return "";
            }
            // The backslash is escaped before % and _ are. If the order were reversed, the
            // backslashes added in front of % and _ would be escaped again. Example: 5%_a\b
            // becomes 5\%\_a\\b for MySQL.
            if (connectionType == ConnectionType.MySql)
            {
                return value.Replace("\\", "\\\\").Replace("%", "\\%").Replace("_", "\\_");
            }
            else if (connectionType == ConnectionType.Oracle)
            {
                // Oracle has each backslash turned into four, and % and _ are each preceded by one
                // backslash. Example: a\b%_ becomes a\\\\b\%\_.
                return value.Replace("\\", "\\\\\\\\").Replace("%", "\\%").Replace("_", "\\_");
            }
            else if (connectionType == ConnectionType.SqlServer)
            {
                // SQL Server wraps % and _ in brackets, which LIKE reads as a set holding just
                // that character, so they match literally. They are replaced after [ and ], so the
                // brackets they add are not escaped again. Example: 5%_ becomes 5[%][_].
                return value.Replace("[", "[[]").Replace("]", "[]]").Replace("%", "[%]").Replace("_", "[_]");
            }
            else
            {
                // Access, Excel and any kind not named above get the same bracket form as SQL
                // Server.
                return value.Replace("[", "[[]").Replace("]", "[]]").Replace("%", "[%]").Replace("_", "[_]");
            }
        }
    }
}
