/*
 * Describes email entities, whose instances CreateObject produces as Email objects.
 * CreateDefaultPropertySchemas eagerly adds string properties "Description" and "Address".
 * CreateDefaultProperty supplies only "Address" when that single name is asked for.
 */
namespace QuaneTec.Client.Object
{
    public class EmailSchema : MxEntitySchema
    {
        public EmailSchema(MxEnvironment env, FieldCode code) : base(env, code)
        {
        }

        public EmailSchema(MxEnvironment env, FieldCode code, SchemaEntry o) : base(env, code, o)
        {
        }

        public override MxObject CreateObject()
        {
            return new Email(this);
        }

        public void CreateDefaultPropertySchemas()
        {
            AddProperty("Description", new MxStringSchema(Environment, 
                    new FieldCode(Code, "Description")));
            AddProperty("Address", new MxStringSchema(Environment, 
                    new FieldCode(Code, "Address")));
        }

        /// <summary>
        /// The match ignores case, and any other name returns false so the caller knows no default
        /// exists for it.
        /// </summary>
        protected override bool CreateDefaultProperty(string scode)
        {
            if (!MX.CaselessSysEqual("address", scode)) 
            {
                return false;
            }

            AddProperty("Address", x => new MxStringSchema(
                    Environment, x));

            return true;
        }
    }
}
