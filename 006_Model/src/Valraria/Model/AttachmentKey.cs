/*
 * Entity key fixed to the attachment type: both constructors pass the same key name to the base
 * and set the entity type, and Clear sets that type again after the base reset.
 */
namespace Valraria.Model
{

	public class AttachmentKey : MxEntityKeyBase
	{
        public new const string ObjectName = "Attachment";

        public AttachmentKey() : base("WP_ATT_KEY")
        {
            EntityType = EntityType.Attachment;
        }

        public AttachmentKey(KeySchema schema) : base(schema, "WP_ATT_KEY")
        {
            EntityType = EntityType.Attachment;
        }

        public override void Clear()
        {
            base.Clear();
            EntityType = EntityType.Attachment;
        }
    }
}
