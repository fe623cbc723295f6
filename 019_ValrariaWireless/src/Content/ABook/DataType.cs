using Valraria.Data;

namespace Valraria.Wireless.Content.ABook
{
	/// <summary>The data types of user-defined fields the entry details page treats apart (a definition's DataType);
	/// kept in this namespace so that the MVC views' DataAnnotations DataType stays theirs.</summary>
	public static class DataType
	{
		/// <summary>A yes/no field.</summary>
		public const int BitField = MxFieldType.MX_FIELD_TYPE_BOOL;
	}
}
