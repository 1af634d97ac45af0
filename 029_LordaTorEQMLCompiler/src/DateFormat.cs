using System;

namespace LordaTor.EQMLCompiler {
	/// <summary>
	/// Handler for the "dateformat" tag; it declares a LordaTor.DateTime field per element, and its
	/// Arithmetic and String members resolve date placeholders inside it.
	/// </summary>
	internal class DateFormat {
		public int No = 0;
		
		public void Compile(InCompileElement IN, CompileOutput OUT) {
			// Return if parsed
			if (OUT.Finished) 
				return;
			// Set InCompileElement ID
			if (IN.Name == "dateformat") {
				// Set Default ID			
				if (IN.GetNotEmptyAttribute(ref IN.ID, "id")) {
					// Check whether ID exists
					if (IN.Owner.UsedIds.Contains("dateformat" + IN.ID.ToLower())) {
						// Exists
						// Set ID
						do {
							No++;
							IN.ID = No.ToString();
						} while (IN.Owner.UsedIds.Contains("dateformat" + IN.ID));
					} else {
						// Not Exists
					}
				} else {
					// Set ID
					do {
						No++;
						IN.ID = No.ToString();
					} while (IN.Owner.UsedIds.Contains("dateformat" + IN.ID));
				}
				// Generate codes
				IN.ID = "dateFormat" + IN.ID;
				// The registered ID keeps the lower-cased prefixed form, while the field name
				// keeps "dateFormat", so "_dateFormat3" maps to "dateformat3" in UsedIds.
				IN.Owner.UsedIds.Add(IN.ID.ToLower());

				// Must invoke before setting cs code
				OUT.FieldDeclarations.Append("        private LordaTor.DateTime _" + IN.ID + ";\r\n");

				// Get date attribute (convert)
				string strDate = IN.GetAttribute("date");
				// With no date attribute, no assignment is emitted, so the field keeps its default
				// and the null check below skips the inner content.
				if (!string.IsNullOrEmpty(strDate)) {
					strDate = IN.Owner.ToDateTimeExpression(strDate, IN.Parent);
					string strInGMT = IN.GetAttribute("ingmt");
					if (string.IsNullOrEmpty(strInGMT)) {
						// A missing zone is written as the C# literal "" so it compares equal to
						// another missing zone and no conversion is emitted.
						strInGMT = "\"\"";
					} else {
						strInGMT = IN.Owner.ToStringExpression(strInGMT, IN.Parent);
					}
					string strOutGMT = IN.GetAttribute("outgmt");
					if (string.IsNullOrEmpty(strOutGMT)) {
						strOutGMT = "\"\"";
					} else {
						strOutGMT = IN.Owner.ToStringExpression(strOutGMT, IN.Parent);
					}
					// This compares generated expression text rather than runtime values: two
					// identical zone expressions skip ConvertTimeZone, while equivalent but
					// differently written ones still convert.
					if (strInGMT == strOutGMT) {
						OUT.BodyText.Append("            this._" + IN.ID + " = " + strDate + ";\r\n");
					} else {
						OUT.BodyText.Append("            this._" + IN.ID + " = LordaTor.DateTime.ConvertTimeZone(" + strDate + ", " + strInGMT + ", " + strOutGMT + ");\r\n");
					}
				}

				// if instance of LordaTor.DateTime
				OUT.BodyText.Append("            if (this._" + IN.ID + " != null)\r\n");
				OUT.BodyText.Append("            {\r\n");
				// The inner content is compiled with this element as its parent, which lets the
				// placeholder handlers find this field by walking up the Parent chain.
				OUT.BodyText.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));
				OUT.BodyText.Append("            }\r\n\r\n");

				

				// Allowed Variable Operation
				OUT.Handled = true;

