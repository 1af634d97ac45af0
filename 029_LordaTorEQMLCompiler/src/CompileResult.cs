/*
 * Collects the results of a two-step build and renders them as an HTML table. The first step turns
 * source files into C# files and its results go in EspToCs; the second compiles C# into DLLs and
 * its results go in CsToDll. ToHtml walks each list twice: once to count failures for the step
 * heading, then once to write a numbered row group per entry, where a failed entry gets a
 * clickable link and an error block. Error ids run across both lists. Save wraps the table in a
 * complete XHTML page and writes it to a file.
 */
using System.Collections;
using System.Text;
using LordaTor;

namespace LordaTor.EQMLCompiler
{
    public class CompileResult
    {
        /// <summary>
        /// Holds EspToCsResult items. ToHtml casts every element to that type, so any other kind of
        /// object added here throws InvalidCastException when rendering.
        /// </summary>
        public ArrayList EspToCs = new ArrayList();

        /// <summary>
        /// Holds CsToDllResult items. ToHtml casts every element to that type, with the same
        /// InvalidCastException if another type is added.
        /// </summary>
        public ArrayList CsToDll = new ArrayList();

        public StringBuilder ToHtml()
        {
            StringBuilder result = new StringBuilder("<table cellpadding=\"0\">");

            // The spacer row sets the 10-pixel number column. It is written only when at least one
            // result exists, so an empty result renders as an empty table.
            if (this.EspToCs.Count > 0 || this.CsToDll.Count > 0)
            {
                result.Append("<tr><td width=\"10\"></td><td></td></tr>");
            }

            EspToCsResult ecr = null;
            int errorCount;
            int iTemp;

            if (this.EspToCs.Count > 0)
            {
                ecr = null;
                errorCount = 0;

                for (iTemp = 0; iTemp < this.EspToCs.Count; iTemp++)
                {
                    ecr = (EspToCsResult)this.EspToCs[iTemp];

                    if (!ecr.IsSucceed)
                    {
                        errorCount++;
                    }
                }

                // The heading comes before the entries, so failures are counted in the earlier
                // pass; for example, three entries with one failure print a count of 1.
                result.Append("<tr><td colspan=\"2\"><b>第一步:esp文件(eqml语言源文件)编译为cs文件(c#语言源文件),编译完成 -- " + errorCount + " 个错误</b></td></tr>");

                for (iTemp = 0; iTemp < this.EspToCs.Count; iTemp++)
                {
                    ecr = (EspToCsResult)this.EspToCs[iTemp];

                    if (ecr.IsSucceed)
                    {
                        // Successful entries list the source path, then the two generated paths on
                        // unnumbered rows below it.
                        result.Append("<tr><td align=\"right\">" + (iTemp + 1) + ".</td><td>" + ecr.EspPath + "</td></tr>");
                        result.Append("<tr><td align=\"right\"></td><td>" + ecr.AshxPath + "</td></tr>");
                        result.Append("<tr><td align=\"right\"></td><td>" + ecr.CsPath + "</td></tr>");
                    }
                    else
                    {
                        // The ShowError argument and the div id below use the same index, so each
                        // link is paired with its own error block.
                        result.Append("<tr><td align=\"right\">" + (iTemp + 1) + ".</td><td><a class=\"compileerrorlink\" onclick=\"ShowError(" + iTemp + ");\">" + ecr.EspPath + "   编译失败</a></td></tr>");
                        result.Append("<tr><td></td><td><div class=\"compileerror\" id=\"error" + iTemp + "\"><b>错误源：</b><br/>" + ecr.ErrorMessage + "<br/><br/><b>详细：</b><br/>" + ecr.AllErrorMessage + "</div></td></tr>");
                    }
                }
            }

            CsToDllResult cdr = null;

            if (this.CsToDll.Count > 0)
            {
                cdr = null;
                errorCount = 0;

                for (iTemp = 0; iTemp < this.CsToDll.Count; iTemp++)
                {
                    cdr = (CsToDllResult)this.CsToDll[iTemp];

                    if (!cdr.IsSucceed)
                    {
                        errorCount++;
                    }
                }

                // A blank row separates the second step's block from the first.
                result.Append("<tr><td><br/></td><td></td></tr>");
                result.Append("<tr><td colspan=\"2\"><b>第二步:cs文件(c#语言源文件)编译为dll文件(动态链接库文件),编译完成 -- " + errorCount + " 个错误</b></td></tr>");

                for (iTemp = 0; iTemp < this.CsToDll.Count; iTemp++)
                {
                    cdr = (CsToDllResult)this.CsToDll[iTemp];

                    if (cdr.IsSucceed)
                    {
                        // The visible numbering restarts at 1 for this step, but the error ids
                        // below do not restart.
                        result.Append("<tr><td align=\"right\">" + (iTemp + 1) + ".</td><td>" + cdr.CodePath + "</td></tr>");
                        result.Append("<tr><td align=\"right\"></td><td>" + cdr.DllPath + "</td></tr>");
                    }
                    else
                    {
                        // The index is offset by EspToCs.Count so ids continue after the first
                        // step's ids; with 3 first-step entries, the first second-step failure
                        // uses ShowError(3) and id error3.
                        result.Append("<tr><td align=\"right\">" + (iTemp + 1) + ".</td><td><a class=\"compileerrorlink\" onclick=\"ShowError(" + (this.EspToCs.Count + iTemp) + ");\">" + cdr.CodePath + "   编译失败</a></td></tr>");
                        result.Append("<tr><td></td><td><div class=\"compileerror\" id=\"error" + (this.EspToCs.Count + iTemp) + "\"><b>错误源：</b><br/>" + cdr.ErrorMessage + "<br/><br/><b>详细：</b><br/>" + cdr.AllErrorMessage + "</div></td></tr>");
                    }
                }
            }

            result.Append("</table>");
            return result;
        }

        public void Save(string physicalFilePath)
        {
            // ToHtml builds a new builder on each call, so inserting the page head at position 0
            // and appending the closing tags changes only this copy.
            StringBuilder html = this.ToHtml();
            html.Insert(0, "<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\"><html><head><title>编译结果</title><link rel=\"shortcut icon\" href=\"../icon.ico\"/><link rel=\"stylesheet\" type=\"text/css\" href=\"../compileresult.css\"/><script src=\"../utility.js\"></script></head><body>");
            html.Append("</body></html>");
            LordaTor.IOUtility.File.WriteString(physicalFilePath, false, html.ToString());
        }
    }
}
