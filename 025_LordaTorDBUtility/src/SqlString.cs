/*
 * Builds SQL statements as plain strings for three dialect branches chosen by ConnectionType:
 * MySql gets limit and backtick quoting, Oracle gets rownum subqueries and double quotes, and
 * every other value gets T-SQL style top and square brackets. The select builders check required
 * arguments, lowercase field lists and order clauses, and fill defaults such as * or the key
 * column before appending clauses in SQL order. The paging entry points then hand off to one
 * private builder per dialect, distinct flag and keyed or grouped shape. The private helpers
 * ChangeOrder, UnionOrder and TransformOrder rewrite order-by text: they reverse every direction,
 * add key, group or selected columns as tie-breakers, and rename aggregate terms for outer
 * queries. Every method is static and the class has no fields, so calls share no state; the paging
 * builders need the caller to supply the total row count, which drives all page arithmetic.
 */
using System;
using System.Text;

namespace LordaTor.DBUtility {
    /// <summary>
    /// 数据库通用操作语句
    /// </summary>
    public class SqlString {
        //逆转order by排序规则
        private static string ChangeOrder(string input) {
            // Flips the direction of every comma-separated order term so a query can read rows
            // from the other end. A term containing ' desc' loses it and becomes ascending, and
            // any other term drops ' asc' and gains ' desc'. Example: 'id desc,name asc' gives
            // 'id,name desc', and 'id' alone gives 'id desc'. The matching is literal and
            // lowercase, which is why the paging callers lowercase the order text before it
            // reaches here.
            string r = "";
            string[] orderArr = input.Split(new String[] { "," }, StringSplitOptions.None);
            for (int i = 0; i < orderArr.Length; i++) {
                if (Text.Contains(orderArr[i], " desc")) {
                    // The first term starts the result and later terms are appended after a comma,
                    // so the number and sequence of terms are kept and only the direction words
                    // change; pieces are not trimmed, so a space after a comma is carried into the
                    // output.
                    if (i == 0) {
                        r = orderArr[i].Replace(" desc", "");
                    } else {
                        r = r + "," + orderArr[i].Replace(" desc", "");
                    }
                } else {
                    if (i == 0) {
                        r = orderArr[i].Replace(" asc", "") + " desc";
                    } else {
                        r = r + "," + orderArr[i].Replace(" asc", "") + " desc";
                    }
                }
            }
            return r;
        }

        //合并排序语句
        private static string UnionOrder(string input, string distinctFieldList) {
            // With no field list there is nothing to add, so the order stays as it is.
            if (distinctFieldList == null) {
                return input;
            }
            // With no order at all, the whole distinct field list becomes the order, each item cut
            // back to the part before ' as ' so an aliased field sorts by its source expression:
            // 'name as n,id' gives 'name,id'.
            if (input == null) {
                string[] orderArr = distinctFieldList.Split(new String[] { "," }, StringSplitOptions.None);
                for (int i = 0; i < orderArr.Length; i++) {
                    if (Text.Contains(orderArr[i], " as ")) {
                        orderArr[i] = orderArr[i].Split(new String[] { " as " }, StringSplitOptions.RemoveEmptyEntries)[0];
                    }
                }
                return String.Join(",", orderArr);
            } else {
                // Direction words and every space are removed so the ordered column names can be
                // compared as one string against distinctFieldList. If that list already appears
                // as the whole order, its start, a middle run or its end, the input is returned
                // untouched; 'id desc' with list 'id' yields orderColumns 'id', an exact match, so
                // 'id desc' comes back.
                string orderColumns = input.Replace(" desc", "").Replace(" asc", "").Replace(" ", "");
                if (orderColumns != distinctFieldList && !orderColumns.StartsWith(distinctFieldList + ",") && !Text.Contains(orderColumns, "," + distinctFieldList + ",") && !orderColumns.EndsWith("," + distinctFieldList)) {
                    string result = input;
                    string[] orderArr = result.Split(new String[] { "," }, StringSplitOptions.None);
                    // The field list is split and stripped of ' as ' aliases the same way as in
                    // the empty-order case, so the names compared below are source expressions.
                    string[] distinctFieldListArr = distinctFieldList.Split(new String[] { "," }, StringSplitOptions.None);
                    for (int i = 0; i < distinctFieldListArr.Length; i++) {
                        if (Text.Contains(distinctFieldListArr[i], " as ")) {
                            distinctFieldListArr[i] = distinctFieldListArr[i].Split(new String[] { " as " }, StringSplitOptions.RemoveEmptyEntries)[0];
                        }
                    }

                    // The direction of the first order term decides how appended fields sort:
                    // after a descending lead every added field gets ' desc', otherwise it is
                    // added bare, so the tie-breakers run the same way as the main sort.
                    if (Text.Contains(orderArr[0], " desc")) {
                        for (int i = 0; i < distinctFieldListArr.Length; i++) {
                            // For each listed field the inner loop looks for an order term with
                            // the same name once directions are removed; a match breaks out, and
                            // only reaching the last term without a match appends the field.
                            // Example: order 'name desc' with list 'id,name' appends 'id desc' and
                            // skips name, giving 'name desc,id desc'.
                            for (int j = 0; j < orderArr.Length; j++) {
                                if (distinctFieldListArr[i] == orderArr[j].Replace(" desc", "").Replace(" asc", "")) {
                                    break;
                                } else {
                                    if (j == orderArr.Length - 1) {
                                        result = result + "," + distinctFieldListArr[i] + " desc";
                                    }
                                }
                            }
                        }
                    } else {
                        for (int i = 0; i < distinctFieldListArr.Length; i++) {
                            for (int j = 0; j < orderArr.Length; j++) {
                                // Same scan as the descending branch; here order 'name' with list
                                // 'id' gives 'name,id'.
                                if (distinctFieldListArr[i] == orderArr[j].Replace(" desc", "").Replace(" asc", "")) {
                                    break;
                                } else {
                                    if (j == orderArr.Length - 1) {
                                        result = result + "," + distinctFieldListArr[i];
                                    }
                                }
                            }
                        }
                    }
                    return result;
                } else {
                    // Reached when the list is already contained in the order as a whole item run,
                    // as tested above.
                    return input;
                }
            }
        }

        private static string TransformOrder(ConnectionType connectionType, string input) {
            // Rewrites aggregate order terms into names made of a three-letter prefix, four
            // underscores and the inner column, so an outer query wrapped around a temp subquery
            // sorts by a column name instead of the aggregate call. Plain column terms are copied
            // through, and empty pieces between commas are dropped before joining. The inner
            // select must expose columns under these rewritten names for the outer sort to
            // resolve.
            string r = "";
            string[] fieldArr = input.Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            // Each dialect trims its own identifier quote from the extracted column text:
            // backticks for MySql, double quotes for Oracle, and square brackets for every other
            // type.
            if (connectionType == ConnectionType.MySql) {
                for (int i = 0; i < fieldArr.Length; i++) {
                    if (i != 0) {
                        r = r + ",";
                    }
                    if (fieldArr[i].StartsWith("min(")) {
                        r = r + "min____" + fieldArr[i].Substring(5, fieldArr[i].Length - 5).Trim('`');
                    } else if (fieldArr[i].StartsWith("max(")) {
                        r = r + "max____" + fieldArr[i].Substring(5, fieldArr[i].Length - 5).Trim('`');
                    } else if (fieldArr[i].StartsWith("sum(")) {
                        r = r + "sum____" + fieldArr[i].Substring(5, fieldArr[i].Length - 5).Trim('`');
                    } else if (fieldArr[i].StartsWith("avg(")) {
                        r = r + "avg____" + fieldArr[i].Substring(5, fieldArr[i].Length - 5).Trim('`');
                    } else if (fieldArr[i].StartsWith("count(")) {
                        r = r + "cou____" + fieldArr[i].Substring(5, fieldArr[i].Length - 7).Trim('`');
                    } else {
                        r = r + fieldArr[i];
                    }
                }
            } else if (connectionType == ConnectionType.Oracle) {
                for (int i = 0; i < fieldArr.Length; i++) {
                    if (i != 0) {
                        r = r + ",";
                    }
                    if (fieldArr[i].StartsWith("min(")) {
                        r = r + "min____" + fieldArr[i].Substring(5, fieldArr[i].Length - 5).Trim('\"');
                    } else if (fieldArr[i].StartsWith("max(")) {
                        r = r + "max____" + fieldArr[i].Substring(5, fieldArr[i].Length - 5).Trim('\"');
                    } else if (fieldArr[i].StartsWith("sum(")) {
                        r = r + "sum____" + fieldArr[i].Substring(5, fieldArr[i].Length - 5).Trim('\"');
                    } else if (fieldArr[i].StartsWith("avg(")) {
                        r = r + "avg____" + fieldArr[i].Substring(5, fieldArr[i].Length - 5).Trim('\"');
                    } else if (fieldArr[i].StartsWith("count(")) {
                        r = r + "cou____" + fieldArr[i].Substring(5, fieldArr[i].Length - 7).Trim('\"');
                    } else {
                        r = r + fieldArr[i];
                    }
                }
            } else {
                // Worked case for this branch: 'min([price])' has length 12, so Substring(4, 7)
                // yields '[price]', the brackets are trimmed and the term becomes 'min____price'.
                for (int i = 0; i < fieldArr.Length; i++) {
                    if (i != 0) {
                        r = r + ",";
                    }
                    if (fieldArr[i].StartsWith("min(")) {
                        r = r + "min____" + fieldArr[i].Substring(4, fieldArr[i].Length - 5).TrimStart('[').TrimEnd(']');
                    } else if (fieldArr[i].StartsWith("max(")) {
                        r = r + "max____" + fieldArr[i].Substring(4, fieldArr[i].Length - 5).TrimStart('[').TrimEnd(']');
                    } else if (fieldArr[i].StartsWith("sum(")) {
                        r = r + "sum____" + fieldArr[i].Substring(4, fieldArr[i].Length - 5).TrimStart('[').TrimEnd(']');
                    } else if (fieldArr[i].StartsWith("avg(")) {
                        r = r + "avg____" + fieldArr[i].Substring(4, fieldArr[i].Length - 5).TrimStart('[').TrimEnd(']');
                    } else if (fieldArr[i].StartsWith("count(")) {
                        // 'count(' is two characters longer than the other prefixes, so the column
                        // starts at index 6: 'count([id])' has length 11, Substring(6, 4) gives
                        // '[id]', and the term becomes 'cou____id'.
                        r = r + "cou____" + fieldArr[i].Substring(6, fieldArr[i].Length - 7).TrimStart('[').TrimEnd(']');
                    } else {
                        // Any term not starting with one of the five aggregate prefixes, such as
                        // 'name desc', is copied unchanged.
                        r = r + fieldArr[i];
                    }
                }
            }
            return r;
        }

        /// <summary>
        /// 检查是否为关键字
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static bool IsKeyName(string input) {
            // Case-sensitive exact match against a fixed word list; FormatGroup and FormatOrder
            // lowercase their input first, so 'Name' passed straight here returns false while
            // 'name' returns true.
            switch (input) {
                case "cluster":
                case "count":
                case "date":
                case "datetime":
                case "description":
                case "error":
                case "from":
                case "index":
                case "key":
                case "keys":
                case "level":
                case "mod":
                case "mode":
                case "module":
                case "money":
                case "name":
                case "no":
                case "number":
                case "option":
                case "password":
                case "section":
                case "session":
                case "size":
                case "text":
                case "time":
                case "to":
                case "type":
                case "uid":
                case "user":
                case "value":
                case "view":
                    return true;
                default:
                    // A word not in the list still counts as needing quotes when Text.Contains
                    // finds a '$' in it.
                    return Text.Contains(input, "$");
            }
        }

        /// <summary>
        /// 为关键字增加转译字符
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string FormatKeyName(ConnectionType connectionType, string input) {
            // Wraps the name in the quote pair of the dialect: 'user' gets backticks for MySql,
            // double quotes for Oracle, and square brackets for any other type.
            if (connectionType == ConnectionType.MySql) {
                return "`" + input + "`";
            } else if (connectionType == ConnectionType.Oracle) {
                return "\"" + input + "\"";
            } else {
                return "[" + input + "]";
            }
        }

        public static string FormatGroup(ConnectionType connectionType, string input) {
            // Null or empty group text gives an empty string rather than an exception.
            if (String.IsNullOrEmpty(input)) {
                return "";
            }
            // Any space rejects the clause, so group text must be bare comma-separated names such
            // as 'type,level'; 'type, level' throws.
            if (input.IndexOf(' ') > -1) {
                throw new Exception("sql语句group by部分格式错误");
            }
            string result = "";
            // Lowercased before splitting so IsKeyName can match, and empty pieces are dropped:
            // 'Type,,Name' becomes the two names 'type' and 'name'.
            string[] fieldArr = input.ToLower().Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < fieldArr.Length; i++) {
                if (i > 0) {
                    result += ",";
                }
                // Only names IsKeyName accepts are quoted; for MySql 'type,amount' gives type in
                // backticks followed by ',amount'.
                if (IsKeyName(fieldArr[i])) {
                    result += FormatKeyName(connectionType, fieldArr[i]);
                } else {
                    result += fieldArr[i];
                }
            }
            return result;
        }

