/*
 * Compiles a template's control element into a private ControlN method of the generated page
 * class, and resolves {$esc.name} tags against the attributes that control declares. Compile
 * settles a unique id, resolves the control file relative to the nearest enclosing control's
 * directory (kept in Sign[0]) or the template root, and reads it. It then compiles the control
 * content before writing the method, so the declared attributes are known when their field
 * assignments are emitted ahead of the inner code. String and Value walk from a tag's element up
 * to the nearest control that declares the attribute. CSharp copies c# element code inline into
 * the page body.
 */
using System;
using System.Text;

namespace LordaTor.EQMLCompiler
{
    /// <summary>
    /// 编译 control 元素：读入 path 指定的控件(.esc)文件（path="*" 时为正在编辑的 PreviewContent），
    /// 生成方法 ControlN；控件声明的 controlattribute 由元素的同名属性（或其默认值）赋值，控件内用 {$esc.属性名} 读取。
    /// Sign[0] 为控件所在目录（相对模板根目录），Sign[1] 在该控件第一次被引用时为 "1"（供 once 使用）。
    /// </summary>
    class Control
    {
        /// <summary>
        /// Counter behind the ControlN names; it is never reset here, so every control compiled by
        /// this instance takes the next number not already in UsedIds.
        /// </summary>
        public int No = 0;

