/*
 * Turns a textual filter condition, such as Price>5 and Name like x, into C# source text that
 * builds the SQL WHERE clause at run time. BuildCondition splits the input into single comparisons
 * with a regular expression and looks up each compared column's type through the owner. It then
 * hands the operator part to one of five type-specific builders, and each builder calls a matching
 * value builder that decides which pieces stay literal SQL text and which become FieldValue calls.
 * Every builder reports through an isConst flag whether its fragment ends inside an open C# string
 * literal. BuildCondition uses that flag to insert the quotes and " + " joins between fragments,
 * writing into the owner's ConditionBuffer, which each call clears first.
 */
namespace LordaTor.EQMLCompiler
{
 using System;
 using System.Text;
 using System.Text.RegularExpressions;
 using System.CodeDom.Compiler;
 using Microsoft.CSharp;
 using LordaTor.IOUtility;
 /// <summary>
 /// All members are static and the class keeps no state of its own; compiler services, column types
 /// and the shared buffer come in through the owner parameter. The emitted text refers to a
 /// variable named connection with a Type member, so it only compiles where such a variable is in
 /// scope.
 /// </summary>
 class ConditionBuilder
 {
  /// <summary>
  /// Produces C# source text for a string expression that builds a SQL WHERE clause. Constant SQL
  /// text is written inside C# string literals, and values that are only known at run time are
  /// spliced in with " + ... + ". The result is always the owner's shared builder ConditionBuffer, so the
  /// caller must use it before the next call clears it.
  /// </summary>
  public static StringBuilder BuildCondition(CodeCompiler owner,string input,InCompileElement parent)
  {
   // The buffer is shared through the owner, so clearing it here empties whatever builder the
   // previous call returned; a caller still holding that result sees it emptied.
   if(owner.ConditionBuffer.Length>0)
   {
    owner.ConditionBuffer.Remove(0,owner.ConditionBuffer.Length);
   }
   StringBuilder list = owner.ConditionBuffer;
   // Null or empty input returns the cleared, empty buffer, which reads as no condition at all.
   if(input==null || input=="")
   {
    return list;
   }
   // When the whole condition is code, it is handed to ToExpression with the grandparent element instead of
   // being parsed into column comparisons.
   if(IsCodeExpression(input))
   {
    // On this path the builder returned is the one ToExpression gives back, and nothing is written
    // into ConditionBuffer.
    return owner.ToExpression(input, parent.Parent);
   }
   // The connection attribute defaults to owner.ConnectionNames[0] when it is absent, and the name is
   // lowercased before lookup. The from attribute is passed along with it.
   string connectionName = owner.ConnectionNames[0];
   parent.GetAttribute(ref connectionName, "connection");
   connectionName = connectionName.ToLower();
   // Every GetColumn call below uses this one table name, so all comparisons in the condition are
   // resolved against the same table.
   string tableName = parent.GetAttribute("from");
   Regex reg = null;
   MatchCollection mc;
   int count;
   // Each match is one comparison: a letter-led name that may hold word characters and parentheses
   // (so max(Price) is one name), an operator, then the shortest text up to a following " and ", "
   // or " or the end. The between-with-and alternative is tried before plain between, so the and
   // inside "Qty between 1 and 5" is consumed instead of ending the match. Text outside all
   // matches, such as " and " or an opening parenthesis, is glue copied through as SQL.
   string pattern = @"[A-Za-z]+?(\w|\(|\))*?"
    + @"("
    + @"(\s+?is\s+?)|(\s+?between\s+?.*?\s+?and\s+?)|(\s*?=)|(\s*?<>)|(\s*?>)|(\s*?>=)|(\s*?<)|(\s*?<=)|(\s+?like\s+?)|(\s+?between\s+?)|(\s+?in\(.*?)|(\s+?not\s+?in\(.*?)"
    + @").*?"
    + @"(?=((\s+?and\s+?)|(\s+?or\s+?)|$))";
   // IgnoreCase lets IS, BETWEEN, LIKE and IN split the input, but the type builders compare the
   // prefixes in(, not in(, between and like case-sensitively; only is null and is not null are
   // lowercased there first.
   reg = new Regex(pattern, RegexOptions.Singleline|RegexOptions.IgnoreCase);
   mc=reg.Matches(input);
   count = mc.Count;
   // With no match nothing is appended, so input that holds no recognizable comparison returns an
   // empty buffer.
   if (count>0)
   {
    // Text before the first comparison, such as "(" in "(Price=5 or Qty>2)", is written after an
    // opening quote, so a C# literal is already open when the first fragment is appended.
    if(mc[0].Index>0)
    {
     list.Append("\""+input.Substring(0 ,mc[0].Index));
    }
    // Each pass emits one comparison and then the glue up to the next match; between passes a C#
    // literal is always left open.
    for(int i=0;i<count;i++)
    {
     string fieldName = null,condition = null;
     bool isLeftOver=false;
     // The greedy name regex takes the leading name together with any parentheses, so
     // "max(Price)>=3" yields fieldName max(Price).
     reg= new Regex(@"^[A-Za-z]+?(\w|\(|\))*" ,RegexOptions.Singleline);
     MatchCollection mc2=reg.Matches(mc[i].Value);
     fieldName = mc2[0].Value;
     fieldName = fieldName.Trim();
     // condition is all text after the name, e.g. ">2)" for the match "Qty>2)", before trailing
     // parentheses are split off.
     condition = mc[i].Value.Substring(fieldName.Length);
     condition = condition.Trim();
     string other=null;
     // SplitTrailing moves closing parentheses that belong to an enclosing group into other, so
     // the type builders see only their own operator and value; other is re-attached after the
     // fragment below.
     SplitTrailing(ref condition ,ref other);

     string conditionStr = "";
     DBUtility.Column column = null;
     // Aggregate names choose a builder from the aggregated column's type: min and max keep the
     // column's own type, while avg, sum and count map to numeric builders as the branches below
     // show.
     if(fieldName.StartsWith("min(")||fieldName.StartsWith("max("))
     {
      // The looked-up name is the text after the last "(" with every ")" removed, so max(Price)
      // looks up Price, while the full aggregate text stays the fieldName written into the SQL.
      column = owner.GetColumn(input, connectionName, tableName, fieldName.Substring(fieldName.LastIndexOf("(")+1).Replace(")","") );
      DBUtility.ColumnType type = column.Type;
      if( type == DBUtility.ColumnType.CBool) 
      {
       conditionStr =BuildBoolCondition(owner, fieldName, condition , parent.Parent,out isLeftOver);
      }
      else if( type == DBUtility.ColumnType.CDateTime) 
      {
       conditionStr =BuildDateTimeCondition(owner, fieldName, condition , parent.Parent,out isLeftOver);
      }
      else if( type == DBUtility.ColumnType.CInt) 
      {
       conditionStr =BuildIntCondition(owner, fieldName, condition , parent.Parent,out isLeftOver);
      }
      else if( type == DBUtility.ColumnType.CDouble) 
      {
       conditionStr =BuildDoubleCondition(owner, fieldName, condition , parent.Parent,out isLeftOver);
      }
      else
      {
       conditionStr =BuildStringCondition(owner, fieldName, condition , parent.Parent,out isLeftOver);
      }
     }
     else
      if(fieldName.StartsWith("avg("))
     {
      column = owner.GetColumn(input, connectionName, tableName, fieldName.Substring(fieldName.LastIndexOf("(")+1).Replace(")","") );
      DBUtility.ColumnType type = column.Type;
      if( type == DBUtility.ColumnType.CBool) 
      {
       conditionStr =BuildIntCondition(owner, fieldName, condition , parent.Parent,out isLeftOver);
      }
      else if( type == DBUtility.ColumnType.CDateTime) 
      {
       conditionStr =BuildDoubleCondition(owner, fieldName, condition , parent.Parent,out isLeftOver);
      }
      else if( type == DBUtility.ColumnType.CInt) 
      {
       conditionStr =BuildDoubleCondition(owner, fieldName, condition , parent.Parent,out isLeftOver);
      }
      else if( type == DBUtility.ColumnType.CDouble) 
      {
       conditionStr =BuildDoubleCondition(owner, fieldName, condition , parent.Parent,out isLeftOver);
      }
      else
      {
       conditionStr =BuildStringCondition(owner, fieldName, condition , parent.Parent,out isLeftOver);
      }
     }
     else
      if(fieldName.StartsWith("sum("))
     {
      column = owner.GetColumn(input, connectionName, tableName, fieldName.Substring(fieldName.LastIndexOf("(")+1).Replace(")","") );
      DBUtility.ColumnType type = column.Type;
      if( type == DBUtility.ColumnType.CBool) 
      {
       conditionStr =BuildIntCondition(owner, fieldName, condition , parent.Parent,out isLeftOver);
      }
      else if( type == DBUtility.ColumnType.CDateTime) 
      {
       conditionStr =BuildDoubleCondition(owner, fieldName, condition , parent.Parent,out isLeftOver);
      }
      else if( type == DBUtility.ColumnType.CInt) 
      {
       conditionStr =BuildIntCondition(owner, fieldName, condition , parent.Parent,out isLeftOver);
      }
      else if( type == DBUtility.ColumnType.CDouble) 
      {
       conditionStr =BuildDoubleCondition(owner, fieldName, condition , parent.Parent,out isLeftOver);
      }
      else
      {
       conditionStr =BuildStringCondition(owner, fieldName, condition , parent.Parent,out isLeftOver);
      }
     }
     else
      if(fieldName.StartsWith("count("))
     {
      column = owner.GetColumn(input, connectionName, tableName, fieldName.Substring(fieldName.LastIndexOf("(")+1).Replace(")","") );
      DBUtility.ColumnType type = column.Type;
      if( type == DBUtility.ColumnType.CBool) 
      {
       conditionStr =BuildIntCondition(owner, fieldName, condition , parent.Parent,out isLeftOver);
      }
      else if( type == DBUtility.ColumnType.CDateTime) 
      {
       conditionStr =BuildIntCondition(owner, fieldName, condition , parent.Parent,out isLeftOver);
      }
      else if( type == DBUtility.ColumnType.CInt) 
      {
       conditionStr =BuildIntCondition(owner, fieldName, condition , parent.Parent,out isLeftOver);
      }
      else if( type == DBUtility.ColumnType.CDouble) 
      {
       conditionStr =BuildIntCondition(owner, fieldName, condition , parent.Parent,out isLeftOver);
      }
      else
      {
       conditionStr =BuildIntCondition(owner, fieldName, condition , parent.Parent,out isLeftOver);
      }
     }
     else
     {
      // A plain name is looked up exactly as written and its own type picks the builder.
      column = owner.GetColumn(input , connectionName, tableName, fieldName);
      DBUtility.ColumnType type = column.Type;
      if( type == DBUtility.ColumnType.CBool) 
      {
       conditionStr =BuildBoolCondition(owner, fieldName, condition , parent.Parent,out isLeftOver);
      }
      else if( type == DBUtility.ColumnType.CDateTime) 
      {
       conditionStr =BuildDateTimeCondition(owner, fieldName, condition , parent.Parent,out isLeftOver);
      }
      else if( type == DBUtility.ColumnType.CInt) 
      {
       conditionStr =BuildIntCondition(owner, fieldName, condition , parent.Parent,out isLeftOver);
      }
      else if( type == DBUtility.ColumnType.CDouble) 
      {
       conditionStr =BuildDoubleCondition(owner, fieldName, condition , parent.Parent,out isLeftOver);
      }
      else
      {
       conditionStr =BuildStringCondition(owner, fieldName, condition , parent.Parent,out isLeftOver);
      }
     }
     // A fragment beginning with the FormatKeyName call starts in C# code rather than literal
     // text, so the open literal is closed with a quote and " + " first. The only case with
     // nothing to close is the first fragment when no prefix text was written, since no literal
     // has been opened yet.
     if (conditionStr.StartsWith("LordaTor.DBUtility.SqlString.FormatKeyName(connection.Type,"))
     {
      if(i==0)
      {
       if(mc[0].Index>0)
       {
        list.Append("\" + ");
       }
      }
      else
      {
       list.Append("\" + ");
      }
     }
     else
      if( i==0 && mc[0].Index==0)
     {
      list.Append("\"");
     }
     // Trailing parentheses go straight into the literal if the fragment ended in one; otherwise a
     // new literal is opened for them, and isLeftOver is set because the text now ends inside a
     // literal.
     if(other!=null)
     {
      if(isLeftOver)
      {
       conditionStr = conditionStr + other;
      }
      else
      {
       isLeftOver=true;
       conditionStr = conditionStr + " + \"" + other;
      }
     }
     // isLeftOver (the builders' isConst) is true when conditionStr ends inside an open C# string
     // literal. For Price=5 the output is `Price=5`. When it is false, the fragment ends with a
     // closed call, as in `Price=" + LordaTor.DBUtility.FieldValue.Int(connection.Type, x)`. Every
     // append below depends on knowing which of the two states the text is in.
     list.Append(conditionStr);
     // With the literal open, the glue to the next match, or for the last match the remaining
     // tail, is copied as-is, and the final quote closes the expression. Worked example: "(Price=5
     // or Qty>2)" with int columns gives prefix "(", fragment Price=5, glue " or ", fragment Qty>2
     // plus the split-off ")", and the buffer holds the single C# literal "(Price=5 or Qty>2)".
     if(isLeftOver)
     {
      if(i==count-1)
      {
       if(input.Length > mc[i].Index + mc[i].Value.Length)
       {
        list.Append(input.Substring(mc[i].Index + mc[i].Value.Length));
       }
       list.Append("\"");
      }
      else
      {
       list.Append(input.Substring(mc[i].Index+mc[i].Value.Length,mc[i+1].Index-(mc[i].Index + mc[i].Value.Length)));
      }
     }
     else
     {
      // With the literal closed, glue must be joined as + " followed by text; for the last match a
      // tail is wrapped in quotes, and without a tail the expression simply ends on the call.
      if(i==count-1)
      {
       if(input.Length > mc[i].Index + mc[i].Value.Length)
       {
        list.Append(" + \""+input.Substring(mc[i].Index + mc[i].Value.Length) + "\"");
       }
      }
      else
      {
       list.Append(" + \""+input.Substring(mc[i].Index+mc[i].Value.Length,mc[i+1].Index-(mc[i].Index + mc[i].Value.Length)));
      }
     }
    }
   }
   return list;
  }
  /// <summary>
  /// Decides whether a value is C# code to be evaluated as a whole rather than parsed into
  /// comparisons; a leading single quote counts as code.
  /// </summary>
  private static bool IsCodeExpression(string input)
  {
   if (input.StartsWith("'")) 
   {
    return true;
   }
   // Anchored at the start, this regex matches at most once, so a count of one means the input
   // begins with a dotted name such as Session.UserId; because \w includes digits, 1.5 also
   // qualifies, while Price=5 does not.
   Regex reg = new Regex(@"^\w+?(\.\w+?)+?",RegexOptions.Singleline);
   MatchCollection mc=reg.Matches(input);
   if(mc.Count==1)
   {
    return true;
   }
   reg = new Regex(@"^\w+?(\.\w+?)+?\(.*?\)",RegexOptions.Singleline);
   mc=reg.Matches(input);
   if(mc.Count>0)
   {
    return true;
   }
   return false;
  }
  /// <summary>
  /// Handles is null, is not null, =true, =false, and = or &lt;&gt; followed by a value; any other
  /// operator yields an empty fragment with isConst false.
  /// </summary>
  private static string BuildBoolCondition(CodeCompiler owner,string fieldName,string input,InCompileElement parent,out bool isConst)
  {
   isConst = false;
   if(input==null ||input=="")
   {
    return "";
   }
   // For a key name the field becomes a FormatKeyName call followed by + ", which closes the code
   // and reopens a literal, so the fragment starts in code; BuildCondition spots this by the
   // call's text at the start. The other builders repeat the same rewrite.
   if ( CodeCompiler.IsKeyName(fieldName))
   {
    fieldName="LordaTor.DBUtility.SqlString.FormatKeyName(connection.Type, \"" + fieldName+ "\") + \"";
   }
   StringBuilder str =new StringBuilder();
   // Lowercasing lets IS NULL and =True match these branches as well.
   if(input.ToLower()=="is null")
   {
    str.Append(fieldName + " is null");
    isConst = true;
   }
   else if(input.ToLower()=="is not null")
   {
    str.Append(fieldName + " is not null");
    isConst = true;
   }
   else if(input.ToLower()=="=true")
   {
    // true and false are written through FieldValue.Bool so the connection type decides how a
    // boolean is spelled; the fragment ends on that call, so isConst stays false.
    str.Append(fieldName  + "=\" + LordaTor.DBUtility.FieldValue.Bool(connection.Type, true)");
   }
   else if(input.ToLower()=="=false")
   {
    str.Append(fieldName  + "=\" + LordaTor.DBUtility.FieldValue.Bool(connection.Type, false)");
   }
   else if(input.StartsWith("="))
   {
    string val=input.Remove(0,1);
    str.Append(fieldName + "=");
    // BoolValue sets isConst through the ref parameter according to how the value text ends.
    str.Append(BoolValue(owner, parent, val,ref isConst) );
   }
   else if(input.StartsWith("<>"))
   {
    string val=input.Remove(0,2);
    str.Append(fieldName + "<>");
    str.Append(BoolValue(owner, parent, val,ref isConst) );
   }
   else
   {
    return "";
   }
   return str.ToString();
  }
  /// <summary>
  /// Supports null tests, six comparison operators, in, not in and between. An operator with
  /// nothing after it, such as "&gt;=" alone, becomes 1=1, plain literal text that matches every
  /// row.
  /// </summary>
  private static string BuildDateTimeCondition(CodeCompiler owner,string fieldName,string input,InCompileElement parent,out bool isConst)
  {
   isConst = false;
   if(input==null ||input=="")
   {
    return "";
   }
   if ( CodeCompiler.IsKeyName(fieldName))
   {
    fieldName="LordaTor.DBUtility.SqlString.FormatKeyName(connection.Type, \"" + fieldName+ "\") + \"";
   }
   StringBuilder str =new StringBuilder();
   if(input.ToLower()=="is null")
   {
    str.Append(fieldName + " is null");
    isConst = true;
   }
   else if(input.ToLower()=="is not null")
   {
    str.Append(fieldName + " is not null");
    isConst = true;
   }
   else if(input.StartsWith("<>"))
   {
    string val=input.Remove(0,2);
    if(val=="")
    {
     isConst = true;
     str.Append("1=1");
    }
    else
    {
     str.Append(fieldName + "<>");
     str.Append(DateTimeValue(owner, parent, val,ref isConst) );
    }
   }
   else if(input.StartsWith(">="))
   {
    string val=input.Remove(0,2);
    if(val=="")
    {
     isConst = true;
     str.Append("1=1");
    }
    else
    {
     str.Append(fieldName+">=");
     str.Append(DateTimeValue(owner, parent, val,ref isConst) );
    }
   }
   else if(input.StartsWith("<="))
   {
    string val=input.Remove(0,2);
    if(val=="")
    {
     isConst = true;
     str.Append("1=1");
    }
    else
    {
     str.Append(fieldName + "<=");
     str.Append(DateTimeValue(owner, parent, val,ref isConst) );
    }
   }
   else if(input.StartsWith(">"))
   {
    string val=input.Remove(0,1);
    if(val=="")
    {
     isConst = true;
     str.Append("1=1");
    }
    else
    {
     str.Append(fieldName+">");
     str.Append(DateTimeValue(owner, parent, val,ref isConst) );
    }
   }
   else if(input.StartsWith("<"))
   {
    string val=input.Remove(0,1);
    if(val=="")
    {
     isConst = true;
     str.Append("1=1");
    }
    else
    {
     str.Append(fieldName + "<");
     str.Append(DateTimeValue(owner, parent, val,ref isConst) );
    }
   }
   else if(input.StartsWith("="))
   {
    string val=input.Remove(0,1);
    if(val=="")
    {
     isConst = true;
     str.Append("1=1");
    }
    else
    {
     str.Append(fieldName + "=");
     str.Append(DateTimeValue(owner, parent, val,ref isConst) );
    }
   }
   else if(input.StartsWith("in("))
   {
    // val drops the leading in( and the final character, taken as the list's closing parenthesis;
    // extra ones were already moved out by SplitTrailing, so in(a,b) gives "a,b".
    string val=input.Remove(input.Length-1,1).Remove(0,3);
    // A code value such as Form.Ids is evaluated at run time and passed through FieldValue.Null,
    // and the closing ")" reopens a literal, so the fragment ends inside one.
    if(IsCodeExpression(val))
    {
     str.Append(fieldName + " in(\" + LordaTor.DBUtility.FieldValue.Null(");
     str.Append(owner.ToExpression(val,parent));
     str.Append(")");
     str.Append(" + \")");
     isConst=true;
     return str.ToString();
    }
    if(val=="")
    {
     isConst = true;
     str.Append("1=1");
    }
    else
    {
     // Trim(',') drops stray leading and trailing commas and RemoveEmptyEntries skips empty items,
     // so in(,a,,b,) lists just a and b.
     val=val.Trim(',');
     if(val.Contains(","))
     {
      string[] vals= val.Split(new string[]{","},StringSplitOptions.RemoveEmptyEntries);
      str.Append(fieldName + " in(");
      for (int i = 0; i < vals.Length; i++)
      {
       if(i==0)
       {
        str.Append(DateTimeValue(owner, parent, vals[i],ref isConst) );
       }
       else
        if(isConst)
       {
        // A later item's comma goes into the open literal when the previous item ended as text;
        // after an item that ended in a call it is written as + ", to reopen a literal.
        str.Append("," + DateTimeValue(owner, parent, vals[i],ref isConst) );
       }
       else
       {
        str.Append(" + \"," + DateTimeValue(owner, parent, vals[i],ref isConst) );
       } 
      }
      // The closing parenthesis follows the same rule, and either way the list then ends inside a
      // literal, which is why isConst becomes true afterwards.
      if(isConst)
      {
       str.Append(")");
      }
      else
      {
       str.Append(" + \")");
      }
      isConst = true;
     }
     else
     {
      // A single non-code item that is not split by commas is expanded into a list at run time
      // through ToStringExpression and FieldValue.DateTimes.
      str.Append(fieldName + " in(\" + LordaTor.DBUtility.FieldValue.DateTimes(connection.Type, ");
      str.Append(owner.ToStringExpression(val,parent));
      str.Append(")");
      str.Append(" + \")");
      isConst=true;
     }
    }
   }
   else if(input.StartsWith("not in("))
   {
    string val=input.Remove(input.Length-1,1).Remove(0,7);
    if(IsCodeExpression(val))
    {
     str.Append(fieldName + " not in(\" + LordaTor.DBUtility.FieldValue.Null(");
     str.Append(owner.ToExpression(val,parent));
     str.Append(")");
     str.Append(" + \")");
     isConst=true;
     return str.ToString();
    }
    if(val=="")
    {
     isConst = true;
     str.Append("1=1");
    }
    else
    {
     val=val.Trim(',');
     if(val.Contains(","))
     {
      string[] vals= val.Split(new string[]{","},StringSplitOptions.RemoveEmptyEntries);
      str.Append(fieldName + " not in(");
      for (int i = 0; i < vals.Length; i++)
      {
       if(i==0)
       {
        str.Append(DateTimeValue(owner, parent, vals[i],ref isConst) );
       }
       else if(isConst)
       {
        str.Append("," + DateTimeValue(owner, parent, vals[i],ref isConst) );
       }
       else
       {
        str.Append(" + \"," + DateTimeValue(owner, parent, vals[i],ref isConst) );
       }
      }
      if(isConst)
      {
       str.Append(")");
      }
      else
      {
       str.Append(" + \")");
      }

      isConst = true;
     }
     else
     {
      str.Append(fieldName + " not in(\" + LordaTor.DBUtility.FieldValue.DateTimes(connection.Type, ");
      str.Append(owner.ToStringExpression(val,parent));
      str.Append(")");
      str.Append(" + \")");
      isConst=true;
     }
    }
   }
   else if(input.StartsWith("between"))
   {
    // Remove(0,7) keeps the leading space, e.g. " d1 and d2", and splitting on " and " then
    // trimming gives the two bounds. Without " and " only one part exists, and vals[1] then throws
    // IndexOutOfRangeException.
    string val=input.Remove(0,7);
    if(val=="")
    {
     isConst = true;
     str.Append("1=1");
    }
    else
    {
     string[] vals =val.Split(new string[]{" and "},StringSplitOptions.RemoveEmptyEntries);
     str.Append(fieldName + " between ");
     str.Append(DateTimeValue(owner, parent, vals[0].Trim(),ref isConst) );
     // The second bound is joined inside the literal or after + " depending on how the first bound
     // ended; the second bound's own ending sets the final isConst.
     if (isConst)
     {
      str.Append(" and " + DateTimeValue(owner, parent, vals[1].Trim(),ref isConst) );
     }
     else
     {
      str.Append(" + \" and " + DateTimeValue(owner, parent, vals[1].Trim(),ref isConst) );
     }
    }
   }
   return str.ToString();
  }

