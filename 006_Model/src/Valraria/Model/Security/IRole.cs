/*
 * Exposes six role flags, such as administrator or sales representative, each a separate boolean.
 */
namespace Valraria.Model.Security
{
	public interface IRole
	{
		bool Administrator { get; }
		bool SalesManager { get; }
		bool SalesRepresentative { get; }
		bool CustomerServiceManager { get; }
		bool CustomerServiceRepresentative { get; }
		bool KnowledgeBaseApprover { get; }
	}
}
