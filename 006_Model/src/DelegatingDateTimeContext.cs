/*
 * Wraps a parent IDateTimeContext so that each setting can be overridden on this object alone,
 * while any setting left unset is read from the parent on every access. Now follows this context's
 * IsDatabaseUtc, so it may differ from the parent's Now. Once a Boolean setting is assigned it
 * cannot go back to inheriting, because its setter takes a non-nullable value; assigning null to
 * TimeZoneInfo or CultureInfo does restore inheritance.
 */
using System;
using Valraria.Model;

class DelegatingDateTimeContext : IDateTimeContext
{
	protected Boolean? databaseUtcOverride;
	protected TimeZoneInfo timeZoneOverride;
	protected Boolean? timeZoneDesignatorOverride;
	protected System.Globalization.CultureInfo cultureOverride;
	protected Boolean? shortDateTimeFormatOverride;
	protected IDateTimeContext baseContext;

	/// <summary>
	/// Uses this context's IsDatabaseUtc, so overriding it to true yields the parent's UtcNow even
	/// when the parent itself reports local time.
	/// </summary>
	public DateTime Now { get { return IsDatabaseUtc ? UtcNow : baseContext.Now; } }
	public DateTime UtcNow { get { return baseContext.UtcNow; } }
	public Boolean IsDatabaseUtc { get { return databaseUtcOverride ?? baseContext.IsDatabaseUtc; } set { databaseUtcOverride = value; } }
	public TimeZoneInfo TimeZoneInfo { get { return timeZoneOverride ?? baseContext.TimeZoneInfo; } set { timeZoneOverride = value; } }
	public Boolean TimeZoneDesignator { get { return timeZoneDesignatorOverride ?? baseContext.TimeZoneDesignator; } set { timeZoneDesignatorOverride = value; } }
	public System.Globalization.CultureInfo CultureInfo { get { return cultureOverride ?? baseContext.CultureInfo; } set { cultureOverride = value; } }
	public Boolean ShortDateTimeFormat { get { return shortDateTimeFormatOverride ?? baseContext.ShortDateTimeFormat; } set { shortDateTimeFormatOverride = value; } }

	/// <summary>
	/// Parent must be non-null: UtcNow, and every getter whose override is unset, read it.
	/// </summary>
	public DelegatingDateTimeContext(IDateTimeContext parent)
	{
		baseContext = parent;
	}
}
