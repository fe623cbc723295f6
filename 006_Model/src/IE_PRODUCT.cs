/// <summary>
/// Columns of the product table that ProductSqlMapper maps the product fields to; each is named as the
/// constant.
/// </summary>
internal static class IE_PRODUCT
{
	public const string ACCESS = "ACCESS";
	public const string ACTUAL = "ACTUAL";
	public const string COLUMN = "COLUMN";
	public const string COST = "COST";
	public const string INACTIVE = "INACTIVE";
	public const string KEY = "KEY";
	public const string LINKS = "LINKS";
	public const string LIST = "LIST";
	public const string NAME = "NAME";
	public const string NOTES = "NOTES";
	public const string PACK = "PACK";
	public const string READ = "READ";
	public const string TAXABILITY = "TAXABILITY";
	public const string VENDOR = "VENDOR";
	public const string WRITE = "WRITE";
}