        /// <summary>
        /// 整理 order by 语法
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string FormatOrder(ConnectionType connectionType, string input) {
            // Null or empty order gives an empty string.
            if (String.IsNullOrEmpty(input)) {
                return "";
            }
            // Starting from null works because C# string concatenation treats a null operand as
            // empty, so the first term is not preceded by anything.
            string result = null;
            string[] orderArr = input.ToLower().Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < orderArr.Length; i++) {
                if (i > 0) {
                    result += ",";
                }
                // Terms containing '(' are treated as expressions and copied without quoting or
                // word checks.
                if (Text.Contains(orderArr[i], "(")) {
                    result += orderArr[i];
                } else if (Text.Contains(orderArr[i], " ")) {
                    // A term with a space is split on spaces with empty pieces removed, so 'name
                    // desc' yields the two words 'name' and 'desc'.
                    string[] info = orderArr[i].Split(new String[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                    // More than two words, such as 'name desc nulls', throws; a term may hold a
                    // column and at most one direction word.
                    if (info.Length > 2) {
                        throw new Exception("sql语句order by 部分格式错误");
                    }
                    if (IsKeyName(info[0])) {
                        // Only the column word is quoted and the direction is re-added after a
                        // single space: for MySql 'Name DESC' becomes name in backticks followed
                        // by ' desc'.
                        result += FormatKeyName(connectionType, info[0]) + (info.Length > 1 ? " " + info[1] : "");
                    } else {
                        // Terms whose column needs no quoting keep their lowercased original text,
                        // including any extra spaces.
                        result += orderArr[i];
                    }
                } else if (IsKeyName(orderArr[i])) {
                    result += FormatKeyName(connectionType, orderArr[i]);
                } else {
                    result += orderArr[i];
                }
            }
            return result;
        }

        /// <summary>
        /// 生成删除表的SQL语句
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public static string DropTable(ConnectionType connectionType, string tableName) {
            // The connection type is not consulted; every dialect gets the same text.
            return "drop table " + tableName;
        }

        /// <summary>
        /// 生成删除字段的SQL语句
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public static string DropColumn(ConnectionType connectionType, string tableName, string columnName) {
            // Same text for every dialect; table and column names are inserted as given.
            return "alter table " + tableName + " drop column " + columnName;
        }

        /// <summary>
        /// 创建索引语句
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="indexName"></param>
        /// <param name="fieldList"></param>
        /// <param name="isUnique"></param>
        /// <returns></returns>
        public static string CreateIndex(ConnectionType connectionType, string tableName, string indexName, string fieldList, bool isUnique) {
            // Produces 'CREATE INDEX name ON table(fields) ' or its UNIQUE form, ending in a
            // space; fieldList is copied inside the parentheses unchanged and connectionType is
            // not consulted.
            StringBuilder strSql = new StringBuilder();
            if (isUnique) {
                strSql.Append("CREATE UNIQUE INDEX ");
            } else {
                strSql.Append("CREATE INDEX ");
            }
            strSql.Append(indexName);
            strSql.Append(" ON ");
            strSql.Append(tableName);
            strSql.Append("(");
            strSql.Append(fieldList);
            strSql.Append(") ");

            return strSql.ToString();
        }

        /// <summary>
        /// 删除索引
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="indexName"></param>
        /// <returns></returns>
        public static string DropIndex(ConnectionType connectionType, string tableName, string indexName) {
            // Uses the 'drop index name on table' form for every connection type.
            return "drop index " + indexName + " on " + tableName;
        }

        /// <summary>
        /// 创建添加 sql 语句
        /// </summary>
        /// <param name="connectionType"></param>
        /// <param name="tableName"></param>
        /// <param name="columnNames"></param>
        /// <param name="columnValues"></param>
        /// <returns></returns>
        public static string Insert(ConnectionType connectionType, string tableName, string[] columnNames, string[] columnValues) {
            // Column names and values are paired by index and copied as raw SQL text, so string
            // values must already carry their own quotes.
            StringBuilder strSql = new StringBuilder("insert into ");
            strSql.Append(tableName);

            // count tracks how many pairs have been written so a comma goes before every item
            // except the first; it is reset to 0 before the values loop.
            uint count = 0;
            // When columnNames is null the column list is left out and every non-empty value is
            // written in order.
            if (columnNames != null) {
                strSql.Append("(");
                // A pair is skipped when either the name or the value is null or empty, and this
                // loop reads columnValues[i] for every name, so columnValues needs at least as
                // many entries. Example: names {a,b,c} with values {"1","","3"} give 'insert into
                // t(a,c) values(1,3)'.
                for (int i = 0; i < columnNames.Length; i++) {
                    //排除列或者值为空的键值
                    if (!String.IsNullOrEmpty(columnNames[i]) && !String.IsNullOrEmpty(columnValues[i])) {
                        if (count == 0) {
                            strSql.Append(columnNames[i]);
                        } else {
                            strSql.Append(",");
                            strSql.Append(columnNames[i]);
                        }
                        count++;
                    }
                }
                strSql.Append(")");
            }

            strSql.Append(" values(");
            count = 0;
            // This loop runs over columnValues and applies the same skip rule, reading
            // columnNames[i] when names are given, so the two arrays are expected to be the same
            // length for names and values to stay aligned.
            for (int i = 0; i < columnValues.Length; i++) {
                //排除列或者值为空的键值
                if ((columnNames == null || !String.IsNullOrEmpty(columnNames[i])) && !String.IsNullOrEmpty(columnValues[i])) {
                    if (count == 0) {
                        strSql.Append(columnValues[i]);
                    } else {
                        strSql.Append(",");
                        strSql.Append(columnValues[i]);
                    }
                    count++;
                }
            }
            strSql.Append(")");
            return strSql.ToString();
        }

        /// <summary>
        /// 创建修改 sql 语句
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="columnNames"></param>
        /// <param name="columnValues"></param>
        /// <param name="where"></param>
        /// <returns></returns>
        public static string Update(ConnectionType connectionType, string tableName, string[] columnNames, string[] columnValues, string where) {
            // Builds 'update t set a=1,b=2' from the pairs, skipping any pair whose name or value
            // is null or empty, and adds the where clause if one is given.
            StringBuilder strSql = new StringBuilder("update ");
            strSql.Append(tableName);
            strSql.Append(" set ");
            uint count = 0;
            // Indexed over columnNames, so columnValues needs at least as many entries.
            for (int i = 0; i < columnNames.Length; i++) {
                //排除列或者值为空的键值
                if (!String.IsNullOrEmpty(columnNames[i]) && !String.IsNullOrEmpty(columnValues[i])) {
                    if (count == 0) {
                        strSql.Append(columnNames[i]);
                        strSql.Append("=");
                        strSql.Append(columnValues[i]);
                    } else {
                        strSql.Append(",");
                        strSql.Append(columnNames[i]);
                        strSql.Append("=");
                        strSql.Append(columnValues[i]);
                    }
                    count++;
                }
            }
            // With no where text the statement updates every row of the table.
            if (!string.IsNullOrEmpty(where)) {
                strSql.Append(" where ");
                strSql.Append(where);
            }
            return strSql.ToString();
        }

        /// <summary>
        /// 创建 Truncate sql 语句
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public static string Truncate(ConnectionType connectionType, string tableName) {
            // Same text for every connection type.
            return "Truncate table " + tableName;
        }

        /// <summary>
        /// 创建 delete sql 语句
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="where"></param>
        public static string Delete(ConnectionType connectionType, string tableName, string where) {
            string strSql = "delete from " + tableName;
            // With no where text the statement deletes every row.
            if (!string.IsNullOrEmpty(where)) {
                strSql = strSql + " where " + where;
            }
            return strSql;
        }

        /// <summary>
        /// 生成取单一数值的sql
        /// </summary>
        /// <param name="connectionType"></param>
        /// <param name="tableName"></param>
        /// <param name="field"></param>
        /// <param name="where"></param>
        /// <param name="order"></param>
        /// <param name="keyColumnName"></param>
        /// <returns></returns>
        public static string SelectValue(ConnectionType connectionType, string tableName, string field, string where, string order, string keyColumnName) {
            // Returns a query for one value from one row. Table and field are required; where and
            // order are optional, and keyColumnName decides the subquery shape for dialects that
            // cannot sort and cap in a single step.
            if (String.IsNullOrEmpty(tableName)) {
                throw new Exception("tableName 参数不能为空");
            }
            if (String.IsNullOrEmpty(field)) {
                throw new Exception("field 参数不能为空");
            }

            // An empty key becomes null so the later keyColumnName == null tests and the
            // UnionOrder call treat '' and null alike.
            if (String.IsNullOrEmpty(keyColumnName)) {
                keyColumnName = null;
            } else {
                keyColumnName = keyColumnName.ToLower();
            }

            field = field.ToLower();

            // Order is lowercased and an explicit ascending sort on the key or on rowid is reduced
            // to the bare name, so 'ID ASC' with key 'id' becomes 'id' and matches the equality
            // tests below.
            if (String.IsNullOrEmpty(order)) {
                order = null;
            } else {
                order = order.ToLower();
                if (order == keyColumnName + " asc") {
                    order = keyColumnName;
                } else if (order == "rowid asc") {
                    order = "rowid";
                }
            }

            // MySql can sort and limit in one statement, so the two forms differ only by the order
            // by clause placed before 'limit 1'.
            if (connectionType == ConnectionType.MySql) {
                if (order == null) {
                    StringBuilder strSql = new StringBuilder("select ");
                    strSql.Append(field);
                    strSql.Append(" from ");
                    strSql.Append(tableName);

                    if (!string.IsNullOrEmpty(where)) {
                        strSql.Append(" where ");
                        strSql.Append(where);
                    }
                    strSql.Append(" limit 1");
                    return strSql.ToString();
                } else {
                    StringBuilder strSql = new StringBuilder("select ");
                    strSql.Append(field);
                    strSql.Append(" from ");
                    strSql.Append(tableName);
                    if (!string.IsNullOrEmpty(where)) {
                        strSql.Append(" where ");
                        strSql.Append(where);
                    }
                    strSql.Append(" order by ");
                    strSql.Append(order);
                    strSql.Append(" limit 1");
                    return strSql.ToString();
                }
            } else if (connectionType == ConnectionType.Oracle) {
                if (order == null) {
                    // rownum is applied while rows are filtered, before aggregation, so a rownum
                    // condition in the same where would cut the input to one row before a field
                    // such as 'count(*)' is computed; such fields are computed in an inner query
                    // and capped outside it.
                    if (Text.Contains(field, "(")) {
                        StringBuilder strSql = new StringBuilder("select * from (select ");
                        strSql.Append(field);
                        strSql.Append(" from ");
                        strSql.Append(tableName);

                        if (!string.IsNullOrEmpty(where)) {
                            strSql.Append(" where ");
                            strSql.Append(where);
                        }
                        strSql.Append(") where rownum<2");
                        return strSql.ToString();
                    } else {
                        // For plain columns the cap joins the same where clause; the caller's
                        // where is parenthesised so an 'or' inside it does not bind to the added
                        // condition: 'a=1 or b=2' becomes '(a=1 or b=2) and rownum<2'.
                        StringBuilder strSql = new StringBuilder("select ");
                        strSql.Append(field);
                        strSql.Append(" from ");
                        strSql.Append(tableName);
                        if (!string.IsNullOrEmpty(where)) {
                            strSql.Append(" where ");
                            strSql.Append("(" + where + ")");
                            strSql.Append(" and rownum<2");
                        } else {
                            strSql.Append(" where rownum<2");
                        }
                        return strSql.ToString();
                    }
                } else {
                    // rownum is assigned before order by runs, so an ordered first row needs the
                    // sort in a subquery and the cap outside. When the field is the key or rowid,
                    // the sorted subquery returns it directly.
                    if (field == keyColumnName || field == "rowid") {
                        StringBuilder strSql = new StringBuilder("select * from (select ");
                        strSql.Append(field);
                        strSql.Append(" from ");
                        strSql.Append(tableName);

                        if (!string.IsNullOrEmpty(where)) {
                            strSql.Append(" where ");
                            strSql.Append(where);
                        }

                        strSql.Append(" order by ");
                        strSql.Append(order);

                        strSql.Append(") where rownum<2");
                        return strSql.ToString();
                    } else {
                        // Otherwise the subquery sorts only rowids and yields the first one, and
                        // the outer query fetches the requested field for that rowid.
                        StringBuilder strSql = new StringBuilder("select ");
                        strSql.Append(field);
                        strSql.Append(" from ");
                        strSql.Append(tableName);
                        strSql.Append(" where rowid=(select * from (select rowid from ");
                        strSql.Append(tableName);
                        if (!string.IsNullOrEmpty(where)) {
                            strSql.Append(" where ");
                            strSql.Append(where);
                        }
                        strSql.Append(" order by ");
                        strSql.Append(order);
                        strSql.Append(") where rownum<2)");
                        return strSql.ToString();
                    }
                }
            } else {
                // No order: top 1 returns whichever row the server produces first.
                if (order == null) {
                    StringBuilder strSql = new StringBuilder("select ");
                    strSql.Append("top 1 ");
                    strSql.Append(field);
                    strSql.Append(" from ");
                    strSql.Append(tableName);
                    if (!string.IsNullOrEmpty(where)) {
                        strSql.Append(" where ");
                        strSql.Append(where);
                    }
                    return strSql.ToString();
                } else {
                    // A single top 1 query is used when the sort is exactly the key, ascending or
                    // descending, when the field is the key, or when no key is known; otherwise
                    // the key of the first row is found in a subquery.
                    if (order == keyColumnName || order == keyColumnName + " desc" || field == keyColumnName || keyColumnName == null) {
                        StringBuilder strSql = new StringBuilder("select ");
                        strSql.Append("top 1 ");
                        strSql.Append(field);
                        strSql.Append(" from ");

                        strSql.Append(tableName);
                        if (!string.IsNullOrEmpty(where)) {
                            strSql.Append(" where ");
                            strSql.Append(where);
                        }
                        // UnionOrder appends the key as a final sort column unless the order
                        // already names it, so rows tied on the order columns are ranked by the
                        // key; with a null key the order is left as is.
                        order = UnionOrder(order, keyColumnName);
                        strSql.Append(" order by ");
                        strSql.Append(order);
                        return strSql.ToString();
                    } else {
                        // Example with field 'title', key 'id' and order 'name desc': the order
                        // becomes 'name desc,id desc' and the result is 'select title from t where
                        // id=(select top 1 id from t order by name desc,id desc)'.
                        StringBuilder strSql = new StringBuilder("select ");
                        strSql.Append(field);
                        strSql.Append(" from ");
                        strSql.Append(tableName);
                        strSql.Append(" where ");
                        strSql.Append(keyColumnName);
                        strSql.Append("=(select ");
                        strSql.Append("top 1 ");
                        strSql.Append(keyColumnName);
                        strSql.Append(" from ");
                        strSql.Append(tableName);
                        if (!string.IsNullOrEmpty(where)) {
                            strSql.Append(" where ");
                            strSql.Append(where);
                        }
                        order = UnionOrder(order, keyColumnName);
                        strSql.Append(" order by ");
                        strSql.Append(order);
                        strSql.Append(")");
                        return strSql.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// 生成取单一数值的分组sql
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="field"></param>
        /// <param name="where"></param>
        /// <param name="group"></param>
        /// <param name="having"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static string SelectValue(ConnectionType connectionType, string tableName, string field, string where, string group, string having, string order) {
            // Grouped variant returning one value from a grouped query. Table, field and group are
            // required; the group text is used as given, not lowercased.
            if (String.IsNullOrEmpty(tableName)) {
                throw new Exception("tableName 参数不能为空");
            }
            if (String.IsNullOrEmpty(field)) {
                throw new Exception("field 参数不能为空");
            }
            if (String.IsNullOrEmpty(group)) {
                throw new Exception("group 参数不能为空");
            }

            // When no '(' appears in the field or in whichever of order and having are given, a
            // count over the first group column is appended so the grouped select carries an
            // aggregate. Example: field 'type', group 'type,level', no order or having, gives
            // 'type,count(type)'.
            if (!Text.Contains(field, "(")) {
                if (String.IsNullOrEmpty(order) && String.IsNullOrEmpty(having)) {
                    field = field + ",count(" + group.Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries)[0] + ")";
                } else if (String.IsNullOrEmpty(order)) {
                    if (!Text.Contains(having, "(")) {
                        field = field + ",count(" + group.Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries)[0] + ")";
                    }
                } else if (String.IsNullOrEmpty(having)) {
                    if (!Text.Contains(order, "(")) {
                        field = field + ",count(" + group.Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries)[0] + ")";
                    }
                } else {
                    if (!Text.Contains(order, "(") && !Text.Contains(having, "(")) {
                        field = field + ",count(" + group.Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries)[0] + ")";
                    }
                }
            }

            // Clauses are appended in SQL order: where, group by, having, order by, then 'limit
            // 1'.
            if (connectionType == ConnectionType.MySql) {
                StringBuilder strSql = new StringBuilder("select ");
                strSql.Append(field);
                strSql.Append(" from ");
                strSql.Append(tableName);

                if (!string.IsNullOrEmpty(where)) {
                    strSql.Append(" where ");
                    strSql.Append(where);
                }
                strSql.Append(" group by ");
                strSql.Append(group);
                if (!string.IsNullOrEmpty(having)) {
                    strSql.Append(" having ");
                    strSql.Append(having);
                }
                if (!string.IsNullOrEmpty(order)) {
                    strSql.Append(" order by ");
                    strSql.Append(order);
                }
                strSql.Append(" limit 1");

                return strSql.ToString();
            } else if (connectionType == ConnectionType.Oracle) {
                // The whole grouped and sorted query sits in a subquery so rownum<2 picks the
                // first row after grouping and ordering.
                StringBuilder strSql = new StringBuilder("select * from (select ");
                strSql.Append(field);
                strSql.Append(" from ");
                strSql.Append(tableName);
                if (!string.IsNullOrEmpty(where)) {
                    strSql.Append(" where ");
                    strSql.Append(where);
                }
                strSql.Append(" group by ");
                strSql.Append(group);
                if (!string.IsNullOrEmpty(having)) {
                    strSql.Append(" having ");
                    strSql.Append(having);
                }
                if (!string.IsNullOrEmpty(order)) {
                    strSql.Append(" order by ");
                    strSql.Append(order);
                }
                strSql.Append(") where rownum<2");

                return strSql.ToString();
            } else {
                // top 1 applies after grouping and sorting, so this branch needs no subquery.
                StringBuilder strSql = new StringBuilder("select ");
                strSql.Append("top 1 ");
                strSql.Append(field);
                strSql.Append(" from ");
                strSql.Append(tableName);
                if (!string.IsNullOrEmpty(where)) {
                    strSql.Append(" where ");
                    strSql.Append(where);
                }
                strSql.Append(" group by ");
                strSql.Append(group);
                if (!string.IsNullOrEmpty(having)) {
                    strSql.Append(" having ");
                    strSql.Append(having);
                }
                if (!string.IsNullOrEmpty(order)) {
                    // Group columns are added as tie-breakers: order 'count(type) desc' with group
                    // 'type' becomes 'count(type) desc,type desc'.
                    order = UnionOrder(order, group);
                    strSql.Append(" order by ");
                    strSql.Append(order);
                }

                return strSql.ToString();
            }
        }

