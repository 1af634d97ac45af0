/*
 * Compiles EQML source into C# text by splitting Content into top-level element blocks and the
 * plain text between them. Plain text goes to a ContentCompiler that carries the TagCompiling
 * handlers. Each element block goes through CompileElement, which first swaps its own nested
 * blocks for "{--protectedN--}" placeholders. It then raises ElementCompiling so handlers can emit
 * body, field and extra code, and compiles each protected block with a nested TagProcessor,
 * splicing that code back in where its placeholder was. Results collect in CodeBody,
 * FieldDeclarations and OutputText, and Reset clears them so one instance can compile several
 * blocks in turn.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Text;

namespace LordaTor.EQMLCompiler {
	internal class TagProcessor {
		#region Fileds protected
		/// <summary>
		/// Passed on as Owner to every compiled element, and to every ContentCompiler and nested
		/// processor.
		/// </summary>
		public CodeCompiler Compiler; /* Caller */ 
		/// <summary>
		/// Becomes the Parent of each element compiled here; nested processors use the current
		/// element instead, so handlers can walk up the element chain.
		/// </summary>
		public InCompileElement ParentElement; /* Parent */  
		/// <summary>
		/// Selects the regexes: empty matches any tag, a trailing colon matches any tag starting
		/// with that prefix, and anything else matches only that exact tag name.
		/// </summary>
		public string TagName; /* Name */ 
		public string Content; /* Source */ 
		/// <summary>
		/// Receives the handlers' ExtraText after placeholder resolution, plus the extra output of
		/// nested processors.
		/// </summary>
		public StringBuilder OutputText = new StringBuilder(); /* Extra CS */
		public StringBuilder FieldDeclarations = new StringBuilder();
		public StringBuilder CodeBody = new StringBuilder(); /* Final CS */
		#endregion

		#region Fileds private
		private CompileElementHandler elementCompiling;
		private CompileTagEventHander tagCompiling;
		
		/// <summary>
		/// Element and output of the latest CompileElement call; the output object is reused
		/// between calls, and the Resolve methods read currentElement after the handlers run.
		/// </summary>
		private InCompileElement currentElement;
		private CompileOutput currentOutput;
		private int protectedCapacity; // Size of string[]
		private int protectedCount; // Count of string[], and used as next index
		/// <summary>
		/// Holds the source of each nested block cut out by ProtectBlock; index N belongs to
		/// placeholder {--protectedN--}.
		/// </summary>
		private string[] protectedBlocks; // Stores protected nested tag blocks
		#endregion 
		#region Events
		public event CompileElementHandler ElementCompiling {
			add {
				// Subscription changes are made under a lock on this instance.
				lock (this) {
					elementCompiling += value;
				}
			}
			remove {
				lock (this) {
					elementCompiling -= value;
				}
			}
		}

		public event CompileTagEventHander TagCompiling
		{
			add {
				lock (this)
				{
					tagCompiling += value;
				}
			}
			remove {
				lock (this)
				{
					tagCompiling -= value;
				}
			}
		}
		#endregion
		
		#region Methods public
		/// <summary>
		/// Split between EQML and CS
		/// </summary>
		public void CompileMatchedTags() {
			// Exit if Content is null or empty
			if (Content == null || Content.Length == 0)
				return;
			// Regex and Match
			Regex ra, rm;
			// mca holds the open-tag matches and mcm the close-tag matches, each in source order.
			MatchCollection mca, mcm;
			int mi, ml, mj, i, j;
			// Set default Regex
			// In this mode, TagName may be equal to
			// "null", "", ":", "anytag", "anytag:"
			// or "delign:anytag", and "delign:anytag:"
			if (string.IsNullOrEmpty(TagName)) {
				// Open tag
				// <...>
				string ea = @"<[\w#]+?(\s+?\w+?\s*?=\s*?"".*?"")*?\s*?>";
				ra = new Regex(ea, RegexOptions.Singleline);
				// Close tag
				// </...>
				string em = @"</[\w#]+?>";
				rm = new Regex(em, RegexOptions.Singleline);
			} else if (TagName[TagName.Length - 1] == ':') {
				// "anytag:"
				TagName = TagName.ToLower();
				// Open tag
				string ea = @"<" + TagName + @"[\w#]+?(\s+?\w+?\s*?=\s*?"".*?"")*?\s*?>";
				ra = new Regex(ea, RegexOptions.IgnoreCase | RegexOptions.Singleline);
				// Close tag
				string em = @"</" + TagName + @"[\w#]+?>";
				rm = new Regex(em, RegexOptions.IgnoreCase | RegexOptions.Singleline);
			} else {
				// "delign" or "delign:anytag"
				// in this situation
				// remain "delign" or "delign:" unparsed
				// only parse "delign:anytag"
				TagName = TagName.ToLower();
				// Open tag
				string ea = @"<" + TagName + @"(\s+?\w+?\s*?=\s*?"".*?"")*?\s*?>";
				ra = new Regex(ea, RegexOptions.IgnoreCase | RegexOptions.Singleline);
				// Close tag
				string em = @"</" + TagName + @">";
				rm = new Regex(em, RegexOptions.IgnoreCase | RegexOptions.Singleline);
			}
			// Get matches
			mca = ra.Matches(Content);
			mcm = rm.Matches(Content);
			// Empty is OK, count of matches must be equal
			if (mca == null && mcm == null) {
				return;
			} else if (mca == null) {
				// Throw CompileException
				var e = new Exception("开标签与闭标签个数不一致，开标签0个，闭标签" + mcm.Count + "个");
				throw e;
			} else if (mcm == null) {
				// Throw CompileException
				var e = new Exception("开标签与闭标签个数不一致，开标签" + mca.Count + "个，闭标签0个");
				throw e;
			} else if (mca.Count != mcm.Count) {
				// Not Equal
				// Throw CompileException
				var e = new Exception("开标签与闭标签个数不一致，开标签" + mca.Count + "个，闭标签" + mcm.Count + "个");
				// Open and close tags must balance in number, otherwise compilation stops with an
				// exception that reports both counts.
				throw e;
			}
			// Equal
			if (mca.Count > 0) {
				// Flags
				j = 0;
				// mca.Count is also equal to mcm.Count
				ml = mca.Count;
				// TagIndex[k] and XMLIndex[k] hold the open and close match indexes of the k-th
				// top-level pair; j counts the pairs found.
				int[] TagIndex = new int[ml];
				int[] XMLIndex = new int[ml];
				for (mi = 0; mi < ml; mi++) {
					// Skip tags nested inside the previous pair
					if (mi > 0 && mca[mi].Index < mcm[XMLIndex[j-1]].Index) {
						continue;
					}
					// find closediv
					for (mj = 0; mj < ml; mj++) {
						// A close tag pairs with this open tag when the opens from mi onward that
						// lie before it (a1) equal the closes between the open tag and it (a2).
						// For "<a><b></b></a>", with opens at 0 and 3 and closes at 6 and 10,
						// close 6 gives a1=2, a2=1, and close 10 gives a1=2, a2=2, so <a> pairs
						// with </a> and <b> is then skipped as nested.
						if (mcm[mj].Index > mca[mi].Index) {
							int a1 = 0, a2 = 0;
							for (i = mi; i < ml; i++) {
								if (mca[i].Index < mcm[mj].Index) {
									a1++;
								}
							}
							for (i = 0; i <= mj; i++) {
								if (mcm[i].Index <= mcm[mj].Index && mcm[i].Index > mca[mi].Index) {
									a2++;
								}
							}
							if (a1 == a2) {
								TagIndex[j] = mi;
								XMLIndex[j] = mj;
								j++;
								break;
							} else {
							}
						} else {
						}
					}
				}
				// i keeps the content length as the end of the trailing text slice.
				i = Content.Length;
				// Text before the first tag is compiled as plain content.
				if (mca[0].Index > 0) {
				var leading = new ContentCompiler();
                leading.Compiler = Compiler;
                leading.Element = ParentElement;
                leading.Content = Content.Substring(0, mca[TagIndex[0]].Index);
                leading.CompileTag += tagCompiling;
                CodeBody.Append(leading.GenerateContentCode());
				}
				for (mj = 0; mj < j; mj++) {
					mi = mca[TagIndex[mj]].Index;
					// ml spans from the start of the open tag to the end of its close tag, so the
					// block includes both tags.
					ml = mcm[XMLIndex[mj]].Index + mcm[XMLIndex[mj]].Length - mi;
						// The total open-tag count becomes the capacity of protectedBlocks for
						// this element.
						CodeBody.Append(CompileElement(Content.Substring(mi, ml), mca.Count));
					if (mj != j - 1) {
						// Text between this pair and the next one is compiled as plain content;
						// empty gaps are skipped.
						mi = mcm[XMLIndex[mj]].Index + mcm[XMLIndex[mj]].Length;
						ml = mca[TagIndex[mj + 1]].Index - mi;
						if (ml > 0) {
							var cc = new ContentCompiler();
                            cc.Compiler = Compiler;
                            cc.Element = ParentElement;
                            cc.Content = Content.Substring(mi, ml);
                            cc.CompileTag += tagCompiling;
                            CodeBody.Append(cc.GenerateContentCode());
						}
						continue;
					} else {
						// After the last pair, the rest of Content is compiled as plain content.
						mi = mcm[XMLIndex[mj]].Index + mcm[XMLIndex[mj]].Length;
						ml = i - mi;
						if (ml > 0) {
							var cc = new ContentCompiler();
                            cc.Compiler = Compiler;
                            cc.Element = ParentElement;
                            cc.Content = Content.Substring(mi, ml);
                            cc.CompileTag += tagCompiling;
                            CodeBody.Append(cc.GenerateContentCode());
						}
					}
				}
				return;
			}
			// With no tags matched, the whole Content is plain content.
			var ct = new ContentCompiler();
            ct.Compiler = Compiler;
            ct.Element = ParentElement;
            ct.Content = Content;
            ct.CompileTag += tagCompiling;
            CodeBody.Append(ct.GenerateContentCode());
			return;
		}

		/// <summary>
		/// Clear all data
		/// </summary>
		public void Reset() {
			// Clears every buffer and the reused output so the next protected block starts without
			// text from the previous one.
			CodeBody.Remove(0, CodeBody.Length);
			OutputText.Remove(0, OutputText.Length);
			FieldDeclarations.Remove(0, FieldDeclarations.Length);
			currentElement = null;
			if (currentOutput != null) {
				currentOutput.BodyText.Remove(0, currentOutput.BodyText.Length);
				currentOutput.ExtraText.Remove(0, currentOutput.ExtraText.Length);
				currentOutput.FieldDeclarations.Remove(0, currentOutput.FieldDeclarations.Length);
				currentOutput = null;
			}
		}
		#endregion
		#region Methods private
		/// <summary>
		/// Compiles one matched element block (case1) and returns its C# text; case2 sizes the
		/// protected-block array. The returned StringBuilder is the reused output buffer, so
		/// callers must copy it before the next call clears it. With no ElementCompiling handlers,
		/// the block is emitted as a literal result.Append call.
		/// </summary>
		private StringBuilder CompileElement(string case1, int case2) {
			if (elementCompiling != null) {
				currentElement = new InCompileElement(case1, TagName);
				if (currentOutput == null) {
					currentOutput = new CompileOutput();
				} else {
					// Flags and buffers are reset because the same CompileOutput serves every
					// element, and handlers like DateFormat.Compile return at once while Finished
					// is still set.
					currentOutput.Finished = false;
					currentOutput.Handled = false;
					currentOutput.BodyText.Remove(0, currentOutput.BodyText.Length);
					currentOutput.ExtraText.Remove(0, currentOutput.ExtraText.Length);
					currentOutput.FieldDeclarations.Remove(0, currentOutput.FieldDeclarations.Length);
				}
				protectedCapacity = case2;
				protectedCount = 0;
				currentElement.Owner = Compiler;
				// New
				currentElement.Processor = this;
				currentElement.Parent = ParentElement;
				// Nested element blocks become placeholders before handlers see InnerEQML, so each
				// handler deals only with its own level.
				currentElement.InnerEQML = ProtectNestedTags(currentElement.InnerEQML);
				// ID and Replace are reset so handlers start from a clean element; Replace stays
				// null unless a handler fills it.
				currentElement.ID = "";
				currentElement.Replace = null;
				elementCompiling(currentElement, currentOutput);
				FieldDeclarations.Append(currentOutput.FieldDeclarations);
				if (currentOutput.ExtraText.Length > 0) {
					// When extra text exists it is resolved and moved into OutputText, and
					// BodyText is then returned without its own placeholder resolution.
					ResolveExtraText(currentOutput.ExtraText);
				}
				if (currentOutput.Handled) {
					if (currentOutput.ExtraText.Length == 0 && currentOutput.BodyText.Length > 0) {
						ResolvePlaceholders(currentOutput.BodyText);
					} else {
					}
					return currentOutput.BodyText;
				}
				// Unhandled elements are kept verbatim as an escaped string literal appended to
				// the result.
				currentOutput.BodyText.Append("result.Append(\"" + EscapeLiteral(case1) + "\");\r\n");
                return currentOutput.BodyText;
			}
			// else
			return new StringBuilder("result.Append(\"" + EscapeLiteral(case1) + "\");\r\n");
		}
		
		/// <summary>
		/// Uses its own open and close patterns and returns input unchanged when they match nothing
		/// or match unequal counts. Otherwise each top-level block is swapped for a placeholder
		/// through ProtectBlock, keeping the text around it, using the same pairing rule as
		/// CompileMatchedTags.
		/// </summary>
		private string ProtectNestedTags(string input) {
			// A fresh array for each element, matching the reset of protectedCount in
			// CompileElement.
			protectedBlocks = new string[protectedCapacity];
			StringBuilder output = new StringBuilder();
			Regex ea, em;
			MatchCollection mca, mcm;
			int i, j, k, ml;
			string ra, rm;
			int[] AttribIndex, XMLIndex;
			int i1, a1, a2, i3, a0;
			
			// Default Regex
			if (string.IsNullOrEmpty(TagName)) {
				ra = @"<\w*?>|<[^/].*?""\s*?>";
				rm = @"</\w*?>";
			} else if (TagName[TagName.Length - 1] == ':') {
				ra = @"<" + TagName + @".*?>|<" + TagName + @".*?""\s*?>";
				rm = @"</" + TagName + @".*?>";
			} else {
				ra = @"<" + TagName + @">|<" + TagName + @"\s.*?(\s*?|""\s*?)>";
				rm = @"</" + TagName + @">";
			}

			ea = new Regex(ra, RegexOptions.IgnoreCase | RegexOptions.Singleline);
			em = new Regex(rm, RegexOptions.IgnoreCase | RegexOptions.Singleline);

			// XML(attrib)

			mca = ea.Matches(input);
			mcm = em.Matches(input);

			if (mca == null || mcm == null || mca.Count != mcm.Count) {
				return input;
			} else {
			}
			// If equal
			if (mca.Count > 0) {
				// Flags
				i1 = 0;
				// mca.Count is also equal to mcm.Count
				ml = mca.Count;
				AttribIndex = new int[ml];
				XMLIndex = new int[ml];
				for (i = 0; i < ml; i++) {
					// Skip tags nested inside the previous pair
					if (i > 0 && mca[i].Index < mcm[XMLIndex[i1-1]].Index) {
						continue;
					}
					// find closediv
					for (j = 0; j < ml; j++) {
						if (mcm[j].Index > mca[i].Index) {
							a1 = 0;
							a2 = 0;
							for (k = i; k < ml; k++) {
								if (mca[k].Index < mcm[j].Index) {
									a1++;
								}
							}
							for (k = 0; k <= j; k++) {
								if (mcm[k].Index <= mcm[j].Index && mcm[k].Index > mca[i].Index) {
									a2++;
								}
							}
							if (a1 == a2) {
								AttribIndex[i1] = i;
								XMLIndex[i1] = j;
								i1++;
								break;
							} else {
							}
						} else {
						}
					}
				}
				i3 = input.Length;
				if (mca[0].Index > 0) {
					output.Append(input.Substring(0, mca[AttribIndex[0]].Index));
				}
				// Each top-level block becomes a placeholder, followed by the text up to the next
				// block or the end of input.
				for (a0 = 0; a0 < i1; a0++) {
					i = mca[AttribIndex[a0]].Index;
					j = mcm[XMLIndex[a0]].Index + mcm[XMLIndex[a0]].Length - i;
						output.Append(ProtectBlock(input.Substring(i, j)));
					if (a0 != i1 - 1) {
						i = mcm[XMLIndex[a0]].Index + mcm[XMLIndex[a0]].Length;
						j = mca[AttribIndex[a0 + 1]].Index - i;
						output.Append(input.Substring(i, j));
					} else {
						i = mcm[XMLIndex[a0]].Index + mcm[XMLIndex[a0]].Length;
						j = i3 - i;
						output.Append(input.Substring(i, j));
					}
				}
			} else {
				return input;
			}
			return output.ToString();
		}
		/// <summary>
		/// Compiles each protected block with one nested processor that shares the handlers and tag
		/// name and has the current element as parent, then puts its code in place of the matching
		/// placeholder.
		/// </summary>
		internal void ResolvePlaceholders(StringBuilder result) {
			
			if (protectedCount > 0) {
				var nested = new TagProcessor();
                nested.Compiler = Compiler;
                nested.ParentElement = currentElement;
                nested.TagName = TagName;
                nested.elementCompiling += elementCompiling;
                nested.tagCompiling += tagCompiling;
                for (int i = 0; i < protectedCount; i++) {
                    nested.Content = protectedBlocks[i];
                    nested.CompileMatchedTags();
                    // In a c# element the placeholder sits in code, so the nested code goes in
                    // directly; elsewhere it sits inside a result.Append string literal, so the
                    // literal is closed before the code and reopened after it.
                    if (currentElement.Name == "c#") {
						result.Replace("{--protected" + i.ToString() + "--}", nested.CodeBody.ToString());
                    } else {
						result.Replace("{--protected" + i.ToString() + "--}", "\");\r\n" + nested.CodeBody.ToString() + "            result.Append(\"");
                    }
                    OutputText.Append(nested.OutputText);
                    FieldDeclarations.Append(nested.FieldDeclarations);
                    // Reset lets the same nested processor compile the next block without keeping
                    // the previous block's output.
                    nested.Reset();
                }
			}
			// Replace values set by a handler fill {--replaceN--} markers by index, in both the
			// body and the extra output.
			if (currentElement.Replace != null) {
				for (int i = 0; i < currentElement.Replace.Length; i++) {
					result.Replace("{--replace" + i.ToString() + "--}", currentElement.Replace[i]);
					OutputText.Replace("{--replace" + i.ToString() + "--}", currentElement.Replace[i]);
				}
			} else {
			}
		} 
		
		/// <summary>
		/// Resolves placeholders the same way as ResolvePlaceholders, but in the handler's
		/// ExtraText, which is then copied into OutputText.
		/// </summary>
		private void ResolveExtraText(StringBuilder result) {
			StringBuilder temp = new StringBuilder();
			if (protectedCount > 0) {
				var nested = new TagProcessor();
				nested.Compiler = Compiler;
				nested.ParentElement = currentElement;
				nested.TagName = TagName;
                nested.elementCompiling += elementCompiling;
                nested.tagCompiling += tagCompiling;
				for (int i = 0; i < protectedCount; i++) {
					nested.Content = protectedBlocks[i];
					nested.CompileMatchedTags();
					if (currentElement.Name == "c#") {
						result.Replace("{--protected" + i.ToString() + "--}", nested.CodeBody.ToString());
					} else {
						result.Replace("{--protected" + i.ToString() + "--}", "\");\r\n" + nested.CodeBody.ToString() + "            result.Append(\"");
					}
					// Nested extra output is held back so it follows this element's own extra text
					// in OutputText.
					temp.Append(nested.OutputText);
					FieldDeclarations.Append(nested.FieldDeclarations);
					nested.Reset();
				}
			}
			if (currentElement.Replace != null) {
				for (int i = 0; i < currentElement.Replace.Length; i++) {
					result.Replace("{--replace" + i.ToString() + "--}", currentElement.Replace[i]);
				}
			} else {
			}
			OutputText.Append(result);
			OutputText.Append(temp);
			// Replace markers are applied again across all of OutputText, which now includes the
			// nested output.
			if (currentElement.Replace != null) {
				for (int i = 0; i < currentElement.Replace.Length; i++) {
					OutputText.Replace("{--replace" + i.ToString() + "--}", currentElement.Replace[i]);
				}
			} else {
			}
		}

		/// <summary>
		/// Example: the first block stored after a reset returns {--protected0--}, the next one
		/// {--protected1--}.
		/// </summary>
		private string ProtectBlock(string input) {
			protectedBlocks[protectedCount] = input;
			string mid = "{--protected" + protectedCount.ToString() + "--}";
			protectedCount++;
			return mid;
		}

		private static string EscapeLiteral(string input) {
			// Backslashes are doubled first, so the backslashes added by the later steps are not
			// doubled again; a quote gets a backslash before it, and CR and LF become \r and \n
			// escapes.
			input = input.Replace("\\", "\\\\");
			input = input.Replace("\"", "\\\"");
			input = input.Replace("\n", "\\n");
			input = input.Replace("\r", "\\r");
			return input;
		}
		#endregion
	}
}
