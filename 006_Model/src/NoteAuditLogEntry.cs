/*
 * Rebuilds a note's change history from audit log rows. AuditNoteKey reads the note key out of an
 * entry's XML data. NoteAuditLogEntry gathers one operation across several rows. ReadRecord takes
 * the header from the first row, checks that later rows match it, and loads each row's new and
 * original XML fields into Changes. NextIndex then merges the two date fields, applies the offset
 * handling and drops unchanged fields. The Populate and Apply methods write the key and scoped
 * values onto objects, using OperationType to choose what is done.
 */
using System;
using System.Xml;
using Valraria.Model;
using System.Collections.Generic;

class AuditNoteKey : NoteKey
{
	public AuditNoteKey(AuditLogEntry c)
	{
		// The key node comes from the first child of OriginalData, or of NewData when OriginalData
		// is null; with neither present, the entry is malformed.
		var node = c.OriginalData?.ChildNodes[0] ?? c.NewData?.ChildNodes[0] ?? throw new AuditLogException(ErrorCode.MalformedKeyAuditLog);
		node = node.SelectSingleNode("cb_AuditLogKey.Key");
		if( node is null )
			throw new AuditLogException(ErrorCode.MalformedKeyAuditLog);

		// Convert.ToInt32 throws if the key text is not an integer.
		Assign(Convert.ToInt32(node.InnerText));
	}
}
class NoteAuditLogEntry : AuditEntry
{
	public NoteKey Key
	{
		get; protected set;
	}

	public NoteAuditLogEntry(IAccessContext c, AuditNoteKey k) : base(c)
	{
		Key = k;
	}

	/// <summary>
	/// Once a row has been read, a row whose DataSource is not "1" is not read and the method
	/// returns false; any other row is read and the method returns true.
	/// </summary>
	public override bool ShouldIgnoreRecord(AuditLogEntry data)
	{
		if( Created is object && data.DataSource != "1" )
			return false;
		ReadRecord(data);

		return true;
	}

	public override void ReadRecord(AuditLogEntry data)
	{
		// Every row after the first must carry the same operation id and the same entity key as
		// the first, or processing stops with an exception.
		if( Created is object )
		{
			if( OperationId != data.OperationId )
				throw new AuditLogException(ErrorCode.OperationIdProcessAuditLog);
			if( KeyId != data.KeyId || KeyNumber != data.KeyNumber || EntityType != data.EntityType )
				throw new AuditLogException(ErrorCode.DataKeyProcessAuditLog);
			// Only a source "1" row can change the type, and only to "I" or "U"; for example, a
			// first row from another source sets "A", and a later source "1" row with "U" turns it
			// into "U".
			if( data.DataSource == "1" )
			{
				if( data.OperationType == "I" || data.OperationType == "U")
					OperationType = data.OperationType;
			}
		}
		else
		{
			// The first row fixes the header; its type is taken as given only for source "1" and
			// is otherwise "A", and Source is always "U".
			Created = data.CreatedAt;
			Creator = data.Creator;
			Application = data.Application;
			OperationId = data.OperationId;
			OperationTag = data.OperationTag;
			OperationType = data.DataSource == "1" ? data.OperationType : "A";
			Source = "U";
			EntityType = data.EntityType;
			KeyId = data.KeyId;
			KeyNumber = data.KeyNumber;
		}
		//packets
		if( data.NewData is object )
			ApplyXmlNodes( data.NewData.ChildNodes[0], true, true );
		if( data.OriginalData is object )
			ApplyXmlNodes( data.OriginalData.ChildNodes[0], false, data.NewData is null);
	}

	public override int NextIndex(ref int count)
	{
		// count receives the number of changes before merging; the return value is the count after
		// the date fields are combined and unchanged entries are removed.
		count = Changes.Count;
		string key = StringTableLoader.GetString(53437);
		string field_org = StringTableLoader.GetString(34478);
		string field_oth = StringTableLoader.GetString(34486);
		CombineDateChanges(ref Changes, key, field_org, field_oth);
		ApplySecAccess2Lvl(ref Changes, StringTableLoader.GetString(29978), "OffsetMinutes", StringTableLoader.GetString(32933), AccessContext);
		// The predicate is false for the three listed names and true for every other name.
		RemoveUnchanged(ref Changes, (name, value) =>
			name != StringTableLoader.GetString(34304)
			&& name != StringTableLoader.GetString(36249)
			&& name != StringTableLoader.GetString(36259));
		return Changes.Count;
	}

