/*
 * Schema for the items of a string enumeration. Each item can have a "Key" property, whose values
 * are MxStringItemKey objects, and a "DisplayValue" string property. CreateProperties adds
 * properties for the names in a requested scope, and CreateDefaultProperty supplies only the key
 * when no scope requested it.
 */
namespace QuaneTec.Client.Object
{
    using System;

    public class MxStringItemSchema : MxMultiValueSchema
    {
        public MxStringItemSchema(MxEnvironment env, FieldCode code) : base(env, code)
        {
        }

        public override MxObject CreateObject()
        {
            return new MxStringItem(this);
        }

        /// <summary>
        /// Names are handled in the order GetScope yields them. Any name other than Key or
        /// DisplayValue throws NotImplementedException, and properties already added before that
        /// name remain on the schema.
        /// </summary>
        public void CreateProperties(Scope scope)
        {
            foreach (string scode in scope.GetScope()) 
            {
                FieldCode fcode = new FieldCode(Code, scode);

                if (MX.CaselessSysEqual("Key", scode)) 
                {
                    AddProperty(scode, new MxKeySchema(Environment, fcode, 
                            () => new MxStringItemKey()));
                }
                else if (MX.CaselessSysEqual("DisplayValue", scode)) 
                {
                    AddProperty(scode, new MxStringSchema(Environment, fcode));
                }
                else 
                {
                    throw new NotImplementedException();
                }
            }
        }

        /// <summary>
        /// Only "key", in any letter case, gets a default property; every other name returns false.
        /// </summary>
        protected override bool CreateDefaultProperty(string scode)
        {
            if (!MX.CaselessSysEqual("key", scode)) 
            {
                return false;
            }

            AddProperty("Key", x => new MxKeySchema(
                    Environment, x, () => new MxStringItemKey()));

            return true;
        }
    }
}
