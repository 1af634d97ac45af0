using System;
using System.Text;

namespace LordaTor.EQMLCompiler {
	/// <summary>
	/// Handler for the "urlencode" tag; it emits a private method that builds the inner content and
	/// returns it URL-encoded, and calls that method from the body.
	/// </summary>
	internal class UrlEncode {
		public int No = 0;

		public void Compile(InCompileElement IN, CompileOutput OUT) {
			// Return if parsed
			if (OUT.Finished)
				return;

			// Set InCompileElement ID
			if (IN.Name == "urlencode") {
				// Set Default ID
				if (IN.GetNotEmptyAttribute(ref IN.ID, "id")) {
					// Check whether ID exists
					if (IN.Owner.UsedIds.Contains("urlencode" + IN.ID.ToLower())) {
						// Exists
						// Set ID
						do {
							// No only grows, so numbers taken once are never reused by this
							// handler, even across elements.
							No++;
							IN.ID = No.ToString();
						} while (IN.Owner.UsedIds.Contains("urlencode" + IN.ID));
					} else {
						// Not Exists
					}
				} else {
					//Set ID
					do {
						No++;
						IN.ID = No.ToString();
					} while (IN.Owner.UsedIds.Contains("urlencode" + IN.ID));
				}
				// Generate codes
				string MethodName = "UrlEncode" + IN.ID;
				// The ID is rewritten with a "urlEncode" prefix so nested placeholders and the
				// UsedIds entry refer to the same name.
				IN.ID = "urlEncode" + IN.ID;
				IN.Owner.UsedIds.Add(IN.ID.ToLower());
				
				// Must invoke before setting cs code
				OUT.BodyText.Append("            result.Append(this." + MethodName + "());\r\n");

				// Define URLEncode Method												
				OUT.ExtraText.Append("        private string " + MethodName + "()\r\n");
				OUT.ExtraText.Append("        {\r\n");
				OUT.ExtraText.Append("            System.Text.StringBuilder result = new System.Text.StringBuilder();\r\n");
				// Inner content is compiled in the context of this element, so nested text appends
				// to the method's own local result rather than the caller's.
				OUT.ExtraText.Append(IN.Owner.CompileInner(IN.InnerEQML, IN));
				OUT.ExtraText.Append("            return System.Web.HttpUtility.UrlEncode(result.ToString());\r\n");
				OUT.ExtraText.Append("        }\r\n\r\n");

				

				// Allowed Variable Operation
				OUT.Handled = true;

				// Parsed
				OUT.Finished = true;
			}
		}
	}
}
