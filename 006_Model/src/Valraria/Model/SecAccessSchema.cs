/*
 * Describes access-list fields. It builds SecAccessList values and keeps a UidSchema as the item
 * schema for their keys. The list and, in the first constructor, its items offer the same five
 * query operators.
 */
namespace Valraria.Model
{
	public class SecAccessSchema : MxEnum2Schema<UidKeySchema>
	{
		public override string ValrariaType
		{
			get { return "SecAccessType"; }
		}
		
		bool mMulti;
		
		public bool Multi
		{
			get { return mMulti; }
			set { mMulti = value; }
		}
		
		public SecAccessSchema(IAccessContext ctx, FieldCode code, string name) : base("SecAccessType", ctx, code)
		{
			Name = name;
			
			var s = new UidSchema(ctx, new FieldCode(code, "value") );
			s.Queryable = new[] { "eq", "ne", "ie", "en", "lij" };
			Item = s;

			HasOption = true;
			Queryable = new[] { "eq", "ne", "ie", "en", "lij" };
		}
		
		public SecAccessSchema(IAccessContext ctx, FieldCode code, string name, UidSchema schema)
		 : base("SecAccessType", ctx, code)
		{
			Name = name;
			
			Item = schema;

			HasOption = true;
			Queryable = new[] { "eq", "ne", "ie", "en", "lij" };
		}
		
		public override T CreateObject<T>()
		{
			if(typeof(T).IsAssignableFrom(typeof(SecAccessList)))
				return new SecAccessList(this) as T;
			// Other types are delegated to the item schema.
			return Item.CreateObject<T>();
		}
		
		public override bool Validate(IValue v, ref string msg)
		{
			// Only the value's runtime type is checked; its keys are not inspected.
			if(!typeof(ISecAccess2Lvl).IsAssignableFrom(v.GetType()))
    			return false;
			return true;
		}
		
		public string GetDisplayValue(UidKey o)
		{
			// The public uid is shown as "Public" rather than through the item schema.
			if (o.Uid == MxKey.PublicRights)
				return "Public";
			return Item.GetDisplayValue(o);
		}
		
		public override void GetAttributes(Attributes attrb)
		{
			attrb.SetValue("multi", Multi);
		}
	}
}
