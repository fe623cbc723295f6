/*
 * Enumerates seven named rules a global edit can apply per field.
 */
namespace Valraria.Import.CSVImport.GlobalEdit
{
	public enum GlobalEditFieldRule
	{
		Append,
		Remove,
		Replace,
		ReplaceIfEmpty,
		Clear,
		None,
		Public
	}
}