	protected void ApplyXmlNodes( XmlNode data, bool newField, bool orgField )
	{
		// Each child element is routed by name to a loader and a target field; names not listed
		// are skipped, and the two date fields always pass true as orgField.
		foreach(XmlNode node in data.ChildNodes)
		{
			string name = node.Name;
			if( name == StringTableLoader.GetString(36174) )
				LoadUidKey(ref Changes, "Id", node.InnerText, newField, orgField);
			else if( name == StringTableLoader.GetString(34478) || name == StringTableLoader.GetString(34486) )
				LoadDateTimeField(ref Changes, node.Name, node.InnerText, newField, true);
			else if( name == "aucl_actionDateOffset" )
				LoadSecAccessField(ref Changes, "OffsetMinutes", Convert.ToInt32(node.InnerText), null, newField, orgField?1:0);
			else if( name == "aucl_actionDateString" )
				LoadSecAccessField(ref Changes, "OffsetMinutes", null, node.InnerText, newField, orgField?1:0);
			else if( name == StringTableLoader.GetString(34389) )
				LoadSecAccessField(ref Changes, StringTableLoader.GetString(32933), Convert.ToInt32(node.InnerText), null, newField, orgField?1:0);
			else if( name == StringTableLoader.GetString(34398) )
				LoadSecAccessField(ref Changes, StringTableLoader.GetString(32933), null, node.InnerText, newField, orgField?1:0);
			else if( name == StringTableLoader.GetString(16571) )
				LoadIntegerField(ref Changes, StringTableLoader.GetString(16571), node.InnerText, newField, orgField, null);
			else if( name == StringTableLoader.GetString(34402) )
				LoadStringField(ref Changes, StringTableLoader.GetString(32064), node.InnerText, newField, orgField);
			else if( name == StringTableLoader.GetString(36231) )
				LoadStringField(ref Changes, StringTableLoader.GetString(55472), node.InnerText, newField, orgField);
			else if( name == StringTableLoader.GetString(64934) )
				LoadStringField(ref Changes, StringTableLoader.GetString(64934), node.InnerText, newField, orgField);
			else if( name == StringTableLoader.GetString(34420) )
				LoadBooleanField(ref Changes, StringTableLoader.GetString(64943), node.InnerText, newField, orgField,
					flags => (Convert.ToInt32(flags) & 1) > 0);
		}
	}

	public override void ApplyCreated(Mutable data, IScope scope)
	{
		// A created record yields only the note key as the anchor, with no object attached.
		data.Anchor = Key;
		data.Object = null;
	}

	public override void Populate( IObject c, MxObjectSchema d, IScope e )
	{
		c.GetKey().TryParse(Key);
		// When "Target" is in scope, an entity key is rebuilt from the stored type, id and number.
		if( e.Contains("Target") )
		{
			MxEntityKey k = new MxEntityKey( (EntityType)EntityType );
			k.Assign(KeyId, KeyNumber);
			((IMultiValue)c).Property<Mutable>("Target").Anchor = k;
		}
		ApplyScope( OperationType == "I", d, e, c);
	}

	public override void ApplyModified(Mutable data, IScope scope)
	{
		// Inserts have no prior state here, so nothing is set.
		if( OperationType == "I" )
			return;

		MutableTarget target;
		// Schemas without an "AuditLog" target are left untouched.
		if( !data.Schema.TryGetTarget("AuditLog", out target ) )
			return;
		IScope target_scope = scope.GetPropertyScope(target.Name);
		// If the scope for "Source" is less or all, only the key is anchored; otherwise a full
		// note object is created, keyed and filled through ApplyScope with false.
		if( Scope.HasLessOrAll(target_scope, "Source") )
			data.SetAnchor(Key);
		else
		{
			NoteSchema dx = ((NoteMutableTarget)target).Schema;
			NoteSchema s = dx;
			INoteObject o = s.CreateObject<INoteObject>();
			o.Key.Assign(Key);
			ApplyScope(false, s, target_scope, o);
			data.SetObject(o);
		}
	}

	public override void Populate(Mutable data, IScope scope)
	{
		// Mirrors ApplyModified, but skips deletes instead of inserts and calls ApplyScope with
		// true.
		if( OperationType == "D" )
			return;

		MutableTarget target;
		if( !data.Schema.TryGetTarget("AuditLog", out target ) )
			return;
		IScope target_scope = scope.GetPropertyScope(target.Name);
		if( Scope.HasLessOrAll(target_scope, "Source") )
			data.SetAnchor(Key);
		else
		{
			NoteSchema dx = ((NoteMutableTarget)target).Schema;
			NoteSchema s = dx;
			INoteObject o = s.CreateObject<INoteObject>();
			o.Key.Assign(Key);
			ApplyScope(true, s, target_scope, o);
			data.SetObject(o);
		}
	}

