/*
 * Schema for link records with version 0.1, marked as an entry. It creates LinkObjectImpl
 * instances and accepts only those in Validate.
 */
namespace Valraria.Model
{
	public class LinkSchema : MxObjectSchema
	{
		public override string ValrariaType => StringTableLoader.GetString(63567);

		public LinkSchema(IAccessContext ctx, FieldCode code)
			: base(ctx, code)
		{
			base.Version = new VersionInfo(0, 1);
			base.Entry = true;
		}

		public override T CreateObject<T>()
		{
			// Any T that LinkObjectImpl satisfies, such as ILinkObject or IObject, gets a new
			// instance bound to this schema. Any other T gets default(T).
			if (typeof(T).IsAssignableFrom(typeof(LinkObjectImpl)))
			{
				return new LinkObjectImpl(this) as T;
			}
			return default(T);
		}

		protected override void AddProperty(string propertyName, bool includeLabels)
		{
			// Five fields are registered: the key field, whose factory makes LinkKey values, two
			// mutable key fields, and two string fields.
			Add(new FieldCode(base.Code, StringTableLoader.GetString(16533)), (FieldCode c) => new MxEntityKeySchema(StringTableLoader.GetString(63587), base.AContext, c, (KeySchema k) => new LinkKey(k)), propertyName);
			Add(new FieldCode(base.Code, StringTableLoader.GetString(63570)), (FieldCode c) => new MutableKeySchema(base.AContext, c), propertyName);
			Add(new FieldCode(base.Code, StringTableLoader.GetString(63578)), (FieldCode c) => new MutableKeySchema(base.AContext, c), propertyName);
			Add(new FieldCode(base.Code, StringTableLoader.GetString(18395)), (FieldCode c) => new StringSchema(base.AContext, c, StringTableLoader.GetString(18395)), propertyName);
			// This string field cannot be assigned, and its empty Queryable array lists no query
			// entries.
			Add(new FieldCode(base.Code, StringTableLoader.GetString(16462)), (FieldCode c) => new StringSchema(base.AContext, c)
			{
				Assignable = false,
				Queryable = new string[0]
			}, propertyName);
		}

		public override bool Validate(IValue v, ref string msg)
		{
			if (v is LinkObjectImpl)
			{
				// Values of any other type fail without msg being set.
				return DoValidate(v as MxMultiValue, ref msg);
			}
			return false;
		}
	}
}
