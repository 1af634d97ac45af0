/*
 * Compiles three EQML elements into C# source text for a generated page class, and resolves paging
 * placeholder tokens. Each Compile method returns at once if OUT.Finished is already set, and
 * otherwise acts only on its own element name; when it matches, it sets Finished so later handlers
 * skip the element. SelectPaging.Compile gives the element a unique id and registers it and its
 * page-number parameter with the owner. It then emits a render method, a Begin method that builds
 * the count and page SQL at run time, fields and dispose code, and it queries the database schema
 * at compile time to choose a key column. Its Arithmetic and String methods turn {$...} tokens
 * into C# expressions that read the nearest enclosing selectpaging's fields.
 */
using System;
using System.Text;
using LordaTor;
using LordaTor.DBUtility;

namespace LordaTor.EQMLCompiler
{
    /// <summary>
    /// Handles the selectpaging element. One instance's No counter numbers every unnamed or
    /// colliding selectpaging element it compiles.
    /// </summary>
    class SelectPaging
    {
        /// <summary>
        /// Counter for generated ids. It is only ever incremented and persists across Compile calls
        /// on this instance, so numbers already handed out are not retried.
        /// </summary>
        public int No = 0;

        public void Compile(InCompileElement IN, CompileOutput OUT)
        {
            if (OUT.Finished)
            {
                return;
            }

            if (IN.Name == "selectpaging")
            {
                // The default connection name is the owner's first entry; a connection attribute
                // overrides it further down. The list is indexed before that override is read, so
                // an empty ConnectionNames throws here even when the attribute is present.
                string connectionString = IN.Owner.ConnectionNames[0];
                string from = IN.GetAttribute("from");
                string where = IN.GetAttribute("where");
                string group = IN.GetAttribute("group");
                string having = IN.GetAttribute("having");
                string order = IN.GetAttribute("order");
                string distinct = IN.GetAttribute("distinct");
                string pageSize = IN.GetAttribute("pagesize");
                string pageNo = IN.GetAttribute("pageno");

                // EstimatedLength is an output size estimate of inner length times rows per
                // page. If pagesize is missing or built from template tokens, 10 rows are assumed.
                // For example, 200 characters with pagesize "20" adds 4000.
                if (string.IsNullOrEmpty(pageSize))
                {
                    IN.Owner.EstimatedLength += IN.InnerEQML.Length * 10;
                }
                else if (TagExpander.HasTemplateTokens(pageSize))
                {
                    IN.Owner.EstimatedLength += IN.InnerEQML.Length * 10;
                }
                else
                {
                    // A literal pagesize must parse as an integer here, or compilation throws
                    // FormatException.
                    IN.Owner.EstimatedLength += IN.InnerEQML.Length * int.Parse(pageSize);
                }

                // Replace[0] starts as the C# source text of an empty string literal (two quote
                // characters), not as an empty string.
                IN.Replace = new string[4];
                IN.Sign = new string[5];
                IN.Replace[0] = "\"\"";

                // With an explicit id, SID is the lowercased id and becomes the prefix of the
                // page-number parameter. For id "List": SID is "list", ID becomes
                // "selectPagingList", the parameter is "listpageno", and the methods are
                // SelectPagingList and BeginSelectPagingList. If the id is taken, a numeric ID
                // replaces it while SID keeps the original name.
                if (IN.GetAttribute(ref IN.ID, "id"))
                {
                    IN.SID = IN.ID.ToLower();

                    if (IN.Owner.UsedIds.Contains("selectpaging" + IN.SID))
                    {
                        do
                        {
                            No++;
                            IN.ID = No.ToString();
                        }
                        while (IN.Owner.UsedIds.Contains("selectpaging" + IN.ID));
                    }
                }
                else
                {
                    // Without an id, the first such element to claim an empty SID gets "" as its
                    // SID, so its parameter is plain "pageno". Once "" is taken, later elements
                    // get SID "selectpaging<n>", and the loop also skips numbers whose SID is
                    // already in QuerySIDs.
                    if (!IN.Owner.QuerySIDs.Contains(""))
                    {
                        do
                        {
                            No++;
                            IN.ID = No.ToString();
                        }
                        while (IN.Owner.UsedIds.Contains("selectpaging" + IN.ID));

                        IN.SID = "";
                    }
                    else
                    {
                        do
                        {
                            No++;
                            IN.ID = No.ToString();
                        }
                        while (IN.Owner.UsedIds.Contains("selectpaging" + IN.ID) || IN.Owner.QuerySIDs.Contains("selectpaging" + IN.ID));

                        IN.SID = "selectpaging" + IN.ID.ToLower();
                    }
                }

                // classId names the generated methods, while the rewritten IN.ID names the fields
                // _selectPagingN and _selectPagingNOrder. The Arithmetic and String handlers read
                // this rewritten ID from ancestor elements, so it must be set before the inner
                // content is compiled.
                string classId = "SelectPaging" + IN.ID;
                IN.ID = "selectPaging" + IN.ID;
                IN.Owner.UsedIds.Add(IN.ID.ToLower());
                IN.Owner.QuerySIDs.Add(IN.SID);

                // The generated Begin method reads a field named _request + SID + "pageno", so the
                // name registered here must match that text. The Contains check keeps a reused SID
                // from being added twice.
                if (!IN.Owner.RequestParameterNames.Contains(IN.SID + "pageno"))
                {
                    IN.Owner.RequestParameterNames.Add(IN.SID + "pageno");
                }

                if (!IN.Owner.UrlParameterNames.Contains(IN.SID + "pageno"))
                {
                    IN.Owner.UrlParameterNames.Add(IN.SID + "pageno");
                }

                IN.GetAttribute(ref connectionString, "connection");
                // Lowercasing makes the name match the generated this._connection<name> field and
                // the UsedConnections entries, whatever case the attribute was written in.
                connectionString = connectionString.ToLower();

                if (!IN.Owner.UsedConnections.Contains(connectionString))
                {
                    IN.Owner.UsedConnections.Add(connectionString);
                }

                // The page body only calls the render method; all paging code is written to
                // ExtraText as separate methods of the generated class.
                OUT.BodyText.Append("            this." + classId + "(result);\r\n");

                // The DataPaging field holds the current page between Begin and the inner content.
                // The Order field is assigned inside Begin on every render.
                OUT.FieldDeclarations.Append("        public LordaTor.DataPaging _" + IN.ID + ";\r\n");
                OUT.FieldDeclarations.Append("        private string _" + IN.ID + "Order;\r\n");
                OUT.ExtraText.Append("        private void " + classId + "(System.Text.StringBuilder result)\r\n");
                OUT.ExtraText.Append("        {\r\n");
                OUT.ExtraText.Append("            if (this.Begin" + classId + "())\r\n");
                OUT.ExtraText.Append("            {\r\n");
                // The inner EQML is compiled with this element as its context, so nested paging
                // tokens resolve to this element's fields. That code runs only when Begin returns
                // true.
                OUT.ExtraText.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));
                // The paging object is disposed right after the inner content is rendered.
                // DisposeCode below disposes it again and nulls it, but only while it is non-null.
                OUT.ExtraText.Append("            this._" + IN.ID + ".Dispose();\r\n");
                OUT.ExtraText.Append("            }\r\n{--replace2--}");
                OUT.ExtraText.Append("        }\r\n\r\n");

