/*
 * Converts between user-facing text, where option tags appear as their values, and a normalized
 * form where each tag sits between double quotes, and evaluates that form by asking a subclass for
 * each tag's value. The subclass supplies the label, option list, syntax mode and tag lookup.
 * UpdateMenu builds popup buttons whose Tag holds an EvaluateOption copy, which UpdateText and
 * ToolTip read back. Tags and Evaluate split text the same way: the text is wrapped in quotes,
 * empty quote pairs are dropped, and it is split on '"', so even pieces are literals and odd
 * pieces are tags.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;

namespace GALRANIA.Common
{
	internal abstract class EvaluateText
	{
		//####################################################################################################
		// Menu
		//####################################################################################################

		internal enum Syntax
		{
			Text, WindowsPath, UnixPath
		}

		internal void UpdateMenu(PopupMenu menu, ItemClickEventHandler clickHandler)
		{
			// Same as the full overload with no index field names.
			UpdateMenu(menu, clickHandler, new List<string>());
		}

		internal void UpdateMenu(PopupMenu menu, ItemClickEventHandler clickHandler, List<string> indexFieldNames)
		{
			// Every tagged option must resolve with allowAllFields true before any button is
			// built; when menu is null this check is skipped, but ids are still renumbered below.
			if (menu != null) foreach (EvaluateOption option in Options())
			{
				if (!string.IsNullOrEmpty(option.Tag) && OptionValue(option.Tag, true) == null)
				{
					throw new Exception(string.Format(
						"Setup menu {0}: option {1} can't be evaluated", Label(), option.Tag));
				}
			}

			// Holds the current top-level and nested submenus, so consecutive options with the
			// same Menu or SubMenu caption share one submenu.
			BarSubItem[] subMenu = { null, null };

			int id = 0;
			int indexValue1Id = -1;

			bool beginGroup = false;

			foreach (EvaluateOption option in Options())
			{
				// An untagged option with a negative Id acts as a separator: the next added item
				// starts a group.
				if (option.Id < 0 && string.IsNullOrEmpty(option.Tag)) beginGroup = true;

				// Options with a negative Id are never shown, and a bare backslash value is hidden
				// only in Text syntax. Shown options get their Id rewritten to 0, 1, 2… in list
				// order.
				if (option.Id >= 0 && ("\\" != option.Value || Syntax.Text != SyntaxCheck()))
				{
					option.Id = id++;

					option.UpdateShow(indexFieldNames);

					if (option.Tag == "<IndexValue1>" || option.Tag == "<çàùexValue1>") 
					{
						// Options before this tag pass -1 to Caption; later ones get this option's
						// new Id.
						indexValue1Id = option.Id;
					}

					string caption = option.Caption(indexValue1Id, indexFieldNames);
					string value = option.Value;

					switch (SyntaxCheck())
					{
						case Syntax.WindowsPath:
							caption = caption.Replace('/', '\\');
							value = value.Replace('/', '\\');
							break;
						case Syntax.UnixPath:
							caption = caption.Replace('\\', '/');
							value = value.Replace('\\', '/');
							break;
					}

					if (menu != null && clickHandler != null && !string.IsNullOrEmpty(caption))
					{
						BarButtonItem button = new BarButtonItem(menu.Manager, caption);

						button.Id = option.Id;
						button.Tag = new EvaluateOption(option, value);
						button.ItemClick += clickHandler;

						if (string.IsNullOrEmpty(option.Menu))
						{
							menu.ItemLinks.Add(button, beginGroup);
						}
						else
						{
							// Only the previous caption is compared, so non-adjacent options with
							// the same Menu create two submenus with the same caption.
							if (subMenu[0] == null || subMenu[0].Caption != option.Menu)
							{
								subMenu[0] = new BarSubItem(menu.Manager, option.Menu);
								// A new top-level submenu starts with no nested submenu.
								subMenu[1] = null;
								menu.ItemLinks.Add(subMenu[0], beginGroup);
							}
							if (string.IsNullOrEmpty(option.SubMenu))
							{
								subMenu[0].ItemLinks.Add(button);
							}
							else
							{
								if (subMenu[1] == null || subMenu[1].Caption != option.SubMenu)
								{
									subMenu[1] = new BarSubItem(menu.Manager, option.SubMenu);
									subMenu[0].ItemLinks.Add(subMenu[1]);
								}
								subMenu[1].ItemLinks.Add(button);
							}
						}
					}

					// Cleared after any shown option, even when no button was added because the
					// caption was empty.
					beginGroup = false;
				}
			}
		}

		//####################################################################################################
		// Normalize & Localize
		//####################################################################################################

		internal string Localize(string text)
		{
			// Normalized quotes are removed, then <Quote> becomes a literal quote. For example,
			// "\"<A>\" x" with <A> valued "C:" becomes "<A> x", then "C: x".
			string result = text.Replace("\"", "").Replace("<Quote>", "\"");

			foreach (EvaluateOption option in Options())
			{
				if (!string.IsNullOrEmpty(option.Tag))
				{
					// ShowValue wins; once it has replaced the tag, the Value replacement finds
					// nothing left.
					if (!string.IsNullOrEmpty(option.ShowValue))
					{
						result = result.Replace(option.Tag, option.ShowValue);
					}
					result= result.Replace(option.Tag, option.Value);
				}
			}

			switch (SyntaxCheck())
			{
				case Syntax.WindowsPath:
					return result.Replace('/', '\\');
				case Syntax.UnixPath:
					return result.Replace('\\', '/');
				default:
					return result;
			}
		}

		internal string Normalize(string localizedText)
		{
			if (string.IsNullOrEmpty(localizedText)) return string.Empty;

			string normalizedText = localizedText;
			// A literal quote becomes a quoted <Quote> tag, which Localize and Evaluate turn back
			// into '"'.
			normalizedText = normalizedText.Replace("\"", "\"<Quote>\"");

			int i = Options().Length;
			while ((i -= 1) >= 0)
			{
				EvaluateOption option = Options()[i];
				if (!string.IsNullOrEmpty(option.Tag))
				{
					if (!string.IsNullOrEmpty(option.ShowValue))
					{
						normalizedText = normalizedText.Replace(option.ShowValue, string.Format("\"{0}\"", option.Tag));
					}
					normalizedText = normalizedText.Replace(option.Value, string.Format("\"{0}\"", option.Tag));
				}
			}

			// With "aXc" and <B> valued "X", the replacement gives "a\"<B>\"c", and quotes are
			// added at both ends. If the text starts with a braced value, its leading quote is
			// dropped instead so no empty literal is left.
			if (localizedText.StartsWith("{") && normalizedText.StartsWith("\"<"))
			{
				normalizedText = normalizedText.Substring(1);
			}
			else
			{
				normalizedText = "\"" + normalizedText;
			}

			if (localizedText.EndsWith("}") && normalizedText.EndsWith(">\""))
			{
				normalizedText = normalizedText.Substring(0, normalizedText.Length - 1);
			}
			else
			{
				normalizedText += "\"";
			}

			// Adjacent tags "<A>\"\"<B>" collapse to "<A><B>"; Tags and Evaluate reinsert the
			// empty literal between them.
			normalizedText = normalizedText.Replace(">\"\"<", "><");

			// A brace that remains means a braced value matched no option.
			if (normalizedText.Contains("{"))
			{
				throw new Exception();
			}

			return normalizedText;
		}

		internal static void UpdateText(TextEdit textControl, BarItem button)
		{
			// An empty value clears the whole control; otherwise the value replaces the current
			// selection.
			string value = ((EvaluateOption)button.Tag).ShowValue;
			if (string.IsNullOrEmpty(value)) value = ((EvaluateOption)button.Tag).Value;

			if (string.IsNullOrEmpty(value))
			{
				textControl.Text = string.Empty;
			}
			else
			{
				textControl.SelectedText = value;
			}
		}

		internal static void ToolTip(BarManager barManager, BarItemLink buttonLink)
		{
			// A hint is shown only for links inside a menu whose item carries an option with help
			// text; any other case hides the current hint.
			string text = buttonLink == null || !buttonLink.IsLinkInMenu || buttonLink.Item.Tag == null ?
				string.Empty : ((EvaluateOption)buttonLink.Item.Tag).Help;

			if (string.IsNullOrEmpty(text))
			{
				barManager.GetToolTipController().HideHint();
				return;
			}

			ToolTipControllerShowEventArgs e = new ToolTipControllerShowEventArgs();
			e.ToolTipLocation = ToolTipLocation.Default;
			e.SuperTip = new SuperToolTip();
			e.SuperTip.Items.Add(text);
			barManager.GetToolTipController().ShowHint(e);
		}

		internal string[] Tags(string text)
		{
			List<string> tags = new List<string>();

			if (0 < text.Length)
			{
				// "\"a\"<B>\"c\"" is wrapped, and its doubled quotes are removed, giving
				// "a\"<B>\"c"; splitting yields ["a","<B>","c"], and only "<B>" is collected.
				string[] quotes = string.Format("\"{0}\"", text).Replace("\"\"", "").Replace("><", ">\"\"<").Split('"');

				bool tag = false;
				foreach (string quote in quotes)
				{
					if (tag)
					{
						tags.Add(quote);
					}

					tag = !tag;
				}
			}

			return tags.ToArray();
		}

		protected string Evaluate(string text)
		{
			string result = string.Empty;

			if (0 < text.Length)
			{
				string[] quotes = string.Format("\"{0}\"", text).Replace("\"\"", "").Replace("><", ">\"\"<").Split('"');

				bool evaluate = false;
				foreach (string quote in quotes)
				{
					if (evaluate)
					{
						// An unresolved tag throws rather than leaving a gap in the result.
						string value = OptionValue(quote);
						if (value == null) throw new Exception();
						result += value;
					}
					else
					{
						result += quote;
					}
					evaluate = !evaluate;
				}
				// An even number of pieces means a tag was opened but not closed.
				if (!evaluate) throw new Exception();

				switch (SyntaxCheck())
				{
					case Syntax.WindowsPath:
						// Path results are trimmed and must not end in a separator.
						result = result.Trim();
						result = result.Replace('/', '\\');
						if (result.EndsWith(@"\")) throw new Exception();
						break;
					case Syntax.UnixPath:
						result = result.Trim();
						result = result.Replace('\\', '/');
						if (result.EndsWith("/")) throw new Exception();
						break;
				}
			}

			return result;
		}

		//####################################################################################################
		// internal implementation
		//####################################################################################################

		internal string OptionValue(string tag)
		{
			// <Quote> is resolved here and never reaches the subclass, which is called with
			// allowAllFields false; the menu check passes true.
			if ("<Quote>" == tag) return "\"";

			return OptionValue(tag, false);
		}

		internal static string GetValue(IList<string> indexFieldValues, int indexFieldIndex, bool allowAllFields)
		{
			if (!allowAllFields)
			{
				// Without allowAllFields, a null list or too large an index throws before
				// Utilities.GetValue is called.
				if (indexFieldValues == null || indexFieldIndex >= indexFieldValues.Count) throw new Exception();
			}

			return Utilities.GetValue(indexFieldValues, indexFieldIndex);
		}

		//####################################################################################################
		// abstract
		//####################################################################################################

		internal abstract string Label();

		internal abstract EvaluateOption[] Options();

		internal abstract Syntax SyntaxCheck();

		/// <summary>
		/// Callers treat null as an unresolved tag: UpdateMenu and Evaluate throw on it.
		/// </summary>
		internal abstract string OptionValue(string tag, bool allowAllFields);
	}
}