  /// <summary>
  /// Same operator set and layout as BuildDateTimeCondition, with values formed by DoubleValue; a
  /// single in() item that parses as a number collapses to a plain comparison.
  /// </summary>
  private static string BuildDoubleCondition(CodeCompiler owner,string fieldName,string input,InCompileElement parent ,out bool isConst)
  {
   isConst = false;
   if(input==null ||input=="")
   {
    return "";
   }
   if ( CodeCompiler.IsKeyName(fieldName))
   {
    fieldName="LordaTor.DBUtility.SqlString.FormatKeyName(connection.Type, \"" + fieldName+ "\") + \"";
   }

   StringBuilder str =new StringBuilder();
   if(input.ToLower()=="is null")
   {
    str.Append(fieldName + " is null");
    isConst = true;
   }
   else if(input.ToLower()=="is not null")
   {
    str.Append(fieldName + " is not null");
    isConst = true;
   }
   else if(input.StartsWith("<>"))
   {
    string val=input.Remove(0,2);
    if(val=="")
    {
     isConst = true;
     str.Append("1=1");
    }
    else
    {
     str.Append(fieldName + "<>");
     str.Append(DoubleValue(owner, parent, val,ref isConst) );
    }
   }
   else if(input.StartsWith(">="))
   {
    string val=input.Remove(0,2);
    if(val=="")
    {
     isConst = true;
     str.Append("1=1");
    }
    else
    {
     str.Append(fieldName+">=");
     str.Append(DoubleValue(owner, parent, val,ref isConst) );
    }
   }
   else if(input.StartsWith("<="))
   {
    string val=input.Remove(0,2);
    if(val=="")
    {
     isConst = true;
     str.Append("1=1");
    }
    else
    {
     str.Append(fieldName + "<=");
     str.Append(DoubleValue(owner, parent, val,ref isConst) );
    }
   }
   else if(input.StartsWith(">"))
   {
    string val=input.Remove(0,1);
    if(val=="")
    {
     isConst = true;
     str.Append("1=1");
    }
    else
    {
     str.Append(fieldName+">");
     str.Append(DoubleValue(owner, parent, val,ref isConst) );
    }
   }
   else if(input.StartsWith("<"))
   {
    string val=input.Remove(0,1);
    if(val=="")
    {
     isConst = true;
     str.Append("1=1");
    }
    else
    {
     str.Append(fieldName + "<");
     str.Append(DoubleValue(owner, parent, val,ref isConst) );
    }
   }
   else if(input.StartsWith("="))
   {
    string val=input.Remove(0,1);
    if(val=="")
    {
     isConst = true;
     str.Append("1=1");
    }
    else
    {
     str.Append(fieldName + "=");
     str.Append(DoubleValue(owner, parent, val,ref isConst) );
    }
   }
   else if(input.StartsWith("in("))
   {
    string val=input.Remove(input.Length-1,1).Remove(0,3);
    if(IsCodeExpression(val))
    {
     str.Append(fieldName + " in(\" + LordaTor.DBUtility.FieldValue.Null(");
     str.Append(owner.ToExpression(val,parent));
     str.Append(")");
     str.Append(" + \")");
     isConst=true;
     return str.ToString();
    }
    // In the double and int builders an empty in() list still gives 1=1. "1=1" is plain text, so
    // isConst is true here.
    if(val=="")
    {
     isConst = true;
     str.Append("1=1");
    }
    else
    {
     val=val.Trim(',');
     if(val.Contains(","))
     {
      string[] vals= val.Split(new string[]{","},StringSplitOptions.RemoveEmptyEntries);
      str.Append(fieldName + " in(");
      for (int i = 0; i < vals.Length; i++)
      {
       if(i==0)
       {
        str.Append(DoubleValue(owner, parent, vals[i],ref isConst) );
       }
       else if(isConst)
       {
        str.Append("," + DoubleValue(owner, parent, vals[i],ref isConst) );
       }
       else
       {
        str.Append(" + \"," + DoubleValue(owner, parent, vals[i],ref isConst) );
       }
      }
      if(isConst)
      {
       str.Append(")");
      }
      else
      {
       str.Append(" + \")");
      }
      isConst = true;
     }
     else
     {
      // A lone numeric item turns in(2.5) into a literal Field= comparison, written from the
      // parsed double rather than copied from the input text.
      double z=0;
      if(double.TryParse(val , out z))
      {
       isConst = true;
       str.Append(fieldName + "=" + z);
      }
      else
      {
       // A lone non-numeric item is expanded into a list at run time through ToStringExpression
       // and FieldValue.Doubles.
       str.Append(fieldName + " in(\" + LordaTor.DBUtility.FieldValue.Doubles(connection.Type, ");
       str.Append(owner.ToStringExpression(val,parent));
       str.Append(")");
       str.Append(" + \")");
       isConst=true;
      }
     }
    }
   }
   else if(input.StartsWith("not in("))
   {
    string val=input.Remove(input.Length-1,1).Remove(0,7);
    if(IsCodeExpression(val))
    {
     str.Append(fieldName + " not in(\" + LordaTor.DBUtility.FieldValue.Null(");
     str.Append(owner.ToExpression(val,parent));
     str.Append(")");
     str.Append(" + \")");
     isConst=true;
     return str.ToString();
    }
    if(val=="")
    {
     str.Append("1=1");
    }
    else
    {
     val=val.Trim(',');
     if(val.Contains(","))
     {
      string[] vals= val.Split(new string[]{","},StringSplitOptions.RemoveEmptyEntries);
      str.Append(fieldName + " not in(");
      for (int i = 0; i < vals.Length; i++)
      {
       if(i==0)
       {
        str.Append(DoubleValue(owner, parent, vals[i],ref isConst) );
       }
       else if(isConst)
       {
        str.Append("," + DoubleValue(owner, parent, vals[i],ref isConst) );
       }
       else
       {
        str.Append(" + \"," + DoubleValue(owner, parent, vals[i],ref isConst) );
       }
      }
      if(isConst)
      {
       str.Append(")");
      }
      else
      {
       str.Append(" + \")");
      }
      isConst = true;
     }
     else
     {

      // For not in, a lone numeric item becomes a literal Field<> comparison instead.
      double z=0;
      if(double.TryParse(val , out z))
      {
       isConst = true;
       str.Append(fieldName + "<>" + z);
      }
      else
      {
       str.Append(fieldName + " not in(\" + LordaTor.DBUtility.FieldValue.Doubles(connection.Type, ");
       str.Append(owner.ToStringExpression(val,parent));
       str.Append(")");
       str.Append(" + \")");
       isConst=true;
      }
     }
    }
   }
   else if(input.StartsWith("between"))
   {
    string val=input.Remove(0,7);
    if(val=="")
    {
     isConst = true;
     str.Append("1=1");
    }
    else
    {
     string[] vals =val.Split(new string[]{" and "},StringSplitOptions.RemoveEmptyEntries);
     str.Append(fieldName + " between ");
     str.Append(DoubleValue(owner, parent, vals[0].Trim(),ref isConst) );
     if (isConst)
     {
      str.Append(" and " + DoubleValue(owner, parent, vals[1].Trim(),ref isConst) );
     }
     else
     {
      str.Append(" + \" and " + DoubleValue(owner, parent, vals[1].Trim(),ref isConst) );
     }
    }
   }
   return str.ToString();
  }