                // The dispose block checks for null first, so it does nothing if Begin never ran
                // or if it nulled the field on an earlier call.
                IN.Owner.DisposeCode.Append("            if (this._" + IN.ID + " != null)\r\n");
                IN.Owner.DisposeCode.Append("            {\r\n");
                IN.Owner.DisposeCode.Append("                this._" + IN.ID + ".Dispose();\r\n");
                IN.Owner.DisposeCode.Append("                this._" + IN.ID + " = null;\r\n");
                IN.Owner.DisposeCode.Append("            }\r\n");

                OUT.ExtraText.Append("        private bool Begin" + classId + "()\r\n");
                OUT.ExtraText.Append("        {\r\n");
                // Reads the per-connection field whose name was lowercased above.
                OUT.ExtraText.Append("            LordaTor.DBUtility.Connection connection = this._connection" + connectionString + ";\r\n");

                // Names that IsKeyName accepts are formatted for the connection's dialect at run
                // time by FormatKeyName; any other from value is copied verbatim between quotes.
                if (CodeCompiler.IsKeyName(from))
                {
                    OUT.ExtraText.Append("            string from = LordaTor.DBUtility.SqlString.FormatKeyName(connection.Type, \"" + from + "\");\r\n");
                }
                else
                {
                    OUT.ExtraText.Append("            string from = \"" + from + "\";\r\n");
                }

