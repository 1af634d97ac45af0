/*
 * Compiles controlattribute elements placed under a control element: each one is recorded in the
 * nearest control's Attributes, keyed by its lowercased name, and for the listed types declares a
 * private field on the generated class. The field name is the control's ID followed by the
 * attribute name in its original case.
 */
using System;

namespace LordaTor.EQMLCompiler
{
    // for the control element.
    internal class ElementAttribute
    {
        public string Name;
        public string Type;
        public string Title;
    }

    // the attribute element.
    internal class ControlAttribute
    {
        public void Compile(InCompileElement IN, CompileOutput OUT)
        {
            if (OUT.Finished)
            {
                return;
            }

            if (IN.Name == "controlattribute")
            {
                InCompileElement e = IN.Parent;
                while (e != null)
                {
                    // control element.
                    if (e.Name == "control")
                    {
                        // For control ID c1 with name Width and type int, the key is width and the
                        // declared line is private int _c1Width;.
                        ElementAttribute attr = new ElementAttribute();
                        attr.Name = IN.GetAttribute("name");
                        attr.Type = IN.GetAttribute("type");
                        // Title holds the raw inner EQML, not compiled code.
                        attr.Title = IN.InnerEQML;
                        // enter attribute.
                        e.Attributes.Add(attr.Name.ToLower(), attr);

                        // is and what is the type.
                        if (attr.Type == "object")
                        {
                            OUT.FieldDeclarations.Append("        private object _" + e.ID + attr.Name + ";\r\n");
                        }
                        else if (attr.Type == "string")
                        {
                            OUT.FieldDeclarations.Append("        private string _" + e.ID + attr.Name + ";\r\n");
                        }
                        else if (attr.Type == "int")
                        {
                            OUT.FieldDeclarations.Append("        private int _" + e.ID + attr.Name + ";\r\n");
                        }
                        else if (attr.Type == "double")
                        {
                            OUT.FieldDeclarations.Append("        private double _" + e.ID + attr.Name + ";\r\n");
                        }
                        else if (attr.Type == "LordaTor.DateTime")
                        {
                            OUT.FieldDeclarations.Append("        private LordaTor.DateTime _" + e.ID + attr.Name + ";\r\n");
                        }
                        else if (attr.Type == "bool")
                        {
                            OUT.FieldDeclarations.Append("        private bool _" + e.ID + attr.Name + ";\r\n");
                        }

                        // A type outside these six still registers the attribute and claims the
                        // element but declares no field; with no control ancestor nothing is
                        // claimed.
                        OUT.Handled = true;
                        OUT.Finished = true;
                        break;
                    }
                    e = e.Parent;
                }
            }
        }
    }
}
