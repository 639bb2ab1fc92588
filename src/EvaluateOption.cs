using System;
using System.Collections.Generic;

namespace GALRANIA.Common
{
	//! One entry of an EvaluateText's option list.
	internal class EvaluateOption
	{
		private const string IndexValue = "<IndexValue";

		private readonly string text;

		//! Option for a caller's list: a negative id without a tag starts a new group.
		internal EvaluateOption(int id, string text, string tag, string value, string help,
			string menu = "", string subMenu = "")
		{
			Id = id;
			this.text = text;
			Tag = tag;
			Value = value;
			ShowValue = string.Empty;
			Help = help;
			Menu = menu;
			SubMenu = subMenu;
		}

		//! The same option, standing for another value (the value of a menu button).
		internal EvaluateOption(EvaluateOption option, string value)
			: this(option.Id, option.text, option.Tag, value, option.Help, option.Menu, option.SubMenu)
		{
			ShowValue = option.ShowValue;
		}

		internal int Id { get; set; }

		//! Token in normalized text, such as <Date>; empty for a literal insert.
		internal string Tag { get; private set; }

		//! What stands for the tag in the user's text, such as {Date}.
		internal string Value { get; private set; }

		//! What the user sees instead of Value: {index field name} for an index value.
		internal string ShowValue { get; private set; }

		internal string Menu { get; private set; }

		internal string SubMenu { get; private set; }

		internal string Help { get; private set; }

		//! Name the index value after its index field.
		internal void UpdateShow(List<string> indexFieldNames)
		{
			if (!IsIndexValue()) return;

			string name = Utilities.GetValue(indexFieldNames,
				Convert.ToInt32(Tag.Substring(IndexValue.Length, Tag.Length - IndexValue.Length - 1)) - 1);
			ShowValue = string.IsNullOrEmpty(name) ? string.Empty : "{" + name + "}";
		}

		//! Menu caption: the index field's name for an index value, empty when there is no such field.
		internal string Caption(int indexValue1Id, List<string> indexFieldNames)
		{
			return IsIndexValue() ? Utilities.GetValue(indexFieldNames, Id - indexValue1Id) : text;
		}

		private bool IsIndexValue()
		{
			return !string.IsNullOrEmpty(Tag) && Tag.StartsWith(IndexValue);
		}
	}
}