				// Parsed
				OUT.Finished = true;
			}
		}

		/// <summary>
		/// Resolves date placeholders to numeric expressions for arithmetic use; each one binds to
		/// the nearest enclosing dateformat element, and if none exists it leaves the tag unhandled
		/// for later handlers.
		/// </summary>
		public void Arithmetic(CompileContext IN, TagResult OUT) {
			// Return if parsed
			if (OUT.StopProcessing)
				return;

			// Arithmetic ${mm}
			if (IN.TagName == "{$mm}") {
				// Check Parent
				InCompileElement Parent = IN.Element;
				// The walk starts at the element itself, so a placeholder written directly in a
				// dateformat tag resolves to that tag.
				while (Parent != null) {
					if (Parent.Name == "dateformat") {
						OUT.Replacement = "this._" + Parent.ID + ".Value.Month";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					} else {
					}
					Parent = Parent.Parent;
				}
				// Else return non Parsed
				return;
			}
			// Arithmetic ${m}
			if (IN.TagName == "{$m}") {
				// Check Parent
				InCompileElement Parent = IN.Element;
				while (Parent != null) {
					if (Parent.Name == "dateformat") {
						OUT.Replacement = "this._" + Parent.ID + ".Value.Month";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					} else {
					}
					Parent = Parent.Parent;
				}
				// Else return non Parsed
				return;
			}
			// Arithmetic ${dd}
			if (IN.TagName == "{$dd}") {
				// Check Parent
				InCompileElement Parent = IN.Element;
				while (Parent != null) {
					if (Parent.Name == "dateformat") {
						OUT.Replacement = "this._" + Parent.ID + ".Value.Day";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					} else {
					}
					Parent = Parent.Parent;
				}
				// Else return non Parsed
				return;
			}
			// Arithmetic ${d}
			if (IN.TagName == "{$d}") {
				// Check Parent
				InCompileElement Parent = IN.Element;
				while (Parent != null) {
					if (Parent.Name == "dateformat") {
						OUT.Replacement = "this._" + Parent.ID + ".Value.Day";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					} else {
					}
					Parent = Parent.Parent;
				}
				// Else return non Parsed
				return;
			}
			// Arithmetic ${hh}
			if (IN.TagName == "{$hh}") {
				// Check Parent
				InCompileElement Parent = IN.Element;
				while (Parent != null) {
					if (Parent.Name == "dateformat") {
						OUT.Replacement = "this._" + Parent.ID + ".Value.Hour";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					} else {
					}
					Parent = Parent.Parent;
				}
				// Else return non Parsed
				return;
			}
			// Arithmetic ${h}
			if (IN.TagName == "{$h}") {
				// Check Parent
				InCompileElement Parent = IN.Element;
				while (Parent != null) {
					if (Parent.Name == "dateformat") {
						OUT.Replacement = "this._" + Parent.ID + ".Value.Hour";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					} else {
					}
					Parent = Parent.Parent;
				}
				// Else return non Parsed
				return;
			}
			// Arithmetic ${ii}
			if (IN.TagName == "{$ii}") {
				// Check Parent
				InCompileElement Parent = IN.Element;
				while (Parent != null) {
					if (Parent.Name == "dateformat") {
						OUT.Replacement = "this._" + Parent.ID + ".Value.Minute";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					} else {
					}
					Parent = Parent.Parent;
				}
				// Else return non Parsed
				return;
			}
			// Arithmetic ${i}
			if (IN.TagName == "{$i}") {
				// Check Parent
				InCompileElement Parent = IN.Element;
				while (Parent != null) {
					if (Parent.Name == "dateformat") {
						OUT.Replacement = "this._" + Parent.ID + ".Value.Minute";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					} else {
					}
					Parent = Parent.Parent;
				}
				// Else return non Parsed
				return;
			}
			// Arithmetic ${ss}
			if (IN.TagName == "{$ss}") {
				// Check Parent
				InCompileElement Parent = IN.Element;
				while (Parent != null) {
					if (Parent.Name == "dateformat") {
						OUT.Replacement = "this._" + Parent.ID + ".Value.Second";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					} else {
					}
					Parent = Parent.Parent;
				}
				// Else return non Parsed
				return;
			}
			// Arithmetic ${s}
			if (IN.TagName == "{$s}") {
				// Check Parent
				InCompileElement Parent = IN.Element;
				while (Parent != null) {
					if (Parent.Name == "dateformat") {
						OUT.Replacement = "this._" + Parent.ID + ".Value.Second";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					} else {
					}
					Parent = Parent.Parent;
				}
				// Else return non Parsed
				return;
			}
			// Arithmetic ${lll}
			if (IN.TagName == "{$lll}") {
				// Check Parent
				InCompileElement Parent = IN.Element;
				while (Parent != null) {
					if (Parent.Name == "dateformat") {
						OUT.Replacement = "this._" + Parent.ID + ".Value.Millisecond";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					} else {
					}
					Parent = Parent.Parent;
				}
				// Else return non Parsed
				return;
			}
			// Arithmetic ${l}
			if (IN.TagName == "{$l}") {
				// Check Parent
				InCompileElement Parent = IN.Element;
				while (Parent != null) {
					if (Parent.Name == "dateformat") {
						OUT.Replacement = "this._" + Parent.ID + ".Value.Millisecond";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					} else {
					}
					Parent = Parent.Parent;
				}
				// Else return non Parsed
				return;
			}
			// Arithmetic ${y}
			if (IN.TagName == "{$y}") {
				// Check parent
				InCompileElement Parent = IN.Element;
				// The exact "{$y}" check has to stay before the StartsWith branch; otherwise that
				// branch would catch it too.
				while (Parent != null) {
					if (Parent.Name == "dateformat") {
						OUT.Replacement = "this._" + Parent.ID + ".Value.Year";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					} else {
					}
					Parent = Parent.Parent;
				}
				// Else return no parsed
				return;
			}
			// Arithmetic ${y}
			// or ${yy}
			// or ${yyy}
			// or ${yyyy}
			if (IN.TagName.StartsWith("{$y")) {
				// Check parent
				InCompileElement Parent = IN.Element;
				while (Parent != null) {
					if (Parent.Name == "dateformat") {
						OUT.Replacement = "this._" + Parent.ID + ".Value.Year";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					} else {
					}
					Parent = Parent.Parent;
				}
				// Else return no parsed
				return;
			}
			// Arithmetic ${w}
			if (IN.TagName == "{$w}") {
				// Check parent
				InCompileElement Parent = IN.Element;
				while (Parent != null) {
					if (Parent.Name == "dateformat") {
						// DayOfWeek.ToString("d") gives the enum's numeric value, so Sunday
						// becomes 0 and Saturday becomes 6, and parsing it yields an int.
						OUT.Replacement = "int.Parse(this._" + Parent.ID + ".Value.DayOfWeek.ToString(\"d\"))";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					} else {
					}
					Parent = Parent.Parent;
				}
				// Else return no parst
				return;
			}
		}

		/// <summary>
		/// Resolves date placeholders to string expressions; doubled letters call padded getters,
		/// for example GetMonth(2) presumably gives "03" for March, while single letters use plain
		/// ToString, giving "3".
		/// </summary>
		public void String(CompileContext IN, TagResult OUT) {
			// Return if parsed
			if (OUT.StopProcessing) 
				return;
			// String ${mm}
			if (IN.TagName == "{$mm}") {
				// Check Parent
				InCompileElement Parent = IN.Element;
				while (Parent != null) {
					if (Parent.Name == "dateformat") {
						OUT.Replacement = "this._" + Parent.ID + ".GetMonth(2)";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					} else {
					}
					Parent = Parent.Parent;
				}
				// Else return non parsed
				return;
			}
			// String ${m}
			if (IN.TagName == "{$m}") {
				// Check Parent
				InCompileElement Parent = IN.Element;
				while (Parent != null) {
					if (Parent.Name == "dateformat") {
						OUT.Replacement = "this._" + Parent.ID + ".Value.Month.ToString()";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					} else {
					}
					Parent = Parent.Parent;
				}
				// Else return non parsed
				return;
			}
			// String ${dd}
			if (IN.TagName == "{$dd}") {
				// Check Parent
				InCompileElement Parent = IN.Element;
				while (Parent != null) {
					if (Parent.Name == "dateformat") {
						OUT.Replacement = "this._" + Parent.ID + ".GetDay(2)";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					} else {
					}
					Parent = Parent.Parent;
				}
				// Else return non parsed
				return;
			}
			// String ${d}
			if (IN.TagName == "{$d}") {
				// Check Parent
				InCompileElement Parent = IN.Element;
				while (Parent != null) {
					if (Parent.Name == "dateformat") {
						OUT.Replacement = "this._" + Parent.ID + ".Value.Day.ToString()";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					} else {
					}
					Parent = Parent.Parent;
				}
				// Else return non parsed
				return;
			}
			// String ${hh}
			if (IN.TagName == "{$hh}") {
				// Check parent
				InCompileElement Parent = IN.Element;
				while (Parent != null) {
					if (Parent.Name == "dateformat") {
						OUT.Replacement = "this._" + Parent.ID + ".GetHour(2)";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					} else {
					}
					Parent = Parent.Parent;
				}
				// Else return no parsed
				return;
			}
			// String ${h}
			if (IN.TagName == "{$h}") {
				// Check parent
				InCompileElement Parent = IN.Element;
				while (Parent != null) {
					if (Parent.Name == "dateformat") {
						OUT.Replacement = "this._" + Parent.ID + ".Value.Hour.ToString()";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					} else {
					}
					Parent = Parent.Parent;
				}
				// Else return no parsed
				return;
			}
			// String ${ii}
			if (IN.TagName == "{$ii}") {
				// Check parent
				InCompileElement Parent = IN.Element;
				while (Parent != null) {
					if (Parent.Name == "dateformat") {
						OUT.Replacement = "this._" + Parent.ID + ".GetMinute(2)";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					} else {
					}
					Parent = Parent.Parent;
				}
				// Else return no parsed
				return;
			}
			// String ${i}
			if (IN.TagName == "{$i}") {
				// Check parent
				InCompileElement Parent = IN.Element;
				while (Parent != null) {
					if (Parent.Name == "dateformat") {
						OUT.Replacement = "this._" + Parent.ID + ".Value.Minute.ToString()";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					} else {
					}
					Parent = Parent.Parent;
				}
				// Else return no parsed
				return;
			}
			// String ${ss}
			if (IN.TagName == "{$ss}") {
				// Check parent
				InCompileElement Parent = IN.Element;
				while (Parent != null) {
					if (Parent.Name == "dateformat") {
						OUT.Replacement = "this._" + Parent.ID + ".GetSecond(2)";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					} else {
					}
					Parent = Parent.Parent;
				}
				// Else return no parsed
				return;
			}
			// String ${s}
			if (IN.TagName == "{$s}") {
				// Check parent
				InCompileElement Parent = IN.Element;
				while (Parent != null) {
					if (Parent.Name == "dateformat") {
						OUT.Replacement = "this._" + Parent.ID + ".Value.Second.ToString()";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					} else {
					}
					Parent = Parent.Parent;
				}
				// Else return no parsed
				return;
			}
			// String ${lll}
			if (IN.TagName == "{$lll}") {
				// Check parent
				InCompileElement Parent = IN.Element;
				while (Parent != null) {
					if (Parent.Name == "dateformat") {
						// Milliseconds take a width of 3, so 7 ms presumably becomes "007".
						OUT.Replacement = "this._" + Parent.ID + ".GetMillisecond(3)";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					} else {
					}
					Parent = Parent.Parent;
				}
				// Else return no parsed
				return;
			}
			// String ${l}
			if (IN.TagName == "{$l}") {
				// Check parent
				InCompileElement Parent = IN.Element;
				while (Parent != null) {
					if (Parent.Name == "dateformat") {
						OUT.Replacement = "this._" + Parent.ID + ".Value.Millisecond.ToString()";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					} else {
					}
					Parent = Parent.Parent;
				}
				// Else return no parsed
				return;
			}
			// String ${y}
			if (IN.TagName == "{$y}") {
				// Check parent
				InCompileElement Parent = IN.Element;
				while (Parent != null) {
					if (Parent.Name == "dateformat") {
						OUT.Replacement = "this._" + Parent.ID + ".Value.Year.ToString()";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					} else {
					}
					Parent = Parent.Parent;
				}
				// Else return no parsed
				return;
			}
			// String ${y...}
			if (IN.TagName.StartsWith("{$y")) {
				// Check parent
				InCompileElement Parent = IN.Element;
				while (Parent != null) {
					if (Parent.Name == "dateformat") {
						// The width passed is the length of TagContent, so the number of "y"
						// letters, as far as TagContent holds them, sets the requested year width.
						OUT.Replacement = "this._" + Parent.ID + ".GetYear(" + IN.TagContent.Length + ")";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					} else {
					}
					Parent = Parent.Parent;
				}
				// Else return no parsed
				return;
			}
			// String ${w}
			if (IN.TagName == "{$w}") {
				// Check parent
				InCompileElement Parent = IN.Element;
				while (Parent != null) {
					if (Parent.Name == "dateformat") {
						OUT.Replacement = "this._" + Parent.ID + ".Value.DayOfWeek.ToString(\"d\")";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					} else {
					}
					Parent = Parent.Parent;
				}
				// Else return no parst
				return;
			}
			// String ${www}
			if (IN.TagName == "{$www}") {
				// Check parent
				InCompileElement Parent = IN.Element;
				while (Parent != null) {
					if (Parent.Name == "dateformat") {
						OUT.Replacement = "this._" + Parent.ID + ".GetWeek()";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					} else {
					}
					Parent = Parent.Parent;
				}
				// Else return no parst
				return;
			}
		}
	}
}
