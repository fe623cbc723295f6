/*
 * Creates, updates and deletes user records along with their group memberships. Each operation
 * first asks the context's user-group security handler for permission and wraps data-layer
 * failures in DataLayerException. Create builds a new User with default rights, fills it from the
 * incoming object, inserts it, writes the new key back, then adds group memberships and can set a
 * password. Update and Delete go through LoadUser, which stores the found user and its current
 * groups in CurrentUser and UserGroups; RemoveFromGroups reads that state, so LoadUser must run
 * first. The group access object is created on first use and released in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valraria.Authentication;
using Valraria.Data;
using Valraria.Model;
using Valraria.Model.Access;

internal class UserAccessor : UserFieldMapper, IUserAccess, IAccess, IDisposable
{
	/// <summary>
	/// Backing field for GroupA: null until first use, and set back to null on dispose.
	/// </summary>
	protected GroupAccess GroupAccessInstance;

	/// <summary>
	/// Set by LoadUser; RemoveFromGroups removes memberships using this user's key.
	/// </summary>
	protected User CurrentUser;

	/// <summary>
	/// The groups the loaded user belonged to before the current change, also filled by LoadUser.
	/// </summary>
	protected GroupList UserGroups;

	/// <summary>
	/// The callback, when given, receives this instance only after the base constructor has run.
	/// </summary>
	public UserAccessor(AccessContext context, Action<IUserAccess> onCreated)
		: base(context)
	{
		if (onCreated != null)
		{
			onCreated(this);
		}
	}

	public IUserObject Read(UserSchema sch, IScope scope, UidKey key)
	{
		return null;
	}

	/// <summary>
	/// Returns true when reading is allowed and throws otherwise, so a caller never receives false;
	/// only obj.Schema is used, for the exception.
	/// </summary>
	public bool CanRead(IUserObject obj, UserKey key, IScope scope)
	{
		bool result = true;
		if (!accessContext.Security.UserGroupSecHandler.CanRead())
		{
			throw new MxAccessDeniedException(ErrorCode.ReadAccessDenied, obj.Schema);
		}
		return result;
	}

	public bool Create(IUserObject o, IScope scope)
	{
		if (!accessContext.Security.UserGroupSecHandler.CanCreate())
		{
			throw new MxAccessDeniedException(ErrorCode.CreateAccessDenied, o.Schema);
		}
		string message = null;
		// Validation runs before anything is written, and the ref message carries the reason into
		// the exception.
		if (!o.Schema.Validate(o, ref message))
		{
			throw new ObjectValidationException(ErrorCode.CreateValidationFail, StringTableLoader.GetString(26043), message);
		}
		User user = new User();
		UidKey uidKey = null;
		// The new user's id comes from the Uid of a UidKey property on the incoming object.
		user.UserId.Value = o.Property<UidKey>(StringTableLoader.GetString(16533)).Uid;
		// Rights start from the fixed defaults in SetDefaultRights before any field values are
		// copied in.
		SetDefaultRights(user, uidKey);
		user.Calendar.WorkingHoursFrom.Value = 16;
		user.Calendar.WorkingHoursTo.Value = 34;
		// User-defined fields are evaluated on the incoming object before ReadUserFields copies
		// its values onto the User.
		UserSchemaUdfEvaluator udfEvaluator = new UserSchemaUdfEvaluator(o.Schema);
		udfEvaluator.Evaluate(o);
		ReadUserFields(o, scope, user);
		// Group keys are resolved before the insert, so an unknown group throws
		// InvalidKeyException before any record exists.
		List<string> list = GetGroupKeys(o);
		using (OpenOperation())
		{
			try
			{
				UserAccess.Insert(user);
			}
			catch (Exception innerException)
			{
				throw new DataLayerException(ErrorCode.CreateFailValrariaDataLayer, o.Schema, innerException);
			}
			// The key produced by the insert must parse into o.Key, because AddToGroups and
			// callers use o.Key.Value afterwards.
			if (!o.Key.TryParse(user.Key))
			{
				throw new InvalidKeyException(o.Schema);
			}
			// SaveChanges runs only when user-defined fields were evaluated, and it stays inside
			// the same operation scope as the insert.
			if (udfEvaluator.HasUdfs)
			{
				SaveChanges(user.Key, null);
			}
		}
		// Memberships are added after the operation scope has closed, using the keys gathered
		// earlier.
		AddToGroups(o, list);
		if (o.HasPropertyValue(StringTableLoader.GetString(61761)))
		{
			// Whether the login string ends with a given suffix decides both which connection the
			// token manager uses and the endNow flag passed to the password change.
			bool endNow = accessContext.LoginString.EndsWith(StringTableLoader.GetString(32936));
			TokenManager tm = CreateTokenManager(endNow);
			tm.GetUserIdentity(accessContext.LoginString, out var identity, out var credential, out var _, out var _);
			string uid = user.UserId.Value;
			string value = o.Property<StringValue>(StringTableLoader.GetString(61761)).Value;
			LoginManagerSQL.ChangePasswordAsAdmin(tm, identity, credential, uid, value, save2DB: true, endNow);
		}
		return true;
	}

	private TokenManager CreateTokenManager(bool useLoginConnection)
	{
		string tokenServerConnection = "";
		string mxdbLoginConnection = "";
		// The activation context is pushed around the token call and popped straight afterwards.
		IntPtr hActCtx = RegFreeCOM.PushActivationContext();
		MxToken.GetTokenConnectionStrings(ref tokenServerConnection, ref mxdbLoginConnection);
		RegFreeCOM.PopActivationContext(hActCtx);
		return new TokenManager(useLoginConnection ? mxdbLoginConnection : tokenServerConnection, StringTableLoader.GetString(32938));
	}

	/// <summary>
	/// Returns false when the search yields null or an empty list; otherwise the first match
	/// becomes CurrentUser and its groups are loaded into UserGroups.
	/// </summary>
	protected bool LoadUser(string key, IUserObject obj)
	{
		UserList userList = null;
		try
		{
			userList = Access.ReadList(MxSearchString.MakeKEY(key));
		}
		catch (Exception innerException)
		{
			throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, StringTableLoader.GetString(26043), innerException);
		}
		if (userList == null)
		{
			return false;
		}
		if (userList.Count == 0)
		{
			return false;
		}
		CurrentUser = userList[0];
		try
		{
			UserGroups = Access.ReadGroupList(CurrentUser.Key);
		}
		catch (Exception innerException2)
		{
			throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, StringTableLoader.GetString(53694), innerException2);
		}
		return true;
	}

	public bool Update(IUserObject o, IScope scope)
	{
		if (!accessContext.Security.UserGroupSecHandler.CanUpdate())
		{
			throw new MxAccessDeniedException(ErrorCode.UpdateAccessDenied, o.Schema);
		}
		string message = null;
		if (!o.Schema.Validate(o, ref message))
		{
			throw new ObjectValidationException(ErrorCode.UpdateValidationFail, StringTableLoader.GetString(26043), message, o.Key);
		}
		// A missing user is reported as ObjectNotFoundException here, whereas Delete reports it as
		// InvalidKeyException.
		if (!LoadUser(o.Key.Value, o))
		{
			throw new ObjectNotFoundException(o.Schema, o.Key);
		}
		// Incoming values are applied on top of the stored user, so fields that ReadUserFields
		// leaves unset keep their stored values.
		ReadUserFields(o, scope, CurrentUser);
		List<string> list = GetGroupKeys(o);
		try
		{
			Access.Update(CurrentUser);
		}
		catch (Exception innerException)
		{
			throw new DataLayerException(ErrorCode.UpdateFailValrariaDataLayer, o.Schema, innerException);
		}
		// Memberships are replaced only when the scope names the group property. For example, a
		// user in A and B who asks for B and C is removed from A and B, then added to B and C.
		if (scope.GetScope().Contains(StringTableLoader.GetString(61823)))
		{
			RemoveFromGroups(UserGroups);
			AddToGroups(o, list);
		}
		return true;
	}

	public void Delete(IUserObject o)
	{
		if (!accessContext.Security.UserGroupSecHandler.CanDelete())
		{
			throw new MxAccessDeniedException(ErrorCode.DeleteAccessDenied, o.Schema);
		}
		// LoadUser has to succeed before RemoveFromGroups can run, because it sets CurrentUser and
		// UserGroups.
		if (!LoadUser(o.Key.Value, o))
		{
			throw new InvalidKeyException(o.Schema, o.Key.ToString());
		}
		// Memberships are removed before the record is deleted, while CurrentUser's key is still
		// valid.
		RemoveFromGroups(UserGroups);
		try
		{
			Access.Delete(o.Key.Value);
		}
		catch (Exception innerException)
		{
			throw new DataLayerException(ErrorCode.DeleteFailValrariaDataLayer, o.Schema, innerException);
		}
	}

	/// <summary>
	/// Each group uid is turned into a group key and looked up; one unknown group throws and
	/// discards the whole list. If the property has no value, the list is empty.
	/// </summary>
	protected List<string> GetGroupKeys(IUserObject obj)
	{
		List<string> list = new List<string>();
		if (obj.HasPropertyValue(StringTableLoader.GetString(61823)))
		{
			foreach (UidKey item in obj.Property<UidKeyEnum>(StringTableLoader.GetString(61823)))
			{
				string groupKeyFromId = Valraria.Data.Group.GetGroupKeyFromId(item.Uid);
				Valraria.Data.Group group = GroupA.GetGroup(groupKeyFromId);
				if (group == null)
				{
					throw new InvalidKeyException();
				}
				list.Add(group.Key);
			}
			return list;
		}
		return list;
	}

	/// <summary>
	/// An empty list does nothing. The first failure stops the loop, and memberships added before
	/// it stay in place.
	/// </summary>
	protected void AddToGroups(IUserObject obj, List<string> groupKeys)
	{
		if (groupKeys.Count <= 0)
		{
			return;
		}
		try
		{
			foreach (string item in groupKeys)
			{
				GroupA.AddGroupMember(item, obj.Key.Value);
			}
		}
		catch (Exception innerException)
		{
			throw new DataLayerException(ErrorCode.CreateFailValrariaDataLayer, StringTableLoader.GetString(53694), innerException);
		}
	}

	/// <summary>
	/// Removes CurrentUser from every group in the list; if one removal fails, the loop stops and
	/// the remaining groups keep the user.
	/// </summary>
	protected void RemoveFromGroups(GroupList groups)
	{
		try
		{
			foreach (Valraria.Data.Group item in groups)
			{
				GroupA.RemoveGroupMember(item.Key, CurrentUser.Key);
			}
		}
		catch (Exception innerException)
		{
			throw new DataLayerException(ErrorCode.DeleteFailValrariaDataLayer, StringTableLoader.GetString(53694), innerException);
		}
	}

	/// <summary>
	/// Sets a baseline: read access to most areas, no insert, modify or delete, no management
	/// roles, and public access allowed. The key parameter is not read.
	/// </summary>
	public void SetDefaultRights(User user, UidKey key)
	{
		user.Rights.Administrator.Value = false;
		user.Rights.CustomerServiceManager.Value = false;
		user.Rights.CustomerServiceRepresentative.Value = false;
		user.Rights.KnowledgeBaseApprover.Value = false;
		user.Rights.SalesManager.Value = false;
		user.Rights.SalesRepresentative.Value = false;
		user.Rights.UserRead.Value = true;
		// The chained assignment sets delete, modify and insert to false with one value.
		user.Rights.UserInsert.Value = (user.Rights.UserModify.Value = (user.Rights.UserDelete.Value = false));
		user.Rights.SetupUdfRead.Value = true;
		user.Rights.SetupUdfInsert.Value = (user.Rights.SetupUdfModify.Value = (user.Rights.SetupUdfDelete.Value = false));
		user.Rights.AbEntryRead.Value = true;
		user.Rights.AbEntryInsert.Value = (user.Rights.AbEntryModify.Value = (user.Rights.AbEntryDelete.Value = false));
		user.Rights.MailingAddressRead.Value = true;
		user.Rights.MailingAddressInsert.Value = (user.Rights.MailingAddressModify.Value = (user.Rights.MailingAddressDelete.Value = false));
		user.Rights.CustomerServiceRead.Value = true;
		user.Rights.CustomerServiceInsert.Value = (user.Rights.CustomerServiceModify.Value = (user.Rights.CustomerServiceDelete.Value = false));
		user.Rights.OpportunityRead.Value = true;
		user.Rights.OpportunityInsert.Value = (user.Rights.OpportunityModify.Value = (user.Rights.OpportunityDelete.Value = false));
		user.Rights.UdfRead.Value = true;
		user.Rights.UdfInsert.Value = (user.Rights.UdfModify.Value = (user.Rights.UdfDelete.Value = false));
		user.Rights.NoteRead.Value = true;
		user.Rights.NoteInsert.Value = (user.Rights.NoteModify.Value = (user.Rights.NoteDelete.Value = false));
		user.Rights.DocumentRead.Value = true;
		user.Rights.DocumentInsert.Value = (user.Rights.DocumentModify.Value = (user.Rights.DocumentDelete.Value = false));
		user.Rights.KnowledgeBaseRead.Value = true;
		user.Rights.KnowledgeBaseInsert.Value = (user.Rights.KnowledgeBaseModify.Value = (user.Rights.KnowledgeBaseDelete.Value = false));
		user.Rights.CampaignRead.Value = true;
		user.Rights.CampaignInsert.Value = (user.Rights.CampaignModify.Value = (user.Rights.CampaignDelete.Value = false));
		user.Rights.ActionPlanLibRead.Value = true;
		user.Rights.ActionPlanLibInsert.Value = (user.Rights.ActionPlanLibModify.Value = (user.Rights.ActionPlanLibDelete.Value = false));
		user.Rights.CompanyLibraryRead.Value = true;
		user.Rights.UserInsert.Value = (user.Rights.UserModify.Value = (user.Rights.UserDelete.Value = false));
		user.Rights.QuotaRead.Value = true;
		user.Rights.QuotaInsert.Value = (user.Rights.QuotaModify.Value = (user.Rights.QuotaDelete.Value = false));
		user.Rights.DashboardRead.Value = true;
		user.Rights.DashboardInsert.Value = (user.Rights.DashboardModify.Value = (user.Rights.DashboardDelete.Value = false));
		user.Rights.ProductCatalogRead.Value = true;
		user.Rights.ProductCatalogInsert.Value = (user.Rights.ProductCatalogModify.Value = (user.Rights.ProductCatalogDelete.Value = false));
		user.Rights.OrderDeskRead.Value = false;
		user.Rights.OrderDeskInsert.Value = (user.Rights.OrderDeskModify.Value = (user.Rights.OrderDeskDelete.Value = false));
		user.Rights.StrategyLibraryRead.Value = false;
		user.Rights.StrategyLibraryInsert.Value = (user.Rights.StrategyLibraryModify.Value = (user.Rights.StrategyLibraryDelete.Value = false));
		user.Rights.AccountingRead.Value = false;
		user.Rights.AccountingInsert.Value = (user.Rights.AccountingModify.Value = (user.Rights.AccountingDelete.Value = false));
		user.Rights.AllowGlobalEdit.Value = false;
		user.Rights.AllowPublicAccess.Value = true;
		user.Rights.AllowPrivateEntries.Value = false;
		user.Rights.AllowImport.Value = false;
		user.Rights.AllowExport.Value = false;
		user.Rights.AllowSyncContactsWithOutlook.Value = false;
		user.Rights.AllowModifySystemTables.Value = false;
		user.Rights.ModifyNoteProperties.Value = false;
		user.Rights.AllowModifyEmailTemplates.Value = false;
		user.Rights.AllowModifyKeyFields.Value = false;
		user.Rights.AllowModifyOtherUsersGeneralInfo.Value = false;
		user.Rights.AllowModifyOtherUsersPrivateEntries.Value = false;
		user.Rights.AllowModifyDeleteOtherUsersNotes.Value = false;
		user.Rights.AllowManageCurrencies.Value = false;
		user.Rights.AllowReadAuditLog.Value = false;
	}

	/// <summary>
	/// Creates the group access on first use from the context's login string and caches it in
	/// GroupAccessInstance.
	/// </summary>
	protected GroupAccess GroupA => GroupAccessInstance ?? (GroupAccessInstance = accessContext.ValrariaData.CreateGroupAccess(accessContext.LoginString));

	protected override void Dispose(bool disposing)
	{
		// Only the managed path releases the group access; the field is cleared so a later GroupA
		// call would create a new one.
		if (disposing && GroupAccessInstance != null)
		{
			GroupAccessInstance.Dispose();
			GroupAccessInstance = null;
		}
		base.Dispose(disposing);
	}
}
