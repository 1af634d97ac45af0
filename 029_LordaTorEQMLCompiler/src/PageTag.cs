/*
 * Turns page template tags into C# expression text that reads members of the page class through
 * "this.", in four forms: text output, numeric operands, date values and condition operands. Each
 * handler reads the tag's name, attribute code and content from the CompileContext, writes the
 * expression into the TagResult, and sets IsReplaced and StopProcessing. Because every handler
 * first checks StopProcessing, a handler called after another has matched does nothing. Handlers
 * also record, without duplicates, which request, form, query-string and URL names and which path
 * flags are used, in lists and flags on IN.Compiler that persist across tags. Request, form,
 * query-string and URL names are lowercased in place on IN, while session, application and cookie
 * keys keep their case.
 */
using System;

namespace LordaTor.EQMLCompiler
{
	/// <summary>
	/// Has no fields, so one instance can serve any number of tags; all recorded state lives on
	/// IN.Compiler. Attribute codes are mostly three letters, a source prefix (re, fo, qu, se, ap,
	/// and fa in Logical) plus a final letter that picks the conversion in the typed handlers: i to
	/// int, d to double, t to LordaTor.DateTime, b to bool. Codes longer than three characters
	/// ending in one of those letters are cookie reads.
	/// </summary>
	internal class PageTag
	{
		/// <summary>
		/// Produces an expression that yields text. Bare tag names map to path fields, time stamps
		/// or the page URL; three-letter codes map to request, form, query-string, session or
		/// application reads; longer codes are cookie reads; "url" reads a named URL field. If
		/// nothing matches, OUT is left untouched.
		/// </summary>
		public void String(CompileContext IN, TagResult OUT)
		{
			// Once any handler has set StopProcessing, this one leaves OUT as it is, so the first
			// match wins.
			if(OUT.StopProcessing)
			{
				return;
			}
			// A bare tag has no attribute code, so TagName alone selects the result. TagAttributes
			// must be non-null: a null value fails every equality test here and then throws at the
			// Length checks of the cookie branches.
			if(IN.TagAttributes == "")
			{
				switch(IN.TagName)
				{
					// Each path tag both sets its matching _IsUsed flag on IN.Compiler and returns
					// the matching this._ field. When adding a path tag, keep the flag and the
					// field name in step.
					case("{$sitepath}"):
						IN.Compiler._IsUsedSitePath = true;
						OUT.Replacement ="this._sitePath";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					case("{$physicalsitepath}"):
						IN.Compiler._IsUsedPhysicalSitePath = true;
						OUT.Replacement ="this._physicalSitePath";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					case("{$virtualdirectorypath}"):
						IN.Compiler._IsUsedVirtualDirectoryPath = true;
						OUT.Replacement ="this._virtualDirectoryPath";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					case("{$physicalvirtualdirectorypath}"):
						IN.Compiler._IsUsedPhysicalVirtualDirectoryPath = true;
						OUT.Replacement ="this._physicalVirtualDirectoryPath";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					case("{$applicationpath}"):
						IN.Compiler._IsUsedApplicationPath = true;
						OUT.Replacement ="this._applicationPath";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					case("{$physicalapplicationpath}"):
						IN.Compiler._IsUsedPhysicalApplicationPath = true;
						OUT.Replacement ="this._physicalApplicationPath";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					case("{$directorypath}"):
						IN.Compiler._IsUsedDirectoryPath = true;
						OUT.Replacement ="this._directoryPath";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					case("{$physicaldirectorypath}"):
						IN.Compiler._IsUsedPhysicalDirectoryPath = true;
						OUT.Replacement ="this._physicalDirectoryPath";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					// Here the mode is returned as text through ToString(); Logical returns the
					// same field unconverted for use in conditions.
					case("{$isstatic}"):
						IN.Compiler._IsUsedIsStatic = true;
						OUT.Replacement ="this._isStaticMode.ToString()";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					// Time tags record nothing on the compiler because they call System.DateTime
					// or LordaTor.DateTime directly instead of reading page fields. These text
					// forms end in ToString() or ToShortDateString(); DateTime() returns the same
					// values unconverted.
					case("{$now}"):
						OUT.Replacement = "System.DateTime.Now.ToString()";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					case("{$today}"):
						OUT.Replacement = "System.DateTime.Today.ToShortDateString()";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					case("{$weekstartdate}"):
						OUT.Replacement = "LordaTor.DateTime.GetWeekStartDate().ToString()";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					case("{$weekenddate}"):
						OUT.Replacement = "LordaTor.DateTime.GetWeekEndDate().ToString()";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					case("{$monthstartdate}"):
						OUT.Replacement = "LordaTor.DateTime.GetMonthStartDate().ToString()";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					case("{$monthenddate}"):
						OUT.Replacement = "LordaTor.DateTime.GetMonthEndDate().ToString()";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					case("{$quarterstartdate}"):
						OUT.Replacement = "LordaTor.DateTime.GetQuarterStartDate().ToString()";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					case("{$quarterenddate}"):
						OUT.Replacement = "LordaTor.DateTime.GetQuarterEndDate().ToString()";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					// Year bounds are built by adding the integer year to a string literal, which
					// concatenates them: the current year followed by "-1-1" or "-12-31". Month
					// and day are therefore unpadded, and no culture-dependent ToString is
					// involved.
					case("{$yearstartdate}"):
						OUT.Replacement = "(System.DateTime.Now.Year + \"-1-1\")";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					case("{$yearenddate}"):
						OUT.Replacement = "(System.DateTime.Now.Year + \"-12-31\")";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					// {$url} records an empty name in _UsedUrlList. The "url" attribute rule
					// further down builds "this._" + name + "Url", which for an empty name is
					// exactly the "this._Url" returned here, so both forms fit one entry format.
					case("{$url}"):
						if(!IN.Compiler._UsedUrlList.Contains(""))
						{
							IN.Compiler._UsedUrlList.Add("");
						}
						OUT.Replacement = "this._Url";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
				}
				// An unknown bare tag name returns without touching OUT, so IsReplaced keeps its
				// previous value and another handler may still match the tag.
				return;
			}
			// TagContent is lowercased in place, so IN itself changes and any later reader sees
			// the lowercased name. "Id" and "id" therefore share one list entry and one field. For
			// example, content "UserId" gives "userid" and the replacement this._requestuserid.
			if(IN.TagAttributes == "res")
			{
				//requeststring
				IN.TagContent = IN.TagContent.ToLower();
				if(!IN.Compiler._UsedRequestStringList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedRequestStringList.Add(IN.TagContent);
				}
				OUT.Replacement = "this._request" + IN.TagContent;
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			// The typed request codes rei, red, ret and reb return the same text field as res.
			// They differ only by also adding the name to _UsedRequestStringParseIntList. All four
			// use that one list, even though the other handlers treat red, ret and reb as double,
			// date and bool.
			if(IN.TagAttributes == "rei")
			{
				IN.TagContent = IN.TagContent.ToLower();
				if(!IN.Compiler._UsedRequestStringList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedRequestStringList.Add(IN.TagContent);
				}
				if(!IN.Compiler._UsedRequestStringParseIntList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedRequestStringParseIntList.Add(IN.TagContent);
				}
				OUT.Replacement = "this._request" + IN.TagContent;
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			if(IN.TagAttributes == "red")
			{
				IN.TagContent = IN.TagContent.ToLower();
				if(!IN.Compiler._UsedRequestStringList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedRequestStringList.Add(IN.TagContent);
				}
				if(!IN.Compiler._UsedRequestStringParseIntList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedRequestStringParseIntList.Add(IN.TagContent);						
				}
				OUT.Replacement = "this._request" + IN.TagContent;
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			if(IN.TagAttributes == "ret")
			{
				IN.TagContent = IN.TagContent.ToLower();
				if(!IN.Compiler._UsedRequestStringList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedRequestStringList.Add(IN.TagContent);
				}
				if(!IN.Compiler._UsedRequestStringParseIntList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedRequestStringParseIntList.Add(IN.TagContent);
				}
				OUT.Replacement = "this._request" + IN.TagContent;
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			if(IN.TagAttributes == "reb")
			{
				IN.TagContent = IN.TagContent.ToLower();
				if(!IN.Compiler._UsedRequestStringList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedRequestStringList.Add(IN.TagContent);
				}
				if(!IN.Compiler._UsedRequestStringParseIntList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedRequestStringParseIntList.Add(IN.TagContent);
				}
				OUT.Replacement = "this._request" + IN.TagContent;
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			// Form reads join every element of this.Form<name> with commas through
			// LordaTor.Text.Join, so a field holding two values yields both in one string. The
			// typed handlers instead take element [0] or pass the whole array.
			if(IN.TagAttributes == "fos")
			{
				IN.TagContent = IN.TagContent.ToLower();
				if(!IN.Compiler._UsedFormStringList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedFormStringList.Add(IN.TagContent);
				}
				OUT.Replacement = "LordaTor.Text.Join(this.Form" + IN.TagContent + ", \",\")";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			// The typed form codes foi, fod, fot and fob produce the same joined text as fos; they
			// only add the name to _UsedFormStringParseIntList as well.
			if(IN.TagAttributes == "foi")
			{
				IN.TagContent = IN.TagContent.ToLower();
				if(!IN.Compiler._UsedFormStringList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedFormStringList.Add(IN.TagContent);
				}
				if(!IN.Compiler._UsedFormStringParseIntList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedFormStringParseIntList.Add(IN.TagContent);
				}
				OUT.Replacement = "LordaTor.Text.Join(this.Form" + IN.TagContent + ", \",\")";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			if(IN.TagAttributes == "fod")
			{
				IN.TagContent = IN.TagContent.ToLower();
				if(!IN.Compiler._UsedFormStringList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedFormStringList.Add(IN.TagContent);
				}
				if(!IN.Compiler._UsedFormStringParseIntList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedFormStringParseIntList.Add(IN.TagContent);
				}
				OUT.Replacement = "LordaTor.Text.Join(this.Form" + IN.TagContent + ", \",\")";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			if(IN.TagAttributes == "fot")
			{
				IN.TagContent = IN.TagContent.ToLower();
				if(!IN.Compiler._UsedFormStringList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedFormStringList.Add(IN.TagContent);
				}
				if(!IN.Compiler._UsedFormStringParseIntList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedFormStringParseIntList.Add(IN.TagContent);
				}
				OUT.Replacement = "LordaTor.Text.Join(this.Form" + IN.TagContent + ", \",\")";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			if(IN.TagAttributes == "fob")
			{
				IN.TagContent = IN.TagContent.ToLower();
				if(!IN.Compiler._UsedFormStringList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedFormStringList.Add(IN.TagContent);
				}
				if(!IN.Compiler._UsedFormStringParseIntList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedFormStringParseIntList.Add(IN.TagContent);
				}
				OUT.Replacement = "LordaTor.Text.Join(this.Form" + IN.TagContent + ", \",\")";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			// Query-string reads reference this.QueryString followed by the lowercased name, so
			// content "Page" gives this.QueryStringpage. The typed qu codes below also enter the
			// name in _UsedQueryStringParseIntList.
			if(IN.TagAttributes == "qus")
			{
				IN.TagContent = IN.TagContent.ToLower();
				if(!IN.Compiler._UsedQueryStringStringList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedQueryStringStringList.Add(IN.TagContent);
				}
				OUT.Replacement = "this.QueryString" + IN.TagContent;
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			if(IN.TagAttributes == "qui")
			{
				IN.TagContent = IN.TagContent.ToLower();
				if(!IN.Compiler._UsedQueryStringStringList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedQueryStringStringList.Add(IN.TagContent);
				}
				if(!IN.Compiler._UsedQueryStringParseIntList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedQueryStringParseIntList.Add(IN.TagContent);
				}
				OUT.Replacement = "this.QueryString" + IN.TagContent;
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			if(IN.TagAttributes == "qud")
			{
				IN.TagContent = IN.TagContent.ToLower();
				if(!IN.Compiler._UsedQueryStringStringList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedQueryStringStringList.Add(IN.TagContent);
				}
				if(!IN.Compiler._UsedQueryStringParseIntList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedQueryStringParseIntList.Add(IN.TagContent);
				}
				OUT.Replacement = "this.QueryString" + IN.TagContent;
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			if(IN.TagAttributes == "qut")
			{
				IN.TagContent = IN.TagContent.ToLower();
				if(!IN.Compiler._UsedQueryStringStringList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedQueryStringStringList.Add(IN.TagContent);
				}
				if(!IN.Compiler._UsedQueryStringParseIntList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedQueryStringParseIntList.Add(IN.TagContent);
				}
				OUT.Replacement = "this.QueryString" + IN.TagContent;
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			if(IN.TagAttributes == "qub")
			{
				IN.TagContent = IN.TagContent.ToLower();
				if(!IN.Compiler._UsedQueryStringStringList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedQueryStringStringList.Add(IN.TagContent);
				}
				if(!IN.Compiler._UsedQueryStringParseIntList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedQueryStringParseIntList.Add(IN.TagContent);
				}
				OUT.Replacement = "this.QueryString" + IN.TagContent;
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			// Every session code yields the text form from GetSessionString whatever its final
			// letter, and records nothing on the compiler because the value is looked up by key
			// when the page runs. The key is TagContent placed between quotes unchanged and not
			// lowercased, so it must hold no quote or backslash for the generated string literal
			// to stay valid.
			if(IN.TagAttributes == "seo")
			{
				//session
				OUT.Replacement = "LordaTor.WebUtility.CurrentContext.GetSessionString(\"" + IN.TagContent + "\")";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			if(IN.TagAttributes == "ses")
			{
				OUT.Replacement = "LordaTor.WebUtility.CurrentContext.GetSessionString(\"" + IN.TagContent + "\")";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			if(IN.TagAttributes == "sei")
			{
				OUT.Replacement = "LordaTor.WebUtility.CurrentContext.GetSessionString(\"" + IN.TagContent + "\")";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			if(IN.TagAttributes == "sed")
			{
				OUT.Replacement = "LordaTor.WebUtility.CurrentContext.GetSessionString(\"" + IN.TagContent + "\")";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			if(IN.TagAttributes == "set")
			{
				OUT.Replacement = "LordaTor.WebUtility.CurrentContext.GetSessionString(\"" + IN.TagContent + "\")";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			if(IN.TagAttributes == "seb")
			{
				OUT.Replacement = "LordaTor.WebUtility.CurrentContext.GetSessionString(\"" + IN.TagContent + "\")";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			// Application codes mirror the session ones, calling GetApplicationString with the key
			// in its original case.
			if(IN.TagAttributes == "apo")
			{
				//application
				OUT.Replacement = "LordaTor.WebUtility.CurrentContext.GetApplicationString(\"" + IN.TagContent + "\")";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			if(IN.TagAttributes == "aps")
			{
				OUT.Replacement = "LordaTor.WebUtility.CurrentContext.GetApplicationString(\"" + IN.TagContent + "\")";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			if(IN.TagAttributes == "api")
			{
				OUT.Replacement = "LordaTor.WebUtility.CurrentContext.GetApplicationString(\"" + IN.TagContent + "\")";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			if(IN.TagAttributes == "apd")
			{
				OUT.Replacement = "LordaTor.WebUtility.CurrentContext.GetApplicationString(\"" + IN.TagContent + "\")";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			if(IN.TagAttributes == "apt")
			{
				OUT.Replacement = "LordaTor.WebUtility.CurrentContext.GetApplicationString(\"" + IN.TagContent + "\")";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			if(IN.TagAttributes == "apb")
			{
				OUT.Replacement = "LordaTor.WebUtility.CurrentContext.GetApplicationString(\"" + IN.TagContent + "\")";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			//cookie
			string _cookieGroupName;
			string _cookieGroupName2;
			string _cookieGroupName3;
			string _cookieGroupName4;
			string _cookieGroupName5;
			// Only codes longer than three characters reach the cookie tests. The last letter is
			// dropped and the rest becomes the cookie group passed to GetCookie, with TagContent
			// as the value name. For example, "prefsi" with content "Lang" fails the s test,
			// passes the i test, and gives GetCookie("prefs", "Lang"). In this handler every final
			// letter yields the same text call, and a code ending in any other letter falls
			// through untouched.
			if(IN.TagAttributes.Length > 3 && IN.TagAttributes.EndsWith("s"))
			{
				//cookies
				_cookieGroupName = IN.TagAttributes.Substring(0, IN.TagAttributes.Length - 1);
				OUT.Replacement = "LordaTor.WebUtility.CurrentContext.GetCookie(\"" + _cookieGroupName + "\", \"" + IN.TagContent + "\")";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			if(IN.TagAttributes.Length > 3 && IN.TagAttributes.EndsWith("i"))
			{
				//cookiei
				_cookieGroupName2 = IN.TagAttributes.Substring(0, IN.TagAttributes.Length - 1);
				OUT.Replacement = "LordaTor.WebUtility.CurrentContext.GetCookie(\"" + _cookieGroupName2 + "\", \"" + IN.TagContent + "\")";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			if(IN.TagAttributes.Length > 3 && IN.TagAttributes.EndsWith("d"))
			{
				//cookied
				_cookieGroupName3 = IN.TagAttributes.Substring(0, IN.TagAttributes.Length - 1);
				OUT.Replacement = "LordaTor.WebUtility.CurrentContext.GetCookie(\"" + _cookieGroupName3 + "\", \"" + IN.TagContent + "\")";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			if(IN.TagAttributes.Length > 3 && IN.TagAttributes.EndsWith("t"))
			{
				//cookiet
				_cookieGroupName4 = IN.TagAttributes.Substring(0, IN.TagAttributes.Length - 1);
				OUT.Replacement = "LordaTor.WebUtility.CurrentContext.GetCookie(\"" + _cookieGroupName4 + "\", \"" + IN.TagContent + "\")";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			if(IN.TagAttributes.Length > 3 && IN.TagAttributes.EndsWith("b"))
			{
				//cookieb
				_cookieGroupName5 =IN.TagAttributes.Substring(0, IN.TagAttributes.Length - 1);
				OUT.Replacement = "LordaTor.WebUtility.CurrentContext.GetCookie(\"" + _cookieGroupName5 + "\", \"" + IN.TagContent + "\")";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			// Lowercased content c becomes the field this._<c>Url and is recorded in _UsedUrlList,
			// so content "Home" gives this._homeUrl. This test comes after the cookie tests, but
			// "url" has length 3, so they never claim it. Any other unmatched code leaves OUT
			// untouched.
			if(IN.TagAttributes == "url")
			{
				IN.TagContent = IN.TagContent.ToLower();
				if(!IN.Compiler._UsedUrlList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedUrlList.Add(IN.TagContent);
				}
				OUT.Replacement = "this._" + IN.TagContent + "Url";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}			 
		}

		/// <summary>
		/// Produces a numeric operand. Only i and d codes are handled here. Request and
		/// query-string text goes through int.Parse or double.Parse, form fields parse their first
		/// element, session and application objects are cast, and codes longer than three
		/// characters parse cookie text. Bare tags and other codes leave OUT untouched.
		/// </summary>
		public void Arithmetic(CompileContext IN, TagResult OUT)
		{
			if(OUT.StopProcessing)
			{
				return;
			}
			// The name is recorded in both request lists exactly as String() does, so a name used
			// in several contexts still gets one entry per list. Parsing runs in the generated
			// code, so a non-integer value raises FormatException when the page runs, not during
			// compilation.
			if(IN.TagAttributes == "rei")
			{
				//requeststring
				IN.TagContent = IN.TagContent.ToLower();
				if(!IN.Compiler._UsedRequestStringList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedRequestStringList.Add(IN.TagContent);
				}
				if(!IN.Compiler._UsedRequestStringParseIntList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedRequestStringParseIntList.Add(IN.TagContent);
				}
				OUT.Replacement = "int.Parse(this._request" + IN.TagContent + ")";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			if(IN.TagAttributes == "red")
			{
				//requeststring
				IN.TagContent = IN.TagContent.ToLower();
				if(!IN.Compiler._UsedRequestStringList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedRequestStringList.Add(IN.TagContent);
				}
				if(!IN.Compiler._UsedRequestStringParseIntList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedRequestStringParseIntList.Add(IN.TagContent);
				}
				OUT.Replacement = "double.Parse(this._request" + IN.TagContent + ")";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			// Form fields are indexed with [0], so only the first value of a repeated field is
			// parsed, and the field must hold at least one value when the expression runs.
			if(IN.TagAttributes == "foi")
			{
				//form
				IN.TagContent = IN.TagContent.ToLower();
				if(!IN.Compiler._UsedFormStringList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedFormStringList.Add(IN.TagContent);
				}
				if(!IN.Compiler._UsedFormStringParseIntList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedFormStringParseIntList.Add(IN.TagContent);
				}
				OUT.Replacement = "int.Parse(this.Form" + IN.TagContent + "[0])";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			if(IN.TagAttributes == "fod")
			{
				IN.TagContent = IN.TagContent.ToLower();
				if(!IN.Compiler._UsedFormStringList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedFormStringList.Add(IN.TagContent);
				}
				if(!IN.Compiler._UsedFormStringParseIntList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedFormStringParseIntList.Add(IN.TagContent);
				}
				OUT.Replacement = "double.Parse(this.Form" + IN.TagContent + "[0])";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			if(IN.TagAttributes == "qui")
			{
				//querystring
				IN.TagContent = IN.TagContent.ToLower();
				if(!IN.Compiler._UsedQueryStringStringList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedQueryStringStringList.Add(IN.TagContent);
				}
				if(!IN.Compiler._UsedQueryStringParseIntList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedQueryStringParseIntList.Add(IN.TagContent);
				}
				OUT.Replacement = "int.Parse(this.QueryString" + IN.TagContent + ")";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			if(IN.TagAttributes == "qud")
			{
				IN.TagContent = IN.TagContent.ToLower();
				if(!IN.Compiler._UsedQueryStringStringList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedQueryStringStringList.Add(IN.TagContent);
				}
				if(!IN.Compiler._UsedQueryStringParseIntList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedQueryStringParseIntList.Add(IN.TagContent);
				}
				OUT.Replacement = "double.Parse(this.QueryString" + IN.TagContent + ")";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			// Session and application values are cast, not parsed. The stored object must already
			// be a boxed int, or a boxed double for sed and apd, because unboxing to any other
			// type throws InvalidCastException.
			if(IN.TagAttributes == "sei")
			{
				//session
				OUT.Replacement = "((int)LordaTor.WebUtility.CurrentContext.GetSession(\"" + IN.TagContent + "\"))";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			if(IN.TagAttributes == "sed")
			{
				//session
				OUT.Replacement = "((double)LordaTor.WebUtility.CurrentContext.GetSession(\"" + IN.TagContent + "\"))";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			if(IN.TagAttributes == "api")
			{
				//application
				OUT.Replacement = "((int)LordaTor.WebUtility.CurrentContext.GetApplication(\"" + IN.TagContent + "\"))";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			if(IN.TagAttributes == "apd")
			{
				OUT.Replacement = "((double)LordaTor.WebUtility.CurrentContext.GetApplication(\"" + IN.TagContent + "\"))";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			// Cookie values go through int.Parse or double.Parse instead of a cast. The group name
			// is the code minus its last letter: "cartd" with content "Total" gives
			// double.Parse(GetCookie("cart", "Total")).
			string _cookieGroupName;
			string _cookieGroupName2;
			if(IN.TagAttributes.Length > 3 && IN.TagAttributes.EndsWith("i"))
			{
				//cookiei
				_cookieGroupName = IN.TagAttributes.Substring(0, IN.TagAttributes.Length - 1);
				OUT.Replacement = "int.Parse(LordaTor.WebUtility.CurrentContext.GetCookie(\"" + _cookieGroupName + "\", \"" + IN.TagContent + "\"))";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			if(IN.TagAttributes.Length > 3 && IN.TagAttributes.EndsWith("d"))
			{
				//cookied
				_cookieGroupName2 = IN.TagAttributes.Substring(0, IN.TagAttributes.Length - 1);
				OUT.Replacement = "double.Parse(LordaTor.WebUtility.CurrentContext.GetCookie(\"" + _cookieGroupName2 + "\", \"" + IN.TagContent + "\"))";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}			
		}

		/// <summary>
		/// Produces a LordaTor.DateTime value. Bare date tags call the LordaTor.DateTime getters
		/// without ToString, so the result stays a date rather than text. The t codes parse
		/// request, form (first element), query-string and cookie text through
		/// LordaTor.DateTime.Parse, while set and apt cast stored objects. Path tags and
		/// {$isstatic} are not handled here.
		/// </summary>
		public void DateTime(CompileContext IN, TagResult OUT)
		{
			if(OUT.StopProcessing)
			{
				return;
			}
			if(IN.TagAttributes == "")
			{
				switch(IN.TagName)
				{
					// {$now} and {$today} go through LordaTor.DateTime here, whereas String()
					// reads System.DateTime directly.
					case("{$now}"):
						OUT.Replacement = "LordaTor.DateTime.GetNow()";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					case("{$today}"):
						OUT.Replacement = "LordaTor.DateTime.GetToday()";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					case("{$weekstartdate}"):
						OUT.Replacement = "LordaTor.DateTime.GetWeekStartDate()";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					case("{$weekenddate}"):
						OUT.Replacement = "LordaTor.DateTime.GetWeekEndDate()";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					case("{$monthstartdate}"):
						OUT.Replacement = "LordaTor.DateTime.GetMonthStartDate()";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					case("{$monthenddate}"):
						OUT.Replacement = "LordaTor.DateTime.GetMonthEndDate()";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					case("{$quarterstartdate}"):
						OUT.Replacement = "LordaTor.DateTime.GetQuarterStartDate()";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					case("{$quarterenddate}"):
						OUT.Replacement = "LordaTor.DateTime.GetQuarterEndDate()";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					// Year bounds use dedicated getters here instead of the string concatenation
					// used by String().
					case("{$yearstartdate}"):
						OUT.Replacement = "LordaTor.DateTime.GetYearStartDate()";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
					case("{$yearenddate}"):
						OUT.Replacement = "LordaTor.DateTime.GetYearEndDate()";
						OUT.IsReplaced = true;
						OUT.StopProcessing = true;
						return;
				}
				return;
			}		
			// The name is lowercased and recorded in both request lists just as String() does for
			// ret, so the names referenced match across contexts.
			if(IN.TagAttributes == "ret")
			{
				//requeststring
				IN.TagContent = IN.TagContent.ToLower();
				if(!IN.Compiler._UsedRequestStringList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedRequestStringList.Add(IN.TagContent);
				}
				if(!IN.Compiler._UsedRequestStringParseIntList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedRequestStringParseIntList.Add(IN.TagContent);
				}
				OUT.Replacement = "LordaTor.DateTime.Parse(this._request" + IN.TagContent + ")";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			if(IN.TagAttributes == "fot")
			{
				IN.TagContent = IN.TagContent.ToLower();
				if(!IN.Compiler._UsedFormStringList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedFormStringList.Add(IN.TagContent);
				}
				if(!IN.Compiler._UsedFormStringParseIntList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedFormStringParseIntList.Add(IN.TagContent);
				}
				OUT.Replacement = "LordaTor.DateTime.Parse(this.Form" + IN.TagContent + "[0])";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			if(IN.TagAttributes == "qut")
			{
				//querystring
				IN.TagContent = IN.TagContent.ToLower();
				if(!IN.Compiler._UsedQueryStringStringList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedQueryStringStringList.Add(IN.TagContent);
				}
				if(!IN.Compiler._UsedQueryStringParseIntList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedQueryStringParseIntList.Add(IN.TagContent);
				}
				OUT.Replacement = "LordaTor.DateTime.Parse(this.QueryString" + IN.TagContent + ")";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			// No parsing is applied: the stored session or application object must already be a
			// LordaTor.DateTime for the cast to succeed.
			if(IN.TagAttributes == "set")
			{
				//session
				OUT.Replacement = "((LordaTor.DateTime)LordaTor.WebUtility.CurrentContext.GetSession(\"" + IN.TagContent + "\"))";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			if(IN.TagAttributes == "apt")
			{
				OUT.Replacement = "((LordaTor.DateTime)LordaTor.WebUtility.CurrentContext.GetApplication(\"" + IN.TagContent + "\"))";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			// Codes of four or more characters ending in t are cookie groups. For example,
			// "visitt" with content "Last" yields LordaTor.DateTime.Parse(GetCookie("visit",
			// "Last")).
			if(IN.TagAttributes.Length > 3 && IN.TagAttributes.EndsWith("t"))
			{
				//cookiet
				string _cookieGroupName = IN.TagAttributes.Substring(0, IN.TagAttributes.Length - 1);
				OUT.Replacement = "LordaTor.DateTime.Parse(LordaTor.WebUtility.CurrentContext.GetCookie(\"" + _cookieGroupName + "\", \"" + IN.TagContent + "\"))";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
		}

		/// <summary>
		/// Produces operands for conditions. b codes convert through LordaTor.Convert.ToBool, fa
		/// codes hand the whole form array to LordaTor.Convert, o codes return session or
		/// application objects uncast, and seb and apb unbox to bool.
		/// </summary>
		public void Logical(CompileContext IN, TagResult OUT)
		{
			if(OUT.StopProcessing)
			{
				return;
			}
			// Unlike every other test in this class, this one ignores TagAttributes, so it also
			// claims {$isstatic} tags that carry an attribute code. It returns the field itself,
			// not text.
			if(IN.TagName == "{$isstatic}")
			{
				IN.Compiler._IsUsedIsStatic = true;
				OUT.Replacement ="this._isStaticMode";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			// Example: content "Agree" gives LordaTor.Convert.ToBool(this._requestagree), and
			// "agree" is entered in both request lists.
			if(IN.TagAttributes == "reb")
			{
				IN.TagContent = IN.TagContent.ToLower();
				if(!IN.Compiler._UsedRequestStringList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedRequestStringList.Add(IN.TagContent);
				}
				if(!IN.Compiler._UsedRequestStringParseIntList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedRequestStringParseIntList.Add(IN.TagContent);
				}
				OUT.Replacement = "LordaTor.Convert.ToBool(this._request" + IN.TagContent + ")";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			// fob converts only element [0] of the form field, while fab below passes the whole
			// array.
			if(IN.TagAttributes == "fob")
			{
				IN.TagContent = IN.TagContent.ToLower();
				if(!IN.Compiler._UsedFormStringList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedFormStringList.Add(IN.TagContent);
				}
				if(!IN.Compiler._UsedFormStringParseIntList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedFormStringParseIntList.Add(IN.TagContent);
				}
				OUT.Replacement = "LordaTor.Convert.ToBool(this.Form" + IN.TagContent + "[0])";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			// fa codes pass the form array itself rather than one element or a joined string. fas
			// returns this.Form<name> unchanged and records the name only in _UsedFormStringList,
			// since no conversion is applied.
			if(IN.TagAttributes == "fas")
			{
				IN.TagContent = IN.TagContent.ToLower();
				if(!IN.Compiler._UsedFormStringList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedFormStringList.Add(IN.TagContent);
				}
				OUT.Replacement = "this.Form" + IN.TagContent;
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			if(IN.TagAttributes == "fai")
			{
				IN.TagContent = IN.TagContent.ToLower();
				if(!IN.Compiler._UsedFormStringList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedFormStringList.Add(IN.TagContent);
				}
				if(!IN.Compiler._UsedFormStringParseIntList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedFormStringParseIntList.Add(IN.TagContent);
				}
				// The whole array goes to LordaTor.Convert, so how several posted values are
				// combined depends on that converter.
				OUT.Replacement = "LordaTor.Convert.ToInt(this.Form" + IN.TagContent + ")";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			if(IN.TagAttributes == "fad")
			{
				IN.TagContent = IN.TagContent.ToLower();
				if(!IN.Compiler._UsedFormStringList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedFormStringList.Add(IN.TagContent);
				}
				if(!IN.Compiler._UsedFormStringParseIntList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedFormStringParseIntList.Add(IN.TagContent);
				}
				OUT.Replacement = "LordaTor.Convert.ToDouble(this.Form" + IN.TagContent + ")";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			if(IN.TagAttributes == "fat")
			{
				IN.TagContent = IN.TagContent.ToLower();
				if(!IN.Compiler._UsedFormStringList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedFormStringList.Add(IN.TagContent);
				}
				if(!IN.Compiler._UsedFormStringParseIntList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedFormStringParseIntList.Add(IN.TagContent);
				}
				OUT.Replacement = "LordaTor.Convert.ToDateTime(this.Form" + IN.TagContent + ")";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			if(IN.TagAttributes == "fab")
			{
				IN.TagContent = IN.TagContent.ToLower();
				if(!IN.Compiler._UsedFormStringList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedFormStringList.Add(IN.TagContent);
				}
				if(!IN.Compiler._UsedFormStringParseIntList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedFormStringParseIntList.Add(IN.TagContent);
				}
				OUT.Replacement = "LordaTor.Convert.ToBool(this.Form" + IN.TagContent + ")";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			if(IN.TagAttributes == "qub")
			{
				IN.TagContent = IN.TagContent.ToLower();
				if(!IN.Compiler._UsedQueryStringStringList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedQueryStringStringList.Add(IN.TagContent);
				}
				if(!IN.Compiler._UsedQueryStringParseIntList.Contains(IN.TagContent))
				{
					IN.Compiler._UsedQueryStringParseIntList.Add(IN.TagContent);
				}
				OUT.Replacement = "LordaTor.Convert.ToBool(this.QueryString" + IN.TagContent + ")";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			// seo and apo return the stored object uncast. seb and apb unbox to bool, which throws
			// InvalidCastException when the stored value is not a boxed bool.
			if(IN.TagAttributes == "seo")
			{
				OUT.Replacement = "LordaTor.WebUtility.CurrentContext.GetSession(\"" + IN.TagContent + "\")";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			if(IN.TagAttributes == "seb")
			{
				OUT.Replacement = "((bool)LordaTor.WebUtility.CurrentContext.GetSession(\"" + IN.TagContent + "\"))";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			if(IN.TagAttributes == "apo")
			{
				OUT.Replacement = "LordaTor.WebUtility.CurrentContext.GetApplication(\"" + IN.TagContent + "\")";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			if(IN.TagAttributes == "apb")
			{
				OUT.Replacement = "((bool)LordaTor.WebUtility.CurrentContext.GetApplication(\"" + IN.TagContent + "\"))";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
			// Cookie codes ending in b convert through LordaTor.Convert.ToBool rather than a cast.
			// For example, "optsb" with content "Dark" gives ToBool(GetCookie("opts", "Dark")). An
			// attribute matching no test leaves OUT untouched.
			if(IN.TagAttributes.Length > 3 && IN.TagAttributes.EndsWith("b"))
			{
				//cookieb
				string _cookieGroupName = IN.TagAttributes.Substring(0, IN.TagAttributes.Length - 1);
				OUT.Replacement = "LordaTor.Convert.ToBool(LordaTor.WebUtility.CurrentContext.GetCookie(\"" + _cookieGroupName + "\", \"" + IN.TagContent + "\"))";
				OUT.IsReplaced = true;
				OUT.StopProcessing = true;
				return;
			}
		}
	}
}
