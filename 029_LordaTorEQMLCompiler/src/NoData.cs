/*
 * Compiles a nodata element into an else block and stores it in a Replace slot of the nearest
 * enclosing data element instead of writing to OUT. That element's method text holds the matching
 * marker, so the block follows its row check, as with {--replace2--} in DataPaging. Slot 1 is used
 * for selectrow, readfile and datarow, and slot 2 for the top and paging kinds.
 */
using System.Text;

namespace LordaTor.EQMLCompiler
{
    /// <summary>
    /// 空數據執行編譯器
    /// </summary>
    class NoData
    {
        public void Compile(InCompileElement IN, CompileOutput OUT)
        {
            if (OUT.Finished) return;

            if (IN.Name == "nodata")
            {
                //沒有數據執行
                for (InCompileElement child = IN.Parent; child != null; child = child.Parent)
                {
                    if (child.Name == "selectrow" || child.Name == "readfile" || child.Name == "datarow")
                    {
                        StringBuilder noDataEQMLCompile = new StringBuilder();
                        noDataEQMLCompile.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));
                        // ResolvePlaceholders on Processor is applied to the compiled body before it is wrapped.
                        IN.Processor.ResolvePlaceholders(noDataEQMLCompile);

                        child.Replace[1] = "            else\r\n            {\r\n" + noDataEQMLCompile.ToString() + "            }\r\n";
                        break;
                    }
                    else if (child.Name == "selecttop" || child.Name == "readtop" || child.Name == "datatable")
                    {
                        StringBuilder noDataEQMLCompile = new StringBuilder();
                        noDataEQMLCompile.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));
                        IN.Processor.ResolvePlaceholders(noDataEQMLCompile);

                        child.Replace[2] = "            else\r\n            {\r\n" + noDataEQMLCompile.ToString() + "            }\r\n";
                        break;
                    }
                    else if (child.Name == "selectpaging" || child.Name == "readpaging" || child.Name == "datapaging")
                    {
                        StringBuilder noDataEQMLCompile = new StringBuilder();
                        noDataEQMLCompile.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));
                        IN.Processor.ResolvePlaceholders(noDataEQMLCompile);

                        child.Replace[2] = "            else\r\n            {\r\n" + noDataEQMLCompile.ToString() + "            }\r\n";
                        break;
                    }
                }

                // Without a matching ancestor the compiled content is stored nowhere, yet the
                // element is still marked handled and finished.
                OUT.Handled = true;
                OUT.Finished = true;
            }
        }
    }
}
