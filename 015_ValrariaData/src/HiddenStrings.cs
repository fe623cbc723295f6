using System;
using System.Globalization;

namespace Valraria.Data
{
	// The integer-keyed string tables the code reads its texts from (field names, object names,
	// ProgIDs, labels). The tables are absent: each accessor gives its id as text, so the same id always gives the same string.
	internal static class HiddenString
	{
		internal static string Get(int id)
		{
			return id.ToString(CultureInfo.InvariantCulture);
		}
	}

	// An integer-keyed table read by index, e.g. fieldNames[0x01CB].
	internal class HiddenStringTable
	{
		internal string this[int id] { get { return HiddenString.Get(id); } }
	}

	internal static class ar
	{
		internal static string coe(int id) { return HiddenString.Get(id); }
		internal static string GetString(int id) { return HiddenString.Get(id); }
	}

	internal static class StringLookup
	{
		internal static string coe(int id) { return HiddenString.Get(id); }
		internal static string GetString(int id) { return HiddenString.Get(id); }
	}

	internal static class StringTable
	{
		internal static string GetString(int id) { return HiddenString.Get(id); }
		internal static string Get(int id) { return HiddenString.Get(id); }
	}

	internal static class StringResource
	{
		internal static string Get(int id) { return HiddenString.Get(id); }
	}

	internal static class ResourceStringTable
	{
		internal static string GetString(int id) { return HiddenString.Get(id); }
	}

	internal static class MxResources
	{
		internal static string GetResourceString(int id) { return HiddenString.Get(id); }
	}

	internal static class ResMan
	{
		internal static string GetContactString(int id) { return HiddenString.Get(id); }
	}

	internal static class otypes
	{
		internal static class oType
		{
			internal static string GetString(int id) { return HiddenString.Get(id); }
		}
	}

	internal static class Utilities
	{
		internal static string LoadString(int id) { return HiddenString.Get(id); }
	}

	internal static class k
	{
		internal static string i(int id) { return HiddenString.Get(id); }
	}

	internal static class w
	{
		internal static string c(int id) { return HiddenString.Get(id); }
	}

	// Name-keyed string tables (CSCase, TemplateDocument, ConfigSetting): absent as well; a
	// key stands for its own text unless StringRes.resx holds it.
	internal static class StringRes
	{
		static readonly System.Resources.ResourceManager s_rm = new System.Resources.ResourceManager("Valraria.Data.StringRes", typeof(StringRes).Assembly);
		internal static string GetString(string key) { return s_rm.GetString(key) ?? key; }
	}

	internal static class StringResourceManager
	{
		internal static string GetString(string key) { return key; }
	}
}
