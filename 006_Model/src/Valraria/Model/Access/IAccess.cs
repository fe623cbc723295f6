namespace Valraria.Model.Access
{
	/// <summary>
	/// Marks every access and searcher contract that AccessContext.CreateAccess&lt;T&gt; can build through
	/// the access registry.
	/// </summary>
	public interface IAccess
	{
	}
}
