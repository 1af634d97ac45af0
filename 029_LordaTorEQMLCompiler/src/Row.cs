using System;
using System.Text;
using LordaTor;
using LordaTor.DBUtility;

namespace LordaTor.EQMLCompiler
{
    /// <summary>
    /// Keeps no fields of its own. Every counter, mark and select list it updates lives on the
    /// InCompileElement nodes (ID, Sign, Replace) or on the compiler reached through the context,
    /// so the results depend only on the element tree and on the order in which elements are
    /// compiled.
    /// </summary>
    class Row
    {
        // Row-level compiling.
        public void Compile(InCompileElement IN, CompileOutput OUT)
        {
            // Finished is checked first so that an element another handler has completed is left
            // alone. This method sets Finished itself once it has emitted a row body, so later
            // handlers given the same output leave the row untouched as well.
            if (OUT.Finished)
            {
                return;
            }

            // Only elements named row are compiled here. Every other element returns with OUT
            // unchanged, leaving Handled and Finished as they were for other handlers to decide.
            if (IN.Name == "row")
            {
                // The climb stops at the first rows ancestor because that branch always returns,
                // so an outer rows element is never used. A row with no rows ancestor writes
                // nothing at all, neither a method nor a call, and leaves Handled unset.
                for (InCompileElement parent = IN.Parent; parent != null; parent = parent.Parent)
                {
                    if (parent.Name == "rows")
                    {
                        // Sign[1] on the rows element counts the row children compiled so far:
                        // empty becomes 1, and each later row adds one to the parsed value. In
                        // this method the count serves only to build distinct row IDs, so two rows
                        // under one rows element never share a method name.
                        if (string.IsNullOrEmpty(parent.Sign[1]))
                        {
                            parent.Sign[1] = "1";
                        }
                        else
                        {
                            parent.Sign[1] = (int.Parse(parent.Sign[1]) + 1).ToString();
                        }

                        // For a rows element with ID list1, the first row compiled gets ID
                        // list1Row1 and the second list1Row2. The number follows compile order.
                        // The ID also names the StopIndex local written for counted and star rows
                        // below.
                        IN.ID = parent.ID + "Row" + parent.Sign[1];

                        // Only the first character is upper-cased to form the method name, so
                        // list1Row2 becomes List1Row2. The ID always contains the text Row, so it
                        // is never empty and neither Substring call can throw.
                        string name = IN.ID.Substring(0, 1).ToUpper() + IN.ID.Substring(1, (IN.ID.Length - 1));
                        // The method header is written to ExtraText now, the branches below append
                        // the compiled inner EQML, and the closing brace is appended last. This
                        // order makes the inner output the method body. The generated method takes
                        // the page's StringBuilder as result, and every call site passes result
                        // on.
                        OUT.ExtraText.Append("        private void " + name + "(System.Text.StringBuilder result)\r\n");
                        OUT.ExtraText.Append("        {\r\n");

                        // From the rows element the walk climbs to the nearest data block. Top
                        // kinds (selecttop, readtop, datatable) reach their table as this._ID.Rows
                        // and paging kinds as this._ID.Value.Rows. The break at the end of each
                        // branch means only that first block is used, even when blocks are nested.
                        for (InCompileElement p = parent.Parent; p != null; p = p.Parent)
                        {
                            // selecttop, readtop and datatable share one branch because all three
                            // expose their rows the same way in the generated code; only the ID of
                            // the block found here changes the expressions.
                            if (p.Name == "selecttop" || p.Name == "readtop" || p.Name == "datatable")
                            {
                                // rowIndex names one cursor field per rows element in the
                                // generated class, shared by all its row children, so each row
                                // starts where the previous one stopped. stopIndex names a local
                                // in the generated body, and building it from the row ID keeps two
                                // counted rows from declaring the same local.
                                string rowIndex = "this._" + parent.ID + "RowIndex";
                                string stopIndex = IN.ID + "StopIndex";
                                // count chooses how many table rows this row element consumes:
                                // one, a fixed number, or the rest of the table when it is *. The
                                // attribute text is used as it stands, without trimming or
                                // validation.
                                string param = IN.GetAttribute("count");

                                // A missing or empty count attribute is read as 1, so a plain row
                                // element renders exactly one table row.
                                if (string.IsNullOrEmpty(param))
                                {
                                    param = "1";
                                }

                                // 0, 1 and any text starting with '-' are all compiled as a single
                                // row, so count 0 and count -2 still render one row and add 1 to
                                // the total. Texts such as 00 or +1 do not match here and go to
                                // the fixed-count branch.
                                if (param == "0" || param == "1" || param.StartsWith("-"))
                                {
                                    // Replace[0] on the rows element keeps the total of table rows
                                    // taken by fixed-count rows so far. While it is empty this is
                                    // the first such row, and its call is written with no bounds
                                    // check, so the first row is always called.
                                    if (string.IsNullOrEmpty(parent.Replace[0]))
                                    {
                                        // The call renders the row at the current cursor and the
                                        // increment then moves the cursor on, so the next row
                                        // element reads the following table row.
                                        OUT.BodyText.Append("            this." + name + "(result);\r\n");
                                        OUT.BodyText.Append("            ++" + rowIndex + ";\r\n");
                                        // Compiling the inner EQML at this point places it between
                                        // the method header written above and the closing brace
                                        // written after the climb, so the row's own tags become
                                        // the body of List1Row1-style methods.
                                        OUT.ExtraText.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));

                                        // The total starts at 1 for this first single row; later
                                        // rows add to it.
                                        parent.Replace[0] = "1";
                                    }
                                    else
                                    {
                                        // Later single rows are guarded by the table size. With 3
                                        // table rows and the cursor at 3, the test 3 > 3 is false,
                                        // so neither the call nor the increment runs and the
                                        // cursor stays at 3 for any rows after it.
                                        OUT.BodyText.Append("            if (this._" + p.ID + ".Rows.Count > " + rowIndex + ")\r\n");
                                        OUT.BodyText.Append("            {\r\n");
                                        OUT.BodyText.Append("            this." + name + "(result);\r\n");
                                        OUT.BodyText.Append("            ++" + rowIndex + ";\r\n");
                                        OUT.BodyText.Append("            }\r\n");
                                        OUT.ExtraText.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));

                                        // Each guarded single row still adds 1 to the total
                                        // whether or not its generated test passes at run time, so
                                        // two earlier single rows and this one give 3.
                                        parent.Replace[0] = (int.Parse(parent.Replace[0]) + 1).ToString();
                                    }
                                }
                                else if (param == "*")
                                {
                                    // Sign[0] records that a star row under this rows element has
                                    // already written its loop. Only the first star row loops; any
                                    // later star row is compiled exactly like count 1, with the
                                    // same unguarded-first rule, guard and total update.
                                    if (parent.Sign[0] == "*")
                                    {
                                        // An empty total here means no fixed-count row has been
                                        // compiled yet, so even this fallback call is written
                                        // without a guard.
                                        if (string.IsNullOrEmpty(parent.Replace[0]))
                                        {
                                            OUT.BodyText.Append("            this." + name + "(result);\r\n");
                                            OUT.BodyText.Append("            ++" + rowIndex + ";\r\n");
                                            OUT.ExtraText.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));

                                            parent.Replace[0] = "1";
                                        }
                                        else
                                        {
                                            // This is the same guarded call as a later single row,
                                            // reading the size of the top-kind table.
                                            OUT.BodyText.Append("            if(this._" + p.ID + ".Rows.Count > " + rowIndex + ")\r\n");
                                            OUT.BodyText.Append("            {\r\n");
                                            OUT.BodyText.Append("            this." + name + "(result);\r\n");
                                            OUT.BodyText.Append("            ++" + rowIndex + ";\r\n");
                                            OUT.BodyText.Append("            }\r\n");
                                            OUT.ExtraText.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));

                                            // The fallback adds 1 to the total just as count 1
                                            // would.
                                            parent.Replace[0] = (int.Parse(parent.Replace[0]) + 1).ToString();
                                        }
                                    }
                                    else
                                    {
                                        // The first star row sets the mark and then writes a loop
                                        // over the rows left for it. Unlike every other case it
                                        // adds nothing to Replace[0], so it does not count toward
                                        // the total that fixed rows build up.
                                        parent.Sign[0] = "*";
                                        // The placeholder {--replace0--} is written literally and
                                        // this method does not replace it. If it is later replaced
                                        // by 3, then with 10 table rows and the cursor at 1 the
                                        // stop index is 1 + (10 - 3) = 8, which leaves rows 8 and
                                        // 9 for the rows after the star.
                                        OUT.BodyText.Append("            int " + stopIndex + " = " + rowIndex + " + (this._" + p.ID + ".Rows.Count - {--replace0--});\r\n");
                                        // The clamp keeps the loop inside the table: a stop index
                                        // of 12 on a 10-row table is lowered to 10. A stop index
                                        // at or below the cursor makes the loop run zero times,
                                        // and the cursor stays where it was.
                                        OUT.BodyText.Append("            if (" + stopIndex + " > this._" + p.ID + ".Rows.Count)\r\n");
                                        OUT.BodyText.Append("            {\r\n");
                                        OUT.BodyText.Append("            " + stopIndex + " = this._" + p.ID + ".Rows.Count;\r\n");
                                        OUT.BodyText.Append("            }\r\n");
                                        // The loop has no initialiser, so it starts at the shared
                                        // cursor and leaves it equal to stopIndex, where the next
                                        // row element carries on.
                                        OUT.BodyText.Append("            for (; " + rowIndex + " < " + stopIndex + "; ++" + rowIndex + ")\r\n");
                                        OUT.BodyText.Append("            {\r\n");
                                        OUT.BodyText.Append("            this." + name + "(result);\r\n");
                                        OUT.BodyText.Append("            }\r\n");
                                        // The row body is compiled once here, however many times
                                        // the generated loop calls the method at run time.
                                        OUT.ExtraText.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));
                                    }
                                }
                                else
                                {
                                    // Any other count is pasted in as an integer literal. With
                                    // count 4, cursor 2 and 5 table rows, stopIndex is 2 + 4 = 6,
                                    // clamped to 5, so rows 2, 3 and 4 are rendered and the cursor
                                    // ends at 5.
                                    OUT.BodyText.Append("            int " + stopIndex + " = " + rowIndex + " + " + param + ";\r\n");
                                    OUT.BodyText.Append("            if (" + stopIndex + " > this._" + p.ID + ".Rows.Count)\r\n");
                                    OUT.BodyText.Append("            {\r\n");
                                    OUT.BodyText.Append("            " + stopIndex + " = this._" + p.ID + ".Rows.Count;\r\n");
                                    OUT.BodyText.Append("            }\r\n");
                                    // As with the star loop, the cursor is advanced by the loop
                                    // itself, so no separate increment is written after it.
                                    OUT.BodyText.Append("            for (; " + rowIndex + " < " + stopIndex + "; ++" + rowIndex + ")\r\n");
                                    OUT.BodyText.Append("            {\r\n");
                                    OUT.BodyText.Append("            this." + name + "(result);\r\n");
                                    OUT.BodyText.Append("            }\r\n");
                                    OUT.ExtraText.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));

                                    // The count joins the running total: an empty total takes the
                                    // text as it is, otherwise both are parsed and added, so
                                    // earlier counts of 2 and 4 give 6. A count that is not an
                                    // integer is still pasted into the generated code unchanged,
                                    // and int.Parse throws FormatException either here or when the
                                    // next row adds to the total.
                                    if (string.IsNullOrEmpty(parent.Replace[0]))
                                    {
                                        parent.Replace[0] = param;
                                    }
                                    else
                                    {
                                        parent.Replace[0] = (int.Parse(parent.Replace[0]) + int.Parse(param)).ToString();
                                    }
                                }
                                // Handled and Finished tell the caller this row is done, and break
                                // ends the climb so an outer data block cannot add a second set of
                                // call sites for the same row.
                                OUT.Handled = true;
                                OUT.Finished = true;
                                break;
                            }
                            else if (p.Name == "selectpaging" || p.Name == "readpaging" || p.Name == "datapaging")
                            {
                                // The cursor field is still named after the rows element, not the
                                // paging block, so cursor state is shared across all rows of one
                                // rows element here too.
                                string rowIndex = "this._" + parent.ID + "RowIndex";
                                string stopIndex = IN.ID + "StopIndex";
                                // The count attribute is read the same way as for the top kinds,
                                // with 1 used when it is missing or empty.
                                string param = IN.GetAttribute("count");

                                if (string.IsNullOrEmpty(param))
                                {
                                    param = "1";
                                }

                                // The single-row group is again 0, 1 or any negative count; all of
                                // them take one row and add 1 to the total.
                                if (param == "0" || param == "1" || param.StartsWith("-"))
                                {
                                    // An empty Replace[0] means no fixed-count row has been
                                    // compiled yet under this rows element, so the first call is
                                    // written without a guard.
                                    if (string.IsNullOrEmpty(parent.Replace[0]))
                                    {
                                        OUT.BodyText.Append("            this." + name + "(result);\r\n");
                                        OUT.BodyText.Append("            ++" + rowIndex + ";\r\n");
                                        OUT.ExtraText.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));

                                        parent.Replace[0] = "1";
                                    }
                                    else
                                    {
                                        // The guard compares the cursor with Value.Rows.Count, so
                                        // when Value holds 2 rows a third single row renders
                                        // nothing and leaves the cursor at 2.
                                        OUT.BodyText.Append("            if (this._" + p.ID + ".Value.Rows.Count > " + rowIndex + ")\r\n");
                                        OUT.BodyText.Append("            {\r\n");
                                        OUT.BodyText.Append("            this." + name + "(result);\r\n");
                                        OUT.BodyText.Append("            ++" + rowIndex + ";\r\n");
                                        OUT.BodyText.Append("            }\r\n");
                                        OUT.ExtraText.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));

                                        // The total grows by one, exactly as in the top-kind
                                        // branch.
                                        parent.Replace[0] = (int.Parse(parent.Replace[0]) + 1).ToString();
                                    }
                                }
                                else if (param == "*")
                                {
                                    // A second star row under the same rows element falls back to
                                    // single-row handling, because only one loop over the
                                    // remaining rows is written per rows element.
                                    if (parent.Sign[0] == "*")
                                    {
                                        if (string.IsNullOrEmpty(parent.Replace[0]))
                                        {
                                            OUT.BodyText.Append("            this." + name + "(result);\r\n");
                                            OUT.BodyText.Append("            ++" + rowIndex + ";\r\n");
                                            OUT.ExtraText.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));

                                            parent.Replace[0] = "1";
                                        }
                                        else
                                        {
                                            // This guarded fallback uses the Value table's size,
                                            // matching the single-row case above.
                                            OUT.BodyText.Append("            if (this._" + p.ID + ".Value.Rows.Count > " + rowIndex + ")\r\n");
                                            OUT.BodyText.Append("            {\r\n");
                                            OUT.BodyText.Append("            this." + name + "(result);\r\n");
                                            OUT.BodyText.Append("            ++" + rowIndex + ";\r\n");
                                            OUT.BodyText.Append("            }\r\n");
                                            OUT.ExtraText.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));

                                            parent.Replace[0] = (int.Parse(parent.Replace[0]) + 1).ToString();
                                        }
                                    }
                                    else
                                    {
                                        // The first star row claims the rest of the table and sets
                                        // the mark that turns any later star row into a single
                                        // row.
                                        parent.Sign[0] = "*";
                                        // The placeholder is written unresolved here too, while
                                        // the number of rows comes from Value.Rows.Count instead
                                        // of Rows.Count.
                                        OUT.BodyText.Append("            int " + stopIndex + " = " + rowIndex + " + (this._" + p.ID + ".Value.Rows.Count - {--replace0--});\r\n");
                                        OUT.BodyText.Append("            if (" + stopIndex + " > this._" + p.ID + ".Value.Rows.Count)\r\n");
                                        OUT.BodyText.Append("            {\r\n");
                                        // The clamp lowers the stop index to the size of the Value
                                        // table, so a stop index of 15 with 12 rows becomes 12.
                                        OUT.BodyText.Append("            " + stopIndex + " = this._" + p.ID + ".Value.Rows.Count;\r\n");
                                        OUT.BodyText.Append("            }\r\n");
                                        // The loop starts at the current cursor value and leaves
                                        // the cursor at the stop index for the next row element.
                                        OUT.BodyText.Append("            for (; " + rowIndex + " < " + stopIndex + "; ++" + rowIndex + ")\r\n");
                                        OUT.BodyText.Append("            {\r\n");
                                        OUT.BodyText.Append("            this." + name + "(result);\r\n");
                                        OUT.BodyText.Append("            }\r\n");
                                        OUT.ExtraText.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));
                                    }
                                }
                                else
                                {
                                    // A fixed count of 3 with the cursor at 0 and 2 rows in Value
                                    // gives stopIndex 3, clamped to 2, so two rows render and the
                                    // cursor ends at 2.
                                    OUT.BodyText.Append("            int " + stopIndex + " = " + rowIndex + " + " + param + ";\r\n");
                                    OUT.BodyText.Append("            if (" + stopIndex + " > this._" + p.ID + ".Value.Rows.Count)\r\n");
                                    OUT.BodyText.Append("            {\r\n");
                                    OUT.BodyText.Append("            " + stopIndex + " = this._" + p.ID + ".Value.Rows.Count;\r\n");
                                    OUT.BodyText.Append("            }\r\n");
                                    OUT.BodyText.Append("            for (; " + rowIndex + " < " + stopIndex + "; ++" + rowIndex + ")\r\n");
                                    OUT.BodyText.Append("            {\r\n");
                                    OUT.BodyText.Append("            this." + name + "(result);\r\n");
                                    OUT.BodyText.Append("            }\r\n");
                                    OUT.ExtraText.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));

                                    // The fixed count is added to the total the same way as in the
                                    // top-kind branch, with the same FormatException when the text
                                    // is not an integer.
                                    if (string.IsNullOrEmpty(parent.Replace[0]))
                                    {
                                        parent.Replace[0] = param;
                                    }
                                    else
                                    {
                                        parent.Replace[0] = (int.Parse(parent.Replace[0]) + int.Parse(param)).ToString();
                                    }
                                }
                                // The paging branch also marks the row handled and finished and
                                // ends the climb at this block.
                                OUT.Handled = true;
                                OUT.Finished = true;
                                break;
                            }
                        }

                        // The closing brace is appended even when no data block was found. In that
                        // case the row gets an empty method, no call site is written, and Handled
                        // and Finished stay unset.
                        OUT.ExtraText.Append("        }\r\n\r\n");
                        return;
                    }
                }
            }
        }

        // Row-level and string type
        public void String(CompileContext IN, TagResult OUT)
        {
            // A tag that already has a replacement is left alone, so the first resolver to succeed
            // decides the expression.
            if (OUT.StopProcessing)
            {
                return;
            }

            // parent starts at the element that holds the tag and serves as the cursor of the
            // rowno and datano walks below.
            InCompileElement parent = IN.Element;

            // TagAttributes picks the resolver: row, ros, sum, avg, min, max and cou each have
            // one. Returning straight after the call means a prefixed tag never reaches the rowno
            // or datano checks, even if its resolver found nothing.
            if (IN.TagAttributes == "row")
            {
                StringRow(IN, OUT);
                return;
            }

            if (IN.TagAttributes == "ros")
            {
                StringRos(IN, OUT);
                return;
            }

            if (IN.TagAttributes == "sum")
            {
                StringSum(IN, OUT);
                return;
            }

            if (IN.TagAttributes == "avg")
            {
                StringAvg(IN, OUT);
                return;
            }

            if (IN.TagAttributes == "min")
            {
                StringMin(IN, OUT);
                return;
            }

            if (IN.TagAttributes == "max")
            {
                StringMax(IN, OUT);
                return;
            }

            if (IN.TagAttributes == "cou")
            {
                StringCou(IN, OUT);
                return;
            }

            // {$rowno} yields the 1-based position of the current table row as text, taken from
            // the cursor of the nearest usable rows element.
            if (IN.TagName == "{$rowno}")
            {
                for (; parent != null; parent = parent.Parent)
                {
                    // A nodata element marks the tag so that the next rows element above it is
                    // passed over, and a data block clears the mark. In selecttop > rows > row >
                    // nodata > {$rowno} the inner rows is skipped, selecttop clears the mark, and
                    // only an outer rows, if there is one, can supply the number.
                    if (parent.Name == "nodata")
                    {
                        IN.IsHandled = true;
                    }
                    else if (parent.Name == "selecttop" || parent.Name == "selectpaging" || parent.Name == "readtop" || parent.Name == "readpaging" || parent.Name == "datatable" || parent.Name == "datapaging")
                    {
                        IN.IsHandled = false;
                    }
                    else if (parent.Name == "rows" && !IN.IsHandled)
                    {
                        // The cursor field of the rows element holds a zero-based index, so one is
                        // added for display.
                        string rowIndex = "this._" + parent.ID + "RowIndex";

                        // With the cursor at 0 the generated expression yields the text 1; with
                        // the cursor at 9 it yields 10.
                        OUT.Replacement = "(" + rowIndex + "+1).ToString()";
                        OUT.IsReplaced = true;
                        OUT.StopProcessing = true;
                        return;
                    }
                }
            }
            else if (IN.TagName == "{$datano}")
            {
                // The same nodata and data-block rules as for rowno decide which rows element is
                // used.
                for (; parent != null; parent = parent.Parent)
                {
                    if (parent.Name == "nodata")
                    {
                        IN.IsHandled = true;
                    }
                    else if (parent.Name == "selecttop" || parent.Name == "selectpaging" || parent.Name == "readtop" || parent.Name == "readpaging" || parent.Name == "datatable" || parent.Name == "datapaging")
                    {
                        IN.IsHandled = false;
                    }
                    else if (parent.Name == "rows" && !IN.IsHandled)
                    {
                        // From the usable rows element an inner walk finds the nearest data block,
                        // whose kind decides whether page offsets apply. With no data block above,
                        // the inner walk ends and the outer walk simply continues upward.
                        for (InCompileElement sel = parent.Parent; sel != null; sel = sel.Parent)
                        {
                            if (sel.Name == "selectpaging" || sel.Name == "readpaging" || sel.Name == "datapaging")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";

                                // For paging blocks the number counts earlier pages: PageSize 20,
                                // PageNo 3 and cursor 4 give 20 * (3 - 1) + 4 + 1 = 45.
                                OUT.Replacement = "(this._" + sel.ID + ".PageSize*(this._" + sel.ID + ".PageNo-1)+" + rowIndex + "+1).ToString()";
                                OUT.IsReplaced = true;
                                OUT.StopProcessing = true;
                                return;
                            }
                            else if (sel.Name == "selecttop" || sel.Name == "readtop" || sel.Name == "datatable")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";

                                // Top kinds have no pages, so the number is the cursor plus one,
                                // the same as rowno.
                                OUT.Replacement = "(" + rowIndex + "+1).ToString()";
                                OUT.IsReplaced = true;
                                OUT.StopProcessing = true;
                                return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves {$row.*} tags to string expressions. The walk goes upward from the tag and the
        /// first element that can answer supplies the expression: readfile gives file properties,
        /// selectrow a cell read through its own indexer, and rows a cell of the current row of the
        /// data block above it.
        /// </summary>
        private void StringRow(CompileContext IN, TagResult OUT)
        {
            if (OUT.StopProcessing)
            {
                return;
            }

            // The walk reads IN.IsHandled as it was on entry and changes it as it goes. The flag
            // is not reset first, so a mark left by the caller still applies to the first source
            // reached.
            for (InCompileElement parent = IN.Element; parent != null; parent = parent.Parent)
            {
                // nodata sets the mark that makes the next readfile, selectrow or rows element
                // above it be skipped.
                if (parent.Name == "nodata")
                {
                    IN.IsHandled = true;
                }
                else if (parent.Name == "datarow")
                {
                    IN.IsHandled = false;
                }
                else if (parent.Name == "selecttop" || parent.Name == "selectpaging" || parent.Name == "readtop" || parent.Name == "readpaging" || parent.Name == "datatable" || parent.Name == "datapaging")
                {
                    IN.IsHandled = false;
                }
                else if (parent.Name == "readfile")
                {
                    // A marked readfile consumes the mark and is skipped, so the tag is taken by a
                    // source further up.
                    if (IN.IsHandled)
                    {
                        IN.IsHandled = false;
                    }
                    else
                    {
                        // Only path, physicalpath, name, extension and content are answered here.
                        // Any other row tag passes this readfile unmatched and the walk goes on to
                        // its parents.
                        if (IN.TagName == "{$row.path}")
                        {
                            OUT.Replacement = "this._" + parent.ID + ".Path";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            return;
                        }
                        else if (IN.TagName == "{$row.physicalpath}")
                        {
                            OUT.Replacement = "this._" + parent.ID + ".PhysicalPath";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            return;
                        }
                        else if (IN.TagName == "{$row.name}")
                        {
                            OUT.Replacement = "this._" + parent.ID + ".Name";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            return;
                        }
                        else if (IN.TagName == "{$row.extension}")
                        {
                            OUT.Replacement = "this._" + parent.ID + ".Extension";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            return;
                        }
                        else if (IN.TagName == "{$row.content}")
                        {
                            // content is read through GetContent() each time the generated
                            // expression runs, not once at compile time.
                            OUT.Replacement = "this._" + parent.ID + ".GetContent()";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            return;
                        }
                    }
                }

                else if (parent.Name == "selectrow")
                {
                    if (IN.IsHandled)
                    {
                        IN.IsHandled = false;
                    }
                    else
                    {
                        // The connection starts from ConnectionNames[0] and is passed by ref so that the
                        // element's connection attribute can replace it. It is lower-cased so that
                        // names differing only in case become one key.
                        string connection = IN.Compiler.ConnectionNames[0];
                        parent.GetAttribute(ref connection, "connection");
                        connection = connection.ToLower();
                        // from names the table whose columns FindColumn looks up, read from the
                        // selectrow element itself.
                        string from = parent.GetAttribute("from");

                        // When FindColumn returns null, this selectrow does not take the tag, and the
                        // walk continues to outer elements.
                        Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                        if (column != null)
                        {
                            // The cell is read by the tag's own spelling, while the select list
                            // receives column.Name as FindColumn returns it.
                            OUT.Replacement = "this._" + parent.ID + "[\"" + IN.TagContent + "\"].ToString()";

                            // On select elements Replace[0] holds the select list. Each resolved
                            // column is merged into it through AddSelectColumn, so the list grows
                            // with every column the template reads from this element.
                            parent.Replace[0] = CodeCompiler.AddSelectColumn(parent.Replace[0], column.Name);

                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            return;
                        }
                    }
                }
                else if (parent.Name == "rows")
                {
                    // rows is only used while no mark is pending, and unlike the other sources it
                    // leaves a pending mark in place for the next data block to clear.
                    if (!IN.IsHandled)
                    {
                        // From the rows element the inner walk climbs to a data block. If FindColumn
                        // returns null for a select block, the inner walk keeps climbing and can
                        // match an outer block with a different table.
                        for (InCompileElement par = parent.Parent; par != null; par = par.Parent)
                        {
                            // Only selecttop, selectpaging, readtop and readpaging answer here;
                            // datatable and datapaging match no branch in this method, so the
                            // climb passes over them.
                            if (par.Name == "selecttop")
                            {
                                // The cursor belongs to the rows element and the table to the data
                                // block. For rows list1 under selecttop q1 the generated code
                                // reads this._q1.Rows[this._list1RowIndex].
                                string rowIndex = "this._" + parent.ID + "RowIndex";
                                string connection = IN.Compiler.ConnectionNames[0];
                                par.GetAttribute(ref connection, "connection");
                                connection = connection.ToLower();
                                string from = par.GetAttribute("from");

                                Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                                if (column != null)
                                {
                                    // The cell is read by name from the cursor row and turned into
                                    // text with ToString().
                                    OUT.Replacement = "this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"].ToString()";

                                    // The column is recorded in the selecttop's select list, not
                                    // in the rows element, whose Replace[0] holds the row total
                                    // instead.
                                    par.Replace[0] = CodeCompiler.AddSelectColumn(par.Replace[0], column.Name);

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                            }
                            else if (par.Name == "selectpaging")
                            {
                                // selectpaging uses the same connection and table lookup; its
                                // table is reached through Value.
                                string rowIndex = "this._" + parent.ID + "RowIndex";
                                string connection = IN.Compiler.ConnectionNames[0];
                                par.GetAttribute(ref connection, "connection");
                                connection = connection.ToLower();
                                string from = par.GetAttribute("from");

                                Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                                if (column != null)
                                {
                                    // The cursor row is read from the Value table of the paging
                                    // block.
                                    OUT.Replacement = "this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"].ToString()";

                                    // The column joins the selectpaging select list.
                                    par.Replace[0] = CodeCompiler.AddSelectColumn(par.Replace[0], column.Name);

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                            }
                            else if (par.Name == "readtop")
                            {
                                // readtop cells are read without any FindColumn check. A name missing
                                // from the table throws ArgumentException from the DataRow indexer
                                // when the page runs. Nothing is added to a query here.
                                string rowIndex = "this._" + parent.ID + "RowIndex";

                                OUT.Replacement = "this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"].ToString()";

                                OUT.IsReplaced = true;
                                OUT.StopProcessing = true;
                                return;
                            }
                            else if (par.Name == "readpaging")
                            {
                                // readpaging is read like readtop, by name without a lookup,
                                // through Value.Rows.
                                string rowIndex = "this._" + parent.ID + "RowIndex";

                                OUT.Replacement = "this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"].ToString()";

                                OUT.IsReplaced = true;
                                OUT.StopProcessing = true;
                                return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves {$ros.*} tags as strings. Compared with StringRow, readfile offers more
        /// properties, datarow is a source here, and the rows climb also accepts datatable and
        /// datapaging.
        /// </summary>
        private void StringRos(CompileContext IN, TagResult OUT)
        {
            if (OUT.StopProcessing)
            {
                return;
            }

            // The same mark rules apply: nodata sets the mark, data blocks clear it, and a marked
            // source consumes it and is skipped.
            for (InCompileElement parent = IN.Element; parent != null; parent = parent.Parent)
            {
                if (parent.Name == "nodata")
                {
                    IN.IsHandled = true;
                }
                else if (parent.Name == "selecttop" || parent.Name == "selectpaging" || parent.Name == "readtop" || parent.Name == "readpaging" || parent.Name == "datatable" || parent.Name == "datapaging")
                {
                    IN.IsHandled = false;
                }
                else if (parent.Name == "readfile")
                {
                    // A marked readfile passes the tag on to the elements above it.
                    if (IN.IsHandled)
                    {
                        IN.IsHandled = false;
                    }
                    else
                    {
                        // Nine readfile properties are tested in turn. A tag matching none of them
                        // lets the walk continue upward.
                        if (IN.TagName == "{$ros.name}")
                        {
                            OUT.Replacement = "this._" + parent.ID + ".Name";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            return;
                        }
                        else if (IN.TagName == "{$ros.extension}")
                        {
                            OUT.Replacement = "this._" + parent.ID + ".Extension";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            return;
                        }
                        else if (IN.TagName == "{$ros.length}")
                        {
                            // Length and the three times are turned into text with ToString(),
                            // while name, extension, path and physicalpath are used as they are.
                            OUT.Replacement = "this._" + parent.ID + ".Length.ToString()";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            return;
                        }
                        else if (IN.TagName == "{$ros.creationtime}")
                        {
                            OUT.Replacement = "this._" + parent.ID + ".CreationTime.ToString()";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            return;
                        }
                        else if (IN.TagName == "{$ros.lastwritetime}")
                        {
                            OUT.Replacement = "this._" + parent.ID + ".LastWriteTime.ToString()";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            return;
                        }
                        else if (IN.TagName == "{$ros.lastaccesstime}")
                        {
                            OUT.Replacement = "this._" + parent.ID + ".LastAccessTime.ToString()";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            return;
                        }
                        else if (IN.TagName == "{$ros.content}")
                        {
                            // content is read with GetContent() when the generated expression
                            // runs.
                            OUT.Replacement = "this._" + parent.ID + ".GetContent()";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            return;
                        }
                        else if (IN.TagName == "{$ros.path}")
                        {
                            OUT.Replacement = "this._" + parent.ID + ".Path";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            return;
                        }
                        else if (IN.TagName == "{$ros.physicalpath}")
                        {
                            OUT.Replacement = "this._" + parent.ID + ".PhysicalPath";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            return;
                        }
                    }
                }
                else if (parent.Name == "datarow")
                {
                    // A marked datarow consumes the mark, so the tag resolves against an element
                    // further up.
                    if (IN.IsHandled)
                    {
                        IN.IsHandled = false;
                    }
                    else
                    {
                        // datarow cells are read by the template name with no FindColumn check, and
                        // nothing is recorded for a query.
                        OUT.Replacement = "this._" + parent.ID + "[\"" + IN.TagContent + "\"].ToString()";
                        OUT.IsReplaced = true;
                        OUT.StopProcessing = true;
                        return;
                    }
                }

                else if (parent.Name == "selectrow")
                {
                    if (IN.IsHandled)
                    {
                        IN.IsHandled = false;
                    }
                    else
                    {
                        // The connection lookup is the same as in StringRow: the first configured
                        // name, replaced by the connection attribute when present, then
                        // lower-cased.
                        string connection = IN.Compiler.ConnectionNames[0];
                        parent.GetAttribute(ref connection, "connection");
                        connection = connection.ToLower();
                        string from = parent.GetAttribute("from");

                        // When the column is not found, this selectrow does not take the tag and
                        // the walk continues to outer elements.
                        Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                        if (column != null)
                        {
                            OUT.Replacement = "this._" + parent.ID + "[\"" + IN.TagContent + "\"].ToString()";

                            // The found column joins this selectrow's select list.
                            parent.Replace[0] = CodeCompiler.AddSelectColumn(parent.Replace[0], column.Name);

                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            return;
                        }
                    }
                }
                else if (parent.Name == "rows")
                {
                    // The rows element answers only while no mark is pending.
                    if (!IN.IsHandled)
                    {
                        // The inner walk takes the first data block above the rows element that it
                        // can match. Select kinds also need a FindColumn match, while read and data kinds
                        // are taken on sight.
                        for (InCompileElement par = parent.Parent; par != null; par = par.Parent)
                        {
                            // selecttop needs a FindColumn match; a miss lets the climb go on to
                            // outer blocks, which may belong to a different table.
                            if (par.Name == "selecttop")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";
                                string connection = IN.Compiler.ConnectionNames[0];
                                par.GetAttribute(ref connection, "connection");
                                connection = connection.ToLower();
                                string from = par.GetAttribute("from");

                                Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                                if (column != null)
                                {
                                    // For rows list2 under selecttop q2 the expression reads
                                    // this._q2.Rows[this._list2RowIndex] by the tag's name.
                                    OUT.Replacement = "this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"].ToString()";

                                    // The column is recorded on the selecttop, which owns the
                                    // select list.
                                    par.Replace[0] = CodeCompiler.AddSelectColumn(par.Replace[0], column.Name);

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                            }
                            else if (par.Name == "selectpaging")
                            {
                                // selectpaging uses the same lookup and reads through Value.
                                string rowIndex = "this._" + parent.ID + "RowIndex";
                                string connection = IN.Compiler.ConnectionNames[0];
                                par.GetAttribute(ref connection, "connection");
                                connection = connection.ToLower();
                                string from = par.GetAttribute("from");

                                Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                                if (column != null)
                                {
                                    OUT.Replacement = "this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"].ToString()";

                                    par.Replace[0] = CodeCompiler.AddSelectColumn(par.Replace[0], column.Name);

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                            }
                            else if (par.Name == "readtop")
                            {
                                // readtop is taken on sight, with no lookup, and nothing is
                                // recorded for a query.
                                string rowIndex = "this._" + parent.ID + "RowIndex";

                                OUT.Replacement = "this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"].ToString()";

                                OUT.IsReplaced = true;
                                OUT.StopProcessing = true;
                                return;
                            }
                            else if (par.Name == "readpaging")
                            {
                                // readpaging is taken on sight as well and reads through
                                // Value.Rows.
                                string rowIndex = "this._" + parent.ID + "RowIndex";

                                OUT.Replacement = "this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"].ToString()";

                                OUT.IsReplaced = true;
                                OUT.StopProcessing = true;
                                return;
                            }
                            else if (par.Name == "datatable")
                            {
                                // datatable rows are read by name with no FindColumn check. A missing
                                // column throws ArgumentException at run time.
                                string rowIndex = "this._" + parent.ID + "RowIndex";

                                OUT.Replacement = "this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"].ToString()";

                                OUT.IsReplaced = true;
                                OUT.StopProcessing = true;
                                return;
                            }
                            else if (par.Name == "datapaging")
                            {
                                // datapaging reads the cell through Value.Rows, also without a
                                // lookup.
                                string rowIndex = "this._" + parent.ID + "RowIndex";

                                OUT.Replacement = "this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"].ToString()";

                                OUT.IsReplaced = true;
                                OUT.StopProcessing = true;
                                return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves {$sum.column} to text from an aggregate column. The tag is answered by a
        /// selectrow, or by a select block above a rows element; read and data blocks cannot answer
        /// it.
        /// </summary>
        private void StringSum(CompileContext IN, TagResult OUT)
        {
            if (OUT.StopProcessing)
            {
                return;
            }

            for (InCompileElement parent = IN.Element; parent != null; parent = parent.Parent)
            {
                // nodata marks the tag and data blocks clear the mark, just as for plain row tags.
                if (parent.Name == "nodata")
                {
                    IN.IsHandled = true;
                }
                else if (parent.Name == "selecttop" || parent.Name == "selectpaging" || parent.Name == "readtop" || parent.Name == "readpaging" || parent.Name == "datatable" || parent.Name == "datapaging")
                {
                    IN.IsHandled = false;
                }

                else if (parent.Name == "selectrow")
                {
                    // A marked selectrow consumes the mark and lets an outer source answer the
                    // sum.
                    if (IN.IsHandled)
                    {
                        IN.IsHandled = false;
                    }
                    else
                    {
                        // The connection starts from the first configured name and may be replaced
                        // by the selectrow's connection attribute before it is lower-cased.
                        string connection = IN.Compiler.ConnectionNames[0];
                        parent.GetAttribute(ref connection, "connection");
                        connection = connection.ToLower();

                        // An aggregate tag on a selectrow records its connection in UsedConnections, adding it
                        // only when it is not already there. The rows branch of this method
                        // records nothing in UsedConnections.
                        if (!IN.Compiler.UsedConnections.Contains(connection))
                        {
                            IN.Compiler.UsedConnections.Add(connection);
                        }

                        string from = parent.GetAttribute("from");
                        // FindColumn checks that the column exists in the from table of that
                        // connection.
                        Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                        if (column != null)
                        {
                            ColumnType type = column.Type;
                            // Only Int, Double and DateTime columns are summed. For any other type
                            // nothing is replaced and the walk continues upward.
                            if (type == ColumnType.CInt || type == ColumnType.CDouble || type == ColumnType.CDateTime)
                            {
                                // The alias keeps the aggregate apart from a plain column of the
                                // same name: {$sum.price} reads the cell sum____price, with four
                                // underscores.
                                OUT.Replacement = "this._" + parent.ID + "[\"sum____" + IN.TagContent + "\"].ToString()";

                                // For that tag the select list receives sum(price) as
                                // sum____price, which matches the key the generated expression
                                // reads.
                                parent.Replace[0] = CodeCompiler.AddSelectColumn(parent.Replace[0], "sum(" + column.Name + ") as sum____" + column.Name);

                                OUT.IsReplaced = true;
                                OUT.StopProcessing = true;
                                return;
                            }
                        }
                    }
                }
                else if (parent.Name == "rows")
                {
                    // Only selecttop and selectpaging above the rows element can answer; read and
                    // data blocks are passed over.
                    if (!IN.IsHandled)
                    {
                        for (InCompileElement par = parent.Parent; par != null; par = par.Parent)
                        {
                            if (par.Name == "selecttop")
                            {
                                // The cursor of the rows element still applies, so the aggregate
                                // is read from the row it points at.
                                string rowIndex = "this._" + parent.ID + "RowIndex";
                                string connection = IN.Compiler.ConnectionNames[0];
                                par.GetAttribute(ref connection, "connection");
                                connection = connection.ToLower();
                                string from = par.GetAttribute("from");

                                Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                                if (column != null)
                                {
                                    ColumnType type = column.Type;
                                    if (type == ColumnType.CInt || type == ColumnType.CDouble || type == ColumnType.CDateTime)
                                    {
                                        // {$sum.qty} under rows list1 and selecttop q1 reads
                                        // this._q1.Rows[this._list1RowIndex]["sum____qty"] as
                                        // text.
                                        OUT.Replacement = "this._" + par.ID + ".Rows[" + rowIndex + "][\"sum____" + IN.TagContent + "\"].ToString()";

                                        // The aggregate is recorded in the selecttop's select
                                        // list, not on the rows element.
                                        par.Replace[0] = CodeCompiler.AddSelectColumn(par.Replace[0], "sum(" + column.Name + ") as sum____" + column.Name);

                                        OUT.IsReplaced = true;
                                        OUT.StopProcessing = true;
                                        return;
                                    }
                                }
                            }
                            else if (par.Name == "selectpaging")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";
                                string connection = IN.Compiler.ConnectionNames[0];
                                par.GetAttribute(ref connection, "connection");
                                connection = connection.ToLower();
                                string from = par.GetAttribute("from");

                                Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                                if (column != null)
                                {
                                    ColumnType type = column.Type;
                                    if (type == ColumnType.CInt || type == ColumnType.CDouble || type == ColumnType.CDateTime)
                                    {
                                        // The paging variant reads the aggregate from Value.Rows
                                        // at the cursor.
                                        OUT.Replacement = "this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"sum____" + IN.TagContent + "\"].ToString()";

                                        // The selectpaging select list gains the same sum column
                                        // and alias.
                                        par.Replace[0] = CodeCompiler.AddSelectColumn(par.Replace[0], "sum(" + column.Name + ") as sum____" + column.Name);

                                        OUT.IsReplaced = true;
                                        OUT.StopProcessing = true;
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves {$avg.column} to text in the same way as StringSum, with avg(...) and the
        /// avg____ alias.
        /// </summary>
        private void StringAvg(CompileContext IN, TagResult OUT)
        {
            if (OUT.StopProcessing)
            {
                return;
            }

            for (InCompileElement parent = IN.Element; parent != null; parent = parent.Parent)
            {
                if (parent.Name == "nodata")
                {
                    IN.IsHandled = true;
                }
                else if (parent.Name == "selecttop" || parent.Name == "selectpaging" || parent.Name == "readtop" || parent.Name == "readpaging" || parent.Name == "datatable" || parent.Name == "datapaging")
                {
                    IN.IsHandled = false;
                }

                else if (parent.Name == "selectrow")
                {
                    if (IN.IsHandled)
                    {
                        IN.IsHandled = false;
                    }
                    else
                    {
                        string connection = IN.Compiler.ConnectionNames[0];
                        parent.GetAttribute(ref connection, "connection");
                        connection = connection.ToLower();
                        // The selectrow's connection is recorded in UsedConnections once, before
                        // the column lookup, so it is recorded even when FindColumn finds nothing.
                        if (!IN.Compiler.UsedConnections.Contains(connection))
                        {
                            IN.Compiler.UsedConnections.Add(connection);
                        }
                        string from = parent.GetAttribute("from");
                        Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                        if (column != null)
                        {
                            ColumnType type = column.Type;
                            // Int, Double and DateTime columns are averaged; other types are left
                            // for an outer element.
                            if (type == ColumnType.CInt || type == ColumnType.CDouble || type == ColumnType.CDateTime)
                            {
                                // {$avg.score} reads the cell avg____score.
                                OUT.Replacement = "this._" + parent.ID + "[\"avg____" + IN.TagContent + "\"].ToString()";

                                // The select list gains avg(score) as avg____score.
                                parent.Replace[0] = CodeCompiler.AddSelectColumn(parent.Replace[0], "avg(" + column.Name + ") as avg____" + column.Name);

                                OUT.IsReplaced = true;
                                OUT.StopProcessing = true;
                                return;
                            }
                        }
                    }
                }
                else if (parent.Name == "rows")
                {
                    // The rows branch answers only while no mark is pending.
                    if (!IN.IsHandled)
                    {
                        for (InCompileElement par = parent.Parent; par != null; par = par.Parent)
                        {
                            // Only select blocks above the rows element can answer an average.
                            if (par.Name == "selecttop")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";
                                string connection = IN.Compiler.ConnectionNames[0];
                                par.GetAttribute(ref connection, "connection");
                                connection = connection.ToLower();
                                string from = par.GetAttribute("from");

                                Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                                if (column != null)
                                {
                                    ColumnType type = column.Type;
                                    if (type == ColumnType.CInt || type == ColumnType.CDouble || type == ColumnType.CDateTime)
                                    {
                                        // The average is read from the cursor row of the selecttop
                                        // table.
                                        OUT.Replacement = "this._" + par.ID + ".Rows[" + rowIndex + "][\"avg____" + IN.TagContent + "\"].ToString()";

                                        // The selecttop records the avg column, not the rows
                                        // element.
                                        par.Replace[0] = CodeCompiler.AddSelectColumn(par.Replace[0], "avg(" + column.Name + ") as avg____" + column.Name);

                                        OUT.IsReplaced = true;
                                        OUT.StopProcessing = true;
                                        return;
                                    }
                                }
                            }
                            else if (par.Name == "selectpaging")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";
                                string connection = IN.Compiler.ConnectionNames[0];
                                par.GetAttribute(ref connection, "connection");
                                connection = connection.ToLower();
                                string from = par.GetAttribute("from");

                                Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                                if (column != null)
                                {
                                    ColumnType type = column.Type;
                                    if (type == ColumnType.CInt || type == ColumnType.CDouble || type == ColumnType.CDateTime)
                                    {
                                        // The paging variant reads the average through Value.Rows.
                                        OUT.Replacement = "this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"avg____" + IN.TagContent + "\"].ToString()";

                                        par.Replace[0] = CodeCompiler.AddSelectColumn(par.Replace[0], "avg(" + column.Name + ") as avg____" + column.Name);

                                        OUT.IsReplaced = true;
                                        OUT.StopProcessing = true;
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves {$min.column} to text through a min(...) column aliased min____, accepting the
        /// same three column types as sum.
        /// </summary>
        private void StringMin(CompileContext IN, TagResult OUT)
        {
            if (OUT.StopProcessing)
            {
                return;
            }

            for (InCompileElement parent = IN.Element; parent != null; parent = parent.Parent)
            {
                if (parent.Name == "nodata")
                {
                    IN.IsHandled = true;
                }
                else if (parent.Name == "selecttop" || parent.Name == "selectpaging" || parent.Name == "readtop" || parent.Name == "readpaging" || parent.Name == "datatable" || parent.Name == "datapaging")
                {
                    IN.IsHandled = false;
                }

                else if (parent.Name == "selectrow")
                {
                    if (IN.IsHandled)
                    {
                        IN.IsHandled = false;
                    }
                    else
                    {
                        string connection = IN.Compiler.ConnectionNames[0];
                        parent.GetAttribute(ref connection, "connection");
                        connection = connection.ToLower();
                        // The connection is added to UsedConnections only when it is not listed
                        // yet, so each name appears once.
                        if (!IN.Compiler.UsedConnections.Contains(connection))
                        {
                            IN.Compiler.UsedConnections.Add(connection);
                        }
                        string from = parent.GetAttribute("from");
                        Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                        if (column != null)
                        {
                            ColumnType type = column.Type;
                            // Int, Double and DateTime columns get a minimum; a column of any
                            // other type is left for an outer source.
                            if (type == ColumnType.CInt || type == ColumnType.CDouble || type == ColumnType.CDateTime)
                            {
                                // {$min.created} reads the cell min____created.
                                OUT.Replacement = "this._" + parent.ID + "[\"min____" + IN.TagContent + "\"].ToString()";

                                // The select list gains min(created) as min____created.
                                parent.Replace[0] = CodeCompiler.AddSelectColumn(parent.Replace[0], "min(" + column.Name + ") as min____" + column.Name);

                                OUT.IsReplaced = true;
                                OUT.StopProcessing = true;
                                return;
                            }
                        }
                    }
                }
                else if (parent.Name == "rows")
                {
                    if (!IN.IsHandled)
                    {
                        for (InCompileElement par = parent.Parent; par != null; par = par.Parent)
                        {
                            // selecttop needs a FindColumn match of a suitable type before it
                            // answers.
                            if (par.Name == "selecttop")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";
                                string connection = IN.Compiler.ConnectionNames[0];
                                par.GetAttribute(ref connection, "connection");
                                connection = connection.ToLower();
                                string from = par.GetAttribute("from");

                                Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                                if (column != null)
                                {
                                    ColumnType type = column.Type;
                                    if (type == ColumnType.CInt || type == ColumnType.CDouble || type == ColumnType.CDateTime)
                                    {
                                        // The minimum is read from the cursor row and turned into
                                        // text.
                                        OUT.Replacement = "this._" + par.ID + ".Rows[" + rowIndex + "][\"min____" + IN.TagContent + "\"].ToString()";

                                        par.Replace[0] = CodeCompiler.AddSelectColumn(par.Replace[0], "min(" + column.Name + ") as min____" + column.Name);

                                        OUT.IsReplaced = true;
                                        OUT.StopProcessing = true;
                                        return;
                                    }
                                }
                            }
                            else if (par.Name == "selectpaging")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";
                                string connection = IN.Compiler.ConnectionNames[0];
                                par.GetAttribute(ref connection, "connection");
                                connection = connection.ToLower();
                                string from = par.GetAttribute("from");

                                Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                                if (column != null)
                                {
                                    ColumnType type = column.Type;
                                    if (type == ColumnType.CInt || type == ColumnType.CDouble || type == ColumnType.CDateTime)
                                    {
                                        // The paging variant reads the minimum through Value.Rows.
                                        OUT.Replacement = "this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"min____" + IN.TagContent + "\"].ToString()";

                                        par.Replace[0] = CodeCompiler.AddSelectColumn(par.Replace[0], "min(" + column.Name + ") as min____" + column.Name);

                                        OUT.IsReplaced = true;
                                        OUT.StopProcessing = true;
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves {$max.column} to text through a max(...) column aliased max____, with the same
        /// lookup and type test as StringMin.
        /// </summary>
        private void StringMax(CompileContext IN, TagResult OUT)
        {
            if (OUT.StopProcessing)
            {
                return;
            }

            for (InCompileElement parent = IN.Element; parent != null; parent = parent.Parent)
            {
                if (parent.Name == "nodata")
                {
                    IN.IsHandled = true;
                }
                else if (parent.Name == "selecttop" || parent.Name == "selectpaging" || parent.Name == "readtop" || parent.Name == "readpaging" || parent.Name == "datatable" || parent.Name == "datapaging")
                {
                    IN.IsHandled = false;
                }

                else if (parent.Name == "selectrow")
                {
                    if (IN.IsHandled)
                    {
                        IN.IsHandled = false;
                    }
                    else
                    {
                        string connection = IN.Compiler.ConnectionNames[0];
                        parent.GetAttribute(ref connection, "connection");
                        connection = connection.ToLower();
                        // The selectrow's connection is recorded once in UsedConnections.
                        if (!IN.Compiler.UsedConnections.Contains(connection))
                        {
                            IN.Compiler.UsedConnections.Add(connection);
                        }
                        string from = parent.GetAttribute("from");
                        Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                        if (column != null)
                        {
                            ColumnType type = column.Type;
                            // Only Int, Double and DateTime columns are answered here.
                            if (type == ColumnType.CInt || type == ColumnType.CDouble || type == ColumnType.CDateTime)
                            {
                                // {$max.total} reads the cell max____total.
                                OUT.Replacement = "this._" + parent.ID + "[\"max____" + IN.TagContent + "\"].ToString()";

                                // The select list gains max(total) as max____total.
                                parent.Replace[0] = CodeCompiler.AddSelectColumn(parent.Replace[0], "max(" + column.Name + ") as max____" + column.Name);

                                OUT.IsReplaced = true;
                                OUT.StopProcessing = true;
                                return;
                            }
                        }
                    }
                }
                else if (parent.Name == "rows")
                {
                    if (!IN.IsHandled)
                    {
                        for (InCompileElement par = parent.Parent; par != null; par = par.Parent)
                        {
                            // The rows branch checks selecttop first, then selectpaging, whichever
                            // is met first on the climb.
                            if (par.Name == "selecttop")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";
                                string connection = IN.Compiler.ConnectionNames[0];
                                par.GetAttribute(ref connection, "connection");
                                connection = connection.ToLower();
                                string from = par.GetAttribute("from");

                                Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                                if (column != null)
                                {
                                    ColumnType type = column.Type;
                                    if (type == ColumnType.CInt || type == ColumnType.CDouble || type == ColumnType.CDateTime)
                                    {
                                        // The maximum is read from the cursor row of the selecttop
                                        // table.
                                        OUT.Replacement = "this._" + par.ID + ".Rows[" + rowIndex + "][\"max____" + IN.TagContent + "\"].ToString()";

                                        par.Replace[0] = CodeCompiler.AddSelectColumn(par.Replace[0], "max(" + column.Name + ") as max____" + column.Name);

                                        OUT.IsReplaced = true;
                                        OUT.StopProcessing = true;
                                        return;
                                    }
                                }
                            }
                            else if (par.Name == "selectpaging")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";
                                string connection = IN.Compiler.ConnectionNames[0];
                                par.GetAttribute(ref connection, "connection");
                                connection = connection.ToLower();
                                string from = par.GetAttribute("from");

                                Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                                if (column != null)
                                {
                                    ColumnType type = column.Type;
                                    if (type == ColumnType.CInt || type == ColumnType.CDouble || type == ColumnType.CDateTime)
                                    {
                                        // The paging variant reads the maximum through Value.Rows.
                                        OUT.Replacement = "this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"max____" + IN.TagContent + "\"].ToString()";

                                        par.Replace[0] = CodeCompiler.AddSelectColumn(par.Replace[0], "max(" + column.Name + ") as max____" + column.Name);

                                        OUT.IsReplaced = true;
                                        OUT.StopProcessing = true;
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private void StringCou(CompileContext IN, TagResult OUT)
        {
            // This resolves {$cou.col} as a string. A column of any type is accepted, as long as
            // FindColumn finds it.
            if (OUT.StopProcessing)
            {
                return;
            }

            for (InCompileElement parent = IN.Element; parent != null; parent = parent.Parent)
            {
                if (parent.Name == "nodata")
                {
                    IN.IsHandled = true;
                }
                else if (parent.Name == "selecttop" || parent.Name == "selectpaging" || parent.Name == "readtop" || parent.Name == "readpaging" || parent.Name == "datatable" || parent.Name == "datapaging")
                {
                    IN.IsHandled = false;
                }

                else if (parent.Name == "selectrow")
                {
                    if (IN.IsHandled)
                    {
                        IN.IsHandled = false;
                    }
                    else
                    {
                        string connection = IN.Compiler.ConnectionNames[0];
                        parent.GetAttribute(ref connection, "connection");
                        connection = connection.ToLower();
                        // The connection is recorded in UsedConnections before the column is
                        // looked up.
                        if (!IN.Compiler.UsedConnections.Contains(connection))
                        {
                            IN.Compiler.UsedConnections.Add(connection);
                        }
                        string from = parent.GetAttribute("from");
                        Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                        if (column != null)
                        {
                            ColumnType type = column.Type;
                            // {$cou.id} reads the cell cou____id.
                            OUT.Replacement = "this._" + parent.ID + "[\"cou____" + IN.TagContent + "\"].ToString()";

                            // count(id) as cou____id is added to the select list; count accepts
                            // any column type, so no type test guards this branch.
                            parent.Replace[0] = CodeCompiler.AddSelectColumn(parent.Replace[0], "count(" + column.Name + ") as cou____" + column.Name);

                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            return;
                        }
                    }
                }
                else if (parent.Name == "rows")
                {
                    if (!IN.IsHandled)
                    {
                        // Only selecttop and selectpaging above the rows element answer a count.
                        for (InCompileElement par = parent.Parent; par != null; par = par.Parent)
                        {
                            if (par.Name == "selecttop")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";
                                string connection = IN.Compiler.ConnectionNames[0];
                                par.GetAttribute(ref connection, "connection");
                                connection = connection.ToLower();
                                string from = par.GetAttribute("from");

                                Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                                if (column != null)
                                {
                                    ColumnType type = column.Type;
                                    // The count is read from the cursor row of the selecttop table
                                    // as text.
                                    OUT.Replacement = "this._" + par.ID + ".Rows[" + rowIndex + "][\"cou____" + IN.TagContent + "\"].ToString()";

                                    // The selecttop select list gains the count column.
                                    par.Replace[0] = CodeCompiler.AddSelectColumn(par.Replace[0], "count(" + column.Name + ") as cou____" + column.Name);

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                            }
                            else if (par.Name == "selectpaging")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";
                                string connection = IN.Compiler.ConnectionNames[0];
                                par.GetAttribute(ref connection, "connection");
                                connection = connection.ToLower();
                                string from = par.GetAttribute("from");

                                Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                                if (column != null)
                                {
                                    ColumnType type = column.Type;
                                    // The paging variant reads the count through Value.Rows.
                                    OUT.Replacement = "this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"cou____" + IN.TagContent + "\"].ToString()";

                                    par.Replace[0] = CodeCompiler.AddSelectColumn(par.Replace[0], "count(" + column.Name + ") as cou____" + column.Name);

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }

        // Row-level and arithmetic type

        public void Arithmetic(CompileContext IN, TagResult OUT)
        {
            // A tag that already has a replacement is left alone here as well.
            if (OUT.StopProcessing)
            {
                return;
            }

            InCompileElement parent = IN.Element;

            // Arithmetic has three row-level prefixes: row keeps the column's own type, roi forces
            // int and rod forces double. sum, avg, min, max and cou read aggregates.
            if (IN.TagAttributes == "row")
            {
                ArithmeticRow(IN, OUT);
                return;
            }

            if (IN.TagAttributes == "roi")
            {
                ArithmeticRoi(IN, OUT);
                return;
            }

            if (IN.TagAttributes == "rod")
            {
                ArithmeticRod(IN, OUT);
                return;
            }

            if (IN.TagAttributes == "sum")
            {
                ArithmeticSum(IN, OUT);
                return;
            }

            if (IN.TagAttributes == "avg")
            {
                ArithmeticAvg(IN, OUT);
                return;
            }

            if (IN.TagAttributes == "min")
            {
                ArithmeticMin(IN, OUT);
                return;
            }

            if (IN.TagAttributes == "max")
            {
                ArithmeticMax(IN, OUT);
                return;
            }

            if (IN.TagAttributes == "cou")
            {
                ArithmeticCou(IN, OUT);
                return;
            }

            // In arithmetic context rowno is an int expression, not text, so it can be used in
            // calculations directly.
            if (IN.TagName == "{$rowno}")
            {
                for (; parent != null; parent = parent.Parent)
                {
                    // The nodata mark skips the next rows element until a data block clears it, as
                    // in the string form.
                    if (parent.Name == "nodata")
                    {
                        IN.IsHandled = true;
                    }
                    else if (parent.Name == "selecttop" || parent.Name == "selectpaging" || parent.Name == "readtop" || parent.Name == "readpaging" || parent.Name == "datatable" || parent.Name == "datapaging")
                    {
                        IN.IsHandled = false;
                    }
                    else if (parent.Name == "rows" && !IN.IsHandled)
                    {
                        string rowIndex = "this._" + parent.ID + "RowIndex";

                        // The expression stays an int; cursor 2 gives 3.
                        OUT.Replacement = "(" + rowIndex + "+1)";
                        OUT.IsReplaced = true;
                        OUT.StopProcessing = true;
                        return;
                    }
                }
            }
            else if (IN.TagName == "{$datano}")
            {
                // datano follows the same walk as rowno and then looks for the data block above
                // the rows element.
                for (; parent != null; parent = parent.Parent)
                {
                    if (parent.Name == "nodata")
                    {
                        IN.IsHandled = true;
                    }
                    else if (parent.Name == "selecttop" || parent.Name == "selectpaging" || parent.Name == "readtop" || parent.Name == "readpaging" || parent.Name == "datatable" || parent.Name == "datapaging")
                    {
                        IN.IsHandled = false;
                    }
                    else if (parent.Name == "rows" && !IN.IsHandled)
                    {
                        for (InCompileElement sel = parent.Parent; sel != null; sel = sel.Parent)
                        {
                            if (sel.Name == "selectpaging" || sel.Name == "readpaging" || sel.Name == "datapaging")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";

                                // datano stays numeric: PageSize 10, PageNo 2 and cursor 0 give 10
                                // * (2 - 1) + 0 + 1 = 11.
                                OUT.Replacement = "(this._" + sel.ID + ".PageSize*(this._" + sel.ID + ".PageNo-1)+" + rowIndex + "+1)";
                                OUT.IsReplaced = true;
                                OUT.StopProcessing = true;
                                return;
                            }
                            else if (sel.Name == "selecttop" || sel.Name == "readtop" || sel.Name == "datatable")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";

                                // Top kinds give the cursor plus one, the same as rowno.
                                OUT.Replacement = "(" + rowIndex + "+1)";
                                OUT.IsReplaced = true;
                                OUT.StopProcessing = true;
                                return;
                            }
                        }
                    }
                }
            }
        }

        private void ArithmeticRow(CompileContext IN, TagResult OUT)
        {
            // This resolves {$row.*} for arithmetic. For select blocks the C# type follows the
            // column type from FindColumn: String becomes string, Int becomes int, Double becomes double,
            // DateTime and Bool go through LordaTor.Convert, and anything else stays the raw
            // object. For readfile, only {$row.length} is resolved here.
            if (OUT.StopProcessing)
            {
                return;
            }

            // The walk starts from the tag's element with IN.IsHandled as it was on entry.
            for (InCompileElement parent = IN.Element; parent != null; parent = parent.Parent)
            {
                if (parent.Name == "nodata")
                {
                    IN.IsHandled = true;
                }
                else if (parent.Name == "datarow")
                {
                    // datarow only clears a pending mark here; it is not a source for row tags in
                    // arithmetic.
                    IN.IsHandled = false;
                }
                else if (parent.Name == "selecttop" || parent.Name == "selectpaging" || parent.Name == "readtop" || parent.Name == "readpaging" || parent.Name == "datatable" || parent.Name == "datapaging")
                {
                    IN.IsHandled = false;
                }
                else if (parent.Name == "readfile")
                {
                    if (IN.IsHandled)
                    {
                        IN.IsHandled = false;
                    }
                    else
                    {
                        // Only {$row.length} is answered by readfile in arithmetic; other row tags
                        // pass it and the walk continues.
                        if (IN.TagName == "{$row.length}")
                        {
                            OUT.Replacement = "this._" + parent.ID + ".Length";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            return;
                        }
                    }
                }

                else if (parent.Name == "selectrow")
                {
                    if (IN.IsHandled)
                    {
                        IN.IsHandled = false;
                    }
                    else
                    {
                        string connection = IN.Compiler.ConnectionNames[0];
                        parent.GetAttribute(ref connection, "connection");
                        connection = connection.ToLower();
                        string from = parent.GetAttribute("from");

                        Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                        if (column != null)
                        {
                            ColumnType type = column.Type;
                            // A CString column stays text, so only string operations can use it in
                            // the surrounding expression.
                            if (type == ColumnType.CString)
                            {
                                OUT.Replacement = "this._" + parent.ID + "[\"" + IN.TagContent + "\"].ToString()";
                            }
                            else if (type == ColumnType.CInt)
                            {
                                // Convert.ToInt32 accepts numeric cells and numeric text, and a
                                // DBNull cell throws InvalidCastException.
                                OUT.Replacement = "System.Convert.ToInt32(this._" + parent.ID + "[\"" + IN.TagContent + "\"])";
                            }
                            else if (type == ColumnType.CDouble)
                            {
                                OUT.Replacement = "System.Convert.ToDouble(this._" + parent.ID + "[\"" + IN.TagContent + "\"])";
                            }
                            else if (type == ColumnType.CDateTime)
                            {
                                OUT.Replacement = "LordaTor.Convert.ToDateTime(this._" + parent.ID + "[\"" + IN.TagContent + "\"])";
                            }
                            else if (type == ColumnType.CBool)
                            {
                                OUT.Replacement = "LordaTor.Convert.ToBool(this._" + parent.ID + "[\"" + IN.TagContent + "\"])";
                            }
                            else
                            {
                                // Types outside the five listed leave the raw object, so the
                                // surrounding expression has to work with object.
                                OUT.Replacement = "this._" + parent.ID + "[\"" + IN.TagContent + "\"]";
                            }

                            // The column is added to the select list whatever its type.
                            parent.Replace[0] = CodeCompiler.AddSelectColumn(parent.Replace[0], column.Name);

                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            return;
                        }
                    }
                }
                else if (parent.Name == "rows")
                {
                    if (!IN.IsHandled)
                    {
                        for (InCompileElement par = parent.Parent; par != null; par = par.Parent)
                        {
                            // selecttop and selectpaging use the same type mapping as selectrow,
                            // indexed by the rows cursor. datatable and datapaging match no branch
                            // here, so the climb passes them.
                            if (par.Name == "selecttop")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";
                                string connection = IN.Compiler.ConnectionNames[0];
                                par.GetAttribute(ref connection, "connection");
                                connection = connection.ToLower();
                                string from = par.GetAttribute("from");

                                Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                                if (column != null)
                                {
                                    ColumnType type = column.Type;
                                    if (type == ColumnType.CString)
                                    {
                                        OUT.Replacement = "this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"].ToString()";
                                    }
                                    else if (type == ColumnType.CInt)
                                    {
                                        // An Int column at the cursor row is converted with
                                        // Convert.ToInt32.
                                        OUT.Replacement = "System.Convert.ToInt32(this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";
                                    }
                                    else if (type == ColumnType.CDouble)
                                    {
                                        OUT.Replacement = "System.Convert.ToDouble(this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";
                                    }
                                    else if (type == ColumnType.CDateTime)
                                    {
                                        OUT.Replacement = "LordaTor.Convert.ToDateTime(this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";
                                    }
                                    else if (type == ColumnType.CBool)
                                    {
                                        OUT.Replacement = "LordaTor.Convert.ToBool(this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";
                                    }
                                    else
                                    {
                                        // An unlisted type leaves the cursor cell as a raw object.
                                        OUT.Replacement = "this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"]";
                                    }

                                    // The column is recorded on the selecttop whatever the type
                                    // branch taken.
                                    par.Replace[0] = CodeCompiler.AddSelectColumn(par.Replace[0], column.Name);

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                            }
                            else if (par.Name == "selectpaging")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";
                                string connection = IN.Compiler.ConnectionNames[0];
                                par.GetAttribute(ref connection, "connection");
                                connection = connection.ToLower();
                                string from = par.GetAttribute("from");

                                Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                                if (column != null)
                                {
                                    ColumnType type = column.Type;
                                    if (type == ColumnType.CString)
                                    {
                                        OUT.Replacement = "this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"].ToString()";
                                    }
                                    else if (type == ColumnType.CInt)
                                    {
                                        // The paging variant applies the same mapping through
                                        // Value.Rows.
                                        OUT.Replacement = "System.Convert.ToInt32(this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";
                                    }
                                    else if (type == ColumnType.CDouble)
                                    {
                                        OUT.Replacement = "System.Convert.ToDouble(this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";
                                    }
                                    else if (type == ColumnType.CDateTime)
                                    {
                                        OUT.Replacement = "LordaTor.Convert.ToDateTime(this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";
                                    }
                                    else if (type == ColumnType.CBool)
                                    {
                                        OUT.Replacement = "LordaTor.Convert.ToBool(this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";
                                    }
                                    else
                                    {
                                        OUT.Replacement = "this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"]";
                                    }

                                    par.Replace[0] = CodeCompiler.AddSelectColumn(par.Replace[0], column.Name);

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                            }
                            else if (par.Name == "readtop")
                            {
                                // No FindColumn lookup is made for readtop rows, so the result type comes
                                // from the tag name. Tag names not listed here pass on.
                                if (IN.TagName == "{$row.isfile}")
                                {
                                    // {$row.isfile} unboxes straight to bool, so the cell must
                                    // hold a Boolean.
                                    string rowIndex = "this._" + parent.ID + "RowIndex";

                                    OUT.Replacement = "((bool)this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                                else if (IN.TagName == "{$row.length}")
                                {
                                    string rowIndex = "this._" + parent.ID + "RowIndex";

                                    // This unboxing cast needs the cell to hold an Int64, the
                                    // type of the Length column.
                                    OUT.Replacement = "((long)this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                                else if (IN.TagName == "{$row.creationtime}" || IN.TagName == "{$row.lastwritetime}" || IN.TagName == "{$row.lastaccesstime}")
                                {
                                    string rowIndex = "this._" + parent.ID + "RowIndex";

                                    // The cell is unboxed to System.DateTime before it is wrapped
                                    // in LordaTor.DateTime, so the cell must hold exactly that
                                    // type.
                                    OUT.Replacement = "new LordaTor.DateTime((System.DateTime)this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                                else if (IN.TagName == "{$row.name}" || IN.TagName == "{$row.extension}" || IN.TagName == "{$row.content}" || IN.TagName == "{$row.path}" || IN.TagName == "{$row.physicalpath}")
                                {
                                    string rowIndex = "this._" + parent.ID + "RowIndex";

                                    // Text-valued file columns are turned into text with
                                    // ToString().
                                    OUT.Replacement = "this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"].ToString()";

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                            }
                            else if (par.Name == "readpaging")
                            {
                                // readpaging answers the same file tags as readtop, through
                                // Value.Rows.
                                if (IN.TagName == "{$row.isfile}")
                                {
                                    string rowIndex = "this._" + parent.ID + "RowIndex";

                                    OUT.Replacement = "((bool)this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                                else if (IN.TagName == "{$row.length}")
                                {
                                    string rowIndex = "this._" + parent.ID + "RowIndex";

                                    // The length cell is unboxed as long here too.
                                    OUT.Replacement = "((long)this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                                else if (IN.TagName == "{$row.creationtime}" || IN.TagName == "{$row.lastwritetime}" || IN.TagName == "{$row.lastaccesstime}")
                                {
                                    string rowIndex = "this._" + parent.ID + "RowIndex";

                                    // Time cells are unboxed to System.DateTime and wrapped, as
                                    // for readtop.
                                    OUT.Replacement = "new LordaTor.DateTime((System.DateTime)this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                                else if (IN.TagName == "{$row.name}" || IN.TagName == "{$row.extension}" || IN.TagName == "{$row.content}" || IN.TagName == "{$row.path}" || IN.TagName == "{$row.physicalpath}")
                                {
                                    string rowIndex = "this._" + parent.ID + "RowIndex";

                                    OUT.Replacement = "this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"].ToString()";

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves {$roi.*} as an int whatever the column's own type: numeric columns go through
        /// Convert.ToInt32 and other types are parsed from their text.
        /// </summary>
        private void ArithmeticRoi(CompileContext IN, TagResult OUT)
        {
            if (OUT.StopProcessing)
            {
                return;
            }

            for (InCompileElement parent = IN.Element; parent != null; parent = parent.Parent)
            {
                if (parent.Name == "nodata")
                {
                    IN.IsHandled = true;
                }
                else if (parent.Name == "selecttop" || parent.Name == "selectpaging" || parent.Name == "readtop" || parent.Name == "readpaging" || parent.Name == "datatable" || parent.Name == "datapaging")
                {
                    IN.IsHandled = false;
                }
                else if (parent.Name == "readfile")
                {
                    if (IN.IsHandled)
                    {
                        IN.IsHandled = false;
                    }
                    else
                    {
                        // readfile answers only {$roi.length}, and the expression is the Length
                        // property as it is.
                        if (IN.TagName == "{$roi.length}")
                        {
                            OUT.Replacement = "this._" + parent.ID + ".Length";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            return;
                        }
                    }
                }
                else if (parent.Name == "datarow")
                {
                    if (IN.IsHandled)
                    {
                        IN.IsHandled = false;
                    }
                    else
                    {
                        // datarow cells go through Convert.ToInt32 with no lookup: text such as 42
                        // is parsed, and a double 4.5 rounds to 4.
                        OUT.Replacement = "System.Convert.ToInt32(this._" + parent.ID + "[\"" + IN.TagContent + "\"])";
                        OUT.IsReplaced = true;
                        OUT.StopProcessing = true;
                        return;
                    }
                }

                else if (parent.Name == "selectrow")
                {
                    if (IN.IsHandled)
                    {
                        IN.IsHandled = false;
                    }
                    else
                    {
                        string connection = IN.Compiler.ConnectionNames[0];
                        parent.GetAttribute(ref connection, "connection");
                        connection = connection.ToLower();
                        string from = parent.GetAttribute("from");

                        Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                        if (column != null)
                        {
                            ColumnType type = column.Type;
                            // Int columns go through Convert.ToInt32 unchanged in value.
                            if (type == ColumnType.CInt)
                            {
                                OUT.Replacement = "System.Convert.ToInt32(this._" + parent.ID + "[\"" + IN.TagContent + "\"])";
                            }
                            else if (type == ColumnType.CDouble)
                            {
                                // Double columns are rounded by Convert.ToInt32 to the nearest
                                // integer, with halves going to the even number: 2.5 becomes 2 and
                                // 3.5 becomes 4.
                                OUT.Replacement = "System.Convert.ToInt32(this._" + parent.ID + "[\"" + IN.TagContent + "\"])";
                            }
                            else
                            {
                                // Any other type is parsed from its text with int.Parse: 17 works,
                                // while 17.5 or a DBNull cell, whose text is empty, throws
                                // FormatException.
                                OUT.Replacement = "int.Parse(this._" + parent.ID + "[\"" + IN.TagContent + "\"].ToString())";
                            }

                            // The column is recorded for the query whichever conversion was
                            // chosen.
                            parent.Replace[0] = CodeCompiler.AddSelectColumn(parent.Replace[0], column.Name);

                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            return;
                        }
                    }
                }
                else if (parent.Name == "rows")
                {
                    if (!IN.IsHandled)
                    {
                        for (InCompileElement par = parent.Parent; par != null; par = par.Parent)
                        {
                            // selecttop needs a FindColumn match before the int conversion is
                            // written.
                            if (par.Name == "selecttop")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";
                                string connection = IN.Compiler.ConnectionNames[0];
                                par.GetAttribute(ref connection, "connection");
                                connection = connection.ToLower();
                                string from = par.GetAttribute("from");

                                Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                                if (column != null)
                                {
                                    ColumnType type = column.Type;
                                    if (type == ColumnType.CInt)
                                    {
                                        OUT.Replacement = "System.Convert.ToInt32(this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";
                                    }
                                    else if (type == ColumnType.CDouble)
                                    {
                                        // The same half-to-even rounding applies to Double cells
                                        // read through the rows cursor.
                                        OUT.Replacement = "System.Convert.ToInt32(this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";
                                    }
                                    else
                                    {
                                        // Other types at the cursor row are parsed from text with
                                        // int.Parse.
                                        OUT.Replacement = "int.Parse(this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"].ToString())";
                                    }

                                    par.Replace[0] = CodeCompiler.AddSelectColumn(par.Replace[0], column.Name);

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                            }
                            else if (par.Name == "selectpaging")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";
                                string connection = IN.Compiler.ConnectionNames[0];
                                par.GetAttribute(ref connection, "connection");
                                connection = connection.ToLower();
                                string from = par.GetAttribute("from");

                                Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                                if (column != null)
                                {
                                    ColumnType type = column.Type;
                                    if (type == ColumnType.CInt)
                                    {
                                        OUT.Replacement = "System.Convert.ToInt32(this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";
                                    }
                                    else if (type == ColumnType.CDouble)
                                    {
                                        // The paging variant rounds Double cells through
                                        // Value.Rows the same way.
                                        OUT.Replacement = "System.Convert.ToInt32(this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";
                                    }
                                    else
                                    {
                                        OUT.Replacement = "int.Parse(this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"].ToString())";
                                    }

                                    par.Replace[0] = CodeCompiler.AddSelectColumn(par.Replace[0], column.Name);

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                            }
                            else if (par.Name == "readtop")
                            {
                                // readtop answers only {$roi.length}; other roi tags pass it by.
                                if (IN.TagName == "{$roi.length}")
                                {
                                    string rowIndex = "this._" + parent.ID + "RowIndex";

                                    // The readtop cell holds an Int64, so it is converted, and a
                                    // length above int.MaxValue throws OverflowException.
                                    OUT.Replacement = "System.Convert.ToInt32(this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                            }
                            else if (par.Name == "readpaging")
                            {
                                // readpaging answers only {$roi.length}, reading through
                                // Value.Rows.
                                if (IN.TagName == "{$roi.length}")
                                {
                                    string rowIndex = "this._" + parent.ID + "RowIndex";

                                    OUT.Replacement = "System.Convert.ToInt32(this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                            }
                            else if (par.Name == "datatable")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";

                                // datatable cells go through Convert.ToInt32 with no FindColumn check,
                                // with the same rounding and parsing rules as above.
                                OUT.Replacement = "System.Convert.ToInt32(this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";

                                OUT.IsReplaced = true;
                                OUT.StopProcessing = true;
                                return;
                            }
                            else if (par.Name == "datapaging")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";

                                // datapaging cells go through Convert.ToInt32 with no lookup,
                                // through Value.Rows.
                                OUT.Replacement = "System.Convert.ToInt32(this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";

                                OUT.IsReplaced = true;
                                OUT.StopProcessing = true;
                                return;
                            }
                        }
                    }
                }
            }
        }

        private void ArithmeticRod(CompileContext IN, TagResult OUT)
        {
            if (OUT.StopProcessing)
            {
                return;
            }

            for (InCompileElement parent = IN.Element; parent != null; parent = parent.Parent)
            {
                if (parent.Name == "nodata")
                {
                    IN.IsHandled = true;
                }
                else if (parent.Name == "selecttop" || parent.Name == "selectpaging" || parent.Name == "readtop" || parent.Name == "readpaging" || parent.Name == "datatable" || parent.Name == "datapaging")
                {
                    IN.IsHandled = false;
                }
                else if (parent.Name == "readfile")
                {
                    if (IN.IsHandled)
                    {
                        IN.IsHandled = false;
                    }
                    else
                    {
                        if (IN.TagName == "{$rod.length}")
                        {
                            // The readfile length is cast to double so the expression takes part
                            // in floating-point arithmetic.
                            OUT.Replacement = "((double)this._" + parent.ID + ".Length)";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            return;
                        }
                    }
                }
                else if (parent.Name == "datarow")
                {
                    if (IN.IsHandled)
                    {
                        IN.IsHandled = false;
                    }
                    else
                    {
                        OUT.Replacement = "System.Convert.ToDouble(this._" + parent.ID + "[\"" + IN.TagContent + "\"])";
                        OUT.IsReplaced = true;
                        OUT.StopProcessing = true;
                        return;
                    }
                }

                else if (parent.Name == "selectrow")
                {
                    if (IN.IsHandled)
                    {
                        IN.IsHandled = false;
                    }
                    else
                    {
                        string connection = IN.Compiler.ConnectionNames[0];
                        parent.GetAttribute(ref connection, "connection");
                        connection = connection.ToLower();
                        string from = parent.GetAttribute("from");

                        Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                        if (column != null)
                        {
                            ColumnType type = column.Type;
                            if (type == ColumnType.CInt)
                            {
                                OUT.Replacement = "System.Convert.ToDouble(this._" + parent.ID + "[\"" + IN.TagContent + "\"])";
                            }
                            else if (type == ColumnType.CDouble)
                            {
                                OUT.Replacement = "System.Convert.ToDouble(this._" + parent.ID + "[\"" + IN.TagContent + "\"])";
                            }
                            else
                            {
                                // Other types are parsed from text with double.Parse, which takes
                                // the decimal separator from the current culture.
                                OUT.Replacement = "double.Parse(this._" + parent.ID + "[\"" + IN.TagContent + "\"].ToString())";
                            }

                            // The column is recorded for the query whichever conversion was
                            // chosen.
                            parent.Replace[0] = CodeCompiler.AddSelectColumn(parent.Replace[0], column.Name);

                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            return;
                        }
                    }
                }
                else if (parent.Name == "rows")
                {
                    if (!IN.IsHandled)
                    {
                        for (InCompileElement par = parent.Parent; par != null; par = par.Parent)
                        {
                            // selecttop needs a FindColumn match before the double conversion is
                            // written.
                            if (par.Name == "selecttop")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";
                                string connection = IN.Compiler.ConnectionNames[0];
                                par.GetAttribute(ref connection, "connection");
                                connection = connection.ToLower();
                                string from = par.GetAttribute("from");

                                Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                                if (column != null)
                                {
                                    ColumnType type = column.Type;
                                    if (type == ColumnType.CInt)
                                    {
                                        OUT.Replacement = "System.Convert.ToDouble(this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";
                                    }
                                    else if (type == ColumnType.CDouble)
                                    {
                                        OUT.Replacement = "System.Convert.ToDouble(this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";
                                    }
                                    else
                                    {
                                        // Other types at the cursor row are parsed from text with
                                        // double.Parse.
                                        OUT.Replacement = "double.Parse(this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"].ToString())";
                                    }

                                    par.Replace[0] = CodeCompiler.AddSelectColumn(par.Replace[0], column.Name);

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                            }
                            else if (par.Name == "selectpaging")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";
                                string connection = IN.Compiler.ConnectionNames[0];
                                par.GetAttribute(ref connection, "connection");
                                connection = connection.ToLower();
                                string from = par.GetAttribute("from");

                                Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                                if (column != null)
                                {
                                    ColumnType type = column.Type;
                                    if (type == ColumnType.CInt)
                                    {
                                        // The paging variant applies the same conversions through
                                        // Value.Rows.
                                        OUT.Replacement = "System.Convert.ToDouble(this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";
                                    }
                                    else if (type == ColumnType.CDouble)
                                    {
                                        OUT.Replacement = "System.Convert.ToDouble(this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";
                                    }
                                    else
                                    {
                                        OUT.Replacement = "double.Parse(this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"].ToString())";
                                    }

                                    par.Replace[0] = CodeCompiler.AddSelectColumn(par.Replace[0], column.Name);

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                            }
                            else if (par.Name == "readtop")
                            {
                                // readtop answers only {$rod.length}; other rod tags pass it by.
                                if (IN.TagName == "{$rod.length}")
                                {
                                    string rowIndex = "this._" + parent.ID + "RowIndex";

                                    // The boxed value has to be unboxed as long before it can be
                                    // widened to double. A direct (double) cast on a boxed long
                                    // throws InvalidCastException.
                                    OUT.Replacement = "((double)(long)this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                            }
                            else if (par.Name == "readpaging")
                            {
                                // readpaging answers only {$rod.length}, through Value.Rows.
                                if (IN.TagName == "{$rod.length}")
                                {
                                    string rowIndex = "this._" + parent.ID + "RowIndex";

                                    OUT.Replacement = "((double)(long)this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                            }
                            else if (par.Name == "datatable")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";

                                OUT.Replacement = "System.Convert.ToDouble(this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";

                                OUT.IsReplaced = true;
                                OUT.StopProcessing = true;
                                return;
                            }
                            else if (par.Name == "datapaging")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";

                                OUT.Replacement = "System.Convert.ToDouble(this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";

                                OUT.IsReplaced = true;
                                OUT.StopProcessing = true;
                                return;
                            }
                        }
                    }
                }
            }
        }

        private void ArithmeticSum(CompileContext IN, TagResult OUT)
        {
            // This resolves {$sum.col} as a double through System.Convert.ToDouble, so an int,
            // decimal or double result is accepted. DBNull from a sum over no rows throws
            // InvalidCastException.
            if (OUT.StopProcessing)
            {
                return;
            }

            for (InCompileElement parent = IN.Element; parent != null; parent = parent.Parent)
            {
                if (parent.Name == "nodata")
                {
                    IN.IsHandled = true;
                }
                else if (parent.Name == "selecttop" || parent.Name == "selectpaging" || parent.Name == "readtop" || parent.Name == "readpaging" || parent.Name == "datatable" || parent.Name == "datapaging")
                {
                    IN.IsHandled = false;
                }

                else if (parent.Name == "selectrow")
                {
                    if (IN.IsHandled)
                    {
                        IN.IsHandled = false;
                    }
                    else
                    {
                        string connection = IN.Compiler.ConnectionNames[0];
                        parent.GetAttribute(ref connection, "connection");
                        connection = connection.ToLower();
                        // The selectrow's connection is recorded once in UsedConnections, before
                        // the lookup.
                        if (!IN.Compiler.UsedConnections.Contains(connection))
                        {
                            IN.Compiler.UsedConnections.Add(connection);
                        }
                        string from = parent.GetAttribute("from");
                        Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                        if (column != null)
                        {
                            ColumnType type = column.Type;
                            // Only Int, Double and DateTime columns are summed; others are left
                            // for an outer element.
                            if (type == ColumnType.CInt || type == ColumnType.CDouble || type == ColumnType.CDateTime)
                            {
                                // This is a numeric conversion of the aliased cell.
                                OUT.Replacement = "System.Convert.ToDouble(this._" + parent.ID + "[\"sum____" + IN.TagContent + "\"])";

                                // The select list gains sum(col) as sum____col, the key read
                                // above.
                                parent.Replace[0] = CodeCompiler.AddSelectColumn(parent.Replace[0], "sum(" + column.Name + ") as sum____" + column.Name);

                                OUT.IsReplaced = true;
                                OUT.StopProcessing = true;
                                return;
                            }
                        }
                    }
                }
                else if (parent.Name == "rows")
                {
                    if (!IN.IsHandled)
                    {
                        for (InCompileElement par = parent.Parent; par != null; par = par.Parent)
                        {
                            // Only select blocks above the rows element can answer an arithmetic
                            // sum.
                            if (par.Name == "selecttop")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";
                                string connection = IN.Compiler.ConnectionNames[0];
                                par.GetAttribute(ref connection, "connection");
                                connection = connection.ToLower();
                                string from = par.GetAttribute("from");

                                Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                                if (column != null)
                                {
                                    ColumnType type = column.Type;
                                    if (type == ColumnType.CInt || type == ColumnType.CDouble || type == ColumnType.CDateTime)
                                    {
                                        // {$sum.qty} under rows list1 and selecttop q1 reads
                                        // sum____qty at this._list1RowIndex and converts it to
                                        // double.
                                        OUT.Replacement = "System.Convert.ToDouble(this._" + par.ID + ".Rows[" + rowIndex + "][\"sum____" + IN.TagContent + "\"])";

                                        // The sum column is recorded on the selecttop.
                                        par.Replace[0] = CodeCompiler.AddSelectColumn(par.Replace[0], "sum(" + column.Name + ") as sum____" + column.Name);

                                        OUT.IsReplaced = true;
                                        OUT.StopProcessing = true;
                                        return;
                                    }
                                }
                            }
                            else if (par.Name == "selectpaging")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";
                                string connection = IN.Compiler.ConnectionNames[0];
                                par.GetAttribute(ref connection, "connection");
                                connection = connection.ToLower();
                                string from = par.GetAttribute("from");

                                Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                                if (column != null)
                                {
                                    ColumnType type = column.Type;
                                    if (type == ColumnType.CInt || type == ColumnType.CDouble || type == ColumnType.CDateTime)
                                    {
                                        // The paging variant reads the sum through Value.Rows.
                                        OUT.Replacement = "System.Convert.ToDouble(this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"sum____" + IN.TagContent + "\"])";

                                        par.Replace[0] = CodeCompiler.AddSelectColumn(par.Replace[0], "sum(" + column.Name + ") as sum____" + column.Name);

                                        OUT.IsReplaced = true;
                                        OUT.StopProcessing = true;
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private void ArithmeticAvg(CompileContext IN, TagResult OUT)
        {
            // This resolves {$avg.col} as a double, with the same numeric conversion as sum. An
            // average over no rows yields DBNull, and the conversion then throws.
            if (OUT.StopProcessing)
            {
                return;
            }

            for (InCompileElement parent = IN.Element; parent != null; parent = parent.Parent)
            {
                if (parent.Name == "nodata")
                {
                    IN.IsHandled = true;
                }
                else if (parent.Name == "selecttop" || parent.Name == "selectpaging" || parent.Name == "readtop" || parent.Name == "readpaging" || parent.Name == "datatable" || parent.Name == "datapaging")
                {
                    IN.IsHandled = false;
                }

                else if (parent.Name == "selectrow")
                {
                    if (IN.IsHandled)
                    {
                        IN.IsHandled = false;
                    }
                    else
                    {
                        string connection = IN.Compiler.ConnectionNames[0];
                        parent.GetAttribute(ref connection, "connection");
                        connection = connection.ToLower();
                        // The connection is recorded once, even when the column lookup then fails.
                        if (!IN.Compiler.UsedConnections.Contains(connection))
                        {
                            IN.Compiler.UsedConnections.Add(connection);
                        }
                        string from = parent.GetAttribute("from");
                        Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                        if (column != null)
                        {
                            ColumnType type = column.Type;
                            // Averages are written only for Int, Double and DateTime columns.
                            if (type == ColumnType.CInt || type == ColumnType.CDouble || type == ColumnType.CDateTime)
                            {
                                // {$avg.price} reads avg____price and converts it to double.
                                OUT.Replacement = "System.Convert.ToDouble(this._" + parent.ID + "[\"avg____" + IN.TagContent + "\"])";

                                // The select list gains avg(price) as avg____price.
                                parent.Replace[0] = CodeCompiler.AddSelectColumn(parent.Replace[0], "avg(" + column.Name + ") as avg____" + column.Name);

                                OUT.IsReplaced = true;
                                OUT.StopProcessing = true;
                                return;
                            }
                        }
                    }
                }
                else if (parent.Name == "rows")
                {
                    if (!IN.IsHandled)
                    {
                        for (InCompileElement par = parent.Parent; par != null; par = par.Parent)
                        {
                            // selecttop needs a FindColumn match of a suitable type.
                            if (par.Name == "selecttop")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";
                                string connection = IN.Compiler.ConnectionNames[0];
                                par.GetAttribute(ref connection, "connection");
                                connection = connection.ToLower();
                                string from = par.GetAttribute("from");

                                Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                                if (column != null)
                                {
                                    ColumnType type = column.Type;
                                    if (type == ColumnType.CInt || type == ColumnType.CDouble || type == ColumnType.CDateTime)
                                    {
                                        // The average at the cursor row is converted to double.
                                        OUT.Replacement = "System.Convert.ToDouble(this._" + par.ID + ".Rows[" + rowIndex + "][\"avg____" + IN.TagContent + "\"])";

                                        par.Replace[0] = CodeCompiler.AddSelectColumn(par.Replace[0], "avg(" + column.Name + ") as avg____" + column.Name);

                                        OUT.IsReplaced = true;
                                        OUT.StopProcessing = true;
                                        return;
                                    }
                                }
                            }
                            else if (par.Name == "selectpaging")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";
                                string connection = IN.Compiler.ConnectionNames[0];
                                par.GetAttribute(ref connection, "connection");
                                connection = connection.ToLower();
                                string from = par.GetAttribute("from");

                                Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                                if (column != null)
                                {
                                    ColumnType type = column.Type;
                                    if (type == ColumnType.CInt || type == ColumnType.CDouble || type == ColumnType.CDateTime)
                                    {
                                        // The paging variant reads the average through Value.Rows.
                                        OUT.Replacement = "System.Convert.ToDouble(this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"avg____" + IN.TagContent + "\"])";

                                        par.Replace[0] = CodeCompiler.AddSelectColumn(par.Replace[0], "avg(" + column.Name + ") as avg____" + column.Name);

                                        OUT.IsReplaced = true;
                                        OUT.StopProcessing = true;
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private void ArithmeticMin(CompileContext IN, TagResult OUT)
        {
            // This resolves {$min.col} with a type that follows the column: Int gives int, Double
            // gives double, and DateTime goes through LordaTor.Convert. Any other type is passed
            // over.
            if (OUT.StopProcessing)
            {
                return;
            }

            for (InCompileElement parent = IN.Element; parent != null; parent = parent.Parent)
            {
                if (parent.Name == "nodata")
                {
                    IN.IsHandled = true;
                }
                else if (parent.Name == "selecttop" || parent.Name == "selectpaging" || parent.Name == "readtop" || parent.Name == "readpaging" || parent.Name == "datatable" || parent.Name == "datapaging")
                {
                    IN.IsHandled = false;
                }

                else if (parent.Name == "selectrow")
                {
                    if (IN.IsHandled)
                    {
                        IN.IsHandled = false;
                    }
                    else
                    {
                        string connection = IN.Compiler.ConnectionNames[0];
                        parent.GetAttribute(ref connection, "connection");
                        connection = connection.ToLower();
                        // The connection is recorded once in UsedConnections.
                        if (!IN.Compiler.UsedConnections.Contains(connection))
                        {
                            IN.Compiler.UsedConnections.Add(connection);
                        }
                        string from = parent.GetAttribute("from");
                        Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                        if (column != null)
                        {
                            ColumnType type = column.Type;
                            // Int columns give an int minimum through Convert.ToInt32.
                            if (type == ColumnType.CInt)
                            {
                                OUT.Replacement = "System.Convert.ToInt32(this._" + parent.ID + "[\"min____" + IN.TagContent + "\"])";

                                // Each type branch records the same min(...) column, so the select
                                // list does not depend on the type.
                                parent.Replace[0] = CodeCompiler.AddSelectColumn(parent.Replace[0], "min(" + column.Name + ") as min____" + column.Name);

                                OUT.IsReplaced = true;
                                OUT.StopProcessing = true;
                                return;
                            }
                            else if (type == ColumnType.CDouble)
                            {
                                OUT.Replacement = "System.Convert.ToDouble(this._" + parent.ID + "[\"min____" + IN.TagContent + "\"])";

                                parent.Replace[0] = CodeCompiler.AddSelectColumn(parent.Replace[0], "min(" + column.Name + ") as min____" + column.Name);

                                OUT.IsReplaced = true;
                                OUT.StopProcessing = true;
                                return;
                            }
                            else if (type == ColumnType.CDateTime)
                            {
                                // DateTime minima go through LordaTor.Convert.ToDateTime.
                                OUT.Replacement = "LordaTor.Convert.ToDateTime(this._" + parent.ID + "[\"min____" + IN.TagContent + "\"])";

                                parent.Replace[0] = CodeCompiler.AddSelectColumn(parent.Replace[0], "min(" + column.Name + ") as min____" + column.Name);

                                OUT.IsReplaced = true;
                                OUT.StopProcessing = true;
                                return;
                            }
                        }
                    }
                }
                else if (parent.Name == "rows")
                {
                    if (!IN.IsHandled)
                    {
                        for (InCompileElement par = parent.Parent; par != null; par = par.Parent)
                        {
                            // selecttop answers only for the three listed column types.
                            if (par.Name == "selecttop")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";
                                string connection = IN.Compiler.ConnectionNames[0];
                                par.GetAttribute(ref connection, "connection");
                                connection = connection.ToLower();
                                string from = par.GetAttribute("from");

                                Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                                if (column != null)
                                {
                                    ColumnType type = column.Type;
                                    if (type == ColumnType.CInt)
                                    {
                                        // An Int minimum at the cursor row is converted to int.
                                        OUT.Replacement = "System.Convert.ToInt32(this._" + par.ID + ".Rows[" + rowIndex + "][\"min____" + IN.TagContent + "\"])";

                                        par.Replace[0] = CodeCompiler.AddSelectColumn(par.Replace[0], "min(" + column.Name + ") as min____" + column.Name);

                                        OUT.IsReplaced = true;
                                        OUT.StopProcessing = true;
                                        return;
                                    }
                                    else if (type == ColumnType.CDouble)
                                    {
                                        OUT.Replacement = "System.Convert.ToDouble(this._" + par.ID + ".Rows[" + rowIndex + "][\"min____" + IN.TagContent + "\"])";

                                        par.Replace[0] = CodeCompiler.AddSelectColumn(par.Replace[0], "min(" + column.Name + ") as min____" + column.Name);

                                        OUT.IsReplaced = true;
                                        OUT.StopProcessing = true;
                                        return;
                                    }
                                    else if (type == ColumnType.CDateTime)
                                    {
                                        // A DateTime minimum at the cursor row is converted
                                        // through LordaTor.Convert.
                                        OUT.Replacement = "LordaTor.Convert.ToDateTime(this._" + par.ID + ".Rows[" + rowIndex + "][\"min____" + IN.TagContent + "\"])";

                                        par.Replace[0] = CodeCompiler.AddSelectColumn(par.Replace[0], "min(" + column.Name + ") as min____" + column.Name);

                                        OUT.IsReplaced = true;
                                        OUT.StopProcessing = true;
                                        return;
                                    }
                                }
                            }
                            else if (par.Name == "selectpaging")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";
                                string connection = IN.Compiler.ConnectionNames[0];
                                par.GetAttribute(ref connection, "connection");
                                connection = connection.ToLower();
                                string from = par.GetAttribute("from");

                                Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                                if (column != null)
                                {
                                    ColumnType type = column.Type;
                                    if (type == ColumnType.CInt)
                                    {
                                        // The paging variant applies the same type split through
                                        // Value.Rows.
                                        OUT.Replacement = "System.Convert.ToInt32(this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"min____" + IN.TagContent + "\"])";

                                        par.Replace[0] = CodeCompiler.AddSelectColumn(par.Replace[0], "min(" + column.Name + ") as min____" + column.Name);

                                        OUT.IsReplaced = true;
                                        OUT.StopProcessing = true;
                                        return;
                                    }
                                    else if (type == ColumnType.CDouble)
                                    {
                                        OUT.Replacement = "System.Convert.ToDouble(this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"min____" + IN.TagContent + "\"])";

                                        par.Replace[0] = CodeCompiler.AddSelectColumn(par.Replace[0], "min(" + column.Name + ") as min____" + column.Name);

                                        OUT.IsReplaced = true;
                                        OUT.StopProcessing = true;
                                        return;
                                    }
                                    else if (type == ColumnType.CDateTime)
                                    {
                                        OUT.Replacement = "LordaTor.Convert.ToDateTime(this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"min____" + IN.TagContent + "\"])";

                                        par.Replace[0] = CodeCompiler.AddSelectColumn(par.Replace[0], "min(" + column.Name + ") as min____" + column.Name);

                                        OUT.IsReplaced = true;
                                        OUT.StopProcessing = true;
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves {$max.*} like ArithmeticMin, with max(...) and the max____ alias. The result
        /// type follows the column: int, double or a LordaTor date, and other types are passed
        /// over.
        /// </summary>
        private void ArithmeticMax(CompileContext IN, TagResult OUT)
        {
            if (OUT.StopProcessing)
            {
                return;
            }

            for (InCompileElement parent = IN.Element; parent != null; parent = parent.Parent)
            {
                if (parent.Name == "nodata")
                {
                    IN.IsHandled = true;
                }
                else if (parent.Name == "selecttop" || parent.Name == "selectpaging" || parent.Name == "readtop" || parent.Name == "readpaging" || parent.Name == "datatable" || parent.Name == "datapaging")
                {
                    IN.IsHandled = false;
                }

                else if (parent.Name == "selectrow")
                {
                    if (IN.IsHandled)
                    {
                        IN.IsHandled = false;
                    }
                    else
                    {
                        string connection = IN.Compiler.ConnectionNames[0];
                        parent.GetAttribute(ref connection, "connection");
                        connection = connection.ToLower();
                        // The connection is recorded once in UsedConnections.
                        if (!IN.Compiler.UsedConnections.Contains(connection))
                        {
                            IN.Compiler.UsedConnections.Add(connection);
                        }
                        string from = parent.GetAttribute("from");
                        Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                        if (column != null)
                        {
                            ColumnType type = column.Type;
                            if (type == ColumnType.CInt)
                            {
                                // {$max.qty} on an Int column reads max____qty through
                                // Convert.ToInt32.
                                OUT.Replacement = "System.Convert.ToInt32(this._" + parent.ID + "[\"max____" + IN.TagContent + "\"])";

                                // The select list gains max(qty) as max____qty.
                                parent.Replace[0] = CodeCompiler.AddSelectColumn(parent.Replace[0], "max(" + column.Name + ") as max____" + column.Name);

                                OUT.IsReplaced = true;
                                OUT.StopProcessing = true;
                                return;
                            }
                            else if (type == ColumnType.CDouble)
                            {
                                OUT.Replacement = "System.Convert.ToDouble(this._" + parent.ID + "[\"max____" + IN.TagContent + "\"])";

                                parent.Replace[0] = CodeCompiler.AddSelectColumn(parent.Replace[0], "max(" + column.Name + ") as max____" + column.Name);

                                OUT.IsReplaced = true;
                                OUT.StopProcessing = true;
                                return;
                            }
                            else if (type == ColumnType.CDateTime)
                            {
                                // DateTime maxima go through LordaTor.Convert.ToDateTime.
                                OUT.Replacement = "LordaTor.Convert.ToDateTime(this._" + parent.ID + "[\"max____" + IN.TagContent + "\"])";

                                parent.Replace[0] = CodeCompiler.AddSelectColumn(parent.Replace[0], "max(" + column.Name + ") as max____" + column.Name);

                                OUT.IsReplaced = true;
                                OUT.StopProcessing = true;
                                return;
                            }
                        }
                    }
                }
                else if (parent.Name == "rows")
                {
                    if (!IN.IsHandled)
                    {
                        for (InCompileElement par = parent.Parent; par != null; par = par.Parent)
                        {
                            // selecttop answers only for the three listed column types.
                            if (par.Name == "selecttop")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";
                                string connection = IN.Compiler.ConnectionNames[0];
                                par.GetAttribute(ref connection, "connection");
                                connection = connection.ToLower();
                                string from = par.GetAttribute("from");

                                Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                                if (column != null)
                                {
                                    ColumnType type = column.Type;
                                    if (type == ColumnType.CInt)
                                    {
                                        // An Int maximum at the cursor row is converted to int.
                                        OUT.Replacement = "System.Convert.ToInt32(this._" + par.ID + ".Rows[" + rowIndex + "][\"max____" + IN.TagContent + "\"])";

                                        par.Replace[0] = CodeCompiler.AddSelectColumn(par.Replace[0], "max(" + column.Name + ") as max____" + column.Name);

                                        OUT.IsReplaced = true;
                                        OUT.StopProcessing = true;
                                        return;
                                    }
                                    else if (type == ColumnType.CDouble)
                                    {
                                        OUT.Replacement = "System.Convert.ToDouble(this._" + par.ID + ".Rows[" + rowIndex + "][\"max____" + IN.TagContent + "\"])";

                                        par.Replace[0] = CodeCompiler.AddSelectColumn(par.Replace[0], "max(" + column.Name + ") as max____" + column.Name);

                                        OUT.IsReplaced = true;
                                        OUT.StopProcessing = true;
                                        return;
                                    }
                                    else if (type == ColumnType.CDateTime)
                                    {
                                        OUT.Replacement = "LordaTor.Convert.ToDateTime(this._" + par.ID + ".Rows[" + rowIndex + "][\"max____" + IN.TagContent + "\"])";

                                        par.Replace[0] = CodeCompiler.AddSelectColumn(par.Replace[0], "max(" + column.Name + ") as max____" + column.Name);

                                        OUT.IsReplaced = true;
                                        OUT.StopProcessing = true;
                                        return;
                                    }
                                }
                            }
                            else if (par.Name == "selectpaging")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";
                                string connection = IN.Compiler.ConnectionNames[0];
                                par.GetAttribute(ref connection, "connection");
                                connection = connection.ToLower();
                                string from = par.GetAttribute("from");

                                Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                                if (column != null)
                                {
                                    ColumnType type = column.Type;
                                    if (type == ColumnType.CInt)
                                    {
                                        // The paging variant applies the same type split through
                                        // Value.Rows.
                                        OUT.Replacement = "System.Convert.ToInt32(this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"max____" + IN.TagContent + "\"])";

                                        par.Replace[0] = CodeCompiler.AddSelectColumn(par.Replace[0], "max(" + column.Name + ") as max____" + column.Name);

                                        OUT.IsReplaced = true;
                                        OUT.StopProcessing = true;
                                        return;
                                    }
                                    else if (type == ColumnType.CDouble)
                                    {
                                        OUT.Replacement = "System.Convert.ToDouble(this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"max____" + IN.TagContent + "\"])";

                                        par.Replace[0] = CodeCompiler.AddSelectColumn(par.Replace[0], "max(" + column.Name + ") as max____" + column.Name);

                                        OUT.IsReplaced = true;
                                        OUT.StopProcessing = true;
                                        return;
                                    }
                                    else if (type == ColumnType.CDateTime)
                                    {
                                        OUT.Replacement = "LordaTor.Convert.ToDateTime(this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"max____" + IN.TagContent + "\"])";

                                        par.Replace[0] = CodeCompiler.AddSelectColumn(par.Replace[0], "max(" + column.Name + ") as max____" + column.Name);

                                        OUT.IsReplaced = true;
                                        OUT.StopProcessing = true;
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves {$cou.*} as an int through an unboxing cast, with count(...) and the cou____
        /// alias, for a column of any type.
        /// </summary>
        private void ArithmeticCou(CompileContext IN, TagResult OUT)
        {
            if (OUT.StopProcessing)
            {
                return;
            }

            for (InCompileElement parent = IN.Element; parent != null; parent = parent.Parent)
            {
                if (parent.Name == "nodata")
                {
                    IN.IsHandled = true;
                }
                else if (parent.Name == "selecttop" || parent.Name == "selectpaging" || parent.Name == "readtop" || parent.Name == "readpaging" || parent.Name == "datatable" || parent.Name == "datapaging")
                {
                    IN.IsHandled = false;
                }

                else if (parent.Name == "selectrow")
                {
                    if (IN.IsHandled)
                    {
                        IN.IsHandled = false;
                    }
                    else
                    {
                        string connection = IN.Compiler.ConnectionNames[0];
                        parent.GetAttribute(ref connection, "connection");
                        connection = connection.ToLower();
                        // The connection is recorded once, before the column lookup.
                        if (!IN.Compiler.UsedConnections.Contains(connection))
                        {
                            IN.Compiler.UsedConnections.Add(connection);
                        }
                        string from = parent.GetAttribute("from");
                        Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                        if (column != null)
                        {
                            ColumnType type = column.Type;

                            // The (int) cast unboxes, so the cell must hold an Int32; a count held
                            // as another integer type throws InvalidCastException.
                            OUT.Replacement = "((int)this._" + parent.ID + "[\"cou____" + IN.TagContent + "\"])";

                            // The select list gains count(col) as cou____col.
                            parent.Replace[0] = CodeCompiler.AddSelectColumn(parent.Replace[0], "count(" + column.Name + ") as cou____" + column.Name);

                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            return;
                        }
                    }
                }
                else if (parent.Name == "rows")
                {
                    if (!IN.IsHandled)
                    {
                        for (InCompileElement par = parent.Parent; par != null; par = par.Parent)
                        {
                            // Only select blocks above the rows element answer a count.
                            if (par.Name == "selecttop")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";
                                string connection = IN.Compiler.ConnectionNames[0];
                                par.GetAttribute(ref connection, "connection");
                                connection = connection.ToLower();
                                string from = par.GetAttribute("from");

                                Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                                if (column != null)
                                {
                                    ColumnType type = column.Type;

                                    // The count at the cursor row is unboxed to int the same way.
                                    OUT.Replacement = "((int)this._" + par.ID + ".Rows[" + rowIndex + "][\"cou____" + IN.TagContent + "\"])";

                                    par.Replace[0] = CodeCompiler.AddSelectColumn(par.Replace[0], "count(" + column.Name + ") as cou____" + column.Name);

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                            }
                            else if (par.Name == "selectpaging")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";
                                string connection = IN.Compiler.ConnectionNames[0];
                                par.GetAttribute(ref connection, "connection");
                                connection = connection.ToLower();
                                string from = par.GetAttribute("from");

                                Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                                if (column != null)
                                {
                                    ColumnType type = column.Type;

                                    // The paging variant unboxes the count through Value.Rows.
                                    OUT.Replacement = "((int)this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"cou____" + IN.TagContent + "\"])";

                                    par.Replace[0] = CodeCompiler.AddSelectColumn(par.Replace[0], "count(" + column.Name + ") as cou____" + column.Name);

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }

        // Row-level and datetime type.
        public void DateTime(CompileContext IN, TagResult OUT)
        {
            if (OUT.StopProcessing)
            {
                return;
            }

            InCompileElement parent = IN.Element;

            // The datetime context has two prefixes: row keeps the column's own type and rot
            // always yields a date.
            if (IN.TagAttributes == "row")
            {
                DateTimeRow(IN, OUT);
                return;
            }

            if (IN.TagAttributes == "rot")
            {
                DateTimeRot(IN, OUT);
                return;
            }
        }

        private void DateTimeRow(CompileContext IN, TagResult OUT)
        {
            // This resolves {$row.*} in datetime context. Select blocks convert by column type as
            // in ArithmeticRow. readfile supplies its three time properties as they are, and read
            // blocks wrap time cells in LordaTor.DateTime.
            if (OUT.StopProcessing)
            {
                return;
            }

            for (InCompileElement parent = IN.Element; parent != null; parent = parent.Parent)
            {
                if (parent.Name == "nodata")
                {
                    IN.IsHandled = true;
                }
                else if (parent.Name == "datarow")
                {
                    // datarow only clears a pending mark here.
                    IN.IsHandled = false;
                }
                else if (parent.Name == "selecttop" || parent.Name == "selectpaging" || parent.Name == "readtop" || parent.Name == "readpaging" || parent.Name == "datatable" || parent.Name == "datapaging")
                {
                    IN.IsHandled = false;
                }
                else if (parent.Name == "readfile")
                {
                    if (IN.IsHandled)
                    {
                        IN.IsHandled = false;
                    }
                    else
                    {
                        // readfile answers only the three time tags in this context; other row
                        // tags pass it.
                        if (IN.TagName == "{$row.creationtime}")
                        {
                            OUT.Replacement = "this._" + parent.ID + ".CreationTime";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            return;
                        }
                        else if (IN.TagName == "{$row.lastwritetime}")
                        {
                            OUT.Replacement = "this._" + parent.ID + ".LastWriteTime";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            return;
                        }
                        else if (IN.TagName == "{$row.lastaccesstime}")
                        {
                            OUT.Replacement = "this._" + parent.ID + ".LastAccessTime";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            return;
                        }
                    }
                }

                else if (parent.Name == "selectrow")
                {
                    if (IN.IsHandled)
                    {
                        IN.IsHandled = false;
                    }
                    else
                    {
                        string connection = IN.Compiler.ConnectionNames[0];
                        parent.GetAttribute(ref connection, "connection");
                        connection = connection.ToLower();
                        string from = parent.GetAttribute("from");

                        Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                        if (column != null)
                        {
                            ColumnType type = column.Type;
                            // Non-date columns keep their own type here; only the rot prefix
                            // forces a date.
                            if (type == ColumnType.CString)
                            {
                                OUT.Replacement = "this._" + parent.ID + "[\"" + IN.TagContent + "\"].ToString()";
                            }
                            else if (type == ColumnType.CInt)
                            {
                                OUT.Replacement = "System.Convert.ToInt32(this._" + parent.ID + "[\"" + IN.TagContent + "\"])";
                            }
                            else if (type == ColumnType.CDouble)
                            {
                                OUT.Replacement = "System.Convert.ToDouble(this._" + parent.ID + "[\"" + IN.TagContent + "\"])";
                            }
                            else if (type == ColumnType.CDateTime)
                            {
                                OUT.Replacement = "LordaTor.Convert.ToDateTime(this._" + parent.ID + "[\"" + IN.TagContent + "\"])";
                            }
                            else if (type == ColumnType.CBool)
                            {
                                OUT.Replacement = "LordaTor.Convert.ToBool(this._" + parent.ID + "[\"" + IN.TagContent + "\"])";
                            }
                            else
                            {
                                OUT.Replacement = "this._" + parent.ID + "[\"" + IN.TagContent + "\"]";
                            }

                            // The column is recorded for the query whatever its type.
                            parent.Replace[0] = CodeCompiler.AddSelectColumn(parent.Replace[0], column.Name);

                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            return;
                        }
                    }
                }
                else if (parent.Name == "rows")
                {
                    if (!IN.IsHandled)
                    {
                        for (InCompileElement par = parent.Parent; par != null; par = par.Parent)
                        {
                            // selecttop and selectpaging use the same type mapping as selectrow at
                            // the cursor row. datatable and datapaging match no branch in this
                            // method.
                            if (par.Name == "selecttop")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";
                                string connection = IN.Compiler.ConnectionNames[0];
                                par.GetAttribute(ref connection, "connection");
                                connection = connection.ToLower();
                                string from = par.GetAttribute("from");

                                Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                                if (column != null)
                                {
                                    ColumnType type = column.Type;
                                    if (type == ColumnType.CString)
                                    {
                                        OUT.Replacement = "this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"].ToString()";
                                    }
                                    else if (type == ColumnType.CInt)
                                    {
                                        OUT.Replacement = "System.Convert.ToInt32(this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";
                                    }
                                    else if (type == ColumnType.CDouble)
                                    {
                                        OUT.Replacement = "System.Convert.ToDouble(this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";
                                    }
                                    else if (type == ColumnType.CDateTime)
                                    {
                                        // A DateTime column at the cursor row goes through
                                        // LordaTor.Convert.
                                        OUT.Replacement = "LordaTor.Convert.ToDateTime(this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";
                                    }
                                    else if (type == ColumnType.CBool)
                                    {
                                        OUT.Replacement = "LordaTor.Convert.ToBool(this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";
                                    }
                                    else
                                    {
                                        OUT.Replacement = "this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"]";
                                    }

                                    par.Replace[0] = CodeCompiler.AddSelectColumn(par.Replace[0], column.Name);

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                            }
                            else if (par.Name == "selectpaging")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";
                                string connection = IN.Compiler.ConnectionNames[0];
                                par.GetAttribute(ref connection, "connection");
                                connection = connection.ToLower();
                                string from = par.GetAttribute("from");

                                Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                                if (column != null)
                                {
                                    ColumnType type = column.Type;
                                    if (type == ColumnType.CString)
                                    {
                                        OUT.Replacement = "this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"].ToString()";
                                    }
                                    else if (type == ColumnType.CInt)
                                    {
                                        OUT.Replacement = "System.Convert.ToInt32(this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";
                                    }
                                    else if (type == ColumnType.CDouble)
                                    {
                                        OUT.Replacement = "System.Convert.ToDouble(this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";
                                    }
                                    else if (type == ColumnType.CDateTime)
                                    {
                                        // The paging variant applies the same mapping through
                                        // Value.Rows.
                                        OUT.Replacement = "LordaTor.Convert.ToDateTime(this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";
                                    }
                                    else if (type == ColumnType.CBool)
                                    {
                                        OUT.Replacement = "LordaTor.Convert.ToBool(this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";
                                    }
                                    else
                                    {
                                        OUT.Replacement = "this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"]";
                                    }

                                    par.Replace[0] = CodeCompiler.AddSelectColumn(par.Replace[0], column.Name);

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                            }
                            else if (par.Name == "readtop")
                            {
                                // readtop answers the same file tags as in ArithmeticRow, with the
                                // same unboxing rules.
                                if (IN.TagName == "{$row.isfile}")
                                {
                                    string rowIndex = "this._" + parent.ID + "RowIndex";

                                    OUT.Replacement = "((bool)this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                                else if (IN.TagName == "{$row.length}")
                                {
                                    string rowIndex = "this._" + parent.ID + "RowIndex";

                                    OUT.Replacement = "((long)this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                                else if (IN.TagName == "{$row.creationtime}" || IN.TagName == "{$row.lastwritetime}" || IN.TagName == "{$row.lastaccesstime}")
                                {
                                    string rowIndex = "this._" + parent.ID + "RowIndex";

                                    // The time cell is unboxed to System.DateTime and then
                                    // wrapped.
                                    OUT.Replacement = "new LordaTor.DateTime((System.DateTime)this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                                else if (IN.TagName == "{$row.name}" || IN.TagName == "{$row.extension}" || IN.TagName == "{$row.content}" || IN.TagName == "{$row.path}" || IN.TagName == "{$row.physicalpath}")
                                {
                                    string rowIndex = "this._" + parent.ID + "RowIndex";

                                    OUT.Replacement = "this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"].ToString()";

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                            }
                            else if (par.Name == "readpaging")
                            {
                                // readpaging answers the same file tags, through Value.Rows.
                                if (IN.TagName == "{$row.isfile}")
                                {
                                    string rowIndex = "this._" + parent.ID + "RowIndex";

                                    OUT.Replacement = "((bool)this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                                else if (IN.TagName == "{$row.length}")
                                {
                                    string rowIndex = "this._" + parent.ID + "RowIndex";

                                    OUT.Replacement = "((long)this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                                else if (IN.TagName == "{$row.creationtime}" || IN.TagName == "{$row.lastwritetime}" || IN.TagName == "{$row.lastaccesstime}")
                                {
                                    string rowIndex = "this._" + parent.ID + "RowIndex";

                                    OUT.Replacement = "new LordaTor.DateTime((System.DateTime)this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                                else if (IN.TagName == "{$row.name}" || IN.TagName == "{$row.extension}" || IN.TagName == "{$row.content}" || IN.TagName == "{$row.path}" || IN.TagName == "{$row.physicalpath}")
                                {
                                    string rowIndex = "this._" + parent.ID + "RowIndex";

                                    OUT.Replacement = "this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"].ToString()";

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }

        private void DateTimeRot(CompileContext IN, TagResult OUT)
        {
            // This resolves {$rot.*}, which always yields a date. Most sources go through
            // LordaTor.Convert.ToDateTime, readfile gives its time properties directly, and read
            // blocks unbox and wrap.
            if (OUT.StopProcessing)
            {
                return;
            }

            for (InCompileElement parent = IN.Element; parent != null; parent = parent.Parent)
            {
                if (parent.Name == "nodata")
                {
                    IN.IsHandled = true;
                }
                else if (parent.Name == "selecttop" || parent.Name == "selectpaging" || parent.Name == "readtop" || parent.Name == "readpaging" || parent.Name == "datatable" || parent.Name == "datapaging")
                {
                    IN.IsHandled = false;
                }
                else if (parent.Name == "readfile")
                {
                    if (IN.IsHandled)
                    {
                        IN.IsHandled = false;
                    }
                    else
                    {
                        // readfile gives its three time properties as they are.
                        if (IN.TagName == "{$rot.creationtime}")
                        {
                            OUT.Replacement = "this._" + parent.ID + ".CreationTime";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            return;
                        }
                        else if (IN.TagName == "{$rot.lastwritetime}")
                        {
                            OUT.Replacement = "this._" + parent.ID + ".LastWriteTime";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            return;
                        }
                        else if (IN.TagName == "{$rot.lastaccesstime}")
                        {
                            OUT.Replacement = "this._" + parent.ID + ".LastAccessTime";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            return;
                        }
                    }
                }
                else if (parent.Name == "datarow")
                {
                    if (IN.IsHandled)
                    {
                        IN.IsHandled = false;
                    }
                    else
                    {
                        // datarow cells go through LordaTor.Convert.ToDateTime with no lookup.
                        OUT.Replacement = "LordaTor.Convert.ToDateTime(this._" + parent.ID + "[\"" + IN.TagContent + "\"])";
                        OUT.IsReplaced = true;
                        OUT.StopProcessing = true;
                        return;
                    }
                }

                else if (parent.Name == "selectrow")
                {
                    if (IN.IsHandled)
                    {
                        IN.IsHandled = false;
                    }
                    else
                    {
                        string connection = IN.Compiler.ConnectionNames[0];
                        parent.GetAttribute(ref connection, "connection");
                        connection = connection.ToLower();
                        string from = parent.GetAttribute("from");

                        Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                        if (column != null)
                        {
                            // The column's type from FindColumn is not checked here. Any column that is
                            // found is sent through ToDateTime.
                            OUT.Replacement = "LordaTor.Convert.ToDateTime(this._" + parent.ID + "[\"" + IN.TagContent + "\"])";

                            parent.Replace[0] = CodeCompiler.AddSelectColumn(parent.Replace[0], column.Name);

                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            return;
                        }
                    }
                }
                else if (parent.Name == "rows")
                {
                    if (!IN.IsHandled)
                    {
                        for (InCompileElement par = parent.Parent; par != null; par = par.Parent)
                        {
                            // selecttop needs a FindColumn match; the type of the column found is
                            // not tested.
                            if (par.Name == "selecttop")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";
                                string connection = IN.Compiler.ConnectionNames[0];
                                par.GetAttribute(ref connection, "connection");
                                connection = connection.ToLower();
                                string from = par.GetAttribute("from");

                                Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                                if (column != null)
                                {
                                    // The cursor cell is sent through LordaTor.Convert.ToDateTime.
                                    OUT.Replacement = "LordaTor.Convert.ToDateTime(this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";

                                    par.Replace[0] = CodeCompiler.AddSelectColumn(par.Replace[0], column.Name);

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                            }
                            else if (par.Name == "selectpaging")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";
                                string connection = IN.Compiler.ConnectionNames[0];
                                par.GetAttribute(ref connection, "connection");
                                connection = connection.ToLower();
                                string from = par.GetAttribute("from");

                                Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                                if (column != null)
                                {
                                    // The paging variant converts through Value.Rows.
                                    OUT.Replacement = "LordaTor.Convert.ToDateTime(this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";

                                    par.Replace[0] = CodeCompiler.AddSelectColumn(par.Replace[0], column.Name);

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                            }
                            else if (par.Name == "readtop")
                            {
                                // readtop answers only the three rot time tags; each cell is
                                // unboxed before it is wrapped.
                                if (IN.TagName == "{$rot.creationtime}" || IN.TagName == "{$rot.lastwritetime}" || IN.TagName == "{$rot.lastaccesstime}")
                                {
                                    string rowIndex = "this._" + parent.ID + "RowIndex";

                                    OUT.Replacement = "new LordaTor.DateTime((System.DateTime)this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                            }
                            else if (par.Name == "readpaging")
                            {
                                // readpaging answers the same three time tags through Value.Rows.
                                if (IN.TagName == "{$rot.creationtime}" || IN.TagName == "{$rot.lastwritetime}" || IN.TagName == "{$rot.lastaccesstime}")
                                {
                                    string rowIndex = "this._" + parent.ID + "RowIndex";

                                    OUT.Replacement = "new LordaTor.DateTime((System.DateTime)this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                            }
                            else if (par.Name == "datatable")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";

                                // datatable cells go through LordaTor.Convert.ToDateTime with no
                                // FindColumn check.
                                OUT.Replacement = "LordaTor.Convert.ToDateTime(this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";

                                OUT.IsReplaced = true;
                                OUT.StopProcessing = true;
                                return;
                            }
                            else if (par.Name == "datapaging")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";

                                // datapaging cells go through LordaTor.Convert.ToDateTime through
                                // Value.Rows.
                                OUT.Replacement = "LordaTor.Convert.ToDateTime(this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";

                                OUT.IsReplaced = true;
                                OUT.StopProcessing = true;
                                return;
                            }
                        }
                    }
                }
            }
        }

        // Row-level and logical type.
        public void Logical(CompileContext IN, TagResult OUT)
        {
            if (OUT.StopProcessing)
            {
                return;
            }

            InCompileElement parent = IN.Element;

            // The logical context has three prefixes: row keeps the column's type, roo leaves the
            // raw object and rob gives a bool.
            if (IN.TagAttributes == "row")
            {
                LogicalRow(IN, OUT);
                return;
            }

            if (IN.TagAttributes == "roo")
            {
                LogicalRoo(IN, OUT);
                return;
            }

            if (IN.TagAttributes == "rob")
            {
                LogicalRob(IN, OUT);
                return;
            }
        }

        /// <summary>
        /// Resolves {$row.*} for conditions with the same type mapping as ArithmeticRow. readfile
        /// is not a source here, so a readfile element neither answers nor consumes a nodata mark.
        /// </summary>
        private void LogicalRow(CompileContext IN, TagResult OUT)
        {
            if (OUT.StopProcessing)
            {
                return;
            }

            for (InCompileElement parent = IN.Element; parent != null; parent = parent.Parent)
            {
                if (parent.Name == "nodata")
                {
                    IN.IsHandled = true;
                }
                else if (parent.Name == "datarow")
                {
                    // datarow only clears a pending mark here.
                    IN.IsHandled = false;
                }
                else if (parent.Name == "selecttop" || parent.Name == "selectpaging" || parent.Name == "readtop" || parent.Name == "readpaging" || parent.Name == "datatable" || parent.Name == "datapaging")
                {
                    IN.IsHandled = false;
                }

                else if (parent.Name == "selectrow")
                {
                    if (IN.IsHandled)
                    {
                        IN.IsHandled = false;
                    }
                    else
                    {
                        string connection = IN.Compiler.ConnectionNames[0];
                        parent.GetAttribute(ref connection, "connection");
                        connection = connection.ToLower();
                        string from = parent.GetAttribute("from");

                        Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                        if (column != null)
                        {
                            ColumnType type = column.Type;
                            // A CString column stays text, so a condition can compare it as a
                            // string.
                            if (type == ColumnType.CString)
                            {
                                OUT.Replacement = "this._" + parent.ID + "[\"" + IN.TagContent + "\"].ToString()";
                            }
                            else if (type == ColumnType.CInt)
                            {
                                OUT.Replacement = "System.Convert.ToInt32(this._" + parent.ID + "[\"" + IN.TagContent + "\"])";
                            }
                            else if (type == ColumnType.CDouble)
                            {
                                OUT.Replacement = "System.Convert.ToDouble(this._" + parent.ID + "[\"" + IN.TagContent + "\"])";
                            }
                            else if (type == ColumnType.CDateTime)
                            {
                                OUT.Replacement = "LordaTor.Convert.ToDateTime(this._" + parent.ID + "[\"" + IN.TagContent + "\"])";
                            }
                            else if (type == ColumnType.CBool)
                            {
                                // A CBool column goes through LordaTor.Convert.ToBool.
                                OUT.Replacement = "LordaTor.Convert.ToBool(this._" + parent.ID + "[\"" + IN.TagContent + "\"])";
                            }
                            else
                            {
                                OUT.Replacement = "this._" + parent.ID + "[\"" + IN.TagContent + "\"]";
                            }

                            // The column is recorded for the query whatever its type.
                            parent.Replace[0] = CodeCompiler.AddSelectColumn(parent.Replace[0], column.Name);

                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            return;
                        }
                    }
                }
                else if (parent.Name == "rows")
                {
                    if (!IN.IsHandled)
                    {
                        for (InCompileElement par = parent.Parent; par != null; par = par.Parent)
                        {
                            // selecttop and selectpaging use the same mapping at the cursor row.
                            // datatable and datapaging match no branch in this method.
                            if (par.Name == "selecttop")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";
                                string connection = IN.Compiler.ConnectionNames[0];
                                par.GetAttribute(ref connection, "connection");
                                connection = connection.ToLower();
                                string from = par.GetAttribute("from");

                                Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                                if (column != null)
                                {
                                    ColumnType type = column.Type;
                                    if (type == ColumnType.CString)
                                    {
                                        OUT.Replacement = "this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"].ToString()";
                                    }
                                    else if (type == ColumnType.CInt)
                                    {
                                        OUT.Replacement = "System.Convert.ToInt32(this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";
                                    }
                                    else if (type == ColumnType.CDouble)
                                    {
                                        OUT.Replacement = "System.Convert.ToDouble(this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";
                                    }
                                    else if (type == ColumnType.CDateTime)
                                    {
                                        OUT.Replacement = "LordaTor.Convert.ToDateTime(this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";
                                    }
                                    else if (type == ColumnType.CBool)
                                    {
                                        // A CBool column at the cursor row goes through
                                        // LordaTor.Convert.ToBool.
                                        OUT.Replacement = "LordaTor.Convert.ToBool(this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";
                                    }
                                    else
                                    {
                                        OUT.Replacement = "this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"]";
                                    }

                                    par.Replace[0] = CodeCompiler.AddSelectColumn(par.Replace[0], column.Name);

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                            }
                            else if (par.Name == "selectpaging")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";
                                string connection = IN.Compiler.ConnectionNames[0];
                                par.GetAttribute(ref connection, "connection");
                                connection = connection.ToLower();
                                string from = par.GetAttribute("from");

                                Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                                if (column != null)
                                {
                                    ColumnType type = column.Type;
                                    if (type == ColumnType.CString)
                                    {
                                        OUT.Replacement = "this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"].ToString()";
                                    }
                                    else if (type == ColumnType.CInt)
                                    {
                                        OUT.Replacement = "System.Convert.ToInt32(this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";
                                    }
                                    else if (type == ColumnType.CDouble)
                                    {
                                        OUT.Replacement = "System.Convert.ToDouble(this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";
                                    }
                                    else if (type == ColumnType.CDateTime)
                                    {
                                        OUT.Replacement = "LordaTor.Convert.ToDateTime(this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";
                                    }
                                    else if (type == ColumnType.CBool)
                                    {
                                        // The paging variant applies the same mapping through
                                        // Value.Rows.
                                        OUT.Replacement = "LordaTor.Convert.ToBool(this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";
                                    }
                                    else
                                    {
                                        OUT.Replacement = "this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"]";
                                    }

                                    par.Replace[0] = CodeCompiler.AddSelectColumn(par.Replace[0], column.Name);

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                            }
                            else if (par.Name == "readtop")
                            {
                                // readtop answers the file tags with the same casts as
                                // ArithmeticRow.
                                if (IN.TagName == "{$row.isfile}")
                                {
                                    string rowIndex = "this._" + parent.ID + "RowIndex";

                                    OUT.Replacement = "((bool)this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                                else if (IN.TagName == "{$row.length}")
                                {
                                    string rowIndex = "this._" + parent.ID + "RowIndex";

                                    OUT.Replacement = "((long)this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                                else if (IN.TagName == "{$row.creationtime}" || IN.TagName == "{$row.lastwritetime}" || IN.TagName == "{$row.lastaccesstime}")
                                {
                                    string rowIndex = "this._" + parent.ID + "RowIndex";

                                    OUT.Replacement = "new LordaTor.DateTime((System.DateTime)this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                                else if (IN.TagName == "{$row.name}" || IN.TagName == "{$row.extension}" || IN.TagName == "{$row.content}" || IN.TagName == "{$row.path}" || IN.TagName == "{$row.physicalpath}")
                                {
                                    string rowIndex = "this._" + parent.ID + "RowIndex";

                                    OUT.Replacement = "this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"].ToString()";

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                            }
                            else if (par.Name == "readpaging")
                            {
                                // readpaging answers the same file tags through Value.Rows.
                                if (IN.TagName == "{$row.isfile}")
                                {
                                    string rowIndex = "this._" + parent.ID + "RowIndex";

                                    OUT.Replacement = "((bool)this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                                else if (IN.TagName == "{$row.length}")
                                {
                                    string rowIndex = "this._" + parent.ID + "RowIndex";

                                    OUT.Replacement = "((long)this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                                else if (IN.TagName == "{$row.creationtime}" || IN.TagName == "{$row.lastwritetime}" || IN.TagName == "{$row.lastaccesstime}")
                                {
                                    string rowIndex = "this._" + parent.ID + "RowIndex";

                                    OUT.Replacement = "new LordaTor.DateTime((System.DateTime)this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                                else if (IN.TagName == "{$row.name}" || IN.TagName == "{$row.extension}" || IN.TagName == "{$row.content}" || IN.TagName == "{$row.path}" || IN.TagName == "{$row.physicalpath}")
                                {
                                    string rowIndex = "this._" + parent.ID + "RowIndex";

                                    OUT.Replacement = "this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"].ToString()";

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves {$roo.*} to raw values with no conversion, so the condition around the tag
        /// works with each value's own type.
        /// </summary>
        private void LogicalRoo(CompileContext IN, TagResult OUT)
        {
            if (OUT.StopProcessing)
            {
                return;
            }

            for (InCompileElement parent = IN.Element; parent != null; parent = parent.Parent)
            {
                if (parent.Name == "nodata")
                {
                    IN.IsHandled = true;
                }
                else if (parent.Name == "selecttop" || parent.Name == "selectpaging" || parent.Name == "readtop" || parent.Name == "readpaging" || parent.Name == "datatable" || parent.Name == "datapaging")
                {
                    IN.IsHandled = false;
                }
                else if (parent.Name == "readfile")
                {
                    if (IN.IsHandled)
                    {
                        IN.IsHandled = false;
                    }
                    else
                    {
                        // readfile offers nine properties as they are, each in its own type.
                        if (IN.TagName == "{$roo.name}")
                        {
                            OUT.Replacement = "this._" + parent.ID + ".Name";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            return;
                        }
                        else if (IN.TagName == "{$roo.extension}")
                        {
                            OUT.Replacement = "this._" + parent.ID + ".Extension";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            return;
                        }
                        else if (IN.TagName == "{$roo.length}")
                        {
                            // Length, times and path come back in their own property types, not as
                            // text.
                            OUT.Replacement = "this._" + parent.ID + ".Length";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            return;
                        }
                        else if (IN.TagName == "{$roo.creationtime}")
                        {
                            OUT.Replacement = "this._" + parent.ID + ".CreationTime";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            return;
                        }
                        else if (IN.TagName == "{$roo.lastwritetime}")
                        {
                            OUT.Replacement = "this._" + parent.ID + ".LastWriteTime";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            return;
                        }
                        else if (IN.TagName == "{$roo.lastaccesstime}")
                        {
                            OUT.Replacement = "this._" + parent.ID + ".LastAccessTime";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            return;
                        }
                        else if (IN.TagName == "{$roo.content}")
                        {
                            OUT.Replacement = "this._" + parent.ID + ".GetContent()";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            return;
                        }
                        else if (IN.TagName == "{$roo.path}")
                        {
                            OUT.Replacement = "this._" + parent.ID + ".Path";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            return;
                        }
                        else if (IN.TagName == "{$roo.physicalpath}")
                        {
                            OUT.Replacement = "this._" + parent.ID + ".PhysicalPath";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            return;
                        }
                    }
                }
                else if (parent.Name == "datarow")
                {
                    if (IN.IsHandled)
                    {
                        IN.IsHandled = false;
                    }
                    else
                    {
                        // datarow returns the cell object itself, without a lookup.
                        OUT.Replacement = "this._" + parent.ID + "[\"" + IN.TagContent + "\"]";
                        OUT.IsReplaced = true;
                        OUT.StopProcessing = true;
                        return;
                    }
                }

                else if (parent.Name == "selectrow")
                {
                    if (IN.IsHandled)
                    {
                        IN.IsHandled = false;
                    }
                    else
                    {
                        string connection = IN.Compiler.ConnectionNames[0];
                        parent.GetAttribute(ref connection, "connection");
                        connection = connection.ToLower();
                        string from = parent.GetAttribute("from");

                        Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                        if (column != null)
                        {
                            // selectrow returns the cell object after the FindColumn check.
                            OUT.Replacement = "this._" + parent.ID + "[\"" + IN.TagContent + "\"]";

                            // The found column is recorded in the selectrow's select list.
                            parent.Replace[0] = CodeCompiler.AddSelectColumn(parent.Replace[0], column.Name);

                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            return;
                        }
                    }
                }
                else if (parent.Name == "rows")
                {
                    if (!IN.IsHandled)
                    {
                        for (InCompileElement par = parent.Parent; par != null; par = par.Parent)
                        {
                            // selecttop needs a FindColumn match before it answers.
                            if (par.Name == "selecttop")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";
                                string connection = IN.Compiler.ConnectionNames[0];
                                par.GetAttribute(ref connection, "connection");
                                connection = connection.ToLower();
                                string from = par.GetAttribute("from");

                                Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                                if (column != null)
                                {
                                    // The column is checked with FindColumn and recorded for the query,
                                    // but its value is left as an object.
                                    OUT.Replacement = "this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"]";

                                    par.Replace[0] = CodeCompiler.AddSelectColumn(par.Replace[0], column.Name);

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                            }
                            else if (par.Name == "selectpaging")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";
                                string connection = IN.Compiler.ConnectionNames[0];
                                par.GetAttribute(ref connection, "connection");
                                connection = connection.ToLower();
                                string from = par.GetAttribute("from");

                                Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                                if (column != null)
                                {
                                    // The paging variant returns the cursor cell from Value.Rows.
                                    OUT.Replacement = "this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"]";

                                    par.Replace[0] = CodeCompiler.AddSelectColumn(par.Replace[0], column.Name);

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                            }
                            else if (par.Name == "readtop")
                            {
                                // readtop cells are taken by name with no FindColumn check and no
                                // conversion.
                                string rowIndex = "this._" + parent.ID + "RowIndex";

                                OUT.Replacement = "this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"]";

                                OUT.IsReplaced = true;
                                OUT.StopProcessing = true;
                                return;
                            }
                            else if (par.Name == "readpaging")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";

                                // readpaging returns the cursor cell as an object, with no lookup.
                                OUT.Replacement = "this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"]";

                                OUT.IsReplaced = true;
                                OUT.StopProcessing = true;
                                return;
                            }
                            else if (par.Name == "datatable")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";

                                // datatable returns the cursor cell as an object, with no lookup.
                                OUT.Replacement = "this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"]";

                                OUT.IsReplaced = true;
                                OUT.StopProcessing = true;
                                return;
                            }
                            else if (par.Name == "datapaging")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";

                                // datapaging returns the cursor cell from Value.Rows as an object.
                                OUT.Replacement = "this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"]";

                                OUT.IsReplaced = true;
                                OUT.StopProcessing = true;
                                return;
                            }
                        }
                    }
                }
            }
        }

        private void LogicalRob(CompileContext IN, TagResult OUT)
        {
            // This resolves {$rob.*} as a bool. Most sources go through LordaTor.Convert.ToBool,
            // and read blocks unbox instead. readfile has no rob tags, and it does not consume a
            // pending nodata mark in this method.
            if (OUT.StopProcessing)
            {
                return;
            }

            for (InCompileElement parent = IN.Element; parent != null; parent = parent.Parent)
            {
                if (parent.Name == "nodata")
                {
                    IN.IsHandled = true;
                }
                else if (parent.Name == "selecttop" || parent.Name == "selectpaging" || parent.Name == "readtop" || parent.Name == "readpaging" || parent.Name == "datatable" || parent.Name == "datapaging")
                {
                    IN.IsHandled = false;
                }

                else if (parent.Name == "selectrow")
                {
                    if (IN.IsHandled)
                    {
                        IN.IsHandled = false;
                    }
                    else
                    {
                        string connection = IN.Compiler.ConnectionNames[0];
                        parent.GetAttribute(ref connection, "connection");
                        connection = connection.ToLower();
                        string from = parent.GetAttribute("from");

                        Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                        if (column != null)
                        {
                            // The column's type from FindColumn is not checked here. Any column that is
                            // found goes through ToBool.
                            OUT.Replacement = "LordaTor.Convert.ToBool(this._" + parent.ID + "[\"" + IN.TagContent + "\"])";

                            parent.Replace[0] = CodeCompiler.AddSelectColumn(parent.Replace[0], column.Name);

                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            return;
                        }
                    }
                }
                else if (parent.Name == "datarow")
                {
                    if (IN.IsHandled)
                    {
                        IN.IsHandled = false;
                    }
                    else
                    {
                        // datarow cells go through LordaTor.Convert.ToBool with no lookup.
                        OUT.Replacement = "LordaTor.Convert.ToBool(this._" + parent.ID + "[\"" + IN.TagContent + "\"])";
                        OUT.IsReplaced = true;
                        OUT.StopProcessing = true;
                        return;
                    }
                }
                else if (parent.Name == "rows")
                {
                    if (!IN.IsHandled)
                    {
                        for (InCompileElement par = parent.Parent; par != null; par = par.Parent)
                        {
                            // selecttop needs a FindColumn match; the type of the column found is
                            // not tested.
                            if (par.Name == "selecttop")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";
                                string connection = IN.Compiler.ConnectionNames[0];
                                par.GetAttribute(ref connection, "connection");
                                connection = connection.ToLower();
                                string from = par.GetAttribute("from");

                                Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                                if (column != null)
                                {
                                    // The cursor cell is sent through LordaTor.Convert.ToBool.
                                    OUT.Replacement = "LordaTor.Convert.ToBool(this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";

                                    par.Replace[0] = CodeCompiler.AddSelectColumn(par.Replace[0], column.Name);

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                            }
                            else if (par.Name == "selectpaging")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";
                                string connection = IN.Compiler.ConnectionNames[0];
                                par.GetAttribute(ref connection, "connection");
                                connection = connection.ToLower();
                                string from = par.GetAttribute("from");

                                Column column = IN.Compiler.FindColumn(connection, from, IN.TagContent);

                                if (column != null)
                                {
                                    // The paging variant converts through Value.Rows.
                                    OUT.Replacement = "LordaTor.Convert.ToBool(this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";

                                    par.Replace[0] = CodeCompiler.AddSelectColumn(par.Replace[0], column.Name);

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                            }
                            else if (par.Name == "readtop")
                            {
                                // readtop answers only {$rob.isfile}, unboxed straight to bool.
                                if (IN.TagName == "{$rob.isfile}")
                                {
                                    string rowIndex = "this._" + parent.ID + "RowIndex";

                                    OUT.Replacement = "((bool)this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                            }
                            else if (par.Name == "readpaging")
                            {
                                // readpaging answers only {$rob.isfile} through Value.Rows.
                                if (IN.TagName == "{$rob.isfile}")
                                {
                                    string rowIndex = "this._" + parent.ID + "RowIndex";

                                    OUT.Replacement = "((bool)this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";

                                    OUT.IsReplaced = true;
                                    OUT.StopProcessing = true;
                                    return;
                                }
                            }
                            else if (par.Name == "datatable")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";

                                // datatable cells go through LordaTor.Convert.ToBool with no FindColumn
                                // check.
                                OUT.Replacement = "LordaTor.Convert.ToBool(this._" + par.ID + ".Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";

                                OUT.IsReplaced = true;
                                OUT.StopProcessing = true;
                                return;
                            }
                            else if (par.Name == "datapaging")
                            {
                                string rowIndex = "this._" + parent.ID + "RowIndex";

                                // datapaging cells go through LordaTor.Convert.ToBool through
                                // Value.Rows.
                                OUT.Replacement = "LordaTor.Convert.ToBool(this._" + par.ID + ".Value.Rows[" + rowIndex + "][\"" + IN.TagContent + "\"])";

                                OUT.IsReplaced = true;
                                OUT.StopProcessing = true;
                                return;
                            }
                        }
                    }
                }
            }
        }
    }
}