                OUT.ExtraText.Append("            string fieldList = {--replace0--};\r\n");

                StringBuilder temp;

                // An empty where becomes an empty string. Otherwise CompileCondition returns a C#
                // expression, which is appended and then cleared from the returned builder.
                if (string.IsNullOrEmpty(where))
                {
                    OUT.ExtraText.Append("            string where = \"\";\r\n");
                }
                else
                {
                    OUT.ExtraText.Append("            string where = ");
                    temp = IN.Owner.CompileCondition(where, IN);
                    OUT.ExtraText.Append(temp);
                    OUT.ExtraText.Append(";\r\n");
                    temp.Remove(0, temp.Length);
                }

                // The group and having locals are declared only when group is set. The group-less
                // branch below never refers to them, and a having attribute without group is
                // ignored.
                if (!string.IsNullOrEmpty(group))
                {
                    // Values that contain template tokens become a run-time string expression
                    // passed through FormatGroup; plain values become a literal used as is.
                    if (TagExpander.HasTemplateTokens(group))
                    {
                        OUT.ExtraText.Append("            string group = LordaTor.DBUtility.SqlString.FormatGroup(connection.Type, " + IN.Owner.ToStringExpression(group, IN) + ");\r\n");
                    }
                    else
                    {
                        OUT.ExtraText.Append("            string group = " + CodeCompiler.ToStringLiteral(group) + ";\r\n");
                    }

                    if (string.IsNullOrEmpty(having))
                    {
                        OUT.ExtraText.Append("            string having = \"\";\r\n");
                    }
                    else
                    {
                        OUT.ExtraText.Append("            string having = ");
                        temp = IN.Owner.CompileCondition(having, IN);
                        OUT.ExtraText.Append(temp);
                        OUT.ExtraText.Append(";\r\n");
                        temp.Remove(0, temp.Length);
                    }
                }

                //  order
                if (string.IsNullOrEmpty(order))
                {
                    OUT.ExtraText.Append("            this._" + IN.ID + "Order = \"\";\r\n");
                }
                else if (TagExpander.HasTemplateTokens(order))
                {
                    OUT.ExtraText.Append("            this._" + IN.ID + "Order = LordaTor.DBUtility.SqlString.FormatOrder(connection.Type, " + IN.Owner.ToStringExpression(order, IN) + ");\r\n");
                }
                else
                {
                    OUT.ExtraText.Append("            this._" + IN.ID + "Order = " + CodeCompiler.ToStringLiteral(order) + ";\r\n");
                }

                // Marker in the emitted text, placed after the order assignment and before the
                // distinct and paging locals.
                OUT.ExtraText.Append("{--replace1--}");

                if (string.IsNullOrEmpty(distinct))
                {
                    OUT.ExtraText.Append("            bool distinct = false;\r\n");
                }
                else
                {
                    // distinct is emitted as raw C# source, so it must be a valid boolean
                    // expression. The compile-time branches below compare this raw text with
                    // "true", so "True" or any other expression takes the non-distinct path.
                    OUT.ExtraText.Append("            bool distinct = " + distinct + ";\r\n");
                }

                if (string.IsNullOrEmpty(pageSize))
                {
                    OUT.ExtraText.Append("            int pageSize = 10;\r\n");
                }
                else
                {
                    // Page size and number are compiled against the parent element rather than
                    // this one, so tokens inside them resolve against enclosing elements. The
                    // defaults are 10 rows and page 1.
                    OUT.ExtraText.Append("            int pageSize = " + IN.Owner.ToArithmeticExpression(pageSize, IN.Parent) + ";\r\n");
                }

