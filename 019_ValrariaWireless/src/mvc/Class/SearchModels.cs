using System;
using System.Collections.Generic;

namespace Valraria.Wireless.mvc.Models.Shared
{
	/// <summary>The items of a multiple-choice list as the table field's view shows them.</summary>
	[Serializable]
	public class MultipleSelectList
	{
		public MultipleSelectList()
		{
			Items = new List<MultiSelectItem>();
		}

		/// <summary>The id the view gives the list's elements.</summary>
		public string fieldID { get; set; }

		public List<MultiSelectItem> Items { get; set; }
	}

	[Serializable]
	public class MultiSelectItem
	{
		public string Value { get; set; }
		public string DisplayName { get; set; }
		public bool Selected { get; set; }
		public bool Hidden { get; set; }
	}
}

namespace Valraria.Wireless.mvc.Classes.SearchField
{
	/// <summary>A condition of a search prompt field (what the field's view edits).</summary>
	public interface ISearchCondition
	{
	}
}

namespace Valraria.Wireless
{
	/// <summary>The message-window codes the search prompt passes to the string manager with its texts.</summary>
	public static class ErrWinCodeValue
	{
		public const int code32800 = 32800;
	}
}
