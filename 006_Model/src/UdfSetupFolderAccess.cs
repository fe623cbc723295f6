/*
 * Creates, updates and deletes UDF setup folders by moving values between a folder object and the
 * UdfSetupFolder held in o_Folder. Create builds a new UdfSetupFolder whose kind follows the
 * AppliesTo values, while Update and Delete first fill o_Folder through LoadSetupFolder, which
 * searches six setup lists by key. Create and Update copy the object's fields into o_Folder, write
 * it through SaveSetupFolder, then copy the folder's values back into the object. SaveSetupFolder
 * writes whatever o_Folder holds, so Create or LoadSetupFolder must set it first.
 */
using Valraria.Data;
using static Valraria.Model.MetadataSchema;
using System;
using Valraria.Model;
using Valraria.Model.Access;
using System.Collections.Generic;

internal class UdfSetupFolderAccess : FolderSetupBase, IFolderAccess
{
	/// <summary>
	/// Holds the folder from the latest Create or LoadSetupFolder on this instance; SaveSetupFolder
	/// and the copy steps read it.
	/// </summary>
	private UdfSetupFolder o_Folder;

	private static string FolderTypeName
	{
		get { return StringTableLoader.GetString(48547); }
	}

	public ErrorCode LastErrorCode { get; protected set; }

	/// <summary>
	/// The optional callback runs once with this instance, after the base constructor has finished.
	/// </summary>
	public UdfSetupFolderAccess(AccessContext c, Action<IFolderAccess> d=null) : base(c)
	{
		d?.Invoke(this);
	}

	public bool Create(IFolderObject o)
	{
		// Validate
		string message = null;
		// Validation failure throws before any folder is built, so nothing reaches the data layer.
		if (!o.Schema.Validate(o, ref message))
			throw new ObjectValidationException(ErrorCode.CreateValidationFail, FolderTypeName, message);

		// check what is contained in o object, if o does not contain the key or the count < 1, throw ObjectValidationException
		AppliesToEnumSchema.AppliesToEnum appliesToEnumSchema = null;

		if (o.Contains(AppliesToEnumSchema.TYPE_NAME))
			appliesToEnumSchema = o.Property<AppliesToEnumSchema.AppliesToEnum>(AppliesToEnumSchema.TYPE_NAME);

		if (appliesToEnumSchema == null || appliesToEnumSchema.Count < 1)
			throw new ObjectValidationException(ErrorCode.CreateValidationFail, o.Schema, "AppliesTo must have atleast 1 value");


		// The set makes each membership test below direct and collapses duplicate AppliesTo
		// values.
		HashSet<string> enumValueSet = new HashSet<string>(appliesToEnumSchema);

		// Branches are tested in order and the first match wins, so aeAll overrides everything and
		// the three entity values outrank the rest. For example, {aeCompany, aeEvent} gives an
		// AE_ANY folder with only ToCompany true, and aeEvent is ignored.
		if (enumValueSet.Contains(AppliesToEnumSchema.aeAll))
		{
			o_Folder = new UdfSetupFolder(UdfSetupFor.AE_ANY);
			o_Folder.ToCompany = true;
			o_Folder.ToContact = true;
			o_Folder.ToIndividual = true;
		}
		else if (enumValueSet.Contains(AppliesToEnumSchema.aeCompany) || enumValueSet.Contains(AppliesToEnumSchema.aeContact) || enumValueSet.Contains(AppliesToEnumSchema.aeIndividual))
		{
			o_Folder = new UdfSetupFolder(UdfSetupFor.AE_ANY);
			if (enumValueSet.Contains(AppliesToEnumSchema.aeCompany))
				o_Folder.ToCompany = true;
			else
				o_Folder.ToCompany = false;

			if (enumValueSet.Contains(AppliesToEnumSchema.aeIndividual))
				o_Folder.ToIndividual = true;
			else
				o_Folder.ToIndividual = false;

			if (enumValueSet.Contains(AppliesToEnumSchema.aeContact))
				o_Folder.ToContact = true;
			else
				o_Folder.ToContact = false;
		}
		else if (enumValueSet.Contains(AppliesToEnumSchema.aeAreaAndExchanges))
		{
			o_Folder = new UdfSetupFolder(UdfSetupFor.AEAREA);
		}
		else if (enumValueSet.Contains(AppliesToEnumSchema.aeAreaRoles))
		{
			o_Folder = new UdfSetupFolder(UdfSetupFor.AE_OPPORTUNITY_TYPE);
		}
		else if (enumValueSet.Contains(AppliesToEnumSchema.aeEvent))
		{
			o_Folder = new UdfSetupFolder(UdfSetupFor.CAMPAIGN_TYPE);
		}
		else if (enumValueSet.Contains(AppliesToEnumSchema.aeIssueType))
		{
			o_Folder = new UdfSetupFolder(UdfSetupFor.CASE_TYPE);
		}
		else if (enumValueSet.Contains(AppliesToEnumSchema.aeUser))
		{
			o_Folder = new UdfSetupFolder(UdfSetupFor.MX_USER);
		}
		else
		{
			// A non-empty set holding none of the known values throws here, before anything is
			// written.
			throw new NotImplementedException();
		}


		// Copy object values into the setup folder
		ExtractFieldValues(o, o, o_Folder);


		// Write to data layer
		SaveSetupFolder(true);

		// Set key
		if (!o.Key.TryParse(o_Folder.Key))
			throw new Exception();

		// Runs after the insert and the key assignment, so the values copied back into o come from
		// the folder as it stood after the insert.
		ApplyFieldValues(o_Folder, o, o);

		// Success
		return true;
	}

