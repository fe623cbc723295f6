/*
 * Adds leader and audit member flags to the base security descriptor for opportunities.
 */
namespace Valraria.Model.Security
{
	public interface IOpportunitySecDescriptor : ISecDescriptor
	{
		bool IsLeader { get; }
		bool IsAuditMember { get; }
	}
}
