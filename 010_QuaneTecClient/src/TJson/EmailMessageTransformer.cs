/*
 * Email-message transformer: single addresses and address enumerations get their own transformers,
 * and clause building uses EmailMessageClauseTransformer.
 */
using System.Runtime.CompilerServices;

using QuaneTec.Client.Object;

namespace QuaneTec.Client.TJson {
    public class EmailMessageTransformer : MxEntityTransformer<EmailMessageSchema, EmailMessage> {
        public EmailMessageTransformer(EmailMessageSchema schema)
            : base(schema, "Key") {
        }

        public override MxTransformer GetTransformer(string scode, MxObject fld) {
            MxTransformer trans;
            if(fld is EmailAddress) {
                trans = new EmailAddressTransformer(((EmailAddress)fld).Schema);
            }
            else if(fld is EmailAddressEnum) {
                // The field's Schema is cast to EmailAddressEnumSchema for the enum transformer.
                trans = new EmailAdrressEnumTransformer((EmailAddressEnumSchema)((EmailAddressEnum)fld).Schema);
            }
            else trans = base.GetTransformer(scode, fld);
            return trans;
        }

        public override ClauseTransformer CreateClauseTransformer() {
            return new EmailMessageClauseTransformer(this.Schema);
        }
    }
}
