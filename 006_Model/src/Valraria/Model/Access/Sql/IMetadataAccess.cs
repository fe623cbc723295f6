/*
 * Declares creation of a MetadataObject and exposes the last ErrorCode.
 */
namespace Valraria.Model.Access.Sql
{
    public interface IMetadataAccess
    {
        ErrorCode LastErrorCode { get; }
        
        bool Create(MetadataObject o);
    }
}
