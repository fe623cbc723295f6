/*
 * Lead transformer: picks a child transformer from each field's runtime type, covering address,
 * phone, email, status, address-book entry, process and process stage. Each child is built from
 * the field's own schema, and other fields go to the base class. Clause building uses
 * LeadClauseTransformer.
 */
using System.Runtime.CompilerServices;

using QuaneTec.Client.Object;

namespace QuaneTec.Client.TJson{
    public class LeadTransformer : MxEntityTransformer<LeadSchema, Lead> {
        public LeadTransformer(LeadSchema schema)
            : base(schema, "Key") {
        }

        public override MxTransformer GetTransformer(string scode, MxObject fld) {
            MxTransformer trans;
            // Tests run in order and the first matching type wins.
            if(fld is Address) {
                trans = new AddressTransformer(((Address)fld).Schema);
            } else if(fld is Phone) {
                trans = new PhoneTransformer(((Phone)fld).Schema);
            } else if(fld is Email) {
                trans = new EmailTransformer(((Email)fld).Schema);
            } else if(fld is LeadStatusField) {
                trans = new LeadStatusTransformer(((LeadStatusField)fld).Schema);
            } else if(fld is AbEntry) {
                trans = new AbEntryTransformer(((AbEntry)fld).Schema);
            } else if(fld is ProcessObject) {
                trans = new ProcessTransformer(((ProcessObject)fld).Schema);
            } else if(fld is ProcessStageObject) {
                trans = new ProcessStageTransformer(((ProcessStageObject)fld).Schema);
            } else trans = base.GetTransformer(scode, fld);
            return trans;
        }

        public override ClauseTransformer CreateClauseTransformer() {
            return new LeadClauseTransformer(this.Schema);
        }
    }
}