        /// <summary>
        /// 生成取一行的sql
        /// </summary>
        /// <param name="connectionType"></param>
        /// <param name="tableName"></param>
        /// <param name="fieldList"></param>
        /// <param name="where"></param>
        /// <param name="order"></param>
        /// <param name="keyColumnName"></param>
        /// <returns></returns>
        public static string SelectRow(ConnectionType connectionType, string tableName, string fieldList, string where, string order, string keyColumnName) {
            // Returns a query for one whole row; it follows the keyed SelectValue with a field
            // list in place of the single field.
            if (String.IsNullOrEmpty(tableName)) {
                throw new Exception("tableName 参数不能为空");
            }

            if (String.IsNullOrEmpty(keyColumnName)) {
                keyColumnName = null;
            } else {

                keyColumnName = keyColumnName.ToLower();
            }

            // An empty field list selects every column when no key is known and only the key
            // column when one is, so a call with a null list and key 'id' returns just the id.
            if (String.IsNullOrEmpty(fieldList)) {
                if (keyColumnName == null) {
                    fieldList = "*";
                } else {
                    fieldList = keyColumnName;
                }
            } else {
                fieldList = fieldList.ToLower();
            }

            // Same normalisation as the keyed SelectValue: lowercase, then 'key asc' and 'rowid
            // asc' reduced to the bare name.
            if (String.IsNullOrEmpty(order)) {
                order = null;
            } else {

                order = order.ToLower();
                if (order == keyColumnName + " asc") {
                    order = keyColumnName;
                } else if (order == "rowid asc") {
                    order = "rowid";
                }
            }
            // For MySql the order by, when present, comes right before 'limit 1'.
            if (connectionType == ConnectionType.MySql) {
                if (order == null) {
                    StringBuilder strSql = new StringBuilder("select ");
                    strSql.Append(fieldList);
                    strSql.Append(" from ");
                    strSql.Append(tableName);

                    if (!string.IsNullOrEmpty(where)) {
                        strSql.Append(" where ");
                        strSql.Append(where);
                    }
                    strSql.Append(" limit 1");
                    return strSql.ToString();
                } else {
                    StringBuilder strSql = new StringBuilder("select ");
                    strSql.Append(fieldList);
                    strSql.Append(" from ");
                    strSql.Append(tableName);
                    if (!string.IsNullOrEmpty(where)) {
                        strSql.Append(" where ");
                        strSql.Append(where);
                    }
                    strSql.Append(" order by ");
                    strSql.Append(order);
                    strSql.Append(" limit 1");
                    return strSql.ToString();
                }
            } else if (connectionType == ConnectionType.Oracle) {
                if (order == null) {
                    // A field list with '(' is wrapped so the rownum cap is applied after the
                    // expressions are computed, for the same reason as in SelectValue.
                    if (Text.Contains(fieldList, "(")) {
                        StringBuilder strSql = new StringBuilder("select * from (select ");
                        strSql.Append(fieldList);
                        strSql.Append(" from ");
                        strSql.Append(tableName);

                        if (!string.IsNullOrEmpty(where)) {
                            strSql.Append(" where ");
                            strSql.Append(where);
                        }
                        strSql.Append(") where rownum<2");
                        return strSql.ToString();
                    } else {
                        StringBuilder strSql = new StringBuilder("select ");
                        strSql.Append(fieldList);
                        strSql.Append(" from ");
                        strSql.Append(tableName);
                        if (!string.IsNullOrEmpty(where)) {
                            strSql.Append(" where ");
                            // Plain field lists take the cap inside a parenthesised where, or a
                            // bare 'where rownum<2' when there is no where.
                            strSql.Append("(" + where + ")");
                            strSql.Append(" and rownum<2");
                        } else {
                            strSql.Append(" where rownum<2");
                        }
                        return strSql.ToString();
                    }
                } else {
                    // When only the key or rowid is selected the sorted subquery returns it
                    // directly; any wider list is fetched through the rowid of the first sorted
                    // row.
                    if (fieldList == keyColumnName || fieldList == "rowid") {
                        StringBuilder strSql = new StringBuilder("select * from (select ");
                        strSql.Append(fieldList);
                        strSql.Append(" from ");
                        strSql.Append(tableName);

                        if (!string.IsNullOrEmpty(where)) {
                            strSql.Append(" where ");
                            strSql.Append(where);
                        }

                        strSql.Append(" order by ");
                        strSql.Append(order);

                        strSql.Append(") where rownum<2");
                        return strSql.ToString();
                    } else {
                        StringBuilder strSql = new StringBuilder("select ");
                        strSql.Append(fieldList);
                        strSql.Append(" from ");
                        strSql.Append(tableName);
                        // 'rowid=' compares against a single value, and the rownum<2 wrapper keeps
                        // the subquery to at most one rowid.
                        strSql.Append(" where rowid=(select * from (select rowid from ");
                        strSql.Append(tableName);

                        if (!string.IsNullOrEmpty(where)) {
                            strSql.Append(" where ");
                            strSql.Append(where);
                        }

                        strSql.Append(" order by ");
                        strSql.Append(order);
                        strSql.Append(") where rownum<2)");
                        return strSql.ToString();
                    }
                }
            } else {
                // Without an order the row is whichever one top 1 returns first.
                if (order == null) {
                    StringBuilder strSql = new StringBuilder("select ");
                    strSql.Append("top 1 ");
                    strSql.Append(fieldList);
                    strSql.Append(" from ");
                    strSql.Append(tableName);
                    if (!string.IsNullOrEmpty(where)) {
                        strSql.Append(" where ");
                        strSql.Append(where);
                    }
                    return strSql.ToString();
                } else {
                    // Direct top 1 when the sort is exactly the key, the list is just the key, or
                    // there is no key; otherwise the key of the first row is chosen in a subquery
                    // and the full row fetched by it.
                    if (order == keyColumnName || order == keyColumnName + " desc" || fieldList == keyColumnName || keyColumnName == null) {
                        StringBuilder strSql = new StringBuilder("select ");
                        strSql.Append("top 1 ");
                        strSql.Append(fieldList);
                        strSql.Append(" from ");
                        strSql.Append(tableName);
                        if (!string.IsNullOrEmpty(where)) {
                            strSql.Append(" where ");
                            strSql.Append(where);
                        }
                        // The key is appended as a tie-breaker unless the order already names it.
                        order = UnionOrder(order, keyColumnName);
                        strSql.Append(" order by ");
                        strSql.Append(order);

                        return strSql.ToString();
                    } else {
                        // Key lookup form: 'select list from t where id=(select top 1 id from t
                        // ... order by ...)'.
                        StringBuilder strSql = new StringBuilder("select ");
                        strSql.Append(fieldList);
                        strSql.Append(" from ");
                        strSql.Append(tableName);
                        strSql.Append(" where ");
                        strSql.Append(keyColumnName);
                        strSql.Append("=(select ");
                        strSql.Append("top 1 ");
                        strSql.Append(keyColumnName);
                        strSql.Append(" from ");
                        strSql.Append(tableName);
                        if (!string.IsNullOrEmpty(where)) {
                            strSql.Append(" where ");
                            strSql.Append(where);
                        }
                        order = UnionOrder(order, keyColumnName);
                        strSql.Append(" order by ");
                        strSql.Append(order);
                        strSql.Append(")");
                        return strSql.ToString();
                    }

                }
            }
        }

        /// <summary>
        /// 生成取一行的分组sql
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="fieldList"></param>
        /// <param name="where"></param>
        /// <param name="group"></param>
        /// <param name="having"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static string SelectRow(ConnectionType connectionType, string tableName, string fieldList, string where, string group, string having, string order) {
            // Grouped single-row variant; table and group are required.
            if (String.IsNullOrEmpty(tableName)) {
                throw new Exception("tableName 参数不能为空");
            }
            if (String.IsNullOrEmpty(group)) {
                throw new Exception("group 参数不能为空");
            }

