/*
 * String enumeration built from an MxStringEnumSchema, whose items are MxStringItem objects
 * described by MxStringItemSchema.
 */
namespace QuaneTec.Client.Object
{
    public class MxStringEnum : MxEnum<MxStringItemSchema, MxStringItem>
    {
        public MxStringEnum (MxStringEnumSchema sch) : base (sch) {
            this.Schema = sch;
        }
    }
}