  /// <summary>
  /// Int counterpart of BuildDoubleCondition; BuildCondition also uses it for every count and for
  /// bool columns under avg and sum.
  /// </summary>
  private static string BuildIntCondition(CodeCompiler owner,string fieldName,string input,InCompileElement parent,out bool isConst)
  {
   isConst = false;
   if(input==null ||input=="")
   {
    return "";
   }
   if ( CodeCompiler.IsKeyName(fieldName))
   {
    fieldName="LordaTor.DBUtility.SqlString.FormatKeyName(connection.Type, \"" + fieldName+ "\") + \"";
   }

   StringBuilder str =new StringBuilder();
   if(input.ToLower()=="is null")
   {
    str.Append(fieldName + " is null");
    isConst = true;
   }
   else if(input.ToLower()=="is not null")
   {
    str.Append(fieldName + " is not null");
    isConst = true;
   }
   else if(input.StartsWith("<>"))
   {
    string val=input.Remove(0,2);
    if(val=="")
    {
     isConst = true;
     str.Append("1=1");
    }
    else
    {
     str.Append(fieldName + "<>");
     str.Append(IntValue(owner, parent, val,ref isConst) );
    }
   }
   else if(input.StartsWith(">="))
   {
    string val=input.Remove(0,2);
    if(val=="")
    {
     isConst = true;
     str.Append("1=1");
    }
    else
    {
     str.Append(fieldName+">=");
     str.Append(IntValue(owner, parent, val,ref isConst) );
    }
   }
   else if(input.StartsWith("<="))
   {
    string val=input.Remove(0,2);
    if(val=="")
    {
     isConst = true;
     str.Append("1=1");
    }
    else
    {
     str.Append(fieldName + "<=");
     str.Append(IntValue(owner, parent, val,ref isConst) );
    }
   }
   else if(input.StartsWith(">"))
   {
    string val=input.Remove(0,1);
    if(val=="")
    {
     isConst = true;
     str.Append("1=1");
    }
    else
    {
     str.Append(fieldName+">");
     str.Append(IntValue(owner, parent, val,ref isConst) );
    }
   }
   else if(input.StartsWith("<"))
   {
    string val=input.Remove(0,1);
    if(val=="")
    {
     isConst = true;
     str.Append("1=1");
    }
    else
    {
     str.Append(fieldName + "<");
     str.Append(IntValue(owner, parent, val,ref isConst) );
    }
   }
   else if(input.StartsWith("="))
   {
    string val=input.Remove(0,1);
    if(val=="")
    {
     isConst = true;
     str.Append("1=1");
    }
    else
    {
     str.Append(fieldName + "=");
     str.Append(IntValue(owner, parent, val,ref isConst) );
    }
   }
   else if(input.StartsWith("in("))
   {
    string val=input.Remove(input.Length-1,1).Remove(0,3);
    if(IsCodeExpression(val))
    {
     str.Append(fieldName + " in(\" + LordaTor.DBUtility.FieldValue.Null(");
     str.Append(owner.ToExpression(val,parent));
     str.Append(")");
     str.Append(" + \")");
     isConst=true;
     return str.ToString();
    }
    if(val=="")
    {
     isConst = true;
     str.Append("1=1");
    }
    else
    {
     val=val.Trim(',');
     if(val.Contains(","))
     {
      string[] vals= val.Split(new string[]{","},StringSplitOptions.RemoveEmptyEntries);
      str.Append(fieldName + " in(");
      for (int i = 0; i < vals.Length; i++)
      {
       if(i==0)
       {
        str.Append(IntValue(owner, parent, vals[i],ref isConst) );
       }
       else if(isConst)
       {
        str.Append("," + IntValue(owner, parent, vals[i],ref isConst) );
       }
       else
       {
        str.Append(" + \"," + IntValue(owner, parent, vals[i],ref isConst) );
       }
      }
      if(isConst)
      {
       str.Append(")");
      }
      else
      {
       str.Append(" + \")");
      }
      isConst = true;
     }
     else
     {
      // in(7) collapses to Qty=7; a value beyond int range such as 3000000000 fails TryParse and
      // is instead expanded at run time by FieldValue.Ints.
      int z=0;
      if(int.TryParse(val , out z))
      {
       isConst = true;
       str.Append(fieldName + "=" + z);
      }
      else
      {
       str.Append(fieldName + " in(\" + LordaTor.DBUtility.FieldValue.Ints(connection.Type, ");
       str.Append(owner.ToStringExpression(val,parent));
       str.Append(")");
       str.Append(" + \")");
       isConst=true;
      }
     }
    }
   }
   else if(input.StartsWith("not in("))
   {
    string val=input.Remove(input.Length-1,1).Remove(0,7);
    if(IsCodeExpression(val))
    {
     str.Append(fieldName + " not in(\" + LordaTor.DBUtility.FieldValue.Null(");
     str.Append(owner.ToExpression(val,parent));
     str.Append(")");
     str.Append(" + \")");
     isConst=true;
     return str.ToString();
    }
    if(val=="")
    {
     str.Append("1=1");
    }
    else
    {
     val=val.Trim(',');
     if(val.Contains(","))
     {
      string[] vals= val.Split(new string[]{","},StringSplitOptions.RemoveEmptyEntries);
      str.Append(fieldName + " not in(");
      for (int i = 0; i < vals.Length; i++)
      {
       if(i==0)
       {
        str.Append(IntValue(owner, parent, vals[i],ref isConst) );
       }
       else if(isConst)
       {
        str.Append("," + IntValue(owner, parent, vals[i],ref isConst) );
       }
       else
       {
        str.Append(" + \"," + IntValue(owner, parent, vals[i],ref isConst) );
       }
      }
      if(isConst)
      {
       str.Append(")");
      }
      else
      {
       str.Append(" + \")");
      }
      isConst = true;
     }
     else
     {

      int z=0;
      if(int.TryParse(val , out z))
      {
       isConst = true;
       str.Append(fieldName + "<>" + z);
      }
      else
      {
       str.Append(fieldName + " not in(\" + LordaTor.DBUtility.FieldValue.Ints(connection.Type, ");
       str.Append(owner.ToStringExpression(val,parent));
       str.Append(")");
       str.Append(" + \")");
       isConst=true;
      }
     }
    }
   }
   else if(input.StartsWith("between"))
   {
    string val=input.Remove(0,7);
    if(val=="")
    {
     isConst = true;
     str.Append("1=1");
    }
    else
    {
     // "between 1 and 5" splits into " 1" and "5"; IntValue returns each unchanged with isConst
     // true, so the fragment is the literal Qty between 1 and 5.
     string[] vals =val.Split(new string[]{" and "},StringSplitOptions.RemoveEmptyEntries);
     str.Append(fieldName + " between ");
     str.Append(IntValue(owner, parent, vals[0].Trim(),ref isConst) );
     if (isConst)
     {
      str.Append(" and " + IntValue(owner, parent, vals[1].Trim(),ref isConst) );
     }
     else
     {
      str.Append(" + \" and " + IntValue(owner, parent, vals[1].Trim(),ref isConst) );
     }
    }
   }
   return str.ToString();
  }

