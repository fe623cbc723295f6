/*
 * Email entity built from an EmailSchema with "Address" as its default property; its text shows
 * the address when one is set, otherwise the base entity text.
 */
namespace QuaneTec.Client.Object
{
    public class Email : MxEntity<EmailSchema>
    {
        public Email (EmailSchema sch) : base (sch, "Address")
        {}

        public override string ToString()
        {
            if (this.HasValue)
            {
                if (this.HasPropertyValue("address"))
                    return "Address=" + this.Property("address").ToString();
            }
            return base.ToString();
        }
    }
}
