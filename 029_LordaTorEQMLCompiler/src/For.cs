/*
 * Compiles a for element into a counting loop in the generated class and resolves the {$i} tag to
 * that loop's counter. Compile first gives the element a unique ID prefixed with for and registers
 * it in the owner's UsedIds. It then declares a double field under that ID and emits a for loop
 * over it, whose body is the compiled inner content. Arithmetic and String both search upward from
 * the tag for the nearest for element and replace {$i} with its field, as a number or as a string.
 */
using System;

namespace LordaTor.EQMLCompiler
{
    /// <summary>
    /// for
    /// </summary>
    internal class For
    {
        #region
        /// <summary>
        /// Counter for generated IDs, kept across calls on this instance, so numbers keep rising
        /// from element to element: if UsedIds holds for1 and No is 0, the next unnamed for gets
        /// for2.
        /// </summary>
        public Int32 No;
        #endregion

        #region
        /// <summary>
        /// 编译
        /// </summary>
        public void Compile(InCompileElement IN, CompileOutput OUT)
        {
            if (OUT.Finished)
            {
                return;
            }
            //id
            if (IN.Name == "for")
            {
                // A given id is kept unless its lowercased, for-prefixed form is already taken, in
                // which case a numbered ID replaces it.
                if (IN.GetNotEmptyAttribute(ref IN.ID, "id"))
                {
                    if (IN.Owner.UsedIds.Contains("for" + IN.ID.ToLower()))
                    {
                        do
                        {
                            this.No++;
                            IN.ID = this.No.ToString();
                        } while (IN.Owner.UsedIds.Contains("for" + IN.ID));
                    }
                }
                else
                {
                    do
                    {
                        this.No++;
                        IN.ID = this.No.ToString();
                    } while (IN.Owner.UsedIds.Contains("for" + IN.ID));
                }
                IN.ID = "for" + IN.ID;
                // IDs are registered lowercased, which is the form the collision checks look up.
                IN.Owner.UsedIds.Add(IN.ID.ToLower());
                string from = IN.GetAttribute("from");
                string to = IN.GetAttribute("to");
                // Both bounds are converted in the context of the element's parent, so tags in
                // them refer to enclosing elements rather than to this loop.
                string FromValue = IN.Owner.ToArithmeticExpression(from, IN.Parent).ToString();
                string ToValue = IN.Owner.ToArithmeticExpression(to, IN.Parent).ToString();
                // Without both from and to, no loop or field is emitted, yet the element is still
                // marked finished, so its content produces nothing.
                if (!string.IsNullOrEmpty(from) && !string.IsNullOrEmpty(to))
                {
                    OUT.FieldDeclarations.Append("        private double _" + IN.ID + ";\r\n");
                    // The upper bound is inclusive: from 1 to 3 runs the body with 1, 2 and 3.
                    OUT.BodyText.Append("            for (this._" + IN.ID + " = " + FromValue + "; this._" + IN.ID + " <= " + ToValue + "; ++this._" + IN.ID + ")\r\n");
                    OUT.BodyText.Append("            {\r\n");
                    OUT.BodyText.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));
                    OUT.BodyText.Append("            }\r\n");
                }
                OUT.Handled = true;
                OUT.Finished = true;
            }
        }
        #endregion

        #region
        /// <summary>
        /// 算术
        /// </summary>
        public void Arithmetic(CompileContext IN, TagResult OUT)
        {
            if (OUT.StopProcessing)
            {
                return;
            }
            for (InCompileElement cursor = IN.Element; cursor != null; cursor = cursor.Parent)
            {
                switch (IN.TagName)
                {
                    case "{$i}":
                        if (cursor.Name == "for")
                        {
                            // Yields the double field itself for arithmetic expressions, for
                            // example this._for2.
                            OUT.Replacement = "this._" + cursor.ID;
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            return;
                        }
                        break;
                }
            }
        }
        #endregion

        #region
        /// <summary>
        /// 字符串
        /// </summary>
        public void String(CompileContext IN, TagResult OUT)
        {
            if (OUT.StopProcessing)
            {
                return;
            }
            for (InCompileElement cursor = IN.Element; cursor != null; cursor = cursor.Parent)
            {
                switch (IN.TagName)
                {
                    case "{$i}":
                        if (cursor.Name == "for")
                        {
                            // In string context the counter is converted with ToString, for
                            // example this._for2.ToString().
                            OUT.Replacement = "this._" + cursor.ID + ".ToString()";
                            OUT.IsReplaced = true;
                            OUT.StopProcessing = true;
                            return;
                        }
                        break;
                }
            }
        }
        #endregion
    }
}