  /// <summary>
  /// Accepts only null tests, =, &lt;&gt;, in, not in and like; &lt;, &gt;, &lt;=, &gt;= and
  /// between match no branch and yield an empty fragment with isConst false.
  /// </summary>
  private static string BuildStringCondition(CodeCompiler owner,string fieldName,string input,InCompileElement parent,out bool isConst)
  {
   isConst = false;
   if(input==null ||input=="")
   {
    return "";
   }
   if ( CodeCompiler.IsKeyName(fieldName))
   {
    fieldName="LordaTor.DBUtility.SqlString.FormatKeyName(connection.Type, \"" + fieldName+ "\") + \"";
   }

   StringBuilder str =new StringBuilder();
   if(input.ToLower()=="is null")
   {
    str.Append(fieldName + " is null");
    isConst = true;
   }
   else if(input.ToLower()=="is not null")
   {
    str.Append(fieldName + " is not null");
    isConst = true;
   }
   else if(input.StartsWith("<>"))
   {
    string val=input.Remove(0,2);
    if(val=="")
    {
     isConst = true;
     str.Append("1=1");
    }
    else
    {
     str.Append(fieldName + "<>");
     str.Append(StringValue(owner, parent, val,ref isConst) );
    }
   }
   else if(input.StartsWith("="))
   {
    string val=input.Remove(0,1);
    if(val=="")
    {
     isConst = true;
     str.Append("1=1");
    }
    else
    {
     str.Append(fieldName + "=");
     str.Append(StringValue(owner, parent, val,ref isConst) );
    }
   }
   else if(input.StartsWith("in("))
   {
    string val=input.Remove(input.Length-1,1).Remove(0,3);
    if(IsCodeExpression(val))
    {
     str.Append(fieldName + " in(\" + LordaTor.DBUtility.FieldValue.Null(");
     str.Append(owner.ToExpression(val,parent));
     str.Append(")");
     str.Append(" + \")");
     isConst=true;
     return str.ToString();
    }
    if(val=="")
    {
     isConst = true;
     str.Append("1=1");
    }
    else
    {
     val=val.Trim(',');
     if(val.Contains(","))
     {
      string[] vals= val.Split(new string[]{","},StringSplitOptions.RemoveEmptyEntries);
      str.Append(fieldName + " in(");
      for (int i = 0; i < vals.Length; i++)
      {
       if(i==0)
       {
        str.Append(StringValue(owner, parent, vals[i],ref isConst) );
       }
       else if(isConst)
       {
        str.Append("," + StringValue(owner, parent, vals[i],ref isConst) );
       }
       else
       {
        str.Append(" + \"," + StringValue(owner, parent, vals[i],ref isConst) );
       }
      }
      if(isConst)
      {
       str.Append(")");
      }
      else
      {
       str.Append(" + \")");
      }
      isConst = true;
     }
     else if(val.StartsWith("'")&&val.EndsWith("'")&&!val.Contains("+"))
     {
      isConst=true;
      str.Append(fieldName + "=" + val);
     }
     else
     {
      str.Append(fieldName + " in(\" + LordaTor.DBUtility.FieldValue.Strings(connection.Type, ");
      str.Append(owner.ToStringExpression(val,parent));
      str.Append(")");
      str.Append(" + \")");
      isConst=true;
     }
    }
   }
   else if(input.StartsWith("not in("))
   {
    string val=input.Remove(input.Length-1,1).Remove(0,7);
    if(IsCodeExpression(val))
    {
     str.Append(fieldName + " not in(\" + LordaTor.DBUtility.FieldValue.Null(");
     str.Append(owner.ToExpression(val,parent));
     str.Append(")");
     str.Append(" + \")");
     isConst=true;
     return str.ToString();
    }
    if(val=="")
    {
     isConst = true;
     str.Append("1=1");
    }
    else
    {
     val=val.Trim(',');
     if(val.Contains(","))
     {
      string[] vals= val.Split(new string[]{","},StringSplitOptions.RemoveEmptyEntries);
      str.Append(fieldName + " not in(");
      for (int i = 0; i < vals.Length; i++)
      {
       if(i==0)
       {
        str.Append(StringValue(owner, parent, vals[i],ref isConst) );
       }
       else if(isConst)
       {
        str.Append("," + StringValue(owner, parent, vals[i],ref isConst) );
       }
       else
       {
        str.Append(" + \"," + StringValue(owner, parent, vals[i],ref isConst) );
       }
      }
      if(isConst)
      {
       str.Append(")");
      }
      else
      {
       str.Append(" + \")");
      }
      isConst = true;
     }
     else if(val.StartsWith("'")&&val.EndsWith("'")&&!val.Contains("+"))
     {
      isConst=true;
      str.Append(fieldName + "<>" + val);
     }
     else
     {
      str.Append(fieldName + " not in(\" + LordaTor.DBUtility.FieldValue.Strings(connection.Type, ");
      str.Append(owner.ToStringExpression(val,parent));
      str.Append(")");
      str.Append(" + \")");
      isConst=true;
     }
    }
   }
   else if(input.StartsWith("like "))
   {
    string val=input.Remove(0,5);
    if(val=="")
    {
     isConst = true;
     str.Append("1=1");
    }
    else
    {
     str.Append(fieldName + " like ");
     str.Append(StringValue(owner, parent, val,ref isConst) );
    }
   }
   return str.ToString();
  }

