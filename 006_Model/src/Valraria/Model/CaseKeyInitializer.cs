/*
 * Sets up a CaseKey by passing an audit log entry's KeyId and KeyNumber to Assign.
 */
namespace Valraria.Model
{
    internal class CaseKeyInitializer :
        CaseKey
    {
        public CaseKeyInitializer( AuditLogEntry l )
        {
            this.Assign( l.KeyId, l.KeyNumber );
        }
    }
}