            // With no field list the select is only a count over the first group column: group
            // 'dept,role' gives 'count(dept)'.
            if (String.IsNullOrEmpty(fieldList)) {
                fieldList = "count(" + group.Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries)[0] + ")";
            } else {
                // Otherwise the same count column is appended under the same '(' rules as the
                // grouped SelectValue.
                if (!Text.Contains(fieldList, "(")) {
                    if (String.IsNullOrEmpty(order) && String.IsNullOrEmpty(having)) {
                        fieldList = fieldList + ",count(" + group.Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries)[0] + ")";
                    } else if (String.IsNullOrEmpty(order)) {
                        if (!Text.Contains(having, "(")) {
                            fieldList = fieldList + ",count(" + group.Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries)[0] + ")";
                        }
                    } else if (String.IsNullOrEmpty(having)) {
                        if (!Text.Contains(order, "(")) {
                            fieldList = fieldList + ",count(" + group.Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries)[0] + ")";
                        }
                    } else {
                        if (!Text.Contains(order, "(") && !Text.Contains(having, "(")) {
                            fieldList = fieldList + ",count(" + group.Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries)[0] + ")";
                        }
                    }
                }
            }

            // Clause order matches the grouped SelectValue, ending in 'limit 1'.
            if (connectionType == ConnectionType.MySql) {
                StringBuilder strSql = new StringBuilder("select ");
                strSql.Append(fieldList);
                strSql.Append(" from ");
                strSql.Append(tableName);

                if (!string.IsNullOrEmpty(where)) {
                    strSql.Append(" where ");
                    strSql.Append(where);
                }
                strSql.Append(" group by ");
                strSql.Append(group);
                if (!string.IsNullOrEmpty(having)) {
                    strSql.Append(" having ");
                    strSql.Append(having);
                }
                if (!string.IsNullOrEmpty(order)) {
                    strSql.Append(" order by ");
                    strSql.Append(order);
                }
                strSql.Append(" limit 1");

                return strSql.ToString();
            } else if (connectionType == ConnectionType.Oracle) {
                // Sorting and grouping run inside the subquery so rownum<2 takes the first grouped
                // row of the final order.
                StringBuilder strSql = new StringBuilder("select * from (select ");
                strSql.Append(fieldList);
                strSql.Append(" from ");
                strSql.Append(tableName);
                if (!string.IsNullOrEmpty(where)) {
                    strSql.Append(" where ");
                    strSql.Append(where);
                }
                strSql.Append(" group by ");
                strSql.Append(group);
                if (!string.IsNullOrEmpty(having)) {
                    strSql.Append(" having ");
                    strSql.Append(having);
                }
                if (!string.IsNullOrEmpty(order)) {
                    strSql.Append(" order by ");
                    strSql.Append(order);
                }
                strSql.Append(") where rownum<2");
                return strSql.ToString();
            } else {
                // top 1 with group columns appended to the order as tie-breakers when an order is
                // given.
                StringBuilder strSql = new StringBuilder("select ");
                strSql.Append("top 1 ");
                strSql.Append(fieldList);
                strSql.Append(" from ");
                strSql.Append(tableName);
                if (!string.IsNullOrEmpty(where)) {
                    strSql.Append(" where ");
                    strSql.Append(where);
                }
                strSql.Append(" group by ");
                strSql.Append(group);
                if (!string.IsNullOrEmpty(having)) {
                    strSql.Append(" having ");
                    strSql.Append(having);
                }
                if (!string.IsNullOrEmpty(order)) {
                    order = UnionOrder(order, group);
                    strSql.Append(" order by ");
                    strSql.Append(order);
                }
                return strSql.ToString();

            }

        }

        /// <summary>
        /// 生成顶层查询sql
        /// </summary>
        /// <param name="connectionType"></param>
        /// <param name="tableName"></param>
        /// <param name="fieldList"></param>
        /// <param name="where"></param>
        /// <param name="order"></param>
        /// <param name="distinct"></param>
        /// <param name="top"></param>
        /// <param name="keyColumnName"></param>
        /// <returns></returns>
        public static string SelectTop(ConnectionType connectionType, string tableName, string fieldList, string where, string order, bool distinct, int top, string keyColumnName) {
            // Returns a query for the first top rows; a top of 0 writes no row cap in any dialect,
            // and distinct adds 'distinct' to the select.
            if (String.IsNullOrEmpty(tableName)) {
                throw new Exception("tableName 参数不能为空");
            }

            // Key, field list and order are normalised the same way as in the keyed SelectRow.
            if (String.IsNullOrEmpty(keyColumnName)) {
                keyColumnName = null;
            } else {
                keyColumnName = keyColumnName.ToLower();
            }

            if (String.IsNullOrEmpty(fieldList)) {
                if (keyColumnName == null) {
                    fieldList = "*";
                } else {
                    fieldList = keyColumnName;
                }
            } else {
                fieldList = fieldList.ToLower();
            }

            if (String.IsNullOrEmpty(order)) {
                order = null;
            } else {
                order = order.ToLower();
                if (order == keyColumnName + " asc") {
                    order = keyColumnName;
                } else if (order == "rowid asc") {
                    order = "rowid";
                }
            }

            if (connectionType == ConnectionType.MySql) {
                if (order == null) {
                    StringBuilder strSql = new StringBuilder("select ");
                    if (distinct) {
                        strSql.Append("distinct ");
                    }

                    strSql.Append(fieldList);
                    strSql.Append(" from ");
                    strSql.Append(tableName);
                    if (!string.IsNullOrEmpty(where)) {
                        strSql.Append(" where ");
                        strSql.Append(where);
                    }
                    // limit is written only for a positive top.
                    if (top > 0) {
                        strSql.Append(" limit ");
                        strSql.Append(top);
                    }
                    return strSql.ToString();
                } else {
                    StringBuilder strSql = new StringBuilder("select ");
                    if (distinct) {
                        strSql.Append("distinct ");
                    }
                    strSql.Append(fieldList);
                    strSql.Append(" from ");
                    strSql.Append(tableName);

                    if (!string.IsNullOrEmpty(where)) {
                        strSql.Append(" where ");
                        strSql.Append(where);
                    }

                    strSql.Append(" order by ");
                    strSql.Append(order);

                    if (top > 0) {
                        strSql.Append(" limit ");
                        strSql.Append(top);
                    }
                    return strSql.ToString();
                }
            } else if (connectionType == ConnectionType.Oracle) {
                // Reached when there is no order or when top is 0; with top 0 an order may still
                // be present, but then no rownum cap is written.
                if (order == null || top == 0) {
                    // Expression lists are computed in a subquery, with any order inside it, and
                    // the cap rownum<top+1 is applied outside: top 5 gives 'where rownum<6'.
                    if (Text.Contains(fieldList, "(")) {
                        StringBuilder strSql = new StringBuilder("select * from (select ");
                        if (distinct) {
                            strSql.Append("distinct ");
                        }

                        strSql.Append(fieldList);
                        strSql.Append(" from ");
                        strSql.Append(tableName);
                        if (!string.IsNullOrEmpty(where)) {
                            strSql.Append(" where ");
                            strSql.Append(where);
                        }
                        if (order != null) {
                            strSql.Append(" order by ");
                            strSql.Append(order);
                        }
                        strSql.Append(")");

                        if (top > 0) {
                            strSql.Append(" where rownum<");
                            strSql.Append(top + 1);
                        }

                        return strSql.ToString();
                    } else {
                        // For plain lists the cap joins the where clause. An order by here only
                        // occurs with top 0, when no cap is written, so in this branch a sort
                        // never follows a rownum filter.
                        StringBuilder strSql = new StringBuilder("select ");
                        if (distinct) {
                            strSql.Append("distinct ");
                        }

                        strSql.Append(fieldList);
                        strSql.Append(" from ");
                        strSql.Append(tableName);
                        if (!string.IsNullOrEmpty(where)) {
                            strSql.Append(" where ");
                            strSql.Append("(" + where + ")");
                            if (top > 0) {
                                strSql.Append(" and rownum<");
                                strSql.Append(top + 1);
                            }
                        } else if (top > 0) {
                            strSql.Append(" where rownum<");
                            strSql.Append(top + 1);
                        }
                        if (order != null) {
                            strSql.Append(" order by ");
                            strSql.Append(order);
                        }
                        return strSql.ToString();
                    }
                } else {
                    // With an order and a nonzero top the sort runs in a subquery and rownum caps
                    // the sorted rows; distinct queries and lists that are only the key or rowid
                    // use this direct form.
                    if (fieldList == keyColumnName || fieldList == "rowid" || distinct) {
                        StringBuilder strSql = new StringBuilder("select * from (select ");
                        if (distinct) {
                            strSql.Append("distinct ");
                        }
                        strSql.Append(fieldList);
                        strSql.Append(" from ");
                        strSql.Append(tableName);
                        if (!string.IsNullOrEmpty(where)) {
                            strSql.Append(" where ");
                            strSql.Append(where);
                        }
                        strSql.Append(" order by ");
                        strSql.Append(order);
                        strSql.Append(") where rownum<");
                        strSql.Append(top + 1);
                        return strSql.ToString();
                    } else {
                        // Wider non-distinct lists pick the first top rowids in sort order inside
                        // the subquery and fetch the rows with 'rowid in(...)'.
                        StringBuilder strSql = new StringBuilder("select ");
                        strSql.Append(fieldList);
                        strSql.Append(" from ");
                        strSql.Append(tableName);
                        strSql.Append(" where rowid in(select * from (select rowid from ");
                        strSql.Append(tableName);
                        if (!string.IsNullOrEmpty(where)) {
                            strSql.Append(" where ");
                            strSql.Append(where);
                        }

                        strSql.Append(" order by ");
                        strSql.Append(order);
                        strSql.Append(") where rownum<");
                        strSql.Append(top + 1);
                        strSql.Append(")");
                        return strSql.ToString();
                    }
                }
            } else {
                // No order: distinct and top are placed right after select, as in 'select distinct
                // top 10 a,b from t'.
                if (order == null) {
                    StringBuilder strSql = new StringBuilder("select ");
                    if (distinct) {
                        strSql.Append("distinct ");
                    }
                    if (top > 0) {
                        strSql.Append("top ");
                        strSql.Append(top);
                        strSql.Append(" ");
                    }
                    strSql.Append(fieldList);
                    strSql.Append(" from ");
                    strSql.Append(tableName);
                    if (!string.IsNullOrEmpty(where)) {
                        strSql.Append(" where ");
                        strSql.Append(where);
                    }
                    return strSql.ToString();
                } else {
                    // The direct form is used when the sort is exactly the key, ascending or
                    // descending, the list is just the key, there is no key, top is 0, or distinct
                    // is set.
                    if (order == keyColumnName || order == keyColumnName + " desc" || fieldList == keyColumnName || keyColumnName == null || top == 0 || distinct) {
                        StringBuilder strSql = new StringBuilder("select ");
                        if (distinct) {
                            strSql.Append("distinct ");
                        }
                        if (top > 0) {
                            strSql.Append("top ");
                            strSql.Append(top);
                            strSql.Append(" ");
                        }
                        strSql.Append(fieldList);
                        strSql.Append(" from ");
                        strSql.Append(tableName);
                        if (!string.IsNullOrEmpty(where)) {
                            strSql.Append(" where ");
                            strSql.Append(where);
                        }
                        // Distinct queries take their tie-breakers from the selected fields,
                        // others from the key; UnionOrder strips ' as ' aliases from the fields
                        // first.
                        if (distinct) {
                            order = UnionOrder(order, fieldList);
                        } else {
                            order = UnionOrder(order, keyColumnName);
                        }
                        strSql.Append(" order by ");
                        strSql.Append(order);
                        return strSql.ToString();
                    } else {
                        // Key-subquery form: the first top keys in sort order are chosen inside,
                        // and the outer order by sorts the fetched rows again because an IN lookup
                        // carries no order. Example with top 10, key 'id', order 'name': '...
                        // where id in(select top 10 id from t order by name,id) order by name,id'.
                        StringBuilder strSql = new StringBuilder("select ");
                        strSql.Append(fieldList);
                        strSql.Append(" from ");
                        strSql.Append(tableName);
                        strSql.Append(" where ");
                        strSql.Append(keyColumnName);
                        strSql.Append(" in(select ");
                        strSql.Append("top ");
                        strSql.Append(top);
                        strSql.Append(" ");
                        strSql.Append(keyColumnName);
                        strSql.Append(" from ");
                        strSql.Append(tableName);
                        if (!string.IsNullOrEmpty(where)) {
                            strSql.Append(" where ");
                            strSql.Append(where);
                        }
                        if (distinct) {
                            order = UnionOrder(order, fieldList);
                        } else {
                            order = UnionOrder(order, keyColumnName);
                        }
                        strSql.Append(" order by ");
                        strSql.Append(order);
                        strSql.Append(") order by ");
                        strSql.Append(order);
                        return strSql.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// 生成顶层查询的分组 sql
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="fieldList"></param>
        /// <param name="where"></param>
        /// <param name="group"></param>
        /// <param name="having"></param>
        /// <param name="order"></param>
        /// <param name="distinct"></param>
        /// <param name="top"></param>
        /// <returns></returns>
        public static string SelectTop(ConnectionType connectionType, string tableName, string fieldList, string where, string group, string having, string order, bool distinct, int top) {
            // Grouped top query; table and group are required, and a count column is added to the
            // field list under the same rules as the grouped SelectRow.
            if (String.IsNullOrEmpty(tableName)) {
                throw new Exception("tableName 参数不能为空");
            }
            if (String.IsNullOrEmpty(group)) {
                throw new Exception("group 参数不能为空");
            }

            if (String.IsNullOrEmpty(fieldList)) {
                fieldList = "count(" + group.Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries)[0] + ")";
            } else {
                if (!Text.Contains(fieldList, "(")) {
                    if (String.IsNullOrEmpty(order) && String.IsNullOrEmpty(having)) {
                        fieldList = fieldList + ",count(" + group.Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries)[0] + ")";
                    } else if (String.IsNullOrEmpty(order)) {
                        if (!Text.Contains(having, "(")) {
                            fieldList = fieldList + ",count(" + group.Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries)[0] + ")";
                        }
                    } else if (String.IsNullOrEmpty(having)) {
                        if (!Text.Contains(order, "(")) {
                            fieldList = fieldList + ",count(" + group.Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries)[0] + ")";
                        }
                    } else {
                        if (!Text.Contains(order, "(") && !Text.Contains(having, "(")) {
                            fieldList = fieldList + ",count(" + group.Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries)[0] + ")";
                        }
                    }
                }
            }

            // MySql: optional distinct, clauses in SQL order, then 'limit top' when top is
            // positive.
            if (connectionType == ConnectionType.MySql) {
                StringBuilder strSql = new StringBuilder("select ");
                if (distinct) {
                    strSql.Append("distinct ");
                }
                strSql.Append(fieldList);
                strSql.Append(" from ");
                strSql.Append(tableName);

                if (!string.IsNullOrEmpty(where)) {
                    strSql.Append(" where ");
                    strSql.Append(where);
                }
                strSql.Append(" group by ");
                strSql.Append(group);
                if (!string.IsNullOrEmpty(having)) {
                    strSql.Append(" having ");
                    strSql.Append(having);
                }
                if (!string.IsNullOrEmpty(order)) {
                    strSql.Append(" order by ");
                    strSql.Append(order);
                }
                if (top > 0) {
                    strSql.Append(" limit ");
                    strSql.Append(top);
                }
                return strSql.ToString();
            } else if (connectionType == ConnectionType.Oracle) {
                // Oracle: the full grouped and sorted query is wrapped and 'rownum<top+1' applied
                // outside when top is positive.
                StringBuilder strSql = new StringBuilder("select * from (select ");
                if (distinct) {
                    strSql.Append("distinct ");
                }
                strSql.Append(fieldList);
                strSql.Append(" from ");
                strSql.Append(tableName);
                if (!string.IsNullOrEmpty(where)) {
                    strSql.Append(" where ");
                    strSql.Append(where);
                }
                strSql.Append(" group by ");
                strSql.Append(group);
                if (!string.IsNullOrEmpty(having)) {
                    strSql.Append(" having ");
                    strSql.Append(having);
                }
                if (!string.IsNullOrEmpty(order)) {
                    strSql.Append(" order by ");
                    strSql.Append(order);
                }
                strSql.Append(")");
                if (top > 0) {
                    strSql.Append(" where rownum<");
                    strSql.Append(top + 1);
                }
                return strSql.ToString();
            } else {
                // distinct and top go right after select; top is left out when it is 0 or less.
                StringBuilder strSql = new StringBuilder("select ");
                if (distinct) {
                    strSql.Append("distinct ");
                }
                if (top > 0) {
                    strSql.Append("top ");
                    strSql.Append(top);
                    strSql.Append(" ");
                }
                strSql.Append(fieldList);
                strSql.Append(" from ");
                strSql.Append(tableName);
                if (!string.IsNullOrEmpty(where)) {
                    strSql.Append(" where ");
                    strSql.Append(where);
                }
                strSql.Append(" group by ");
                strSql.Append(group);
                if (!string.IsNullOrEmpty(having)) {
                    strSql.Append(" having ");
                    strSql.Append(having);
                }
                // Tie-breakers come from the selected fields for distinct queries and from the
                // group columns otherwise.
                if (!string.IsNullOrEmpty(order)) {
                    if (distinct) {
                        order = UnionOrder(order, fieldList);
                    } else {
                        order = UnionOrder(order, group);
                    }
                    strSql.Append(" order by ");
                    strSql.Append(order);
                }
                return strSql.ToString();
            }
        }

        /// <summary>
        /// 生成分页查询sql
        /// </summary>
        /// <param name="connectionType"></param>
        /// <param name="tableName"></param>
        /// <param name="fieldList"></param>
        /// <param name="where"></param>
        /// <param name="order"></param>
        /// <param name="distinct"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageNo"></param>
        /// <param name="rowsCount"></param>
        /// <param name="keyColumnName"></param>
        /// <returns></returns>
        public static string SelectPaging(ConnectionType connectionType, string tableName, string fieldList, string where, string order, bool distinct, int pageSize, int pageNo, int rowsCount, string keyColumnName) {
            // Paging entry point: it checks the table, normalises key, field list and order, then
            // dispatches by dialect and distinct flag. Unlike the other select builders it does
            // not reduce 'key asc' here; the per-dialect builders do that where they compare
            // against the key.
            if (String.IsNullOrEmpty(tableName)) {
                throw new Exception("tableName 参数不能为空");
            }

            if (String.IsNullOrEmpty(keyColumnName)) {
                keyColumnName = null;
            } else {
                keyColumnName = keyColumnName.ToLower();
            }

            if (String.IsNullOrEmpty(fieldList)) {
                if (keyColumnName == null) {
                    fieldList = "*";
                } else {
                    fieldList = keyColumnName;
                }
            } else {
                fieldList = fieldList.ToLower();
            }

            // Order is only lowercased here; an empty order becomes null, which the builders treat
            // as no order or replace with their own default.
            if (String.IsNullOrEmpty(order)) {
                order = null;
            } else {
                order = order.ToLower();
            }

            // pageSize, pageNo and rowsCount pass through unchanged; every private paging builder
            // returns an empty string when rowsCount is 0.
            if (connectionType == ConnectionType.MySql) {
                if (distinct) {
                    return SelectPagingMySqlDistinct(connectionType, tableName, fieldList, where, order, pageSize, pageNo, rowsCount, keyColumnName);
                } else {
                    return SelectPagingMySql(connectionType, tableName, fieldList, where, order, pageSize, pageNo, rowsCount, keyColumnName);
                }

            } else if (connectionType == ConnectionType.Oracle) {
                if (distinct) {
                    return SelectPagingOracleDistinct(connectionType, tableName, fieldList, where, order, pageSize, pageNo, rowsCount, keyColumnName);
                } else {
                    return SelectPagingOracle(connectionType, tableName, fieldList, where, order, pageSize, pageNo, rowsCount, keyColumnName);

                }
            } else {
                if (distinct) {
                    return SelectPagingMSSqlDistinct(connectionType, tableName, fieldList, where, order, pageSize, pageNo, rowsCount);
                } else {
                    // For the remaining dialect, non-distinct paging with no key or with a
                    // composite key containing a comma goes to SelectPagingMSSql2, which never
                    // filters by key; a single key uses SelectPagingMSSql and its key IN
                    // subqueries.
                    if (keyColumnName == null || Text.Contains(keyColumnName, ",")) {
                        return SelectPagingMSSql2(connectionType, tableName, fieldList, where, order, pageSize, pageNo, rowsCount, keyColumnName);
                    } else {
                        return SelectPagingMSSql(connectionType, tableName, fieldList, where, order, pageSize, pageNo, rowsCount, keyColumnName);
                    }

                }
            }
        }

        /// <summary>
        /// 生成分页查询的分组sql
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="fieldList"></param>
        /// <param name="where"></param>
        /// <param name="group"></param>
        /// <param name="having"></param>
        /// <param name="order"></param>
        /// <param name="distinct"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageNo"></param>
        /// <param name="rowsCount"></param>
        /// <returns></returns>
        public static string SelectPaging(ConnectionType connectionType, string tableName, string fieldList, string where, string group, string having, string order, bool distinct, int pageSize, int pageNo, int rowsCount) {
            // Grouped paging entry point; table and group are required and group is lowercased
            // before use.
            if (String.IsNullOrEmpty(tableName)) {
                throw new Exception("tableName 参数不能为空");
            }

            if (String.IsNullOrEmpty(group)) {
                throw new Exception("group 参数不能为空");
            }
            group = group.ToLower();

            // An empty field list becomes a count over the first group column; otherwise a count
            // is appended unless '(' already appears in the field list or in a given order or
            // having.
            if (String.IsNullOrEmpty(fieldList)) {
                fieldList = "count(" + group.Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries)[0] + ")";
            } else {
                if (!Text.Contains(fieldList, "(")) {
                    if (String.IsNullOrEmpty(order) && String.IsNullOrEmpty(having)) {
                        fieldList = fieldList + ",count(" + group.Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries)[0] + ")";
                    } else if (String.IsNullOrEmpty(order)) {
                        if (!Text.Contains(having, "(")) {
                            fieldList = fieldList + ",count(" + group.Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries)[0] + ")";
                        }
                    } else if (String.IsNullOrEmpty(having)) {
                        if (!Text.Contains(order, "(")) {
                            fieldList = fieldList + ",count(" + group.Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries)[0] + ")";
                        }
                    } else {
                        if (!Text.Contains(order, "(") && !Text.Contains(having, "(")) {
                            fieldList = fieldList + ",count(" + group.Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries)[0] + ")";
                        }
                    }
                }
            }

            // Order is lowercased only after the count check, which looks just for '('.
            if (String.IsNullOrEmpty(order)) {
                order = null;
            } else {
                order = order.ToLower();
            }

            // Dispatch mirrors the keyed overload, without any key-based choice.
            if (connectionType == ConnectionType.MySql) {
                if (distinct) {
                    return SelectPagingMySqlDistinct(connectionType, tableName, fieldList, where, group, having, order, pageSize, pageNo, rowsCount);
                } else {
                    return SelectPagingMySql(connectionType, tableName, fieldList, where, group, having, order, pageSize, pageNo, rowsCount);
                }
            } else if (connectionType == ConnectionType.Oracle) {
                if (distinct) {
                    return SelectPagingOracleDistinct(connectionType, tableName, fieldList, where, group, having, order, pageSize, pageNo, rowsCount);
                } else {
                    return SelectPagingOracle(connectionType, tableName, fieldList, where, group, having, order, pageSize, pageNo, rowsCount);
                }
            } else {
                if (distinct) {
                    return SelectPagingMSSqlDistinct(connectionType, tableName, fieldList, where, group, having, order, pageSize, pageNo, rowsCount);
                } else {
                    return SelectPagingMSSql(connectionType, tableName, fieldList, where, group, having, order, pageSize, pageNo, rowsCount);
                }
            }
        }

        //mysql分页
        private static string SelectPagingMySql(ConnectionType connectionType, string tableName, string fieldList, string where, string order, int pageSize, int pageNo, int rowsCount, string keyColumnName) {
            // A rowsCount of 0 returns an empty string rather than a query.
            if (rowsCount == 0) {
                return "";
            }
            // A pageSize of 0 falls back to 10.
            if (pageSize == 0) {
                pageSize = 10;
            }
            // Page count is the ceiling of rowsCount / pageSize: 25 rows at 10 per page gives 2
            // full pages plus one partial page, so 3.
            int pageCount = rowsCount / pageSize;
            if (rowsCount % pageSize > 0) {
                pageCount++;
            }
            // A page number of 0, a negative one or one past the end is moved to the last page,
            // not the first: pageNo 7 with 3 pages becomes 3.
            if (pageNo > pageCount || pageNo <= 0) {
                pageNo = pageCount;
            }


            // With no order, or an ascending order on the key, the key becomes the order; if the
            // key is also null the order stays null.
            if (order == null || order == keyColumnName + " asc") {
                order = keyColumnName;
            }
            // No key or a composite key: plain offset paging. The offset is pageSize*(pageNo-1),
            // so page 3 at 10 per page reads 'limit 20,10'.
            if (keyColumnName == null || Text.Contains(keyColumnName, ",")) {
                int limit = pageSize * (pageNo - 1);
                StringBuilder strSql = new StringBuilder("select ");
                strSql.Append(fieldList);
                strSql.Append(" from ");
                strSql.Append(tableName);
                if (!string.IsNullOrEmpty(where)) {
                    strSql.Append(" where ");
                    strSql.Append(where);
                }
                if (!string.IsNullOrEmpty(order)) {
                    strSql.Append(" order by ");
                    strSql.Append(order);
                }
                strSql.Append(" limit ");
                strSql.Append(limit);
                strSql.Append(",");
                strSql.Append(pageSize);

                return strSql.ToString();
            }

            // From here the key is a single column and the order is set. One page means the whole
            // sorted result is returned with no limit.
            if (pageCount == 1) {
                StringBuilder strSql = new StringBuilder("select ");
                strSql.Append(fieldList);
                strSql.Append(" from ");
                strSql.Append(tableName);
                if (!string.IsNullOrEmpty(where)) {
                    strSql.Append(" where ");
                    strSql.Append(where);
                }
                strSql.Append(" order by ");
                strSql.Append(order);
                return strSql.ToString();
            }

            // The first page needs only 'limit pageSize'.
            if (pageNo == 1) {
                StringBuilder strSql = new StringBuilder("select ");
                strSql.Append(fieldList);
                strSql.Append(" from ");
                strSql.Append(tableName);
                if (!string.IsNullOrEmpty(where)) {
                    strSql.Append(" where ");
                    strSql.Append(where);
                }
                strSql.Append(" order by ");
                strSql.Append(order);
                strSql.Append(" limit ");
                strSql.Append(pageSize);

                return strSql.ToString();
            } else if (pageNo == pageCount) {
                // Last page: top is the rows left on it, 25-10*2=5 for 25 rows at 10 per page; the
                // inner query reads them from the far end with the reversed order and no offset,
                // and the outer query restores the requested order.
                int top = rowsCount - (pageSize * (pageNo - 1));
                string orderChange = ChangeOrder(order);
                StringBuilder strSql = new StringBuilder("select ");
                strSql.Append("* from (select ");
                strSql.Append(fieldList);
                // The key is added to the inner list unless the list is '*' or already names the
                // key as a whole item, so the key is present among temp's columns.
                if (fieldList != "*" && fieldList != keyColumnName && !fieldList.StartsWith(keyColumnName + ",") && !Text.Contains(fieldList, "," + keyColumnName + ",") && !fieldList.EndsWith("," + keyColumnName)) {
                    strSql.Append(",");
                    strSql.Append(keyColumnName);
                }
                strSql.Append(" from ");
                strSql.Append(tableName);
                if (!string.IsNullOrEmpty(where)) {
                    strSql.Append(" where ");
                    strSql.Append(where);
                }
                strSql.Append(" order by ");
                strSql.Append(orderChange);
                strSql.Append(" limit ");
                strSql.Append(top);
                strSql.Append(") temp order by ");
                strSql.Append(order);
                return strSql.ToString();
            } else {
                // Back half of the result, where pageSize*pageNo*2 > rowsCount: when the sort is
                // exactly the key, the reversed offset rowsCount-pageSize*pageNo is smaller than
                // pageSize*pageNo, so the page is counted back from the end.
                if (pageSize * pageNo * 2 > rowsCount) {//后半部分
                    if (order == keyColumnName || order == keyColumnName + " desc") {
                        // Example: 100 rows, 10 per page, page 7: top is 100-70=30, so the
                        // reversed 'limit 30,10' gives rows 70 down to 61 and the outer order puts
                        // them back as 61 to 70.
                        int top = rowsCount - (pageSize * pageNo);
                        string orderChange = ChangeOrder(order);
                        if (fieldList == keyColumnName) {
                            StringBuilder strSql = new StringBuilder("select ");
                            strSql.Append(fieldList);
                            strSql.Append(" from (select ");
                            strSql.Append(fieldList);
                            strSql.Append(" from ");
                            strSql.Append(tableName);
                            if (!string.IsNullOrEmpty(where)) {
                                strSql.Append(" where ");
                                strSql.Append(where);
                            }
                            strSql.Append(" order by ");
                            strSql.Append(orderChange);
                            strSql.Append(" limit ");
                            strSql.Append(top);
                            strSql.Append(",");
                            strSql.Append(pageSize);
                            strSql.Append(") temp order by ");
                            strSql.Append(order);
                            return strSql.ToString();
                        } else {
                            StringBuilder strSql = new StringBuilder("select ");
                            strSql.Append(fieldList);
                            strSql.Append(" from ");
                            strSql.Append(tableName);
                            strSql.Append(" where ");
                            strSql.Append(keyColumnName);
                            // Keys are read from a derived table t inside the IN subquery because
                            // MySQL rejects limit placed directly inside an IN subquery; the rows
                            // are then fetched by key and sorted again.
                            strSql.Append(" in(select " + keyColumnName + " from (select ");
                            strSql.Append(keyColumnName);
                            strSql.Append(" from ");
                            strSql.Append(tableName);
                            if (!string.IsNullOrEmpty(where)) {
                                strSql.Append(" where ");
                                strSql.Append(where);
                            }
                            strSql.Append(" order by ");
                            strSql.Append(orderChange);
                            strSql.Append(" limit ");
                            strSql.Append(top);
                            strSql.Append(",");
                            strSql.Append(pageSize);
                            strSql.Append(")as t) order by ");
                            strSql.Append(order);

                            return strSql.ToString();
                        }
                    }
                }

                // Front half, or back half with an order other than the bare key or key desc:
                // forward offset pageSize*(pageNo-1), which is 20 for page 3 at 10 per page.
                int limit = pageSize * (pageNo - 1);
                // Selecting only the key needs one query; wider lists fetch the page's keys
                // through the derived table and then the rows.
                if (fieldList == keyColumnName) {
                    StringBuilder strSql = new StringBuilder("select ");
                    strSql.Append(fieldList);
                    strSql.Append(" from ");
                    strSql.Append(tableName);
                    if (!string.IsNullOrEmpty(where)) {
                        strSql.Append(" where ");
                        strSql.Append(where);
                    }
                    strSql.Append(" order by ");
                    strSql.Append(order);
                    strSql.Append(" limit ");
                    strSql.Append(limit);
                    strSql.Append(",");
                    strSql.Append(pageSize);
                    return strSql.ToString();
                } else {
                    StringBuilder strSql = new StringBuilder("select ");
                    strSql.Append(fieldList);
                    strSql.Append(" from ");
                    strSql.Append(tableName);
                    strSql.Append(" where ");
                    strSql.Append(keyColumnName);
                    strSql.Append(" in(select " + keyColumnName + " from (select ");
                    strSql.Append(keyColumnName);
                    strSql.Append(" from ");
                    strSql.Append(tableName);
                    if (!string.IsNullOrEmpty(where)) {
                        strSql.Append(" where ");
                        strSql.Append(where);
                    }
                    strSql.Append(" order by ");
                    strSql.Append(order);
                    strSql.Append(" limit ");
                    strSql.Append(limit);
                    strSql.Append(",");
                    strSql.Append(pageSize);
                    strSql.Append(")as t) order by ");
                    strSql.Append(order);

                    return strSql.ToString();
                }
            }
        }

        //mysql分页
        private static string SelectPagingMySql(ConnectionType connectionType, string tableName, string fieldList, string where, string group, string having, string order, int pageSize, int pageNo, int rowsCount) {
            // Grouped MySql paging: plain 'limit offset,pageSize' after group by, having and
            // order. rowsCount should count the grouped result rows, since the page arithmetic
            // uses it directly.
            if (rowsCount == 0) {
                return "";
            }
            if (pageSize == 0) {
                pageSize = 10;
            }
            int pageCount = rowsCount / pageSize;
            if (rowsCount % pageSize > 0) {
                pageCount++;
            }
            if (pageNo > pageCount || pageNo <= 0) {
                pageNo = pageCount;
            }

            // Offset example: page 4 at 20 per page gives 'limit 60,20'.
            int limit = pageSize * (pageNo - 1);
            StringBuilder strSql = new StringBuilder("select ");
            strSql.Append(fieldList);
            strSql.Append(" from ");
            strSql.Append(tableName);
            if (!string.IsNullOrEmpty(where)) {
                strSql.Append(" where ");
                strSql.Append(where);
            }
            strSql.Append(" group by ");
            strSql.Append(group);
            if (!string.IsNullOrEmpty(having)) {
                strSql.Append(" having ");
                strSql.Append(having);
            }
            if (!string.IsNullOrEmpty(order)) {
                strSql.Append(" order by ");
                strSql.Append(order);
            }
            strSql.Append(" limit ");
            strSql.Append(limit);
            strSql.Append(",");
            strSql.Append(pageSize);

            return strSql.ToString();
        }

        //mysql去重分页
        private static string SelectPagingMySqlDistinct(ConnectionType connectionType, string tableName, string fieldList, string where, string order, int pageSize, int pageNo, int rowsCount, string keyColumnName) {
            // Distinct MySql paging uses only the forward offset, with none of the key-based
            // shapes.
            if (rowsCount == 0) {
                return "";
            }
            if (pageSize == 0) {
                pageSize = 10;
            }
            int pageCount = rowsCount / pageSize;
            if (rowsCount % pageSize > 0) {
                pageCount++;
            }
            if (pageNo > pageCount || pageNo <= 0) {
                pageNo = pageCount;
            }


            // The offset is pageSize*(pageNo-1); order by is written only when an order was given.
            int limit = pageSize * (pageNo - 1);
            StringBuilder strSql = new StringBuilder("select distinct ");
            strSql.Append(fieldList);
            strSql.Append(" from ");
            strSql.Append(tableName);
            if (!string.IsNullOrEmpty(where)) {
                strSql.Append(" where ");
                strSql.Append(where);
            }
            if (!string.IsNullOrEmpty(order)) {
                strSql.Append(" order by ");
                strSql.Append(order);
            }
            strSql.Append(" limit ");
            strSql.Append(limit);
            strSql.Append(",");
            strSql.Append(pageSize);

            return strSql.ToString();
        }

        //mysql去重复分页
        private static string SelectPagingMySqlDistinct(ConnectionType connectionType, string tableName, string fieldList, string where, string group, string having, string order, int pageSize, int pageNo, int rowsCount) {
            // Grouped distinct MySql paging: 'select distinct' with group by and having, then the
            // same forward offset.
            if (rowsCount == 0) {
                return "";
            }
            if (pageSize == 0) {
                pageSize = 10;
            }
            int pageCount = rowsCount / pageSize;
            if (rowsCount % pageSize > 0) {
                pageCount++;
            }
            if (pageNo > pageCount || pageNo <= 0) {
                pageNo = pageCount;
            }

            int limit = pageSize * (pageNo - 1);
            StringBuilder strSql = new StringBuilder("select distinct ");
            strSql.Append(fieldList);
            strSql.Append(" from ");
            strSql.Append(tableName);
            if (!string.IsNullOrEmpty(where)) {
                strSql.Append(" where ");
                strSql.Append(where);
            }
            strSql.Append(" group by ");
            strSql.Append(group);
            if (!string.IsNullOrEmpty(having)) {
                strSql.Append(" having ");
                strSql.Append(having);
            }
            if (!string.IsNullOrEmpty(order)) {
                strSql.Append(" order by ");
                strSql.Append(order);
            }
            strSql.Append(" limit ");
            strSql.Append(limit);
            strSql.Append(",");
            strSql.Append(pageSize);

            return strSql.ToString();
        }

        //oracle分页
        private static string SelectPagingOracle(ConnectionType connectionType, string tableName, string fieldList, string where, string order, int pageSize, int pageNo, int rowsCount, string keyColumnName) {
            // Oracle paging by rowid: pages are cut from a sorted list of rowids with rownum
            // windows, and rows are fetched with 'rowid in(...)' and sorted again.
            if (rowsCount == 0) {
                return "";
            }
            if (pageSize == 0) {
                pageSize = 10;
            }
            int pageCount = rowsCount / pageSize;
            if (rowsCount % pageSize > 0) {
                pageCount++;
            }
            if (pageNo > pageCount || pageNo <= 0) {
                pageNo = pageCount;
            }

            // The default order is rowid without a key and the key otherwise; 'key asc' and 'rowid
            // asc' become bare names so the key and rowid tests below match.
            if (order == null) {
                if (keyColumnName == null) {
                    order = "rowid";
                } else {
                    order = keyColumnName;
                }
            } else if (order == keyColumnName + " asc") {
                order = keyColumnName;
            } else if (order == "rowid asc") {
                order = "rowid";
            }

            // A single page returns the whole sorted result without rownum.
            if (pageCount == 1) {
                StringBuilder strSql = new StringBuilder("select ");
                strSql.Append(fieldList);
                strSql.Append(" from ");
                strSql.Append(tableName);
                if (!string.IsNullOrEmpty(where)) {
                    strSql.Append(" where ");
                    strSql.Append(where);
                }
                strSql.Append(" order by ");
                strSql.Append(order);
                return strSql.ToString();
            }
            if (pageNo == 1) {
                // When only rowid is selected and the sort is on rowid, the sorted rowids are
                // capped directly: page size 10 gives 'where rownum<11'.
                if (fieldList == "rowid") {
                    if (order == "rowid" || order == "rowid desc") {
                        StringBuilder strSql1 = new StringBuilder("select * from (select rowid from ");
                        strSql1.Append(tableName);
                        if (!string.IsNullOrEmpty(where)) {
                            strSql1.Append(" where ");
                            strSql1.Append(where);
                        }
                        strSql1.Append(" order by ");
                        strSql1.Append(order);
                        strSql1.Append(") where rownum<");
                        strSql1.Append(pageSize + 1);
                        return strSql1.ToString();
                    }
                }

                // General first page: the first pageSize rowids in sort order are chosen in a
                // subquery, and the outer order by restores the order that the IN lookup does not
                // keep.
                StringBuilder strSql = new StringBuilder("select ");
                strSql.Append(fieldList);
                strSql.Append(" from ");
                strSql.Append(tableName);
                strSql.Append(" where rowid in(select * from (select rowid from ");
                strSql.Append(tableName);
                if (!string.IsNullOrEmpty(where)) {
                    strSql.Append(" where ");
                    strSql.Append(where);
                }
                strSql.Append(" order by ");
                strSql.Append(order);
                strSql.Append(") where rownum<");
                strSql.Append(pageSize + 1);
                strSql.Append(") order by ");
                strSql.Append(order);
                return strSql.ToString();
            }
            // The last page is read from the far end only when the sort is exactly the key or
            // rowid, ascending or descending; other orders skip both reversed shapes and reach the
            // forward window at the end of the method.
            if (pageNo == pageCount) {
                if (order == keyColumnName || order == keyColumnName + " desc" || order == "rowid" || order == "rowid desc") {
                    string orderChange = ChangeOrder(order);
                    // top is the rows on the last page: 25 rows at 10 per page, page 3, gives 5,
                    // kept with 'rownum<6' over the reversed rowid list.
                    int top = rowsCount - (pageSize * (pageNo - 1));

                    // For a rowid-only list sorted on rowid, the reversed rowids are capped and
                    // sorted back in one statement without a row lookup.
                    if (fieldList == "rowid") {
                        if (order == "rowid" || order == "rowid desc") {
                            StringBuilder strSql1 = new StringBuilder("select * from (select rowid from ");
                            strSql1.Append(tableName);
                            if (!string.IsNullOrEmpty(where)) {
                                strSql1.Append(" where ");
                                strSql1.Append(where);
                            }
                            strSql1.Append(" order by ");
                            strSql1.Append(orderChange);
                            strSql1.Append(") where rownum<");
                            strSql1.Append(top + 1);
                            strSql1.Append(" order by ");
                            strSql1.Append(order);
                            return strSql1.ToString();
                        }
                    }

                    StringBuilder strSql = new StringBuilder("select ");
                    strSql.Append(fieldList);
                    strSql.Append(" from " + tableName);
                    strSql.Append(" where rowid in(select * from (select rowid from ");
                    strSql.Append(tableName);
                    if (!string.IsNullOrEmpty(where)) {
                        strSql.Append(" where ");
                        strSql.Append(where);
                    }
                    strSql.Append(" order by ");
                    strSql.Append(orderChange);
                    strSql.Append(") where rownum<");
                    strSql.Append(top + 1);
                    strSql.Append(") order by ");
                    strSql.Append(order);
                    return strSql.ToString();
                }
            }

            // Back half with a key or rowid sort: rownum is counted over the reversed list. Here
            // top is the rows from the start of this page to the end, and the window keeps
            // reversed positions top-pageSize+1 to top.
            if (pageSize * pageNo * 2 > rowsCount) {//后半部分
                if (order == keyColumnName || order == keyColumnName + " desc" || order == "rowid" || order == "rowid desc") {
                    string orderChange = ChangeOrder(order);
                    // Example: 100 rows, 10 per page, page 7: top is 100-60=40; reversed positions
                    // 1 to 40 are rows 100 down to 61, and temprownum>30 keeps rows 70 down to 61,
                    // which the final order sorts back.
                    int top = rowsCount - (pageSize * (pageNo - 1));
                    if (fieldList == "rowid") {
                        if (order == "rowid" || order == "rowid desc") {
                            // rownum is saved as temprownum in a middle query because a plain
                            // 'rownum>n' condition matches no rows; the outer level can then
                            // filter on the lower bound.
                            StringBuilder strSql1 = new StringBuilder("select temprowid from (select temprowid,rownum as temprownum from (select rowid as temprowid from ");
                            strSql1.Append(tableName);
                            if (!string.IsNullOrEmpty(where)) {
                                strSql1.Append(" where ");
                                strSql1.Append(where);
                            }
                            strSql1.Append(" order by ");
                            strSql1.Append(orderChange);
                            strSql1.Append(") where rownum<");
                            strSql1.Append(top + 1);
                            strSql1.Append(") where temprownum>");
                            strSql1.Append(top - pageSize);
                            strSql1.Append(" order by ");
                            strSql1.Append(order);
                            return strSql1.ToString();
                        }
                    }

                    StringBuilder strSql = new StringBuilder("select ");
                    strSql.Append(fieldList);
                    strSql.Append(" from " + tableName);
                    strSql.Append(" where rowid in(select temprowid from (select temprowid,rownum as temprownum from (select rowid as temprowid from ");
                    strSql.Append(tableName);
                    if (!string.IsNullOrEmpty(where)) {
                        strSql.Append(" where ");
                        strSql.Append(where);
                    }
                    strSql.Append(" order by ");
                    strSql.Append(orderChange);
                    strSql.Append(") where rownum<");
                    strSql.Append(top + 1);
                    strSql.Append(") where temprownum>");
                    strSql.Append(top - pageSize);
                    strSql.Append(") order by ");
                    strSql.Append(order);
                    return strSql.ToString();
                }
            }

            // Forward window for the front half and for any sort not exactly on the key or rowid:
            // bottom is the last position on the page.
            int bottom = pageSize * pageNo;
            // A rowid-only list sorted on rowid returns the windowed temprowid column itself
            // instead of looking rows up again.
            if (fieldList == "rowid") {
                if (order == "rowid" || order == "rowid desc") {
                    StringBuilder strSql1 = new StringBuilder("select temprowid from (select temprowid,rownum as temprownum from (select rowid as temprowid from ");
                    strSql1.Append(tableName);
                    if (!string.IsNullOrEmpty(where)) {
                        strSql1.Append(" where ");
                        strSql1.Append(where);
                    }
                    strSql1.Append(" order by ");
                    strSql1.Append(order);
                    strSql1.Append(") where rownum<");
                    strSql1.Append(bottom + 1);
                    strSql1.Append(") where temprownum>");
                    strSql1.Append(bottom - pageSize);
                    strSql1.Append(" order by ");
                    strSql1.Append(order);
                    return strSql1.ToString();
                }
            }

            // Example for the general form: page 3 at 10 per page gives bottom 30, 'rownum<31' in
            // the middle query and 'temprownum>20' outside, so the rowids at positions 21 to 30
            // select the rows, which are then sorted again.
            StringBuilder strSql2 = new StringBuilder("select ");
            strSql2.Append(fieldList);
            strSql2.Append(" from ");
            strSql2.Append(tableName);
            strSql2.Append(" where rowid in(select temprowid from (select temprowid,rownum as temprownum from (select rowid as temprowid from ");
            strSql2.Append(tableName);
            if (!string.IsNullOrEmpty(where)) {
                strSql2.Append(" where ");
                strSql2.Append(where);
            }
            strSql2.Append(" order by ");
            strSql2.Append(order);
            strSql2.Append(") where rownum<");
            strSql2.Append(bottom + 1);
            strSql2.Append(") where temprownum>");
            strSql2.Append(bottom - pageSize);
            strSql2.Append(") order by ");
            strSql2.Append(order);
            return strSql2.ToString();
        }

        //oracle分页
        private static string SelectPagingOracle(ConnectionType connectionType, string tableName, string fieldList, string where, string group, string having, string order, int pageSize, int pageNo, int rowsCount) {
            // Grouped Oracle paging works on the grouped result directly with no rowid lookup,
            // since a grouped row has no single rowid.
            if (rowsCount == 0) {
                return "";
            }
            if (pageSize == 0) {
                pageSize = 10;
            }
            int pageCount = rowsCount / pageSize;
            if (rowsCount % pageSize > 0) {
                pageCount++;
            }
            if (pageNo > pageCount || pageNo <= 0) {
                pageNo = pageCount;
            }

            // One page: the complete grouped query with no cap.
            if (pageCount == 1) {
                StringBuilder strSql = new StringBuilder("select ");
                strSql.Append(fieldList);
                strSql.Append(" from ");
                strSql.Append(tableName);
                if (!string.IsNullOrEmpty(where)) {
                    strSql.Append(" where ");
                    strSql.Append(where);
                }
                strSql.Append(" group by ");
                strSql.Append(group);
                if (!string.IsNullOrEmpty(having)) {
                    strSql.Append(" having ");
                    strSql.Append(having);
                }
                if (!string.IsNullOrEmpty(order)) {
                    strSql.Append(" order by ");
                    strSql.Append(order);
                }
                return strSql.ToString();
            }
            // First page: the grouped query, sorted when an order is given, is wrapped and capped
            // with rownum<pageSize+1.
            if (pageNo == 1) {

                StringBuilder strSql = new StringBuilder("select * from (select ");
                strSql.Append(fieldList);
                strSql.Append(" from ");
                strSql.Append(tableName);
                if (!string.IsNullOrEmpty(where)) {
                    strSql.Append(" where ");
                    strSql.Append(where);
                }
                strSql.Append(" group by ");
                strSql.Append(group);
                if (!string.IsNullOrEmpty(having)) {
                    strSql.Append(" having ");
                    strSql.Append(having);
                }
                if (!string.IsNullOrEmpty(order)) {
                    strSql.Append(" order by ");
                    strSql.Append(order);
                }
                strSql.Append(") where rownum<");
                strSql.Append(pageSize + 1);
                return strSql.ToString();
            }
            // Later pages use the rownum window: bottom is pageSize*pageNo and rows at positions
            // bottom-pageSize+1 to bottom are kept.
            int bottom = pageSize * pageNo;

            // The window query selects t.* plus rownum as temprownum and the outermost level uses
            // select *, so rows on these pages carry an extra temprownum column.
            StringBuilder strSql1 = new StringBuilder("select * from (select t.*,rownum as temprownum from (select ");
            strSql1.Append(fieldList);
            strSql1.Append(" from ");
            strSql1.Append(tableName);
            if (!string.IsNullOrEmpty(where)) {
                strSql1.Append(" where ");
                strSql1.Append(where);
            }
            strSql1.Append(" group by ");
            strSql1.Append(group);
            if (!string.IsNullOrEmpty(having)) {
                strSql1.Append(" having ");
                strSql1.Append(having);
            }
            if (!string.IsNullOrEmpty(order)) {
                strSql1.Append(" order by ");
                strSql1.Append(order);
            }
            strSql1.Append(") t where rownum<");
            strSql1.Append(bottom + 1);
            strSql1.Append(") where temprownum>");
            strSql1.Append(bottom - pageSize);
            return strSql1.ToString();
        }

        //oracle去重分页
        private static string SelectPagingOracleDistinct(ConnectionType connectionType, string tableName, string fieldList, string where, string order, int pageSize, int pageNo, int rowsCount, string keyColumnName) {

            // Distinct Oracle paging uses the same three shapes as the grouped builder: the full
            // result for one page, a rownum cap for the first page and the temprownum window
            // afterwards.
            if (rowsCount == 0) {
                return "";
            }
            if (pageSize == 0) {
                pageSize = 10;
            }
            int pageCount = rowsCount / pageSize;
            if (rowsCount % pageSize > 0) {
                pageCount++;
            }
            if (pageNo > pageCount || pageNo <= 0) {
                pageNo = pageCount;
            }

            // One page: the whole distinct result, sorted when an order is given.
            if (pageCount == 1) {
                StringBuilder strSql = new StringBuilder("select distinct ");
                strSql.Append(fieldList);
                strSql.Append(" from ");
                strSql.Append(tableName);
                if (!string.IsNullOrEmpty(where)) {
                    strSql.Append(" where ");
                    strSql.Append(where);
                }
                if (!string.IsNullOrEmpty(order)) {
                    strSql.Append(" order by ");
                    strSql.Append(order);
                }
                return strSql.ToString();
            }
            if (pageNo == 1) {

                // distinct is applied inside the subquery so rownum counts distinct rows.
                StringBuilder strSql = new StringBuilder("select * from (select distinct ");
                strSql.Append(fieldList);
                strSql.Append(" from ");
                strSql.Append(tableName);
                if (!string.IsNullOrEmpty(where)) {
                    strSql.Append(" where ");
                    strSql.Append(where);
                }
                if (!string.IsNullOrEmpty(order)) {
                    strSql.Append(" order by ");
                    strSql.Append(order);
                }
                strSql.Append(") where rownum<");
                strSql.Append(pageSize + 1);
                return strSql.ToString();
            }
            // Window bounds: page 2 at 15 per page gives bottom 30 and keeps temprownum 16 to 30.
            int bottom = pageSize * pageNo;

            // As in the grouped builder, rows on these later pages carry the extra temprownum
            // column.
            StringBuilder strSql1 = new StringBuilder("select * from (select t.*,rownum as temprownum from (select distinct ");
            strSql1.Append(fieldList);
            strSql1.Append(" from ");
            strSql1.Append(tableName);
            if (!string.IsNullOrEmpty(where)) {
                strSql1.Append(" where ");
                strSql1.Append(where);
            }
            if (!string.IsNullOrEmpty(order)) {
                strSql1.Append(" order by ");
                strSql1.Append(order);
            }
            strSql1.Append(") t where rownum<");
            strSql1.Append(bottom + 1);
            strSql1.Append(") where temprownum>");
            strSql1.Append(bottom - pageSize);
            return strSql1.ToString();
        }

        //oracle去重分页
        private static string SelectPagingOracleDistinct(ConnectionType connectionType, string tableName, string fieldList, string where, string group, string having, string order, int pageSize, int pageNo, int rowsCount) {

            // Grouped distinct Oracle paging: the grouped builder's shapes with 'select distinct'.
            if (rowsCount == 0) {
                return "";
            }
            if (pageSize == 0) {
                pageSize = 10;
            }
            int pageCount = rowsCount / pageSize;
            if (rowsCount % pageSize > 0) {
                pageCount++;
            }
            if (pageNo > pageCount || pageNo <= 0) {
                pageNo = pageCount;
            }

            if (pageCount == 1) {
                StringBuilder strSql = new StringBuilder("select distinct ");
                strSql.Append(fieldList);
                strSql.Append(" from ");
                strSql.Append(tableName);
                if (!string.IsNullOrEmpty(where)) {
                    strSql.Append(" where ");
                    strSql.Append(where);
                }
                strSql.Append(" group by ");
                strSql.Append(group);
                if (!string.IsNullOrEmpty(having)) {
                    strSql.Append(" having ");
                    strSql.Append(having);
                }
                if (!string.IsNullOrEmpty(order)) {
                    strSql.Append(" order by ");
                    strSql.Append(order);
                }
                return strSql.ToString();
            }
            // First page: grouping, having and any order are applied inside the subquery before
            // rownum caps it.
            if (pageNo == 1) {

                StringBuilder strSql = new StringBuilder("select * from (select distinct ");
                strSql.Append(fieldList);
                strSql.Append(" from ");
                strSql.Append(tableName);
                if (!string.IsNullOrEmpty(where)) {
                    strSql.Append(" where ");
                    strSql.Append(where);
                }
                strSql.Append(" group by ");
                strSql.Append(group);
                if (!string.IsNullOrEmpty(having)) {
                    strSql.Append(" having ");
                    strSql.Append(having);
                }
                if (!string.IsNullOrEmpty(order)) {
                    strSql.Append(" order by ");
                    strSql.Append(order);
                }
                strSql.Append(") where rownum<");
                strSql.Append(pageSize + 1);
                return strSql.ToString();
            }
            // bottom is pageSize*pageNo; the window keeps positions bottom-pageSize+1 to bottom of
            // the distinct grouped result.
            int bottom = pageSize * pageNo;

            StringBuilder strSql1 = new StringBuilder("select * from (select t.*,rownum as temprownum from (select distinct ");
            strSql1.Append(fieldList);
            strSql1.Append(" from ");
            strSql1.Append(tableName);
            if (!string.IsNullOrEmpty(where)) {
                strSql1.Append(" where ");
                strSql1.Append(where);
            }
            strSql1.Append(" group by ");
            strSql1.Append(group);
            if (!string.IsNullOrEmpty(having)) {
                strSql1.Append(" having ");
                strSql1.Append(having);
            }
            if (!string.IsNullOrEmpty(order)) {
                strSql1.Append(" order by ");
                strSql1.Append(order);
            }
            strSql1.Append(") t where rownum<");
            strSql1.Append(bottom + 1);
            strSql1.Append(") where temprownum>");
            strSql1.Append(bottom - pageSize);
            return strSql1.ToString();
        }

        //mssql分页
        private static string SelectPagingMSSql(ConnectionType connectionType, string tableName, string fieldList, string where, string order, int pageSize, int pageNo, int rowsCount, string keyColumnName) {

            // Single-key T-SQL paging using top: pages are cut by nesting top queries in opposite
            // orders, and wider field lists are fetched with 'key in(...)'.
            if (rowsCount == 0) {
                return "";
            }
            if (pageSize == 0) {
                pageSize = 10;
            }
            int pageCount = rowsCount / pageSize;
            if (rowsCount % pageSize > 0) {
                pageCount++;
            }
            if (pageNo > pageCount || pageNo <= 0) {
                pageNo = pageCount;
            }

            // The key is appended to the order as a tie-breaker; since this builder is only
            // reached with a single non-null key, a null order becomes the key itself.
            order = UnionOrder(order, keyColumnName);
            // 'id asc' with key 'id' passes through UnionOrder unchanged, since the key is already
            // ordered, and is reduced to 'id' here for the equality tests that follow.
            if (order == keyColumnName + " asc") {
                order = keyColumnName;
            }

            // One page: the full sorted result with no top.
            if (pageCount == 1) {
                StringBuilder strSql = new StringBuilder("select ");
                strSql.Append(fieldList);
                strSql.Append(" from ");
                strSql.Append(tableName);
                if (!string.IsNullOrEmpty(where)) {
                    strSql.Append(" where ");
                    strSql.Append(where);
                }
                strSql.Append(" order by ");
                strSql.Append(order);

                return strSql.ToString();
            }

            if (pageNo == 1) {
                int top = pageSize;
                // First page: a single 'top pageSize' query when the sort is exactly the key or
                // only the key is selected; otherwise the page's keys are chosen first and the
                // rows sorted again after the IN lookup.
                if (order == keyColumnName || order == keyColumnName + " desc" || fieldList == keyColumnName) {
                    StringBuilder strSql = new StringBuilder("select top ");
                    strSql.Append(top);
                    strSql.Append(" ");
                    strSql.Append(fieldList);
                    strSql.Append(" from ");
                    strSql.Append(tableName);
                    if (!string.IsNullOrEmpty(where)) {
                        strSql.Append(" where ");
                        strSql.Append(where);
                    }
                    strSql.Append(" order by ");
                    strSql.Append(order);
                    return strSql.ToString();
                } else {
                    StringBuilder strSql = new StringBuilder("select ");
                    strSql.Append(fieldList);
                    strSql.Append(" from ");
                    strSql.Append(tableName);
                    strSql.Append(" where ");
                    strSql.Append(keyColumnName);
                    strSql.Append(" in(select top ");
                    strSql.Append(top);
                    strSql.Append(" ");
                    strSql.Append(keyColumnName);
                    strSql.Append(" from ");
                    strSql.Append(tableName);
                    if (!string.IsNullOrEmpty(where)) {
                        strSql.Append(" where ");
                        strSql.Append(where);
                    }
                    strSql.Append(" order by ");
                    strSql.Append(order);
                    strSql.Append(") order by ");
                    strSql.Append(order);
                    return strSql.ToString();
                }
            } else if (pageNo == pageCount) {
                string orderChange = ChangeOrder(order);
                // Last page: top is the remainder, 25-10*2=5 for 25 rows at 10 per page, read with
                // the reversed order and sorted back outside.
                int top = rowsCount - (pageSize * (pageNo - 1));
                if (order == keyColumnName || order == keyColumnName + " desc") {
                    StringBuilder strSql = new StringBuilder("select * from (select top ");
                    strSql.Append(top);
                    strSql.Append(" ");
                    strSql.Append(fieldList);
                    // The key is added to the inner select when missing, by the same whole-item
                    // test as the MySql last page.
                    if (fieldList != "*" && fieldList != keyColumnName && !fieldList.StartsWith(keyColumnName + ",") && !Text.Contains(fieldList, "," + keyColumnName + ",") && !fieldList.EndsWith("," + keyColumnName)) {
                        strSql.Append(",");
                        strSql.Append(keyColumnName);
                    }
                    strSql.Append(" from ");
                    strSql.Append(tableName);
                    if (!string.IsNullOrEmpty(where)) {
                        strSql.Append(" where ");
                        strSql.Append(where);
                    }
                    strSql.Append(" order by ");
                    strSql.Append(orderChange);
                    strSql.Append(") order by ");
                    strSql.Append(order);
                    return strSql.ToString();
                } else {
                    // For other sorts the last page's keys come from a reversed top query, and the
                    // rows are fetched by key and sorted forward.
                    StringBuilder strSql = new StringBuilder("select ");
                    strSql.Append(fieldList);
                    strSql.Append(" from ");
                    strSql.Append(tableName);
                    strSql.Append(" where ");
                    strSql.Append(keyColumnName);
                    strSql.Append(" in(select top ");
                    strSql.Append(top);
                    strSql.Append(" ");
                    strSql.Append(keyColumnName);
                    strSql.Append(" from ");
                    strSql.Append(tableName);
                    if (!string.IsNullOrEmpty(where)) {
                        strSql.Append(" where ");
                        strSql.Append(where);
                    }
                    strSql.Append(" order by ");
                    strSql.Append(orderChange);
                    strSql.Append(") order by ");
                    strSql.Append(order);
                    return strSql.ToString();
                }
            } else {
                // Front half, where pageSize*pageNo*2 <= rowsCount: take the first pageSize*pageNo
                // rows in order, then the last pageSize of those by sorting the other way, then
                // sort the page back.
                if (pageSize * pageNo * 2 <= rowsCount) {
                    string orderChange = ChangeOrder(order);
                    // orderChange2 is the order with directions and spaces removed, used as the
                    // inner select list so every sort column reaches the outer levels: 'name
                    // desc,id desc' gives 'name,id'.
                    string orderChange2 = order.Replace(" desc", "").Replace(" asc", "").Replace(" ", "");
                    int top = pageSize * pageNo;
                    // Example, page 2 at 10 per page with order 'name,id': the inner top 20 is
                    // sorted by name,id, the middle top 10 by 'name desc,id desc' picks rows 11 to
                    // 20, and the outer level restores name,id. Selecting the key from temp works
                    // because UnionOrder put the key in the order.
                    if (fieldList == keyColumnName) {
                        StringBuilder strSql = new StringBuilder("select ");
                        strSql.Append(fieldList);
                        strSql.Append(" from (select top ");
                        strSql.Append(pageSize);
                        strSql.Append(" * from (select top ");
                        strSql.Append(top);
                        strSql.Append(" ");
                        strSql.Append(orderChange2);
                        strSql.Append(" from ");
                        strSql.Append(tableName);
                        if (!string.IsNullOrEmpty(where)) {
                            strSql.Append(" where ");
                            strSql.Append(where);
                        }
                        strSql.Append(" order by ");
                        strSql.Append(order);
                        strSql.Append(") temp order by ");
                        strSql.Append(orderChange);
                        strSql.Append(") temp order by ");
                        strSql.Append(order);
                        return strSql.ToString();
                    } else {
                        // Wider lists take the page's keys from the nested top queries and fetch
                        // the rows by key.
                        StringBuilder strSql = new StringBuilder("select ");
                        strSql.Append(fieldList);
                        strSql.Append(" from ");
                        strSql.Append(tableName);
                        strSql.Append(" where ");
                        strSql.Append(keyColumnName);
                        strSql.Append(" in(select top ");
                        strSql.Append(pageSize);
                        strSql.Append(" ");
                        strSql.Append(keyColumnName);
                        strSql.Append(" from (select top ");
                        strSql.Append(top);
                        strSql.Append(" ");
                        strSql.Append(orderChange2);
                        strSql.Append(" from ");
                        strSql.Append(tableName);
                        if (!string.IsNullOrEmpty(where)) {
                            strSql.Append(" where ");
                            strSql.Append(where);
                        }
                        strSql.Append(" order by ");
                        strSql.Append(order);
                        strSql.Append(") temp order by ");
                        strSql.Append(orderChange);
                        strSql.Append(") order by ");
                        strSql.Append(order);
                        return strSql.ToString();
                    }
                } else {

                    // Back half: top is the rows from this page's start to the end, read from the
                    // far end with the reversed order; the middle 'top pageSize' then sorts them
                    // forward and keeps the first pageSize.
                    string orderChange = ChangeOrder(order);
                    string orderChange2 = order.Replace(" desc", "").Replace(" asc", "").Replace(" ", "");
                    // Example: 100 rows, 10 per page, page 7: top is 40, the inner query returns
                    // rows 100 down to 61, and the middle 'top 10' in forward order keeps rows 61
                    // to 70.
                    int top = rowsCount - (pageSize * (pageNo - 1));
                    if (fieldList == keyColumnName) {
                        StringBuilder strSql = new StringBuilder("select ");
                        strSql.Append(fieldList);
                        strSql.Append(" from (select top ");
                        strSql.Append(pageSize);
                        strSql.Append(" * from (select top ");
                        strSql.Append(top);
                        strSql.Append(" ");
                        strSql.Append(orderChange2);
                        strSql.Append(" from ");
                        strSql.Append(tableName);
                        if (!string.IsNullOrEmpty(where)) {
                            strSql.Append(" where ");
                            strSql.Append(where);
                        }
                        strSql.Append(" order by ");
                        strSql.Append(orderChange);
                        strSql.Append(") temp order by ");
                        strSql.Append(order);
                        strSql.Append(") order by ");
                        strSql.Append("");
                        strSql.Append(order);
                        return strSql.ToString();
                    } else {
                        // Same back-half window, but only keys are taken and the rows fetched
                        // through 'key in(...)'.
                        StringBuilder strSql = new StringBuilder("select ");
                        strSql.Append(fieldList);
                        strSql.Append(" from ");
                        strSql.Append(tableName);
                        strSql.Append(" where ");
                        strSql.Append(keyColumnName);
                        strSql.Append(" in(select top ");
                        strSql.Append(pageSize);
                        strSql.Append(" ");
                        strSql.Append(keyColumnName);
                        strSql.Append(" from (select top ");
                        strSql.Append(top);
                        strSql.Append(" ");
                        strSql.Append(orderChange2);
                        strSql.Append(" from ");
                        strSql.Append(tableName);
                        if (!string.IsNullOrEmpty(where)) {
                            strSql.Append(" where ");
                            strSql.Append(where);
                        }
                        strSql.Append(" order by ");
                        strSql.Append(orderChange);
                        strSql.Append(") temp order by ");
                        strSql.Append(order);
                        strSql.Append(") order by ");
                        strSql.Append(order);
                        return strSql.ToString();
                    }
                }
            }
        }

        //mssql分页
        private static string SelectPagingMSSql2(ConnectionType connectionType, string tableName, string fieldList, string where, string order, int pageSize, int pageNo, int rowsCount, string keyColumnName) {

            // T-SQL paging with no key or a composite key: the same nested top shapes as
            // SelectPagingMSSql, but full rows are carried through each level and outer sorts use
            // TransformOrder names.
            if (rowsCount == 0) {
                return "";
            }
            if (pageSize == 0) {
                pageSize = 10;
            }
            int pageCount = rowsCount / pageSize;
            if (rowsCount % pageSize > 0) {
                pageCount++;
            }
            if (pageNo > pageCount || pageNo <= 0) {
                pageNo = pageCount;
            }

            // With a composite key each key part is appended as a tie-breaker when the order does
            // not already name it; with no key the order is unchanged.
            order = UnionOrder(order, keyColumnName);
            // One page: the complete sorted result.
            if (pageCount == 1) {
                StringBuilder strSql = new StringBuilder("select ");
                strSql.Append(fieldList);
                strSql.Append(" from ");
                strSql.Append(tableName);
                if (!string.IsNullOrEmpty(where)) {
                    strSql.Append(" where ");
                    strSql.Append(where);
                }
                strSql.Append(" order by ");
                strSql.Append(order);

                return strSql.ToString();
            }

            // First page: a single top query.
            if (pageNo == 1) {
                int top = pageSize;
                StringBuilder strSql = new StringBuilder("select ");
                strSql.Append("top ");
                strSql.Append(top);
                strSql.Append(" ");
                strSql.Append(fieldList);
                strSql.Append(" from ");
                strSql.Append(tableName);
                if (!string.IsNullOrEmpty(where)) {
                    strSql.Append(" where ");
                    strSql.Append(where);
                }
                strSql.Append(" order by ");
                strSql.Append(order);
                return strSql.ToString();
            } else if (pageNo == pageCount) {
                // The reversed order is taken from the original text before TransformOrder
                // rewrites it, because the inner query sorts table columns while the outer sort
                // reads temp's columns.
                string orderChange = ChangeOrder(order);
                order = TransformOrder(connectionType, order);
                int top = rowsCount - (pageSize * (pageNo - 1));
                StringBuilder strSql = new StringBuilder("select * from (select top ");
                strSql.Append(top);
                strSql.Append(" ");
                strSql.Append(fieldList);
                strSql.Append(" from ");
                strSql.Append(tableName);
                if (!string.IsNullOrEmpty(where)) {
                    strSql.Append(" where ");
                    strSql.Append(where);
                }
                strSql.Append(" order by ");
                strSql.Append(orderChange);
                strSql.Append(") temp order by ");
                strSql.Append(order);
                return strSql.ToString();

            } else {
                // Front half: the inner sort uses the original order; the middle and outer levels
                // read from temp, so they sort by the TransformOrder names, the middle one
                // reversed.
                if (pageSize * pageNo * 2 <= rowsCount) {
                    string orderChange = TransformOrder(connectionType, order);
                    string orderChange2 = ChangeOrder(orderChange);
                    int top = pageSize * pageNo;
                    StringBuilder strSql = new StringBuilder("select * from (select top ");
                    strSql.Append(pageSize);
                    strSql.Append(" * from (select top ");
                    strSql.Append(top);
                    strSql.Append(" ");
                    strSql.Append(fieldList);
                    strSql.Append(" from ");
                    strSql.Append(tableName);
                    if (!string.IsNullOrEmpty(where)) {
                        strSql.Append(" where ");
                        strSql.Append(where);
                    }
                    strSql.Append(" order by ");
                    strSql.Append(order);
                    strSql.Append(") temp order by ");
                    strSql.Append(orderChange2);
                    strSql.Append(") temp order by ");
                    strSql.Append(orderChange);
                    return strSql.ToString();
                } else {

                    // Back half: the inner query reads the tail with the reversed original order,
                    // and both outer levels sort forward by the rewritten names.
                    string orderChange = ChangeOrder(order);
                    order = TransformOrder(connectionType, order);
                    int top = rowsCount - (pageSize * (pageNo - 1));
                    StringBuilder strSql = new StringBuilder("select * from (select top ");
                    strSql.Append(pageSize);
                    strSql.Append(" * from (select top ");
                    strSql.Append(top);
                    strSql.Append(" ");
                    strSql.Append(fieldList);
                    strSql.Append(" from ");
                    strSql.Append(tableName);
                    if (!string.IsNullOrEmpty(where)) {
                        strSql.Append(" where ");
                        strSql.Append(where);
                    }
                    strSql.Append(" order by ");
                    strSql.Append(orderChange);
                    strSql.Append(") temp order by ");
                    strSql.Append(order);
                    strSql.Append(") temp order by ");
                    strSql.Append(order);

                    return strSql.ToString();
                }
            }
        }

        //mssql分页
        private static string SelectPagingMSSql(ConnectionType connectionType, string tableName, string fieldList, string where, string group, string having, string order, int pageSize, int pageNo, int rowsCount) {

            // Grouped T-SQL paging: the nested top shapes applied to a grouped query, with group
            // columns as tie-breakers.
            if (rowsCount == 0) {
                return "";
            }
            if (pageSize == 0) {
                pageSize = 10;
            }
            int pageCount = rowsCount / pageSize;
            if (rowsCount % pageSize > 0) {
                pageCount++;
            }
            if (pageNo > pageCount || pageNo <= 0) {
                pageNo = pageCount;
            }

            // A null order becomes the group list itself, and a given order gains missing group
            // columns: 'count(x) desc' with group 'x' becomes 'count(x) desc,x desc'.
            order = UnionOrder(order, group);
            if (pageCount == 1) {
                StringBuilder strSql = new StringBuilder("select ");
                strSql.Append(fieldList);
                strSql.Append(" from ");
                strSql.Append(tableName);
                if (!string.IsNullOrEmpty(where)) {
                    strSql.Append(" where ");
                    strSql.Append(where);
                }
                strSql.Append(" group by ");
                strSql.Append(group);
                if (!string.IsNullOrEmpty(having)) {
                    strSql.Append(" having ");
                    strSql.Append(having);
                }
                strSql.Append(" order by ");
                strSql.Append(order);

                return strSql.ToString();
            }

            // First page: 'top pageSize' with group by, having and the combined order.
            if (pageNo == 1) {
                int top = pageSize;
                StringBuilder strSql = new StringBuilder("select ");
                strSql.Append("top ");
                strSql.Append(top);
                strSql.Append(" ");
                strSql.Append(fieldList);
                strSql.Append(" from ");
                strSql.Append(tableName);
                if (!string.IsNullOrEmpty(where)) {
                    strSql.Append(" where ");
                    strSql.Append(where);
                }
                strSql.Append(" group by ");
                strSql.Append(group);
                if (!string.IsNullOrEmpty(having)) {
                    strSql.Append(" having ");
                    strSql.Append(having);
                }
                strSql.Append(" order by ");
                strSql.Append(order);

                return strSql.ToString();
            } else if (pageNo == pageCount) {
                // Last page: the remainder is read with the reversed order, then sorted forward by
                // the rewritten names, since the outer query sees only the grouped columns.
                string orderChange = ChangeOrder(order);
                order = TransformOrder(connectionType, order);
                int top = rowsCount - (pageSize * (pageNo - 1));

                StringBuilder strSql = new StringBuilder("select *");
                strSql.Append(" from (select top ");
                strSql.Append(top);
                strSql.Append(" ");
                strSql.Append(fieldList);
                strSql.Append(" from ");
                strSql.Append(tableName);
                if (!string.IsNullOrEmpty(where)) {
                    strSql.Append(" where ");
                    strSql.Append(where);
                }
                strSql.Append(" group by ");
                strSql.Append(group);
                if (!string.IsNullOrEmpty(having)) {
                    strSql.Append(" having ");
                    strSql.Append(having);
                }
                strSql.Append(" order by ");
                strSql.Append(orderChange);
                strSql.Append(") temp order by ");
                strSql.Append(order);

                return strSql.ToString();

            } else {
                // Front half: the same three-level window as the ungrouped builder, applied to the
                // grouped rows.
                if (pageSize * pageNo * 2 <= rowsCount) {
                    string orderChange = TransformOrder(connectionType, order);
                    string orderChange2 = ChangeOrder(orderChange);
                    int top = pageSize * pageNo;
                    StringBuilder strSql = new StringBuilder("select * from (select top ");
                    strSql.Append(pageSize);
                    strSql.Append(" * from (select top ");
                    strSql.Append(top);
                    strSql.Append(" ");
                    strSql.Append(fieldList);
                    strSql.Append(" from ");
                    strSql.Append(tableName);
                    if (!string.IsNullOrEmpty(where)) {
                        strSql.Append(" where ");
                        strSql.Append(where);
                    }
                    strSql.Append(" group by ");
                    strSql.Append(group);
                    if (!string.IsNullOrEmpty(having)) {
                        strSql.Append(" having ");
                        strSql.Append(having);
                    }
                    strSql.Append(" order by ");
                    strSql.Append(order);
                    strSql.Append(") temp order by ");
                    strSql.Append(orderChange2);
                    strSql.Append(") temp order by ");
                    strSql.Append(orderChange);

                    return strSql.ToString();
                } else {

                    // Back half: the tail is read in reverse and the first pageSize of it kept in
                    // forward order.
                    string orderChange = ChangeOrder(order);
                    order = TransformOrder(connectionType, order);
                    int top = rowsCount - (pageSize * (pageNo - 1));
                    StringBuilder strSql = new StringBuilder("select * from (select top ");
                    strSql.Append(pageSize);
                    strSql.Append(" * from (select top ");
                    strSql.Append(top);
                    strSql.Append(" ");
                    strSql.Append(fieldList);
                    strSql.Append(" from ");
                    strSql.Append(tableName);
                    if (!string.IsNullOrEmpty(where)) {
                        strSql.Append(" where ");
                        strSql.Append(where);
                    }
                    strSql.Append(" group by ");
                    strSql.Append(group);
                    if (!string.IsNullOrEmpty(having)) {
                        strSql.Append(" having ");
                        strSql.Append(having);
                    }
                    strSql.Append(" order by ");
                    strSql.Append(orderChange);
                    strSql.Append(") temp order by ");
                    strSql.Append(order);
                    strSql.Append(") temp order by ");
                    strSql.Append(order);

                    return strSql.ToString();
                }
            }
        }

        //mssql去重分页
        private static string SelectPagingMSSqlDistinct(ConnectionType connectionType, string tableName, string fieldList, string where, string order, int pageSize, int pageNo, int rowsCount) {

            // Distinct T-SQL paging: the nested top shapes with 'distinct top' in the innermost
            // query.
            if (rowsCount == 0) {
                return "";
            }
            if (pageSize == 0) {
                pageSize = 10;
            }
            int pageCount = rowsCount / pageSize;
            if (rowsCount % pageSize > 0) {
                pageCount++;
            }
            if (pageNo > pageCount || pageNo <= 0) {
                pageNo = pageCount;
            }

            // The selected fields, stripped of aliases, become tie-breakers, or the whole order
            // when none was given: a null order with fields 'name as n,id' gives 'name,id'.
            order = UnionOrder(order, fieldList);

            if (pageCount == 1) {
                StringBuilder strSql = new StringBuilder("select distinct ");
                strSql.Append(fieldList);
                strSql.Append(" from ");
                strSql.Append(tableName);
                if (!string.IsNullOrEmpty(where)) {
                    strSql.Append(" where ");
                    strSql.Append(where);
                }
                strSql.Append(" order by ");
                strSql.Append(order);
                return strSql.ToString();
            }

            // First page: 'select distinct top pageSize' with the combined order.
            if (pageNo == 1) {
                int top = pageSize;
                StringBuilder strSql = new StringBuilder("select distinct top ");
                strSql.Append(top);
                strSql.Append(" ");
                strSql.Append(fieldList);
                strSql.Append(" from ");
                strSql.Append(tableName);
                if (!string.IsNullOrEmpty(where)) {
                    strSql.Append(" where ");
                    strSql.Append(where);
                }
                strSql.Append(" order by ");
                strSql.Append(order);
                return strSql.ToString();
            } else if (pageNo == pageCount) {
                // Last page: a reversed distinct top of the remainder, sorted again by the
                // rewritten names.
                string orderChange = ChangeOrder(order);
                order = TransformOrder(connectionType, order);
                int top = rowsCount - (pageSize * (pageNo - 1));
                StringBuilder strSql = new StringBuilder("select * from (select distinct top ");
                strSql.Append(top);
                strSql.Append(" ");
                strSql.Append(fieldList);
                strSql.Append(" from ");
                strSql.Append(tableName);
                if (!string.IsNullOrEmpty(where)) {
                    strSql.Append(" where ");
                    strSql.Append(where);
                }
                strSql.Append(" order by ");
                strSql.Append(orderChange);
                strSql.Append(") temp order by ");
                strSql.Append(order);
                return strSql.ToString();

            } else {
                // Front half: distinct top pageSize*pageNo inside, reversed top pageSize in the
                // middle, forward order outside.
                if (pageSize * pageNo * 2 <= rowsCount) {
                    string orderChange = TransformOrder(connectionType, order);
                    string orderChange2 = ChangeOrder(orderChange);
                    int top = pageSize * pageNo;
                    StringBuilder strSql = new StringBuilder("select * from (select top ");
                    strSql.Append(pageSize);
                    strSql.Append(" * from (select distinct top ");
                    strSql.Append(top);
                    strSql.Append(" ");
                    strSql.Append(fieldList);
                    strSql.Append(" from ");
                    strSql.Append(tableName);
                    if (!string.IsNullOrEmpty(where)) {
                        strSql.Append(" where ");
                        strSql.Append(where);
                    }
                    strSql.Append(" order by ");
                    strSql.Append(order);
                    strSql.Append(") temp order by ");
                    strSql.Append(orderChange2);
                    strSql.Append(") temp order by ");
                    strSql.Append(orderChange);
                    return strSql.ToString();
                } else {

                    // Back half: the distinct tail in reverse order, the first pageSize kept in
                    // forward order, then sorted again.
                    string orderChange = ChangeOrder(order);
                    order = TransformOrder(connectionType, order);
                    int top = rowsCount - (pageSize * (pageNo - 1));
                    StringBuilder strSql = new StringBuilder("select * from (select top ");
                    strSql.Append(pageSize);
                    strSql.Append(" * from (select distinct top ");
                    strSql.Append(top);
                    strSql.Append(" ");
                    strSql.Append(fieldList);
                    strSql.Append(" from ");
                    strSql.Append(tableName);
                    if (!string.IsNullOrEmpty(where)) {
                        strSql.Append(" where ");
                        strSql.Append(where);
                    }
                    strSql.Append(" order by ");
                    strSql.Append(orderChange);
                    strSql.Append(") temp order by ");
                    strSql.Append(order);
                    strSql.Append(") temp order by ");
                    strSql.Append(order);

                    return strSql.ToString();
                }
            }
        }

        //mssql去重分页
        private static string SelectPagingMSSqlDistinct(ConnectionType connectionType, string tableName, string fieldList, string where, string group, string having, string order, int pageSize, int pageNo, int rowsCount) {

            // Grouped distinct T-SQL paging: the distinct builder's shapes with group by and
            // having inside the innermost query.
            if (rowsCount == 0) {
                return "";
            }
            if (pageSize == 0) {
                pageSize = 10;
            }
            int pageCount = rowsCount / pageSize;
            if (rowsCount % pageSize > 0) {
                pageCount++;
            }
            if (pageNo > pageCount || pageNo <= 0) {
                pageNo = pageCount;
            }

            // Tie-breakers come from the field list, which the grouped entry point has already
            // given a count column when its rules called for one.
            order = UnionOrder(order, fieldList);

            if (pageCount == 1) {
                StringBuilder strSql = new StringBuilder("select distinct ");
                strSql.Append(fieldList);
                strSql.Append(" from ");
                strSql.Append(tableName);
                if (!string.IsNullOrEmpty(where)) {
                    strSql.Append(" where ");
                    strSql.Append(where);
                }
                strSql.Append(" group by ");
                strSql.Append(group);
                if (!string.IsNullOrEmpty(having)) {
                    strSql.Append(" having ");
                    strSql.Append(having);
                }
                strSql.Append(" order by ");
                strSql.Append(order);
                return strSql.ToString();
            }

            // First page: distinct top pageSize over the grouped rows.
            if (pageNo == 1) {
                int top = pageSize;
                StringBuilder strSql = new StringBuilder("select distinct top ");
                strSql.Append(top);
                strSql.Append(" ");
                strSql.Append(fieldList);
                strSql.Append(" from ");
                strSql.Append(tableName);
                if (!string.IsNullOrEmpty(where)) {
                    strSql.Append(" where ");
                    strSql.Append(where);
                }
                strSql.Append(" group by ");
                strSql.Append(group);
                if (!string.IsNullOrEmpty(having)) {
                    strSql.Append(" having ");
                    strSql.Append(having);
                }
                strSql.Append(" order by ");
                strSql.Append(order);
                return strSql.ToString();
            } else if (pageNo == pageCount) {
                // Last page: the remainder is read with the reversed order, then sorted by the
                // rewritten names.
                string orderChange = ChangeOrder(order);
                order = TransformOrder(connectionType, order);
                int top = rowsCount - (pageSize * (pageNo - 1));
                StringBuilder strSql = new StringBuilder("select * from (select distinct top ");
                strSql.Append(top);
                strSql.Append(" ");
                strSql.Append(fieldList);
                strSql.Append(" from ");
                strSql.Append(tableName);
                if (!string.IsNullOrEmpty(where)) {
                    strSql.Append(" where ");
                    strSql.Append(where);
                }
                strSql.Append(" group by ");
                strSql.Append(group);
                if (!string.IsNullOrEmpty(having)) {
                    strSql.Append(" having ");
                    strSql.Append(having);
                }
                strSql.Append(" order by ");
                strSql.Append(orderChange);
                strSql.Append(") temp order by ");
                strSql.Append(order);
                return strSql.ToString();

            } else {
                // Front half: the three-level top window over the distinct grouped rows.
                if (pageSize * pageNo * 2 <= rowsCount) {
                    string orderChange = TransformOrder(connectionType, order);
                    string orderChange2 = ChangeOrder(orderChange);
                    int top = pageSize * pageNo;
                    StringBuilder strSql = new StringBuilder("select * from (select top ");
                    strSql.Append(pageSize);
                    strSql.Append(" * from (select distinct top ");
                    strSql.Append(top);
                    strSql.Append(" ");
                    strSql.Append(fieldList);
                    strSql.Append(" from ");
                    strSql.Append(tableName);
                    if (!string.IsNullOrEmpty(where)) {
                        strSql.Append(" where ");
                        strSql.Append(where);
                    }
                    strSql.Append(" group by ");
                    strSql.Append(group);
                    if (!string.IsNullOrEmpty(having)) {
                        strSql.Append(" having ");
                        strSql.Append(having);
                    }
                    strSql.Append(" order by ");
                    strSql.Append(order);
                    strSql.Append(") temp order by ");
                    strSql.Append(orderChange2);
                    strSql.Append(") temp order by ");
                    strSql.Append(orderChange);

                    return strSql.ToString();
                } else {

                    // Back half: the tail in reverse, the first pageSize forward, then a final
                    // forward sort.
                    string orderChange = ChangeOrder(order);
                    order = TransformOrder(connectionType, order);
                    int top = rowsCount - (pageSize * (pageNo - 1));
                    StringBuilder strSql = new StringBuilder("select * from (select top ");
                    strSql.Append(pageSize);
                    strSql.Append(" * from (select distinct top ");
                    strSql.Append(top);
                    strSql.Append(" ");
                    strSql.Append(fieldList);
                    strSql.Append(" from ");
                    strSql.Append(tableName);
                    if (!string.IsNullOrEmpty(where)) {
                        strSql.Append(" where ");
                        strSql.Append(where);
                    }
                    strSql.Append(" group by ");
                    strSql.Append(group);
                    if (!string.IsNullOrEmpty(having)) {
                        strSql.Append(" having ");
                        strSql.Append(having);
                    }
                    strSql.Append(" order by ");
                    strSql.Append(orderChange);
                    strSql.Append(") temp order by ");
                    strSql.Append(order);
                    strSql.Append(") temp order by ");
                    strSql.Append(order);

                    return strSql.ToString();
                }
            }
        }
    }
}
