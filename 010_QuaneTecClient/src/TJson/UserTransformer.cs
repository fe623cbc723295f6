/*
 * Supplies transformers for users, roles, permissions and privileges. When asked for a field
 * transformer, UserTransformer picks one by the field's runtime type, builds it from that field's
 * schema, and otherwise falls back to the base lookup. RoleTransformer is a plain entity
 * transformer. PermissionsTransformer and PrivilegesTransformer are multi-value transformers that
 * check or create their object through the schema, then run the base TransformJson or
 * TransformObject.
 */
namespace QuaneTec.Client.TJson
{

using global::QuaneTec.Client.Object;

public class UserTransformer : MxEntityTransformer<UserSchema, User> {
	public UserTransformer(UserSchema schema) : base(schema, "Key") 
    {
    }

    public override MxTransformer GetTransformer(string scode, MxObject fld)
    {
        // The type checks run in order and the first match returns; each call builds a new
        // transformer instance.
        if (fld is UserKey) return new MxUidKeyTransformer();
        if (fld is Address)
            return new AddressTransformer(((Address)fld).Schema);
        if (fld is Phone)
            return new PhoneTransformer(((Phone)fld).Schema);
        if (fld is Email)
            return new EmailTransformer(((Email)fld).Schema);
        if (fld is Role)
            return new RoleTransformer(((Role)fld).Schema);
        if (fld is Permissions)
            return new PermissionsTransformer(((Permissions)fld).Schema);
        if (fld is Privileges)
            return new PrivilegesTransformer(((Privileges)fld).Schema);
        // A TypeEnum is handled by the generic enum transformer over MxRefInteger items, with the
        // item transformer built from the enum schema's Item schema.
        if (fld is TypeEnum)
            return new MxEnumTransformer<MxRefIntegerSchema, MxRefInteger>(((TypeEnum)fld).Schema, new MxRefIntegerTransformer(((TypeEnum)fld).Schema.Item));

        return base.GetTransformer(scode, fld);
    }
    
    public override ClauseTransformer CreateClauseTransformer() 
    {
        return new UserClauseTransformer(Schema);
    }
}

public class RoleTransformer : MxEntityTransformer<RoleSchema, Role> {
	public RoleTransformer(RoleSchema schema) : base(schema, "Key") 
    {
    }
    
    public override MxTransformer GetTransformer(string scode, MxObject fld)
    {
        return base.GetTransformer(scode, fld);
    }
}

/// <summary>
/// Reads and writes Permissions as a multi-value object, passing "AddressBook" to the base.
/// </summary>
public class PermissionsTransformer : MxMultiValueTransformer {
    //## CONSTRUCTOR
    public PermissionsTransformer(PermissionsSchema schema) : base("AddressBook")
    {
        Schema = schema;
    }

    //## PROPERTIES

    public PermissionsSchema Schema { get; protected set; }

    //## base METHODS
    
    public override MxTransformer GetTransformer(string scode, MxObject fld)
    {
        return base.GetTransformer(scode, fld);
    }

    protected override string ParseScode(ref string fcode) 
    {
        // Field codes are parsed against this schema's code ID.
        return MX.ParseScode(ref fcode, Schema.Code.ID);
    }

    public override bool Serialize(Scope scope, MxObject from, ref Newtonsoft.Json.Linq.JToken to)
    {
        var obj = from as Permissions;
        if (obj == null) throw new MxException("ERROR: invalid cast MxEntityTransformer::Serialize");
        return TransformObject(scope, obj, ref to);
    }

    public override bool Deserialize(string code, Newtonsoft.Json.Linq.JToken from, ref MxObject to)
    {
        MxMultiValue obj;

        // A supplied target must be a Permissions instance; with none, a new one is made from the
        // schema and handed back through to.
        if (to != null) {
            if ((obj = to as Permissions) == null) throw new MxException("ERROR: invalid cast MxEntityTransformer::Deserialize");
        }
        else to = obj = Schema.CreateObject() as Permissions;

        return TransformJson(code, from, ref obj);
    }
    
}

/// <summary>
/// Mirrors PermissionsTransformer for Privileges, with the same base argument, code parsing and
/// object creation through the schema.
/// </summary>
public class PrivilegesTransformer : MxMultiValueTransformer {
    //## CONSTRUCTOR
    public PrivilegesTransformer(PrivilegesSchema schema) : base("AddressBook")
    {
        Schema = schema;
    }

    //## PROPERTIES

    public PrivilegesSchema Schema { get; protected set; }

    //## base METHODS
    
    public override MxTransformer GetTransformer(string scode, MxObject fld)
    {
        return base.GetTransformer(scode, fld);
    }

    protected override string ParseScode(ref string fcode) 
    {
        return MX.ParseScode(ref fcode, Schema.Code.ID);
    }

    public override bool Serialize(Scope scope, MxObject from, ref Newtonsoft.Json.Linq.JToken to)
    {
        var obj = from as Privileges;
        if (obj == null) throw new MxException("ERROR: invalid cast MxEntityTransformer::Serialize");
        return TransformObject(scope, obj, ref to);
    }

    public override bool Deserialize(string code, Newtonsoft.Json.Linq.JToken from, ref MxObject to)
    {
        MxMultiValue obj;

        if (to != null) {
            // As with permissions, the target is reused when it is a Privileges instance and
            // otherwise created from the schema.
            if ((obj = to as Privileges) == null) throw new MxException("ERROR: invalid cast MxEntityTransformer::Deserialize");
        }
        else to = obj = Schema.CreateObject() as Privileges;

        return TransformJson(code, from, ref obj);
    }    
}
}
