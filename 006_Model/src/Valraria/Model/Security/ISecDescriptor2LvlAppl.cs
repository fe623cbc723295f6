/*
 * Two-level string descriptor that also carries an application id.
 */
namespace Valraria.Model.Security
{
    public interface ISecDescriptor2LvlAppl : ISecDescriptor2Lvl
    {
        string ApplicationId { get; }
    }
}