	void DateTimePairToRange( ref string org, ref string oth, string src )
	{
		// Splits at the first separator, which must be present in src.
		int p = src.IndexOf(StringTableLoader.GetString(17144));
		org = src.Substring(0, p);
		oth = src.Substring(p+1);
	}
	/// <summary>
	/// With org null, oth is returned whole; otherwise oth's first part is joined to org's second
	/// part, so "A S B" and "C S D" (with S as the separator) give "C S B".
	/// </summary>
	string DateTimeMinimum(string org, string oth)
	{
		if( org is null )
			return oth;
		string org_first = "", org_second = "", oth_first = "", oth_second = "";
		DateTimePairToRange(ref org_first, ref org_second, org);
		DateTimePairToRange(ref oth_first, ref oth_second, oth);
		return oth_first+StringTableLoader.GetString(17144)+org_second;
	}
	/// <summary>
	/// The mirror of DateTimeMinimum: "A S B" and "C S D" give "A S D".
	/// </summary>
	string DateTimeMaximum(string org, string oth)
	{
		if( org is null )
			return oth;
		string org_org = "", max_org = "", oth_org = "", max_oth = "";
		DateTimePairToRange(ref org_org, ref max_org, org);
		DateTimePairToRange(ref oth_org, ref max_oth, oth);
		return org_org+StringTableLoader.GetString(17144)+max_oth;
	}
	/// <summary>
	/// Merges the two date fields into one entry under key; for inserts both fields are simply
	/// removed.
	/// </summary>
	protected void CombineDateChanges(ref Dictionary<string, ValuePair<IValue>> data, string key, string field_org, string field_oth)
	{
		if( OperationType == "I" )
		{
			data.Remove(field_org);
			data.Remove(field_oth);
			return;
		}
		ValuePair<IValue> item_org, item_oth;
		if( !data.TryGetValue(field_org, out item_org) )
			return;
		if( !data.TryGetValue(field_oth, out item_oth) )
			return;

		string min_org = null;
		// The original side is built only when both fields have an original value; for example,
		// originals "A S B" and "C S D" give "A S D", and if the second one has no value, "A S B"
		// is kept.
		if( item_org.Org is object && item_oth.Org is object )
		{
			min_org = DateTimeMinimum(min_org, DateTimeSchema.FormatWithZone(item_org.AsOrg<DateTimeValue>().Value,
				AccessContext.DateTimeContext.TimeZoneInfo, false));
			if( item_oth.Org.HasValue )
				min_org = DateTimeMaximum(min_org, DateTimeSchema.FormatWithZone(item_oth.AsOrg<DateTimeValue>().Value,
					AccessContext.DateTimeContext.TimeZoneInfo, false));
		}
		string max_org = null;
		// The new side starts from field_org's new value or falls back to the original; with
		// neither present, the method returns and leaves both source fields in data.
		if( item_org.New is object )
			max_org = DateTimeMinimum(max_org, DateTimeSchema.FormatWithZone(item_org.AsNew<DateTimeValue>().Value,
				AccessContext.DateTimeContext.TimeZoneInfo, false));
		else if( min_org is object ) 
			max_org = DateTimeMinimum(max_org, min_org );
		else return;
		if( item_oth.New is object )
			max_org = DateTimeMaximum(max_org, DateTimeSchema.FormatWithZone(item_oth.AsNew<DateTimeValue>().Value,
				AccessContext.DateTimeContext.TimeZoneInfo, false));
		else if( min_org is object ) 
			max_org = DateTimeMaximum(max_org, min_org );
		else return;

		ValuePair<IValue> value = new ValuePair<IValue>();
		var schema = new DateTimeSchema( AccessContext.DateTimeContext, AccessContext, new FieldCode("cb_AuditLog.recordFields:dateTime") );
		var item = schema.CreateObject<DateTimeValue>();

		if( min_org is object )
		{
			DateTimeSchema.TryParseFlexible( out var dt, min_org, AccessContext.DateTimeContext.IsDatabaseUtc );
			item.SetDateTime(dt);
			value.Org = item;
		}
		else
			value.Org = null;
		if( max_org is object )
		{
			// A fresh DateTimeValue is created so that Org and New do not share one object.
			item = schema.CreateObject<DateTimeValue>();
			DateTimeSchema.TryParseFlexible( out var dt, max_org, AccessContext.DateTimeContext.IsDatabaseUtc );
			item.SetDateTime(dt);
			value.New = item;
		}
		else
			value.New = null;

		// For an "A" operation whose two sides are equal, no merged entry is added, but both
		// source fields are still removed.
		if( OperationType != "A" || min_org != max_org )
			data.Add(key, value);

		data.Remove(field_org);
		data.Remove(field_oth);
	}
}
