/*
 * Splits a string of HTML or XML into pages without cutting a tag pair in two. Execute finds
 * opening and closing tags with two regular expressions. It then pairs each outermost opening tag
 * with its closing tag by counting. Finally it packs the text before, between and after those
 * pairs into pages, opening a new page only once the current one has reached pageLength. Whole
 * pairs and the gaps between them are the packing units, so a page can run past pageLength by one
 * unit. When the tags cannot be paired by count, or there are none, the input comes back whole.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace LordaTor
{
    internal class CompileElements
    {
        ///<summary>
        ///标记识别并自动分页，尽力不在标签中间分页。
        ///value：传入以XML完整标记组成，或者包含以XML完整标记组成的HTML字符串。
        ///pageLength：预设页面长度
        ///pageNo：返回指定页面
        ///</summary>
        public string Execute(string value, int pageLength, int pageNo)
        {
            int index, length;
            // Self-closing tags such as "<br/>" are not counted as opening tags, since they have no
            // closing tag.
            string regexBegin = @"<\w+?>|<\w+?\s*?[^<>]*?(?<!/)>";
            // Closing tags are matched only in the bare form "</name>". Both patterns need a word
            // character right after "<", so comments and "<!" or "<?" declarations are not counted
            // as tags.
            string regexEnd = @"</\w+?>";
            Regex beginRegex = new Regex(regexBegin, RegexOptions.Singleline);
            Regex endRegex = new Regex(regexEnd, RegexOptions.Singleline);
            MatchCollection beginMatches = beginRegex.Matches(value);
            MatchCollection endMatches = endRegex.Matches(value);
            if (beginMatches == null && endMatches == null)
            {
                return value; //无任何标记
            }
            else
            {
                if (beginMatches == null) return value; //没有标记开始标记，但有结束标记
                if (endMatches == null) return value; //没有标记结束标记，但有开始标记
                // The two counts must be equal: one unpaired tag anywhere returns the whole input,
                // whatever pageNo is.
                if (beginMatches.Count != endMatches.Count) return value; //标签不配对，不能按XML要求组成配对标签。
                // With no tags at all, control falls through to the final return, and the input
                // comes back whole.
                if (beginMatches.Count > 0)
                {
                    List<StringBuilder> builderList = new List<StringBuilder>();
                    int count = beginMatches.Count;
                    // These two arrays hold, side by side, the match numbers of each outermost
                    // pair found; arrayIndex counts the pairs filled so far.
                    int[] beginTagIndexes = new int[count];
                    int[] endTagIndexes = new int[count];
                    int arrayIndex = 0;
                    //查找配对标记，即匹配到的第一个开始标记<>配对第一个匹配到结束标记</>
                    //假设有如下四个XML标记对
                    //标记   开始标记下标    结束标记下标
                    //1      3        4
                    //2      7        5
                    //3      10       13
                    //4      11       11
                    //第一次循环到数组第二个元素，第一次匹配到标记2，那么这个标记两边是不是配对关系呢？
                    //判断方法：所有大于开始标记下标值的结束标记下标值的总数（XML中标记必然配对出现，不会多出或少出结束标记）
                    //等于开始标记下标到当前已有的开始标记下标中，小于循环指向的结束标记下标的数量之和。
                    //以上说法听起来有点绕口，简单说，计算方法第一步用第一个开始标记循环所有结束标记，
                    //从当前开始标记找后面的结束标记的数量，结束标记的下标大于开始标记的下标
                    //就让innerXmlCount = innerXmlCount + 1;
                    //第二步，循环数组从开头到当前数组，查找符合以下条件的结束标记声明变量 
                    //endOutXmlCount = endOutXmlCount + 1;
                    //条件1结束标记的下标等于或小于当前循环指向的结束标记的下标
                    //条件2结束标记的下标大于当前开始标记的下标
                    //第三步比较innerXmlCount与endOutXmlCount，如果它们相等就是最小匹配的配对标记了。
                    //以下是双循环的实现
                    //第一次循环到数组第二个元素
                    //排除上一次循环已匹配的情况
                    //循环位于最后的数组中的结束标记匹配开始标记
                    //大于假设的开始标记的下标
                    //以开始标记循环结束标记，内循环从指向的
                    //当前开始标记寻找配对的结束标记
                    //当前开始标记寻找到的结束标记数量
                    for (int i = 0; i < count; i++)
                    {
                        if (i > 0)
                        {
                            // A begin tag lying before the end of the last pair found is nested
                            // inside that pair, so it is skipped and only outermost pairs are
                            // recorded.
                            if (beginMatches[i].Index < endMatches[endTagIndexes[arrayIndex - 1]].Index) continue;
                        }
                        for (int j = 0; j < count; j++)
                        {
                            if (endMatches[j].Index > beginMatches[i].Index)
                            {
                                // Worked example: for "<a><b></b></a><c></c>" the begin tags sit
                                // at 0, 3 and 14, and the end tags at 6, 10 and 17. For the begin
                                // at 0, the end at 6 gives inner 2 against endOut 1 and is passed
                                // over. The end at 10 gives 2 against 2 and closes it. The begin
                                // at 3 is then skipped as nested, and the begin at 14 pairs with
                                // the end at 17 (1 against 1).
                                int innerXmlCount = 0;
                                int endOutXmlCount = 0;
                                for (int n = i; n < count; n++)
                                {
                                    // Counts begin tags from this one onward, itself included,
                                    // that open before end j.
                                    if (beginMatches[n].Index < endMatches[j].Index)
                                        innerXmlCount++;
                                }
                                for (int k = 0; k <= j; k++)
                                {
                                    // Counts end tags up to j that come after this begin; equality
                                    // with the inner count means everything opened inside is
                                    // closed by j.
                                    if (endMatches[k].Index <= endMatches[j].Index)
                                    {
                                        if (endMatches[k].Index > beginMatches[i].Index)
                                            endOutXmlCount++;
                                    }
                                }
                                if (innerXmlCount == endOutXmlCount)
                                {
                                    beginTagIndexes[arrayIndex] = i;
                                    endTagIndexes[arrayIndex] = j;
                                    arrayIndex++;
                                    // The first balancing end is the nearest matching close, so
                                    // the search for this begin tag stops.
                                    break;
                                }
                            }
                        }
                    }
                    if (beginMatches[0].Index > 0)
                    {
                        // Text before the first pair starts page one; if the input opens with a
                        // tag, page one starts empty.
                        builderList.Add(new StringBuilder(value.Substring(0, beginMatches[beginTagIndexes[0]].Index)));
                    }
                    else
                    {
                        builderList.Add(new StringBuilder());
                    }
                    for (int i = 0; i < arrayIndex; i++)
                    {
                        index = beginMatches[beginTagIndexes[i]].Index;
                        length = endMatches[endTagIndexes[i]].Index + endMatches[endTagIndexes[i]].Length - index;
                        // A unit is never split: with pageLength 5, the eight-character "<a>x</a>"
                        // still goes whole onto an empty first page.
                        if (builderList[builderList.Count - 1].Length >= pageLength)
                        {
                            builderList.Add(new StringBuilder(value.Substring(index, length)));
                        }
                        else
                        {
                            builderList[builderList.Count - 1].Append(value.Substring(index, length));
                        }
                        if (i != arrayIndex - 1)
                        {
                            // The gap between consecutive pairs is its own unit and may be empty.
                            // For "<a>x</a><b>y</b>" with pageLength 5, the empty gap opens page
                            // two for "<b>y</b>", and the empty tail then opens a third, empty
                            // page.
                            index = endMatches[endTagIndexes[i]].Index + endMatches[endTagIndexes[i]].Length;
                            length = beginMatches[beginTagIndexes[i + 1]].Index - index;
                            if (builderList[builderList.Count - 1].Length >= pageLength)
                            {
                                builderList.Add(new StringBuilder(value.Substring(index, length)));
                            }
                            else
                            {
                                builderList[builderList.Count - 1].Append(value.Substring(index, length));
                            }
                        }
                        else
                        {
                            // The tail after the last pair runs to the end of the input and is
                            // packed by the same rule.
                            index = endMatches[endTagIndexes[i]].Index + endMatches[endTagIndexes[i]].Length;
                            length = value.Length - index;
                            if (builderList[builderList.Count - 1].Length >= pageLength)
                            {
                                builderList.Add(new StringBuilder(value.Substring(index, length)));
                            }
                            else
                            {
                                builderList[builderList.Count - 1].Append(value.Substring(index, length));
                            }
                        }
                    }
                    // pageNo counts from 1. A number beyond the pages built gives null.
                    return pageNo > builderList.Count ? null : builderList[pageNo - 1].ToString();
                }
            }
            return value;
        }
    }
}
