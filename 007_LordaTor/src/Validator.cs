/*
 * Checks strings against fixed formats with anchored regular expressions: Chinese or English text,
 * account names and passwords, URLs and paths, e-mail and IP addresses, numbers, and several
 * Chinese identity, card and phone formats. Every method returns false on null or empty input
 * before any matching. Several trim surrounding spaces first, but the text, number, URL, path and
 * e-mail checks do not. Only the shape is tested: no check digits are computed and no values are
 * looked up.
 */
using System;
using System.Text.RegularExpressions;

namespace LordaTor
{
    /// <summary>
    /// 验证器
    /// </summary>
    public class Validator
    {
        /// <summary>
        /// 验证是否是有效中文字符串
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsChinese(string value)
        {
            if (string.IsNullOrEmpty(value)) return false;

            // 注意中文这里建议使用正则表达式，char.IsLetter 实现后，不能识别全部中文字符。

            string expression = "^[\\u4e00-\\u9fa5]+$"; // .NET 中编码方式为 Unicode
            // U+4E00 to U+9FA5 covers the common CJK ideographs; Chinese punctuation, full-width
            // letters or spaces make the whole string fail.
            return Regex.IsMatch(value, expression);
        }

        /// <summary>
        /// 验证是否是有效英文字符串
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsEnglish(string value)
        {
            if (string.IsNullOrEmpty(value)) return false;

            // ASCII letters only; one space or digit anywhere fails the match.
            string expression = "^[A-Za-z]+$";
            return Regex.IsMatch(value, expression);
        }

        /// <summary>
        /// 检查字符串是否是有效的账户名，符合两个条件之一就视为有效账户，一是由中文字符串组成，二是由中文字符、英文字符、下划线、数字组成。
        /// </summary>
        /// <param name="accountName"></param>
        /// <returns></returns>
        public static bool IsValidAccountName(string accountName)
        {
            if (string.IsNullOrEmpty(accountName)) return false;

            // In .NET, \w already covers letters and digits of any script plus underscore, so an
            // all-Chinese name and a mixed one both pass. Trimming comes first, so a name of only
            // spaces fails.
            string expression = "^[\\u4e00-\\u9fa5\\w]+$";// 符合汉字和字母数字下划线
            return Regex.IsMatch(accountName.Trim(), expression);
        }

        /// <summary>
        /// 检查字符串是否是有效的账户密码，密码由英文字符、下划线、数字组成。
        /// </summary>
        /// <param name="accountPassword"></param>
        /// <returns></returns>
        public static bool IsValidAccountPassword(string accountPassword)
        {
            if (string.IsNullOrEmpty(accountPassword)) return false;

            // \w is Unicode-aware here, so non-ASCII letters and digits pass as well as ASCII ones
            // and underscore.
            string expression = "^\\w+$";// 符合字母数字下划线
            return Regex.IsMatch(accountPassword, expression);
        }

        /// <summary>
        /// 验证字符串是否是有效的URL
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsUrl(string value)
        {
            if (string.IsNullOrEmpty(value)) return false;

            string expression = "^(https|http|ftp|rtsp|mms):\\/\\/" + "[\\w-]+(\\.[\\w-]+)+" + "(\\/[^\\\\\\/:\\*\\?\"'<>\\|]+)*" + "([\\/\\?][^\"']*)?$";

            return Regex.IsMatch(value, expression);
        }

        /// <summary>
        /// 验证字符串是否是有效的路径
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsPath(string value)
        {
            if (string.IsNullOrEmpty(value)) return false;

            // The URL pattern without scheme and host: an optional leading slash, segments free of
            // the same characters, then an optional tail. "docs/a.txt" passes, while "C:\a" fails
            // on the colon and backslash.
            string expression = "^\\/?[^\\\\\\/:\\*\\?\"'<>\\|]+" + "(\\/[^\\\\\\/:\\*\\?\"'<>\\|]+)*" + "([\\/\\?][^\"']*)?$";

            return Regex.IsMatch(value, expression);
        }

        /// <summary>
        /// 验证字符串是否是有效的电子邮件地址
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsEmail(string value)
        {
            if (string.IsNullOrEmpty(value)) return false;

            string expression = @"^\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$";
            return Regex.IsMatch(value, expression);
        }

        /// <summary>
        /// 验证字符串是否是有效的IP地址
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsIP(string value)
        {
            if (string.IsNullOrEmpty(value)) return false;

            string expression = @"^(\d{1,2}|1\d\d|2[0-4]\d|25[0-5])\.(\d{1,2}|1\d\d|2[0-4]\d|25[0-5])\.(\d{1,2}|1\d\d|2[0-4]\d|25[0-5])\.(\d{1,2}|1\d\d|2[0-4]\d|25[0-5])$";
            return Regex.IsMatch(value.Trim(), expression);
        }

        /// <summary>
        /// 验证字符串是否为整数 
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsInt(string value)
        {
            if (string.IsNullOrEmpty(value)) return false;

            // Accepts an optional minus and then any number of digits, so text too long for int
            // still passes, while "+5" fails.
            string expression = @"^-?\d+$";
            return Regex.IsMatch(value, expression);
        }

