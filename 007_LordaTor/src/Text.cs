/*
 * String helpers: null-tolerant containment and joining, truncation with a suffix, tag stripping,
 * keyword highlighting with optional excerpting, splitting a string into numbered pages, and
 * turning names into identifier-safe letters. HighlightSubstring builds on HtmlToText. Both Paging
 * overloads clamp the requested page through CreatePaging, which fills the page numbers of the
 * returned StringPaging.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace LordaTor
{
    /// <summary>
    /// 字符串工具
    /// </summary>
    public class Text
    {
        /// <summary>
        /// 判断字符串是否包含子字符串（区分大小写），value 为 null 时返回 false。
        /// </summary>
        /// <param name="value">字符串</param>
        /// <param name="part">子字符串</param>
        /// <returns></returns>
        public static bool Contains(string value, string part)
        {
            // Ordinal comparison is case-sensitive and culture-independent. An empty part matches
            // at index 0, so any non-null value contains "".
            if (value == null || part == null)
            {
                return false;
            }
            return value.IndexOf(part, StringComparison.Ordinal) >= 0;
        }

        /// <summary>
        /// 用分隔符连接字符串数组，数组为 null（例如没有提交的表单项）时返回 null。
        /// </summary>
        /// <param name="values">字符串数组</param>
        /// <param name="separator">分隔符</param>
        /// <returns></returns>
        public static string Join(string[] values, string separator)
        {
            // Returning null instead of "" keeps a missing form field distinguishable from an
            // empty one.
            if (values == null)
            {
                return null;
            }
            return string.Join(separator, values);
        }

        /// <summary>
        /// 截取字符串，截短时在末尾加上 more。
        /// </summary>
        /// <param name="text">字符串</param>
        /// <param name="start">开始位置</param>
        /// <param name="length">长度</param>
        /// <param name="more">截短时追加的字符串，如“...”</param>
        /// <returns></returns>
        public static string Subtext(string text, int start, int length, string more)
        {
            // Example: "abcdef" with start 1, length 3 and more "..." leaves 5 characters, more
            // than 3, so the result is "bcd...". With length 5 the rest fits, and "bcdef" comes
            // back without the suffix. A negative start is treated as 0.
            if (string.IsNullOrEmpty(text) || start >= text.Length)
            {
                return "";
            }
            if (start < 0)
            {
                start = 0;
            }
            if (text.Length - start <= length)
            {
                return text.Substring(start);
            }
            return text.Substring(start, length) + more;
        }

        /// <summary>
        /// 去除 HTML 标记，返回纯文本。
        /// </summary>
        /// <param name="html">HTML 字符串</param>
        /// <returns></returns>
        public static string HtmlToText(string html)
        {
            if (string.IsNullOrEmpty(html))
            {
                return "";
            }
            // Removes script and style blocks first, content included; \1 requires the closing tag
            // to match the opening one, and Singleline lets a block span lines.
            string text = Regex.Replace(html, @"<(script|style)[^>]*?>.*?</\1>", "", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            text = Regex.Replace(text, @"<[^>]*>", "", RegexOptions.Singleline);
            // "&amp;" is decoded last, so "&amp;lt;" becomes the literal "&lt;" rather than "<".
            text = text.Replace("&nbsp;", " ").Replace("&lt;", "<").Replace("&gt;", ">").Replace("&quot;", "\"").Replace("&amp;", "&");
            return text;
        }

        /// <summary>
        /// 高亮显示关键字（加 &lt;font color="red"&gt;），length 大于 0 时截取关键字附近约 length 个字符，截短时加上 more。
        /// </summary>
        /// <param name="html">文本</param>
        /// <param name="keyword">关键字</param>
        /// <param name="length">截取长度，0 为不截取</param>
        /// <param name="more">截短时追加的字符串</param>
        /// <returns></returns>
        public static string HighlightSubstring(string html, string keyword, int length, string more)
        {
            string text = HtmlToText(html);
            // Excerpting centres the first match in the window. With 100 characters and length 20,
            // a match at 50 gives start 40 and "more" on both ends. A match at 95 gives start 85,
            // pulled back to 80 so the window ends at the text end with no trailing "more". No
            // match (index -1) starts at 0 with no leading "more".
            if (length > 0 && text.Length > length)
            {
                int index = string.IsNullOrEmpty(keyword) ? -1 : text.IndexOf(keyword, StringComparison.OrdinalIgnoreCase);
                int start = index < length / 2 ? 0 : index - length / 2;
                if (start + length > text.Length)
                {
                    start = text.Length - length;
                }
                text = (start > 0 ? more : "") + text.Substring(start, length) + (start + length < text.Length ? more : "");
            }
            if (string.IsNullOrEmpty(keyword))
            {
                return text;
            }
            // Highlighting runs after excerpting, so a match cut at a window edge is not wrapped.
            // The keyword is escaped so it matches literally, and $0 keeps each match's original
            // case.
            return Regex.Replace(text, Regex.Escape(keyword), "<font color=\"red\">$0</font>", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// 按分隔符分页，返回第 pageNo 页（从 1 开始，超出范围取最近的一页）。
        /// </summary>
        /// <param name="value">字符串</param>
        /// <param name="separator">分页符，如 &lt;eqml:pagebreak&gt;&lt;/eqml:pagebreak&gt;</param>
        /// <param name="pageNo">页码</param>
        /// <returns>value 为 null 时返回 null</returns>
        public static StringPaging Paging(string value, string separator, int pageNo)
        {
            if (value == null)
            {
                return null;
            }
            // StringSplitOptions.None keeps empty pieces, so "a||b" with separator "|" is three
            // pages, and a string without the separator is one page.
            string[] pages = value.Split(new string[] { separator }, StringSplitOptions.None);
            StringPaging result = CreatePaging(pages.Length, pageNo);
            result.Value = pages[result.PageNo - 1];
            return result;
        }

        /// <summary>
        /// 按长度分页（不在标记中间分页），返回第 pageNo 页（从 1 开始，超出范围取最近的一页）。
        /// </summary>
        /// <param name="value">HTML 字符串</param>
        /// <param name="pageLength">每页约多少字符</param>
        /// <param name="pageNo">页码</param>
        /// <returns>value 为 null 时返回 null</returns>
        public static StringPaging Paging(string value, int pageLength, int pageNo)
        {
            if (value == null)
            {
                return null;
            }
            CompileElements compileElements = new CompileElements();
            int pageCount = 1;
            // 第一页就是全文时（没有标记或标记不配对）只有一页，否则数到 Execute 返回 null 或空白（最后一个标记后的空白）为止
            if (compileElements.Execute(value, pageLength, 1) != value)
            {
                while (!string.IsNullOrWhiteSpace(compileElements.Execute(value, pageLength, pageCount + 1)))
                {
                    pageCount++;
                }
            }
            StringPaging result = CreatePaging(pageCount, pageNo);
            result.PageLength = pageLength;
            // A single page returns the whole value without another Execute call.
            result.Value = pageCount == 1 ? value : compileElements.Execute(value, pageLength, result.PageNo);
            return result;
        }

        /// <summary>
        /// Clamps pageNo into 1..pageCount and uses 0 for a missing previous or next page. With 3
        /// pages and pageNo 5, PageNo is 3, PrevPageNo 2 and NextPageNo 0. Both callers pass at
        /// least one page, so PageNo - 1 is a valid index in Paging.
        /// </summary>
        private static StringPaging CreatePaging(int pageCount, int pageNo)
        {
            StringPaging result = new StringPaging();
            result.PageCount = pageCount;
            result.PageNo = pageNo < 1 ? 1 : (pageNo > pageCount ? pageCount : pageNo);
            result.PrevPageNo = result.PageNo > 1 ? result.PageNo - 1 : 0;
            result.NextPageNo = result.PageNo < pageCount ? result.PageNo + 1 : 0;
            return result;
        }

        /// <summary>
        /// 把文件名、目录名转换为可作命名空间、类名、文件名的字符串：汉字取小写拼音首字母（GB2312 一级汉字按拼音排序），保留字母、数字、“.”和“_”，去掉其他字符。
        /// </summary>
        /// <param name="name">名称</param>
        /// <returns></returns>
        public static string ToLetters(string name)
        {
            if (name == null)
            {
                return null;
            }
            // For each non-ASCII character, the two-byte encoding is read as one number, and the
            // first i with bounds[i] <= code < bounds[i + 1] selects letters[i]. bounds has one
            // more entry than letters, so i + 1 stays in range. A character that does not encode
            // to two bytes gets code 0, below every bound, and is dropped, as is any code outside
            // the table.
            int[] bounds = { 0xB0A1, 0xB0C5, 0xB2C1, 0xB4EE, 0xB6EA, 0xB7A2, 0xB8C1, 0xB9FE, 0xBBF7, 0xBFA6, 0xC0AC, 0xC2E8, 0xC4C3, 0xC5B6, 0xC5BE, 0xC6DA, 0xC8BB, 0xC8F6, 0xCBFA, 0xCDDA, 0xCEF4, 0xD1B9, 0xD4D1, 0xD7FA };
            string letters = "abcdefghjklmnopqrstwxyz";
            Encoding gb2312 = Encoding.GetEncoding("gb2312");
            StringBuilder builder = new StringBuilder(name.Length);
            foreach (char c in name)
            {
                // ASCII letters, digits, '_' and '.' are kept; every other ASCII character is
                // dropped.
                if (c < 128)
                {
                    if (char.IsLetterOrDigit(c) || c == '_' || c == '.')
                    {
                        builder.Append(c);
                    }
                    continue;
                }
                byte[] bytes = gb2312.GetBytes(c.ToString());
                int code = bytes.Length == 2 ? bytes[0] * 256 + bytes[1] : 0;
                for (int i = 0; i < letters.Length; i++)
                {
                    if (code >= bounds[i] && code < bounds[i + 1])
                    {
                        builder.Append(letters[i]);
                        break;
                    }
                }
            }
            return builder.ToString();
        }
    }
}
