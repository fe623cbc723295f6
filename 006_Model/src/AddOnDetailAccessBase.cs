/*
 * Builds add-on detail objects from the add-on detail schema, which the constructor fetches
 * through the access context. Subclasses such as the searcher may replace the Schema and Scope
 * fields.
 */
using Valraria.Model;
using Valraria.Model.Security;
using System.Collections.Generic;

internal class AddOnDetailAccessBase : AccessBase
{
    protected AddOnDetailSchema Schema;
    protected IScope Scope;
    protected List<SecureRecordBase.ColumnBinding> Fields;
    public AddOnDetailAccessBase(IAccessContext c) : base(c)
    {
        Schema = ModelHelpers.GetSchema<AddOnDetailSchema>(c);
    }
    public AddOnDetailObject CreateDetailObject(string id, string name, string loadPath)
    {
        var o = Schema.CreateObject<AddOnDetailObject>();

        // A non-empty load path marks the add-on installed and is stored as Signature. With a null
        // or empty path only Installed is set, to false, so the name is not stored.
        if (!string.IsNullOrEmpty(loadPath))
        {
            o.Property<Valraria.Model.IStringValue>("Name").Value = name;
            o.Property<Valraria.Model.IBooleanValue>("Installed").Value = true;
            o.Property<Valraria.Model.IStringValue>("Signature").Value = loadPath;
        }
        else
        {
            o.Property<Valraria.Model.IBooleanValue>("Installed").Value = false;
        }
        return o;
    }

    public void SetSecurity(ISecContext sctx)
    {

    }
}