	public bool Update(IFolderObject o)
	{
		// Validate
		string message = null;
		if (!o.Schema.Validate(o, ref message))
			throw new ObjectValidationException(ErrorCode.UpdateValidationFail, FolderTypeName, message, o.Key);

		// Retreieve existing setup folder
		if (!LoadSetupFolder(o.Key))
			throw new ObjectNotFoundException(o.Schema, o.Key);

		// Update setup folder in memory
		ExtractFieldValues(o, o, o_Folder);

		// Write to data layer
		SaveSetupFolder(false);

		ApplyFieldValues(o_Folder, o, o);

		// Success
		return true;
	}

	public bool Delete(IFolderObject o)
	{
		// The load confirms the folder exists; a missing key throws ObjectNotFoundException
		// without calling the delete, and any error from the delete is wrapped in a
		// DataLayerException.
		if (LoadSetupFolder(o.Key))
		{
			try
			{
				Access.UdfSetupDelete(o.Key.Value);
			}
			catch (Exception ex)
			{
				throw new DataLayerException(ErrorCode.DeleteFailValrariaDataLayer, FolderTypeName, ex);
			}
		}
		else
		{
			throw new ObjectNotFoundException(FolderTypeName, o.Key);
		}

		return true;
	}

	//helper method
	//this method read set up folder object based on the folder key
	protected bool LoadSetupFolder(FolderKey key)
	{
		// Search
		string sql_escaped_key = MxSearchString.MakeKEY(key.Value);

		// Retrieve modular object(s)
		UdfSetupList l_SetupList = new UdfSetupList();
		// Each source is read in its own try, so an exception from one read is ignored and the
		// later sources are still searched; matches are appended in this order.
		try { AddFolderSetups(Access.ReadAbEntryUdfSetupList(sql_escaped_key, false), l_SetupList); }
		catch { }
		try { AddFolderSetups(Access.ReadOpportunityUdfSetupList(sql_escaped_key, false), l_SetupList); }
		catch { }
		try { AddFolderSetups(Access.ReadCampaignUdfSetupList(sql_escaped_key, false), l_SetupList); }
		catch { }
		try { AddFolderSetups(Access.ReadCSCaseUdfSetupList(sql_escaped_key, false), l_SetupList); }
		catch { }
		try { AddFolderSetups(Access.ReadCustomUdfSetupList(sql_escaped_key, false), l_SetupList); }
		catch { }
		try { AddFolderSetups(Access.ReadUserUdfSetupList(sql_escaped_key, false), l_SetupList); }
		catch { }

		int i = l_SetupList.Count;

		if (i == 0)
			return false;

		else
		{
			// With several matches only the first appended is kept, so a hit from
			// ReadAbEntryUdfSetupList outranks the later lists.
			o_Folder = (UdfSetupFolder)l_SetupList[0];
			return true;
		}
	}


	//helper method
	//base on the input bool to known if we insert or update the udf setup folder in the database
	protected void SaveSetupFolder(bool b_WriteIsCreate)
	{
		// true sends o_Folder to UdfSetupInsert and false to UdfSetupUpdate; either failure is
		// rethrown as a DataLayerException with the matching error code.
		if (b_WriteIsCreate)
		{
			try
			{
				Access.UdfSetupInsert(o_Folder);
			}
			catch (Exception exc)
			{
				throw new DataLayerException(ErrorCode.CreateFailValrariaDataLayer, FolderTypeName, exc);
			}
		}
		else
		{
			try
			{
				Access.UdfSetupUpdate(o_Folder);
			}
			catch (Exception exc)
			{
				throw new DataLayerException(ErrorCode.UpdateFailValrariaDataLayer, FolderTypeName, exc);
			}
		}

	}
}
