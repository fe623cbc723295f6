/*
 * Key for an e-mail profile, held under the NAME field and always tagged with
 * EntityType.EmailProfile.
 */
namespace Valraria.Model
{
    /// <summary>
    /// Represents an e-mail profile id.
    /// </summary>
    public class EmailProfileKey : MxEntityKeyBase
    {
        public new const string ObjectName = "EmailProfile";

        public EmailProfileKey() : base("NAME")
        {
            base.EntityType = EntityType.EmailProfile;
        }
        public EmailProfileKey(KeySchema schema) : base(schema, "NAME")
        {
            base.EntityType = EntityType.EmailProfile;
        }

        public override void Clear()
        {
            base.Clear();
            // Restoring the entity type after base.Clear keeps a cleared key marked as an e-mail
            // profile.
            base.EntityType = EntityType.EmailProfile;
        }
    }

}