        public void Compile(InCompileElement IN, CompileOutput OUT)
        {
            // Leaves elements another handler already finished, and anything that is not a control
            // element, untouched.
            if (OUT.Finished || IN.Name != "control")
            {
                return;
            }

            // The counter is incremented before the test, so the first id tried is control1; if
            // control1 and control2 are already in UsedIds, No ends at 3.
            do
            {
                No++;
            }
            while (IN.Owner.UsedIds.Contains("control" + No));
            // The id also prefixes the generated attribute fields and the method name, so it is
            // registered before the inner content is compiled and cannot be taken by a nested
            // element.
            IN.ID = "control" + No;
            IN.Owner.UsedIds.Add(IN.ID);
            // Sign[0] has to be set before CompileInner, because nested controls read it as their
            // base directory while the inner content is compiled.
            IN.Sign = new string[2];

            string path = IN.GetAttribute("path");
            string content;
            if (path == "*")
            {
                content = IN.Owner.PreviewContent;
                // For the preview case the base directory is the page's own path, and the literal
                // "*" is what gets recorded in _UsedControlPaths.
                IN.Sign[0] = IN.Owner.CurrentPath;
            }
            else
            {
                // 相对路径从所在控件（或页面）的目录算起，以 / 开头的从模板根目录算起
                string basePath = IN.Owner.CurrentPath;
                // Only the nearest enclosing control counts; its Sign[0] is already a
                // root-relative directory that ends in "/" or is empty.
                for (InCompileElement e = IN.Parent; e != null; e = e.Parent)
                {
                    if (e.Name == "control")
                    {
                        basePath = e.Sign[0];
                        break;
                    }
                }
                // A leading slash drops the base, so the path is resolved from the template root.
                if (path.StartsWith("/"))
                {
                    basePath = "";
                }
                System.Collections.Generic.List<string> parts = new System.Collections.Generic.List<string>();
                // Both separators are accepted and empty or "." segments are dropped; ".." removes
                // the previous segment but is kept when nothing is left to remove. With base
                // "a/b/" and path "../c.esc" the segments a, b, .., c.esc reduce to "a/c.esc".
                foreach (string part in (basePath + path).Split(new char[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (part == ".." && parts.Count > 0)
                    {
                        parts.RemoveAt(parts.Count - 1);
                    }
                    else if (part != ".")
                    {
                        parts.Add(part);
                    }
                }
                path = string.Join("/", parts.ToArray());
                // The joined path never starts with a slash, so it is appended directly to
                // PhysicalTemplatePath with no separator added.
                content = System.IO.File.ReadAllText(IN.Owner.PhysicalTemplatePath + path, Encoding.UTF8);
                // Keeps the directory part with its trailing slash; for a root-level "c.esc"
                // LastIndexOf returns -1 and the result is "".
                IN.Sign[0] = path.Substring(0, path.LastIndexOf('/') + 1);
            }
            // The path is lower-cased, so differently cased references to one file count as the
            // same control; only the first reference in the whole compile gets "1".
            IN.Sign[1] = IN.Owner._UsedControlPaths.Contains(path.ToLower()) ? "0" : "1";
            IN.Owner._UsedControlPaths.Add(path.ToLower());

            // 先编译控件内容，controlattribute 这时登记到本元素的 Attributes
            StringBuilder inner = IN.Owner.CompileInner(content, IN);

            string methodName = "Control" + No;
            // Only the call goes into the page body and the method body goes into ExtraText, so
            // the control's output appears where the element stood.
            OUT.BodyText.Append("            this." + methodName + "(result);\r\n");
            OUT.ExtraText.Append("        private void " + methodName + "(System.Text.StringBuilder result)\r\n");
            OUT.ExtraText.Append("        {\r\n");
            // At this point Attributes holds the controlattribute declarations gathered while the
            // inner content was compiled.
            foreach (ElementAttribute attribute in IN.Attributes.Values)
            {
                string value = IN.GetAttribute(attribute.Name);
                // An attribute missing from the element (null) falls back to the declared default
                // in Title; an explicitly empty value or an empty default leaves the field
                // unassigned.
                if (value == null)
                {
                    value = attribute.Title;
                }
                if (string.IsNullOrEmpty(value))
                {
                    continue;
                }
                string code;
                // Tag-bearing values are compiled in the parent's context, because those tags
                // belong to the page or control that uses this control.
                bool isExpression = TagExpander.HasTemplateTokens(value);
                switch (attribute.Type)
                {
                    case "int":
                    case "double":
                        // Literal numbers are pasted into the generated C# exactly as written.
                        code = isExpression ? IN.Owner.ToArithmeticExpression(value, IN.Parent) : value;
                        break;
                    case "bool":
                        // Literal booleans are lower-cased, so "True" becomes the C# keyword true.
                        code = isExpression ? IN.Owner.ToExpression(value, IN.Parent).ToString() : value.ToLower();
                        break;
                    case "LordaTor.DateTime":
                        code = isExpression ? IN.Owner.ToDateTimeExpression(value, IN.Parent) : "LordaTor.DateTime.Parse(" + CodeCompiler.ToStringLiteral(value) + ")";
                        break;
                    case "string":
                    case "object":
                        code = isExpression ? IN.Owner.ToStringExpression(value, IN.Parent) : CodeCompiler.ToStringLiteral(value);
                        break;
                    // Attributes of any other declared type get no assignment at all.
                    default:
                        continue;
                }
                // The field name is the control id plus the declared attribute name, for example
                // _control3title; Resolve builds the same name when a tag refers to it.
                OUT.ExtraText.Append("            this._" + IN.ID + attribute.Name + " = " + code + ";\r\n");
            }
            OUT.ExtraText.Append(inner);
            OUT.ExtraText.Append("        }\r\n\r\n");

            OUT.Handled = true;
            OUT.Finished = true;
        }

        /// <summary>
        /// 字符串上下文中的 {$esc.属性名}。
        /// </summary>
        public void String(CompileContext IN, TagResult OUT)
        {
            Resolve(IN, OUT, true);
        }

        /// <summary>
        /// 算术、日期、逻辑上下文中的 {$esc.属性名}：属性字段本身。
        /// </summary>
        public void Value(CompileContext IN, TagResult OUT)
        {
            Resolve(IN, OUT, false);
        }

        /// <summary>
        /// Handles only tags whose attribute part is "esc"; the tag content is lower-cased before
        /// the lookup, so a match depends on the Attributes keys being lower-case.
        /// </summary>
        private void Resolve(CompileContext IN, TagResult OUT, bool isString)
        {
            if (OUT.StopProcessing || IN.TagAttributes != "esc")
            {
                return;
            }
            // The search starts at the tag's own element and moves outward, so an attribute of an
            // inner control hides one of the same name in an outer control.
            for (InCompileElement e = IN.Element; e != null; e = e.Parent)
            {
                ElementAttribute attribute;
                if (e.Name == "control" && e.Attributes.TryGetValue(IN.TagContent.ToLower(), out attribute))
                {
                    string field = "this._" + e.ID + attribute.Name;
                    // In string contexts a field of any type other than string is wrapped in
                    // System.Convert.ToString; arithmetic, date and logical contexts get the field
                    // itself.
                    OUT.Replacement = isString && attribute.Type != "string" ? "System.Convert.ToString(" + field + ")" : field;
                    OUT.IsReplaced = true;
                    // StopProcessing makes the other handlers leave the tag alone once it has been
                    // replaced.
                    OUT.StopProcessing = true;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// 编译 c# 元素：其中的c#代码原样放入页面，标签替换为表达式。
    /// </summary>
    class CSharp
    {
        public void Compile(InCompileElement IN, CompileOutput OUT)
        {
            if (OUT.Finished || IN.Name != "c#")
            {
                return;
            }
            // The code is compiled in the parent's context and written straight into the body
            // text, not into a separate method.
            OUT.BodyText.Append(IN.Owner.CompileCSharpCode(IN.InnerEQML, IN.Parent));
            OUT.Handled = true;
            OUT.Finished = true;
        }
    }
}
