/*
 * Converts strings or boxed objects into ints, doubles, DateTimes and bools, either one value or
 * element by element over an array. The array overloads return null for a null array and keep the
 * array's order and length. They stop with the parser's exception at the first bad entry.
 */
using System;

namespace LordaTor
{
    public class Convert
    {
        private static System.Type _dateTimeType = typeof(System.DateTime);//事实上这个定义主要是用于类型判断  
        private static System.Type _boolType = typeof(System.Boolean);

        public static int[] ToInt(string[] value)
        {
            if (value == null)
            {
                return null;
            }
            int[] vs = new int[value.Length];
            for (int i = 0; i < value.Length; i++)
            {
                // int.Parse uses the current culture and throws on empty, non-numeric or
                // out-of-range text such as "2147483648".
                vs[i] = int.Parse(value[i]);
            }
            return vs;
        }

        public static double[] ToDouble(string[] value)
        {
            if (value == null)
            {
                return null;
            }
            double[] vs = new double[value.Length];
            for (int i = 0; i < value.Length; i++)
            {
                vs[i] = double.Parse(value[i]);
            }
            return vs;
        }


        public static DateTime? ToDateTime(object value)
        {
            if (value == null)
            {
                return null;
            }
            if (value.GetType() == _dateTimeType)
            {
                return new DateTime((System.DateTime)value);
            }
            // Any other non-null value is parsed from its ToString text, so the int 5 becomes "5"
            // and fails to parse.
            return DateTime.Parse(value.ToString());
        }

        public static DateTime[] ToDateTime(string[] value)
        {
            if (value == null)
            {
                return null;
            }
            DateTime[] vs = new DateTime[value.Length];
            for (int i = 0; i < value.Length; i++)
            {
                vs[i] = DateTime.Parse(value[i]);
            }
            return vs;
        }


        public static bool ToBool(object value)
        {
            // value must not be null, because GetType is called on it.
            if (value.GetType() == _boolType)
            {
                return (bool)value;
            }
            else
            {
                // Other objects are true only when their text is exactly "1", so a boxed int 1
                // gives true and the string "true" passed as object gives false.
                if (value.ToString() == "1")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public static bool ToBool(string value)
        {
            // "true" in any letter case, or exactly "1", gives true; " 1", "yes" and "0" give
            // false.
            if (value.ToLower() == "true")
            {
                return true;
            }
            else if (value == "1")
            {
                return true;
            }
            return false;
        }

        public static bool[] ToBool(string[] value)
        {
            if (value == null)
            {
                return null;
            }
            bool[] vs = new bool[value.Length];

            for (int i = 0; i < value.Length; i++)
            {
                vs[i] = ToBool(value[i]);
            }
            return vs;
        }

    }
}
