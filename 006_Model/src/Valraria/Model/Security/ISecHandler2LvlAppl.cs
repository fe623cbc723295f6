/*
 * Adds the four permission checks for two-level descriptors that carry an application id,
 * alongside the parameterless base checks.
 */
namespace Valraria.Model.Security
{
    public interface ISecHandler2LvlAppl : ISecHandler
    {
        bool CanCreate(ISecDescriptor2LvlAppl sd);
        bool CanRead(ISecDescriptor2LvlAppl sd);
        bool CanUpdate(ISecDescriptor2LvlAppl sd);
        bool CanDelete(ISecDescriptor2LvlAppl sd);
    }
}
