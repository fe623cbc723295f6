using System;
using System.Collections.Generic;
using Valraria.Authentication;
using Valraria.Model;
using Valraria.Model.Access;

/// <summary>
/// Value of a two-level security access field.
/// </summary>
internal class SecAccess2LvlObject : MxMultiValue, ISecAccess2Lvl
{
	private SecAccess2LvlSchema sch;
	/// <summary>
	/// Schema access.
	/// </summary>
	public SecAccess2LvlSchema Schema
	{
		get { return sch; }
		protected set { sch = value; }
	}

	/// <summary>
	/// Display value of the access field.
	/// </summary>
	public override string DisplayValue
	{
		get { return Schema.GetDisplayValue(this); }
	}

	/// <summary>
	/// Make a new security access object.
	/// </summary>
	public SecAccess2LvlObject(SecAccess2LvlSchema sch)
	{
		Schema = sch;
	} // SecAccess2LvlObject

	protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
	{
		if (fsch == null)
			fsch = Schema[scode];
		return fsch.CreateObject<IValue>();
	}

	/// <summary>
	/// Access to the folders public mark.
	/// </summary>
	public bool IsPublic
	{
		// Checks HasProperty first so that reading IsPublic doesn't create the Public child.
		get { return HasProperty(MinorType.Public) && this.Property<SecAccessList>(MinorType.Public).IsPublic; }
	} // IsPublic

	/// <summary>
	/// Set the public access flag.
	/// </summary>
	public void MakePublic()
	{
		this.Property<SecAccessList>(MinorType.Public).MakePublic();
		// Both lists are made public together, so a public value grants view and edit access to
		// all.
		this.Property<SecAccessList>(MinorType.PublicAccess).MakePublic();

		// Set up the guid.
		this.Property<IStringValue>(MinorType.Guid).Value = ReservedCodes.BuiltinsUsersGuid;
	} // MakePublic

	public override void CopyTo(IValue obj)
	{
		SecAccess2LvlObject to = obj as SecAccess2LvlObject;
		if (!(obj is SecAccess2LvlObject))
			throw new MxInvalidCastException(obj, Schema.ValrariaType);

		// A public source sets the target public and skips copying both lists and the base
		// attributes.
		if (IsPublic)
		{
			to.MakePublic();
			return;
		}
		else
		{
			// Copy the public access list
			if (Contains(MinorType.Public))
			{
				// Special case to fix up any lingering public access flag
				if (this.Property<ISecAccess>(MinorType.Public).IsPublic)
				{
					// Acts on this object, not the target, and returns before the edit list and
					// base attributes are copied.
					this.Property<ISecAccess>(MinorType.Public).MakePublic();
					return;
				}
				else
				{
					// The target list is cleared first so its entries aren't merged with the
					// copied ones.
					to.Property<IValue>(MinorType.Public).Clear();
					this.Property<IValue>(MinorType.Public).CopyTo(to.Property<IValue>(MinorType.Public));
				}
			}
			// Copy the user edit access list
			if (Contains(MinorType.PublicAccess))
			{
				if (this.Property<ISecAccess>(MinorType.PublicAccess).IsPublic)
				{
					to.Property<ISecAccess>(MinorType.PublicAccess).MakePublic();
					// Returns early, so the base attributes are not copied in this case.
					return;
				}
				else
				{
					to.Property<IValue>(MinorType.PublicAccess).Clear();
					this.Property<IValue>(MinorType.PublicAccess).CopyTo(to.Property<IValue>(MinorType.PublicAccess));
				}
			}
		}

		// Copy the standard attributes.
		base.CopyTo(obj);
	} // CopyTo

	/// <summary>
	/// Copy rights when upgrading UDF values.
	/// </summary>
	public void ApplyUdfDefinition(UdfDefinitionRecord rec)
	{
		if (rec == null)
			return;

		// Private == 0 means the definition is public, and both lists are made public.
		if (rec.Private == 0)
		{
			MakePublic();
			return;
		}
		// The owner is added to the public list, which keeps any entries already there.
		UidKey chk = this.Property<SecAccessList>(MinorType.Public).Schema.Item.CreateObject<UidKey>();
		chk.Assign(rec.Owner_Id);
		this.Property<SecAccessList>(MinorType.Public).Add(chk);

		// A zero ReadPriv makes the edit-access list public. Otherwise only the read-only uid is
		// granted.
		if (rec.ReadPriv != 0)
		{
			UidKey acc = this.Property<SecAccessList>(MinorType.PublicAccess).Schema.Item.CreateObject<UidKey>();
			acc.Assign(rec.ReadOnly_Id);
			this.Property<SecAccessList>(MinorType.PublicAccess).Add(acc);
		}
		else
			this.Property<SecAccessList>(MinorType.PublicAccess).MakePublic();
	} // ApplyUdfDefinition

	public override bool Equals(MxMultiValue o)
	{
		if (o is SecAccess2LvlObject)
			return base.Equals(o);

		return false;
	} // Equals

	/// <summary>
	/// Get a hash code.
	/// </summary>
	public override int GetHashCode()
	{
		// Folds in only the lists that are set, as 19*31+h1, then *31+h2. The guid is left out.
		int hashcode = 19;
		
		if (this.HasPropertyValue(MinorType.Public))
			hashcode = (hashcode * 31) + this.Property<SecAccessList>(MinorType.Public).GetHashCode();
		if (this.HasPropertyValue(MinorType.PublicAccess))
			hashcode = (hashcode * 31) + this.Property<SecAccessList>(MinorType.PublicAccess).GetHashCode();

		return hashcode;
	} // GetHashCode
	/// <summary>
	/// Returns the data in formatted string for debug traces.
	/// </summary>
	/// <returns></returns>
	public override string ToString()
	{
		if (HasValue)
		{
			if (this.HasPropertyValue(MinorType.Public) && this.HasPropertyValue(MinorType.PublicAccess))
				return "{" + this[MinorType.Public].ToString() + "|" + this[MinorType.PublicAccess].ToString() + "}";
			if (this.HasPropertyValue(MinorType.Public))
				return "{" + this[MinorType.Public].ToString() + "}";

			return "{" + this[MinorType.PublicAccess].ToString() + "}";
		}
		return "";
	} // ToString

	/// <summary>
	/// Resolve potentially user relative field codes into codes that can be used with the access layer.
	/// </summary>
	protected override string ResolvePropertyCode(ref string fcode)
	{
		// All multi-valued properties should start with our code.
		fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
		return FieldCode.ParseScode(ref fcode);
	}
} // SecAccess2LvlObject
