/*
 * A phone entity built on MxEntity with the field name "Number". Its ToString shows the number
 * when one is set.
 */
namespace QuaneTec.Client.Object
{
    using System;

    public class Phone : MxEntity<PhoneSchema>
    {
        public Phone(PhoneSchema sch) : 
                base (sch, "Number")
        {
        }

        public override string ToString()
        {
            if (HasValue) 
            {
                if (HasPropertyValue("number"))
                {
                    // The number is looked up as "number" in lower case.
                    return "Number=" + Property("number").ToString();
                }
            }

            return base.ToString();
        }
    }
}