        /// <summary>
        /// 验证字符串是否是无符号整数
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsUInt(string value)
        {
            if (string.IsNullOrEmpty(value)) return false;

            string expression = @"^\d+$";
            return Regex.IsMatch(value, expression);
        }

        /// <summary>
        /// 验证字符串是否为浮点数
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsDouble(string value)
        {
            if (string.IsNullOrEmpty(value)) return false;

            // The decimal point is optional but needs digits on both sides, and there is no
            // exponent: "1.5" passes, while ".5", "1." and "1e3" fail.
            string expression = @"^-?\d+(\.\d+)?$";
            return Regex.IsMatch(value, expression);
        }

        /// <summary>
        /// 验证字符串是否为无符号浮点数
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsUDouble(string value)
        {
            if (string.IsNullOrEmpty(value)) return false;

            string expression = @"^\d+(\.\d+)?$";
            return Regex.IsMatch(value, expression);
        }

        /// <summary>
        /// 验证是邮政标准格式
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsPostCode(string value)
        {
            // IsUInt rejects null first, so Length is read only for real text; exactly six digits
            // pass.
            return IsUInt(value) && value.Length == 6;
        }

        /// <summary>
        /// 验证是有效区号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsAreaCode(string value)
        {
            // Three to five digits, such as "010" or "0755".
            return IsUInt(value) && value.Length >= 3 && value.Length <= 5;
        }

        /// <summary>
        /// 验证是否是有效的ISBN
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsISBN(string value)
        {
            if (string.IsNullOrEmpty(value)) return false;

            // Ten-character ISBN shape: nine digits, each optionally followed by dashes or spaces,
            // then a digit or X. "0-306-40615-2" passes, while a thirteen-digit ISBN fails.
            string expression = @"^(\d[- ]*){9}[\dxX]$";
            return Regex.IsMatch(value.Trim(), expression);
        }

        /// <summary>
        /// 验证是否是有效的身份证号，适用于中国。
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsIDCardNumber(string value)
        {
            if (string.IsNullOrEmpty(value)) return false;

            // One digit, then 16 or 13 digits, then a digit or x/X: 18 or 15 characters in all.
            string expression = @"^\d(\d{16}|\d{13})[xX\d]$";
            return Regex.IsMatch(value.Trim(), expression);
        }

        /// <summary>
        /// 验证是否是有效的护照号，适用于中国。
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsPassportNumber(string value)
        {
            if (string.IsNullOrEmpty(value)) return false;

            // Uppercase P with seven digits, or G with eight.
            string expression = @"^(P\d{7}|G\d{8})$";
            return Regex.IsMatch(value.Trim(), expression);
        }

        /// <summary>
        /// 验证是否是有效的信用卡号，适用于中国。
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsCreditCardNumber(string value)
        {
            if (string.IsNullOrEmpty(value)) return false;

            // Needs a four-digit prefix from the listed families (4xxx, 51xx–55xx, 6011, 36xx or
            // 38xx, 300x–305x). Then come groups separated by at most one space or dash each, so
            // "4111 1111 1111 1111" passes.
            string expression = "^((?:4\\d{3})|(?:5[1-5]\\d{2})|(?:6011)|(?:3[68]\\d{2})|(?:30[012345]\\d))" + "[ -]?" + "(\\d{4})[ -]?(\\d{4})[ -]?" + "(\\d{4}|3[4,7]\\d{13})$";
            return Regex.IsMatch(value.Trim(), expression);
        }

        /// <summary>
        /// 验证是否是有效的固定电话号码。
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsPhoneNumber(string value)
        {
            if (string.IsNullOrEmpty(value)) return false;

            // Allows an optional area code of 0 plus two or three digits and a dash, then a local
            // number starting 2–9, then an optional dash and one to four extension digits.
            // "010-62345678" and "23456789" pass.
            string expression = @"^(0\d{2,3}\-)?([2-9]\d{6,7})+(\-\d{1,4})?$";//国内电话
            return !string.IsNullOrEmpty(value) && Regex.IsMatch(value.Trim(), expression);
        }

        /// <summary>
        /// 验证是否是有效的移动电话号码。
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsMobilePhoneNumber(string value)
        {
            if (string.IsNullOrEmpty(value)) return false;

            // The first alternative takes bare 13x, 15x and 188 numbers, and the prefixed one
            // allows +86 or 86 only before 13x or 159. So "13812345678" and "+8615912345678" pass,
            // while "+8615012345678" fails.
            string expression = @"(^1(3\d|5\d|88)\d{8}$)|^((\+86)|(86))?1(3\d|59)\d{8}$";
            return Regex.IsMatch(value.Trim(), expression);
        }

        /// <summary>
        /// 验证是否是有效QQ号码。
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsQQ(string value)
        {
            if (string.IsNullOrEmpty(value)) return false;

            // Five to ten digits after trimming.
            string expression = @"^\d{5,10}$";
            return Regex.IsMatch(value.Trim(), expression);
        }
    }
}