                if (string.IsNullOrEmpty(pageNo))
                {
                    OUT.ExtraText.Append("            int pageNo = 1;\r\n");
                }
                else
                {
                    OUT.ExtraText.Append("            int pageNo = " + IN.Owner.ToArithmeticExpression(pageNo, IN.Parent) + ";\r\n");
                }

                // A page number from the request overrides the attribute value. int.Parse throws
                // at run time if the value is not an integer.
                OUT.ExtraText.Append("            if (this._request" + IN.SID + "pageno != null)\r\n");
                OUT.ExtraText.Append("            {\r\n");
                OUT.ExtraText.Append("                pageNo = int.Parse(this._request" + IN.SID + "pageno.ToString());\r\n");
                OUT.ExtraText.Append("            }\r\n");

                // Without group, a key column is chosen at compile time from the schema of from:
                // the primary key if there is one, else a column named ID if ShowColumn does not
                // throw, else the first column.
                if (string.IsNullOrEmpty(group))
                {
                    string primaryKeyName;
                    string keyColumnName = "";
                    primaryKeyName = IN.Owner.GetConnection(connectionString).ShowPrimaryKey(from);

                    if (primaryKeyName == null)
                    {
                        try
                        {
                            // ShowColumn serves only as an existence probe; any exception means
                            // there is no ID column, and primaryKeyName stays null.
                            IN.Owner.GetConnection(connectionString).ShowColumn(from, "ID");
                            primaryKeyName = "ID";
                        }
                        catch (Exception)
                        {
                        }
                    }

                    if (primaryKeyName == null)
                    {
                        keyColumnName = IN.Owner.GetConnection(connectionString).ShowColumns(from)[0].Name;
                    }
                    else
                    {
                        // For a composite key such as "A,B", only "A" is used for counting; empty
                        // entries are dropped, so ",B" gives "B".
                        keyColumnName = primaryKeyName.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[0];
                    }

                    // When distinct is the literal true, the count wraps the distinct select in a
                    // subquery so duplicate rows are counted once. Otherwise it counts
                    // keyColumnName directly.
                    if (distinct == "true")
                    {
                        OUT.ExtraText.Append("            string countSql = \"select count(*) from (\" + LordaTor.DBUtility.SqlString.SelectTop(connection.Type, from, fieldList, where, \"\", distinct, 0, \"\") + \") temp\";\r\n");
                    }
                    else
                    {
                        OUT.ExtraText.Append("            string countSql = LordaTor.DBUtility.SqlString.SelectValue(connection.Type, from, \"count(" + keyColumnName + ")\", where, \"\", \"\");\r\n");
                    }

                    OUT.ExtraText.Append("            int rowsCount = connection.SelectInt(countSql);\r\n");
                    // A negative pageNo asks for a random page. pageCount is rows divided by
                    // pageSize, rounded up: 25 rows at 10 per page gives 2 plus 1 for the
                    // remainder, so 3, and pageNo is drawn with Random.Next(1, 4). With 0 or 1
                    // pages the result is 1. If pageSize is 0, this division throws at run time.
                    OUT.ExtraText.Append("            if (pageNo < 0)\r\n");
                    OUT.ExtraText.Append("            {\r\n");
                    OUT.ExtraText.Append("                int pageCount = (int)(rowsCount / pageSize);\r\n");
                    OUT.ExtraText.Append("                if (rowsCount % pageSize > 0)\r\n");
                    OUT.ExtraText.Append("                {\r\n");
                    OUT.ExtraText.Append("                    ++pageCount;\r\n");
                    OUT.ExtraText.Append("                }\r\n");
                    OUT.ExtraText.Append("                if (pageCount > 1)\r\n");
                    OUT.ExtraText.Append("                {\r\n");
                    OUT.ExtraText.Append("                    pageNo = LordaTor.Random.Next(1, pageCount + 1);\r\n");
                    OUT.ExtraText.Append("                }\r\n");
                    OUT.ExtraText.Append("                else\r\n");
                    OUT.ExtraText.Append("                {\r\n");
                    OUT.ExtraText.Append("                    pageNo = 1;\r\n");
                    OUT.ExtraText.Append("                }\r\n");
                    OUT.ExtraText.Append("            }\r\n");

                    // When neither a primary key nor an ID column was found, keyColumnName is set
                    // to the first column only for SqlServer, Access and Excel connections; for
                    // other connection types it is passed to SelectPaging as null.
                    if (primaryKeyName == null)
                    {
                        OUT.ExtraText.Append("            string keyColumnName = null;\r\n");
                        primaryKeyName = IN.Owner.GetConnection(connectionString).ShowColumns(from)[0].Name;
                        OUT.ExtraText.Append("            if(connection.Type == LordaTor.DBUtility.ConnectionType.SqlServer || connection.Type == LordaTor.DBUtility.ConnectionType.Access || connection.Type == LordaTor.DBUtility.ConnectionType.Excel)\r\n");
                        OUT.ExtraText.Append("            {\r\n");

                        if (CodeCompiler.IsKeyName(primaryKeyName))
                        {
                            OUT.ExtraText.Append("                keyColumnName = LordaTor.DBUtility.SqlString.FormatKeyName(connection.Type, \"" + primaryKeyName + "\");\r\n");
                        }
                        else
                        {
                            OUT.ExtraText.Append("                keyColumnName = \"" + primaryKeyName + "\";\r\n");
                        }

                        OUT.ExtraText.Append("            }\r\n");
                    }
                    else
                    {
                        // A found primary key is emitted for every connection type, formatted by
                        // FormatKeyName when IsKeyName accepts it.
                        if (CodeCompiler.IsKeyName(primaryKeyName))
                        {
                            OUT.ExtraText.Append("            string keyColumnName = LordaTor.DBUtility.SqlString.FormatKeyName(connection.Type, \"" + primaryKeyName + "\");\r\n");
                        }
                        else
                        {
                            OUT.ExtraText.Append("            string keyColumnName = \"" + primaryKeyName + "\";\r\n");
                        }
                    }

                    OUT.ExtraText.Append("            string sql = LordaTor.DBUtility.SqlString.SelectPaging(connection.Type, from, fieldList, where, this._" + IN.ID + "Order, distinct, pageSize, pageNo, rowsCount, keyColumnName);\r\n");
                }
                else
                {
                    // With group, rows are counted by wrapping a grouped select in count(*). When
                    // distinct is not the literal true, that inner select uses the group
                    // expression as its field list.
                    if (distinct == "true")
                    {
                        OUT.ExtraText.Append("            string countSql = \"select count(*) from (\" + LordaTor.DBUtility.SqlString.SelectTop(connection.Type, from, fieldList, where, group, having, \"\", distinct, 0) + \") temp\";\r\n");
                    }
                    else
                    {
                        OUT.ExtraText.Append("            string countSql = \"select count(*) from (\" + LordaTor.DBUtility.SqlString.SelectTop(connection.Type, from, group, where, group, having, \"\", distinct, 0) + \") temp\";\r\n");
                    }

                    OUT.ExtraText.Append("            int rowsCount = connection.SelectInt(countSql);\r\n");
                    OUT.ExtraText.Append("            if (pageNo < 0)\r\n");
                    OUT.ExtraText.Append("            {\r\n");
                    OUT.ExtraText.Append("                int pageCount = (int)(rowsCount / pageSize);\r\n");
                    OUT.ExtraText.Append("                if (rowsCount % pageSize > 0)\r\n");
                    OUT.ExtraText.Append("                {\r\n");
                    OUT.ExtraText.Append("                    ++pageCount;\r\n");
                    OUT.ExtraText.Append("                }\r\n");
                    OUT.ExtraText.Append("                if (pageCount > 1)\r\n");
                    OUT.ExtraText.Append("                {\r\n");
                    OUT.ExtraText.Append("                    pageNo = LordaTor.Random.Next(1, pageCount + 1);\r\n");
                    OUT.ExtraText.Append("                }\r\n");
                    OUT.ExtraText.Append("                else\r\n");
                    OUT.ExtraText.Append("                {\r\n");
                    OUT.ExtraText.Append("                    pageNo = 1;\r\n");
                    OUT.ExtraText.Append("                }\r\n");
                    OUT.ExtraText.Append("            }\r\n");
                    // The grouped form passes group and having to SelectPaging instead of a key
                    // column.
                    OUT.ExtraText.Append("            string sql = LordaTor.DBUtility.SqlString.SelectPaging(connection.Type, from, fieldList, where, group, having, this._" + IN.ID + "Order, distinct, pageSize, pageNo, rowsCount);\r\n");
                }

