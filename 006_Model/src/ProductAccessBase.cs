/*
 * Product counterpart of the import base: it loads the ProductSchema at construction and maps
 * values between positional row data and product objects through the ProductColumns bindings. It
 * also fills defaults for new product rows with a file name saved under the product file number.
 * Unlike the import base, every binding is written, with none skipped.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Valraria.Model;
using Valraria.Model.Access.Sql;

internal class ProductAccessBase : AccessBase
{
    protected ProductSchema ProductSchema;
    protected IScope ProductScope;
    /// <summary>
    /// Must be assigned before FillProductObject or ReadProductValues, which iterate it and throw
    /// NullReferenceException on null.
    /// </summary>
    protected List<SecureRecordBase.ColumnBinding> ProductColumns;
    public ProductAccessBase(IAccessContext c) : base(c)
    {
        this.ProductSchema = ModelHelpers.GetSchema<ProductSchema>(c);
    }
    public IProductObject CreateProductObject(IDataRecord reader, int s = 0)
    {
        Func<int, object> source = (i) =>
        {
            return reader[i];
        };
        IProductObject person;
        person = this.ProductSchema.CreateObject<IProductObject>();
        // With no ProductScope set, the new object is returned unfilled.
        if (null != this.ProductScope)
        {
            this.FillProductObject(source, this.ProductScope, person);
        }
        return person;
    }
    public void FillProductObject(Func<int, object> source, IScope scope, IProductObject person)
    {
        foreach (var field in this.ProductColumns)
        {
            field.ReadInto(source, person[field.ID]);
        }
    }
    public void ReadProductValues(IProductObject person, IScope scope, object[] data)
    {
        foreach (var field in this.ProductColumns)
        {
            field.WriteFrom((id, v) =>
            {
                data[id] = v;
            }, ((IMultiValue)person).Property<IValue>(field.ID));
        }
    }
    protected void SetProductDefaults(SqlTransaction transaction, SqlClauseBuilder builder, object[] data)
    {
        string next = this.GetProductFileName(transaction);
        data[1] = next;
        data[2] = 0;
        // Indexes 10 and 12 both receive the current user id, after the file name at 1 and 0 at 2;
        // the array must hold at least 13 slots.
        data[10] = this.Context.CurrentUserId;
        data[12] = this.Context.CurrentUserId;
    }
    protected string GetProductFileName(SqlTransaction transaction)
    {
        return AccessBase.SaveFileRecord(transaction, FileNumber.PRODUCT_FILE, StringTableLoader.GetString(194873), StringTableLoader.GetString(194756));
    }
}