  /// <summary>
  /// Splits the value at letter-led words bounded by the start, the end or a + - * / operator. Each
  /// such word is copied as literal SQL text, and each piece between words is copied if it parses
  /// as a number or else wrapped in a FieldValue.Bool call over ToExpression. The result assumes a
  /// literal is open on entry and sets isConst to whether it ends inside one.
  /// </summary>
  private static string BoolValue(CodeCompiler owner, InCompileElement parent,string input,ref bool isConst)
  {
   double z;
   // A match also takes the operator after the word, so for Qty+1 the only match is "Qty+" and "1"
   // is the tail; in a+b the match "a+" consumes the operator b would need, so b is handled as a
   // code piece, not a word. The other value builders split the same way.
   string pattern =@"(^|\+|\-|\*|/)[A-Za-z]+?\w*?($|\+|\-|\*|/)";
   Regex reg=new Regex(pattern,RegexOptions.Singleline|RegexOptions.IgnoreCase);
   MatchCollection mc=reg.Matches(input);
   int count= mc.Count;
   if (count>0)
   {
    StringBuilder list = new StringBuilder();
    // In 2*x the only match is "*x" at index 1, so "2" is the prefix; it parses as a number and
    // stays literal, giving 2*x.
    if(mc[0].Index > 0)
    {
     string code = input.Substring(0,mc[0].Index);
     if(double.TryParse(code,out z))
     {
      list.Append(code);
     }
     else
     {
      // The call is wrapped in " + ... + " so the literal is closed before it and reopened after
      // it, leaving text mode open for the next piece.
      list.Append("\" + LordaTor.DBUtility.FieldValue.Bool(connection.Type, "+ owner.ToExpression(code, parent) +") + \"");
     }
    }
    for (int i = 0; i < count; i++)
    {
     list.Append(mc[i].Value);
     // Only the last match sets isConst: a numeric or absent tail leaves the literal open, while a
     // code tail ends the value on a call with no reopening quote.
     if(i == count-1)
     {
      if(input.Length > mc[i].Index+mc[i].Value.Length)
      {
       string code = input.Substring(mc[i].Index+mc[i].Value.Length);
       if(double.TryParse(code,out z))
       {
        isConst=true;
        list.Append(code);
       }
       else
       {
        isConst=false;
        list.Append( "\" + LordaTor.DBUtility.FieldValue.Bool(connection.Type, "+ owner.ToExpression(code, parent) +")");
       }
      }
      else
      {
       isConst=true;
      }
     }
     else
     {
      // A middle piece runs from the end of one match to the start of the next.
      string code =input.Substring(mc[i].Index+mc[i].Value.Length,mc[i+1].Index-(mc[i].Index+mc[i].Value.Length));
      if(double.TryParse(code,out z))
      {
       list.Append(code);
      }
      else
      {
       list.Append( "\" + LordaTor.DBUtility.FieldValue.Bool(connection.Type, "+ owner.ToExpression(code,parent) +") + \"");
      }
     }
    }
    return list.ToString();
   }
   else
   {
    isConst=false;
    // With no letter-led word at all, as for a quoted or symbol-led value, the whole input becomes
    // one call whose leading quote and + close the caller's literal, and nothing reopens it.
    return "\" + LordaTor.DBUtility.FieldValue.Bool(connection.Type, " + owner.ToExpression(input,parent) + ")";
   }
  }
  /// <summary>
  /// The value is handled as in BoolValue, but each non-number piece goes through ToDateTimeExpression and
  /// FieldValue.DateTime at run time.
  /// </summary>
  private static string DateTimeValue(CodeCompiler owner, InCompileElement parent,string input,ref bool isConst)
  {
   double z;
   string pattern =@"(^|\+|\-|\*|/)[A-Za-z]+?\w*?($|\+|\-|\*|/)";
   Regex reg=new Regex(pattern,RegexOptions.Singleline|RegexOptions.IgnoreCase);
   MatchCollection mc=reg.Matches(input);
   int count= mc.Count;
   if (count>0)
   {
    StringBuilder list = new StringBuilder();
    if(mc[0].Index > 0)
    {
     string code = input.Substring(0,mc[0].Index);
     // Numeric pieces stay literal here too, so a number is copied into the SQL as written rather
     // than formatted as a date.
     if(double.TryParse(code,out z))
     {
      list.Append(code);
     }
     else
     {
      list.Append("\" + LordaTor.DBUtility.FieldValue.DateTime(connection.Type, "+ owner.ToDateTimeExpression(code, parent) +") + \"");
     }
    }
    for (int i = 0; i < count; i++)
    {
     list.Append(mc[i].Value);
     if(i == count-1)
     {
      if(input.Length > mc[i].Index+mc[i].Value.Length)
      {
       string code = input.Substring(mc[i].Index+mc[i].Value.Length);
       if(double.TryParse(code,out z))
       {
        isConst=true;
        list.Append(code);
       }
       else
       {
        isConst=false;
        list.Append( "\" + LordaTor.DBUtility.FieldValue.DateTime(connection.Type, "+ owner.ToDateTimeExpression(code, parent) +")");
       }
      }
      else
      {
       isConst=true;
      }
     }
     else
     {
      string code =input.Substring(mc[i].Index+mc[i].Value.Length,mc[i+1].Index-(mc[i].Index+mc[i].Value.Length));
      if(double.TryParse(code,out z))
      {
       list.Append(code);
      }
      else
      {
       list.Append( "\" + LordaTor.DBUtility.FieldValue.DateTime(connection.Type, "+ owner.ToDateTimeExpression(code,parent) +") + \"");
      }
     }
    }
    return list.ToString();
   }
   else
   {
    isConst=false;
    return "\" + LordaTor.DBUtility.FieldValue.DateTime(connection.Type, " + owner.ToDateTimeExpression(input,parent) + ")";
   }
  }
  /// <summary>
  /// A value that parses whole as a double is returned unchanged with isConst true before any
  /// splitting, so 2.5 is emitted as written. Other values split as in BoolValue, with code pieces
  /// going through ToArithmeticExpression and FieldValue.Double.
  /// </summary>
  private static string DoubleValue(CodeCompiler owner, InCompileElement parent,string input,ref bool isConst)
  {
   double z=0;
   if(double.TryParse(input,out z))
   {
    isConst=true;
    return input;
   }
   string pattern =@"(^|\+|\-|\*|/)[A-Za-z]+?\w*?($|\+|\-|\*|/)";
   Regex reg=new Regex(pattern,RegexOptions.Singleline|RegexOptions.IgnoreCase);
   MatchCollection mc=reg.Matches(input);
   int count= mc.Count;
   if (count>0)
   {
    StringBuilder list = new StringBuilder();
    if(mc[0].Index > 0)
    {
     string code = input.Substring(0,mc[0].Index);
     if(double.TryParse(code,out z))
     {
      list.Append(code);
     }
     else
     {
      list.Append("\" + LordaTor.DBUtility.FieldValue.Double(connection.Type, "+ owner.ToArithmeticExpression(code, parent) +") + \"");
     }
    }
    for (int i = 0; i < count; i++)
    {
     list.Append(mc[i].Value);
     if(i == count-1)
     {
      if(input.Length > mc[i].Index+mc[i].Value.Length)
      {
       string code = input.Substring(mc[i].Index+mc[i].Value.Length);
       if(double.TryParse(code,out z))
       {
        isConst=true;
        list.Append(code);
       }
       else
       {
        isConst=false;
        list.Append( "\" + LordaTor.DBUtility.FieldValue.Double(connection.Type, "+ owner.ToArithmeticExpression(code, parent) +")");
       }
      }
      else
      {
       isConst=true;
      }
     }
     else
     {
      string code =input.Substring(mc[i].Index+mc[i].Value.Length,mc[i+1].Index-(mc[i].Index+mc[i].Value.Length));
      if(double.TryParse(code,out z))
      {
       list.Append(code);
      }
      else
      {
       list.Append( "\" + LordaTor.DBUtility.FieldValue.Double(connection.Type, "+ owner.ToArithmeticExpression(code,parent) +") + \"");
      }
     }
    }
    return list.ToString();
   }
   else
   {
    isConst=false;
    return "\" + LordaTor.DBUtility.FieldValue.Double(connection.Type, " + owner.ToArithmeticExpression(input,parent) + ")";
   }
  }
  /// <summary>
  /// Same as DoubleValue but with int.TryParse and FieldValue.Int, so 1.5 is not literal: it holds
  /// no word to split at and goes whole through ToArithmeticExpression.
  /// </summary>
  private static string IntValue(CodeCompiler owner, InCompileElement parent,string input,ref bool isConst)
  {

   int z=0;
   if(int.TryParse(input,out z))
   {
    isConst=true;
    return input;
   }
   string pattern =@"(^|\+|\-|\*|/)[A-Za-z]+?\w*?($|\+|\-|\*|/)";
   Regex reg=new Regex(pattern,RegexOptions.Singleline|RegexOptions.IgnoreCase);
   MatchCollection mc=reg.Matches(input);
   int count= mc.Count;
   if (count>0)
   {
    StringBuilder list = new StringBuilder();
    if(mc[0].Index > 0)
    {
     string code = input.Substring(0,mc[0].Index);
     if(int.TryParse(code,out z))
     {
      list.Append(code);
     }
     else
     {
      list.Append("\" + LordaTor.DBUtility.FieldValue.Int(connection.Type, "+ owner.ToArithmeticExpression(code, parent) +") + \"");
     }
    }
    for (int i = 0; i < count; i++)
    {
     list.Append(mc[i].Value);
     if(i == count-1)
     {
      if(input.Length > mc[i].Index+mc[i].Value.Length)
      {
       string code = input.Substring(mc[i].Index+mc[i].Value.Length);
       if(int.TryParse(code,out z))
       {
        isConst=true;
        list.Append(code);
       }
       else
       {
        isConst=false;
        list.Append( "\" + LordaTor.DBUtility.FieldValue.Int(connection.Type, "+ owner.ToArithmeticExpression(code, parent) +")");
       }
      }
      else
      {
       isConst=true;
      }
     }
     else
     {
      string code =input.Substring(mc[i].Index+mc[i].Value.Length,mc[i+1].Index-(mc[i].Index+mc[i].Value.Length));
      if(int.TryParse(code,out z))
      {
       list.Append(code);
      }
      else
      {
       list.Append( "\" + LordaTor.DBUtility.FieldValue.Int(connection.Type, "+ owner.ToArithmeticExpression(code,parent) +") + \"");
      }
     }
    }
    return list.ToString();
   }
   else
   {
    isConst=false;
    return "\" + LordaTor.DBUtility.FieldValue.Int(connection.Type, " + owner.ToArithmeticExpression(input,parent) + ")";
   }
  }
  /// <summary>
  /// Splits like BoolValue, but a piece stays literal only when it is single-quoted text without +;
  /// Code+'a' thus stays the literal Code+'a', while a bare 'abc' holds no word and goes whole
  /// through ToExpression and FieldValue.String.
  /// </summary>
  private static string StringValue(CodeCompiler owner, InCompileElement parent,string input,ref bool isConst)
  {
   
   string pattern =@"(^|\+|\-|\*|/)[A-Za-z]+?\w*?($|\+|\-|\*|/)";
   Regex reg=new Regex(pattern,RegexOptions.Singleline|RegexOptions.IgnoreCase);
   MatchCollection mc=reg.Matches(input);
   int count= mc.Count;
   if (count>0)
   {
    StringBuilder list = new StringBuilder();
    if(mc[0].Index > 0)
    {
     string code = input.Substring(0,mc[0].Index);
     if(code.StartsWith("'") && code.EndsWith("'") && !code.Contains("+"))
     {
      list.Append(code);
     }
     else
     {
      list.Append("\" + LordaTor.DBUtility.FieldValue.String(connection.Type, "+ owner.ToExpression(code, parent) +") + \"");
     }
    }
    for (int i = 0; i < count; i++)
    {
     list.Append(mc[i].Value);
     if(i == count-1)
     {
      if(input.Length > mc[i].Index+mc[i].Value.Length)
      {
       string code = input.Substring(mc[i].Index+mc[i].Value.Length);
       if(code.StartsWith("'") && code.EndsWith("'") && !code.Contains("+"))
       {
        isConst=true;
        list.Append(code);
       }
       else
       {
        isConst=false;
        list.Append( "\" + LordaTor.DBUtility.FieldValue.String(connection.Type, "+ owner.ToExpression(code, parent) +")");
       }
      }
      else
      {
       isConst=true;
      }
     }
     else
     {
      string code =input.Substring(mc[i].Index+mc[i].Value.Length,mc[i+1].Index-(mc[i].Index+mc[i].Value.Length));
      if(code.StartsWith("'") && code.EndsWith("'") && !code.Contains("+"))
      {
       list.Append(code);
      }
      else
      {
       list.Append( "\" + LordaTor.DBUtility.FieldValue.String(connection.Type, "+ owner.ToExpression(code,parent) +") + \"");
      }
     }
    }
    return list.ToString();
   }
   else
   {
    isConst=false;
    return "\" + LordaTor.DBUtility.FieldValue.String(connection.Type, " + owner.ToExpression(input,parent) + ")";
   }
  }
  /// <summary>
  /// Cuts the condition at its first closing parenthesis that has no opening partner by count,
  /// moving that parenthesis and all text after it into after; when no cut is needed, both
  /// arguments are left as they were.
  /// </summary>
  private static void SplitTrailing(ref string input,ref string after)
  {
   // For an in list the last character is the list's own closing parenthesis, so only a ")" before
   // it signals extra ones; in(1,2) returns at once.
   if(input.StartsWith("in(") || input.StartsWith("not in("))
   {
    string t=input.Trim();
    if(!t.Substring(0,t.Length-1).Contains(")"))
    {
     return;
    }
   }
   else
    if(!input.Contains(")"))
   {
    return;
   }

   Regex reg=new Regex(@"\(",RegexOptions.Singleline);
   MatchCollection mc1= reg.Matches(input);
   Regex reg2=new Regex(@"\)",RegexOptions.Singleline);
   MatchCollection mc2= reg2.Matches(input);
   // With n opening parentheses the (n+1)th closing one is the first unmatched, so in(1,2)) keeps
   // in(1,2) and moves ")" to after, and =5)) keeps =5 and moves "))".
   if(mc1.Count<mc2.Count)
   {
    after = input.Substring(mc2[mc1.Count].Index);
    input = input.Substring(0,mc2[mc1.Count].Index);
   }
  }
 }
}
