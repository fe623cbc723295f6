namespace Valraria.Model
{
    // This class implements an Attachment enum2list object.
    public class AttachmentEnumField : MxEnum2List<AttachmentEnumSchema, AttachmentSchema, IAttachmentObject> 
    {
        /// <summary>
        /// The schema is kept twice, once through the base constructor and again in the typed
        /// Schema property, so both views refer to the same instance.
        /// </summary>
        public AttachmentEnumField(AttachmentEnumSchema sch) : base(sch) { Schema = sch as AttachmentEnumSchema; }
    }
}
