/*
 * Binds the generic read and save entity operations to EmailMessage, passing the fixed entity name
 * "EmailMessage" to both bases; the save operation always passes null as the base's last argument.
 */
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;
using QuaneTec.Client.TJson;

namespace QuaneTec.Client
{
    public class EmailMessageReadOperation : ReadEntityOperation<EmailMessageSchema, EmailMessage>
    {
        public EmailMessageReadOperation(MxEntityTransformer<EmailMessageSchema, EmailMessage> transformer,
                                         EmailMessageSchema schema,
                                         Scope scope, Clause query)
            : base("EmailMessage", transformer, schema, scope, query)
        { }
    }

    public class EmailMessageSaveOperation : SaveEntityOperation<EmailMessageSchema, EmailMessage>
    {
        public EmailMessageSaveOperation(MxEntityTransformer<EmailMessageSchema, EmailMessage> transformer, EmailMessage obj)
            : base("EmailMessage", transformer, obj, null)
        {
        }
    }
}