                // Begin reports success only when SelectPaging returns a non-null page; otherwise
                // the render method skips the inner content.
                OUT.ExtraText.Append("            this._" + IN.ID + " = connection.SelectPaging(sql, rowsCount, pageNo, pageSize);\r\n");
                OUT.ExtraText.Append("            return this._" + IN.ID + " != null;\r\n");
                OUT.ExtraText.Append("        }\r\n\r\n");

                // Finished stops any later handler from compiling this element; Handled marks it
                // as compiled.
                OUT.Finished = true;
                OUT.Handled = true;
            }
        }

        /// <summary>
        /// Maps paging tokens to numeric C# expressions on the nearest selectpaging's DataPaging
        /// field. The search starts at IN.Element itself and climbs Parent links. For an element
        /// with ID selectPaging1, {$pageno} becomes this._selectPaging1.PageNo. Both {$linecount}
        /// and {$pagecount} map to PageCount.
        /// </summary>
        public void Arithmetic(CompileContext IN, TagResult OUT)
        {
            // Another handler has already claimed the token, so it is left alone.
            if (OUT.StopProcessing)
            {
                return;
            }

            InCompileElement iceTemp = IN.Element;

            switch (IN.TagName)
            {
                case "{$pagesize}":
                    while (iceTemp != null)
                    {
                        if (iceTemp.Name == "selectpaging")
                        {
                            OUT.Replacement = "this._" + iceTemp.ID + ".PageSize";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;

                            return;
                        }
                        else
                        {
                            iceTemp = iceTemp.Parent;
                        }
                    }

                    // No selectpaging ancestor was found, so OUT is left untouched and later
                    // handlers can still resolve the token.
                    break;
                case "{$rowscount}":
                    while (iceTemp != null)
                    {
                        if (iceTemp.Name == "selectpaging")
                        {
                            OUT.Replacement = "this._" + iceTemp.ID + ".RowsCount";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;

                            return;
                        }
                        else
                        {
                            iceTemp = iceTemp.Parent;
                        }
                    }

                    break;
                case "{$pagerowscount}":
                    while (iceTemp != null)
                    {
                        if (iceTemp.Name == "selectpaging")
                        {
                            OUT.Replacement = "this._" + iceTemp.ID + ".Value.Rows.Count";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;

                            return;
                        }
                        else
                        {
                            iceTemp = iceTemp.Parent;
                        }
                    }

                    break;
                case "{$linecount}":
                    while (iceTemp != null)
                    {
                        if (iceTemp.Name == "selectpaging")
                        {
                            OUT.Replacement = "this._" + iceTemp.ID + ".PageCount";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;

                            return;
                        }
                        else
                        {
                            iceTemp = iceTemp.Parent;
                        }
                    }

                    break;
                case "{$pagecount}":
                    while (iceTemp != null)
                    {
                        if (iceTemp.Name == "selectpaging")
                        {
                            OUT.Replacement = "this._" + iceTemp.ID + ".PageCount";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;

                            return;
                        }
                        else
                        {
                            iceTemp = iceTemp.Parent;
                        }
                    }

                    break;
                case "{$prevpageno}":
                    while (iceTemp != null)
                    {
                        if (iceTemp.Name == "selectpaging")
                        {
                            OUT.Replacement = "this._" + iceTemp.ID + ".PrevPageNo";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;

                            return;
                        }
                        else
                        {
                            iceTemp = iceTemp.Parent;
                        }
                    }

                    break;
                case "{$pageno}":
                    while (iceTemp != null)
                    {
                        if (iceTemp.Name == "selectpaging")
                        {
                            OUT.Replacement = "this._" + iceTemp.ID + ".PageNo";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;

                            return;
                        }
                        else
                        {
                            iceTemp = iceTemp.Parent;
                        }
                    }

                    break;
                case "{$nextpageno}":
                    while (iceTemp != null)
                    {
                        if (iceTemp.Name == "selectpaging")
                        {
                            OUT.Replacement = "this._" + iceTemp.ID + ".NextPageNo";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;

                            return;
                        }
                        else
                        {
                            iceTemp = iceTemp.Parent;
                        }
                    }

                    break;
                default: break;
            }
        }

        /// <summary>
        /// Uses the same ancestor search as Arithmetic, but each result is a string-valued C#
        /// expression. Numbers get ToString(), and URL tokens call GetUrl with the element's
        /// parameter name. With an empty SID that name is "pageno"; with SID "list" it is
        /// "listpageno".
        /// </summary>
        public void String(CompileContext IN, TagResult OUT)
        {
            if (OUT.StopProcessing)
            {
                return;
            }

            InCompileElement iceTemp = IN.Element;

            switch (IN.TagName)
            {
                case "{$firstpageurl}":
                    while (iceTemp != null)
                    {
                        if (iceTemp.Name == "selectpaging")
                        {
                            // The first-page URL always uses the constant "1"; the last-page URL
                            // further down uses PageCount.
                            OUT.Replacement = "this.GetUrl(\"" + iceTemp.SID + "pageno\", \"1\")";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;

                            return;
                        }
                        else
                        {
                            iceTemp = iceTemp.Parent;
                        }
                    }

                    break;
                case "{$prevpageurl}":
                    while (iceTemp != null)
                    {
                        if (iceTemp.Name == "selectpaging")
                        {
                            OUT.Replacement = "this.GetUrl(\"" + iceTemp.SID + "pageno\", this._" + iceTemp.ID + ".PrevPageNo.ToString())";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;

                            return;
                        }
                        else
                        {
                            iceTemp = iceTemp.Parent;
                        }
                    }

                    break;
                case "{$nextpageurl}":
                    while (iceTemp != null)
                    {
                        if (iceTemp.Name == "selectpaging")
                        {
                            OUT.Replacement = "this.GetUrl(\"" + iceTemp.SID + "pageno\", this._" + iceTemp.ID + ".NextPageNo.ToString())";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;

                            return;
                        }
                        else
                        {
                            iceTemp = iceTemp.Parent;
                        }
                    }

                    break;
                case "{$lastpageurl}":
                    while (iceTemp != null)
                    {
                        if (iceTemp.Name == "selectpaging")
                        {
                            OUT.Replacement = "this.GetUrl(\"" + iceTemp.SID + "pageno\", this._" + iceTemp.ID + ".PageCount.ToString())";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;

                            return;
                        }
                        else
                        {
                            iceTemp = iceTemp.Parent;
                        }
                    }

                    break;
                case "{$pagenourl}":
                    while (iceTemp != null)
                    {
                        if (iceTemp.Name == "selectpaging")
                        {
                            // Passes null instead of a page number as the value.
                            OUT.Replacement = "this.GetUrl(\"" + iceTemp.SID + "pageno\", null)";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;

                            return;
                        }
                        else
                        {
                            iceTemp = iceTemp.Parent;
                        }
                    }

                    break;
                case "{$pagenoname}":
                    while (iceTemp != null)
                    {
                        if (iceTemp.Name == "selectpaging")
                        {
                            // Yields the parameter name itself as a C# string literal, for example
                            // "listpageno".
                            OUT.Replacement = "\"" + iceTemp.SID + "pageno\"";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;

                            return;
                        }
                        else
                        {
                            iceTemp = iceTemp.Parent;
                        }
                    }

                    break;
                case "{$pagesize}":
                    while (iceTemp != null)
                    {
                        if (iceTemp.Name == "selectpaging")
                        {
                            OUT.Replacement = "this._" + iceTemp.ID + ".PageSize.ToString()";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;

                            return;
                        }
                        else
                        {
                            iceTemp = iceTemp.Parent;
                        }
                    }

                    break;
                case "{$rowscount}":
                    while (iceTemp != null)
                    {
                        if (iceTemp.Name == "selectpaging")
                        {
                            OUT.Replacement = "this._" + iceTemp.ID + ".RowsCount.ToString()";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;

                            return;
                        }
                        else
                        {
                            iceTemp = iceTemp.Parent;
                        }
                    }

                    break;
                case "{$pagerowscount}":
                    while (iceTemp != null)
                    {
                        if (iceTemp.Name == "selectpaging")
                        {
                            OUT.Replacement = "this._" + iceTemp.ID + ".Value.Rows.Count.ToString()";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;

                            return;
                        }
                        else
                        {
                            iceTemp = iceTemp.Parent;
                        }
                    }

                    break;
                case "{$pagecount}":
                    while (iceTemp != null)
                    {
                        if (iceTemp.Name == "selectpaging")
                        {
                            OUT.Replacement = "this._" + iceTemp.ID + ".PageCount.ToString()";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;

                            return;
                        }
                        else
                        {
                            iceTemp = iceTemp.Parent;
                        }
                    }

                    break;
                case "{$prevpageno}":
                    while (iceTemp != null)
                    {
                        if (iceTemp.Name == "selectpaging")
                        {
                            OUT.Replacement = "this._" + iceTemp.ID + ".PrevPageNo.ToString()";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;

                            return;
                        }
                        else
                        {
                            iceTemp = iceTemp.Parent;
                        }
                    }

                    break;
                case "{$pageno}":
                    while (iceTemp != null)
                    {
                        if (iceTemp.Name == "selectpaging")
                        {
                            OUT.Replacement = "this._" + iceTemp.ID + ".PageNo.ToString()";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;

                            return;
                        }
                        else
                        {
                            iceTemp = iceTemp.Parent;
                        }
                    }

                    break;
                case "{$nextpageno}":
                    while (iceTemp != null)
                    {
                        if (iceTemp.Name == "selectpaging")
                        {
                            OUT.Replacement = "this._" + iceTemp.ID + ".NextPageNo.ToString()";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;

                            return;
                        }
                        else
                        {
                            iceTemp = iceTemp.Parent;
                        }
                    }

                    break;
                default: break;
            }
        }
    }

    /// <summary>
    /// Handles the choose element: it gives the element a unique id and a per-choose IsBreak flag,
    /// then compiles the inner content into the page body.
    /// </summary>
    class Choose
    {
        public int No = 0;

        public void Compile(InCompileElement IN, CompileOutput OUT)
        {
            if (OUT.Finished)
            {
                return;
            }

            if (IN.Name == "choose")
            {
                if (IN.GetNotEmptyAttribute(ref IN.ID, "id"))
                {
                    // The taken check lowercases the given id, but the numeric retry loop compares
                    // plain numbers. For id "Main", ID becomes "chooseMain", UsedIds gets
                    // "choosemain", and the field is _chooseMainIsBreak.
                    if (IN.Owner.UsedIds.Contains("choose" + IN.ID.ToLower()))
                    {
                        do
                        {
                            No++;
                            IN.ID = No.ToString();
                        }
                        while (IN.Owner.UsedIds.Contains("choose" + IN.ID));
                    }
                }
                else
                {
                    do
                    {
                        No++;
                        IN.ID = No.ToString();
                    }
                    while (IN.Owner.UsedIds.Contains("choose" + IN.ID));
                }

                IN.ID = "choose" + IN.ID;
                IN.Owner.UsedIds.Add(IN.ID.ToLower());

                OUT.FieldDeclarations.Append("        private bool _" + IN.ID + "IsBreak = false;\r\n");
                // The flag is reset in the body before the inner content, so each render starts
                // with it false.
                OUT.BodyText.Append("            this._" + IN.ID + "IsBreak = false;\r\n");
                OUT.BodyText.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));

                OUT.Handled = true;
                OUT.Finished = true;
            }
        }
    }

    class Member
    {
        public void Compile(InCompileElement IN, CompileOutput OUT)
        {
            if (OUT.Finished)
            {
                return;
            }

            // The content is compiled as C# code against the parent element and written to
            // ExtraText, beside the generated methods rather than into the page body.
            if (IN.Name == "member")
            {
                OUT.ExtraText.Append(IN.Owner.CompileCSharpCode(IN.InnerEQML, IN.Parent));
                OUT.Handled = true;
                OUT.Finished = true;
            }
        }
    }
}
