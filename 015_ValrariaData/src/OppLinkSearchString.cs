/*
 * Translates search-string filters into settings on an IOppLink. SetupFieldInfo declares the two
 * searchable fields and their allowed operators, and the filter overrides write values or
 * sub-filter brackets onto m_oppLink, which is null until SetOppLink stores it.
 */
using System;
using System.Runtime.ExceptionServices;
using BridaTix;
using Valraria.Data;

internal class OppLinkSearchString : Valraria.Data.MxSearchString
{
	private IOppLink m_oppLink;

	public OppLinkSearchString(string searchString)
	{
		bool initialized = false;
		try
		{
			InitString(searchString);
			initialized = true;
		}
		finally
		{
			if (!initialized)
				base.Dispose(true);
		}
	}

	public OppLinkSearchString()
	{
		bool initialized = false;
		try
		{
			InitString("");
			initialized = true;
		}
		finally
		{
			if (!initialized)
				base.Dispose(true);
		}
	}

	public void SetOppLink(ref IOppLink oppLink)
	{
		// Stored first because the filter overrides use m_oppLink.
		m_oppLink = oppLink;
		SetFiltersGeneric();
	}

	/// <summary>
	/// Both fields allow equal, like and range operators with and without negation, but neither
	/// date nor user search constants.
	/// </summary>
	protected override void SetupFieldInfo()
	{
		Valraria.Data.MxFieldInfo a;
		Valraria.Data.MxFieldInfo i = new Valraria.Data.MxFieldInfo(ar.coe(122873));
		i.CanEQ = true;
		i.CanNEQ = true;
		i.CanLIKE = true;
		i.CanNLIKE = true;
		i.CanRANGE = true;
		i.CanNRANGE = true;
		i.SupportDateSearchConstant = false;
		i.SupportUserSearchConstant = false;
		FieldMap.Add(ar.coe(122873), i);
		a = new Valraria.Data.MxFieldInfo(ar.coe(82087));
		a.CanEQ = true;
		a.CanNEQ = true;
		a.CanLIKE = true;
		a.CanNLIKE = true;
		a.CanRANGE = true;
		a.CanNRANGE = true;
		a.SupportDateSearchConstant = false;
		a.SupportUserSearchConstant = false;
		FieldMap.Add(ar.coe(94146), a);
	}

	protected override void DoEqualFilter(string friendlyField, string field, string sSearch, bool bNeg)
	{
		// Only the icon-type field supports negation, wrapped in a sub-filter opened with (true,
		// true); any other negated field throws.
		if (bNeg)
		{
			if (0 == friendlyField.CompareTo(ar.coe(122755)))
			{
				m_oppLink.SubFilterStart(true, true);
				m_oppLink.Icon_Type = Convert.ToInt32(sSearch);
				m_oppLink.SubFilterEnd();
				return;
			}
			throw new Valraria.Data.MxSupportedKeywordSearchStringException(ar.coe(30222));
		}
		if (0 == friendlyField.CompareTo(ar.coe(122755)))
		{
			// Convert.ToInt32 throws on a non-numeric value.
			m_oppLink.Icon_Type = Convert.ToInt32(sSearch);
			return;
		}
		if (0 == friendlyField.CompareTo(ar.coe(91817)))
		{
			// An empty value sets Standing_Id to 0 instead of looking up an id.
			if (!string.IsNullOrEmpty(sSearch))
			{
				m_oppLink.Standing_Id = Valraria.Data.CompanyLibInfo.CompanyLibInfoIdOf(sSearch);
				return;
			}
			m_oppLink.Standing_Id = 0;
			return;
		}
		// Fields other than the two handled above throw.
		throw new Valraria.Data.MxVerifyFieldSearchStringException(ar.coe(29995) + friendlyField);
	}

	protected override void DoKeyFilter(string sKeyValue)
	{
		Valraria.Data.CompanyLibInfo.CopyKeyToLinks(ref m_oppLink, sKeyValue);
	}

	protected override void DoStartFilter(int iType)
	{
		// iType 1 gives true and any other value false; the second argument is false, unlike the
		// negated equality sub-filter.
		byte b = (byte)((1 == iType) ? 1 : 0);
		m_oppLink.SubFilterStart(b != 0, false);
	}

	protected override void DoEndFilter()
	{
		m_oppLink.SubFilterEnd();
	}

	[HandleProcessCorruptedStateExceptions]
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			base.Dispose(true);
		}
		else
		{
			base.Dispose(false);
		}
	}
}
