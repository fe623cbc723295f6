/*
 * Holds the state shared by import-template access code: the schema resolved from the context at
 * construction, a scope, and the Columns bindings that derived classes must fill before mapping.
 * Each binding moves one value by property ID between a row accessor or a storage array and an
 * object property.
 */
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Security;
using System;
using System.Collections.Generic;
using System.Data;

#region Basic
internal class ImportTemplateAccessBase : AccessBase
{
	protected Valraria.Model.ImportTemplateSchema Schema;
	protected IScope Scope;
	protected List<SecureRecordBase.ColumnBinding> Columns;

	public ImportTemplateAccessBase(IAccessContext context) : base(context)
	{
		Schema = ModelHelpers.GetSchema<Valraria.Model.ImportTemplateSchema>(context);
	}

	/// <summary>
	/// Returns a new object that stays empty unless Scope is set; when Scope is set, Columns must
	/// also be set.
	/// </summary>
	public ImportTemplateObject MapRecord(IDataRecord reader, int startIndex = 0)
	{
		Func<int, object> f = i => reader[i];

		var obj = Schema.CreateObject<ImportTemplateObject>();
		if (Scope != null)
			FillObject(f, Scope, obj);

		return obj;
	}

	/// <summary>
	/// Each binding reads its own value through readValueFn into the matching property of obj.
	/// </summary>
	public void FillObject(Func<int, object> readValueFn, IScope scope, ImportTemplateObject obj)
	{
		foreach (var op in Columns)
		{
			op.ReadInto(readValueFn, obj[op.ID]);
		}
	}

	public void CollectValues(IImportTemplateObject obj, IScope scope, object[] storageValues)
	{
		foreach (var op in Columns)
		{
			op.WriteFrom((idx, val) => { storageValues[idx] = val; }, ((Valraria.Model.IMultiValue)obj).Property<IValue>(op.ID));
		}
	}

	/// <summary>
	/// Writes only slot 1, so storageValues needs at least two elements.
	/// </summary>
	protected void AssignCurrentUser(SqlClauseBuilder op, object[] storageValues)
	{
		storageValues[1] = Context.CurrentUserId;
	}
}
#endregion
