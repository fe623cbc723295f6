/*
 * Security descriptor that carries the full-access holder as a single string.
 */
namespace Valraria.Model.Security
{
	public interface ISecDataDescriptor : ISecDescriptor
	{
		string FullAccess { get; }
	};
}
