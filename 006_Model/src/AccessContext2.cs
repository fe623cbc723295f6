/*
 * Holds the identity of one logged-in session (token, server, database, user, vendor and
 * application) and serves lazily loaded, cached facts about that session. Instances come from
 * FromToken, which resolves the identity from an existing token, from FromLogin, which logs in
 * first, or from a subclass. Both factories derive the address book key from database and server.
 * Cached values such as the admin flag, fiscal start, corporate currency and user or group display
 * names are read on first access and kept for the life of the object. Version handling keeps one
 * overall protocol version plus optional per-type overrides. Security and CreateAccess return null
 * here, so lookups that go through access objects depend on a subclass overriding them.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using Valraria.Data;
using Valraria.Authentication;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Customization;
using Valraria.Model.Formula;
using Valraria.Model.Mandatory;

/// <summary>
/// Represents the login context for the model to import/export data.
/// </summary>
internal class AccessContext2 : MxDisposable, IAccessContext
{
   #region //Members
   /// <summary>
   /// Backing field for both Token and LoginString, which return the same value.
   /// </summary>
   private string mToken = null;
   private string mVendorId = null;
   private string mApplicationId = null;
   private string mServer = null;
   private string mDatabase = null;
   private string mCurrentUserId = null;
   private string mAddressBookKey = null;
   /// <summary>
   /// -1 means the flag has not been read yet. Results of 0 and 1 from ReadGodFlag are kept, but a
   /// -1 result leaves it unread, so the next ImGod call queries again.
   /// </summary>
   protected int godFlagCache = -1;

   protected Valraria.Model.Security.ISecContext securityContext;
   protected IDateTimeContext dateTimeSource;

   VersionInfo mVersion = null;
   /// <summary>
   /// Per-type version overrides, created on the first AddCompatibility or AddCompatibilities call.
   /// While it is null, GetCompatibility returns false.
   /// </summary>
   Dictionary<string, VersionInfo> mTypewiseOverriddenVersion;

   protected string corporateCurrency;
   /// <summary>
   /// Set true after the first load attempt even if that attempt failed, so the currency code is
   /// looked up at most once.
   /// </summary>
   protected bool corporateCurrencyLoaded = false;

   /// <summary>
   /// -1 marks the value as not yet read. The base ReadFiscalStart returns 0 on failure, so a
   /// failed read is cached as 0 and never retried.
   /// </summary>
   protected int fiscalStartCache = -1;

   protected LabelManager labelManager;
   protected MandatoryManager mandatoryManager;
   protected FormulaManager formulaManager;

   /// <summary>
   /// Each flag is set once its name list has been loaded into mUid2Name. After that no further
   /// query runs for that kind, even for uids that were missing.
   /// </summary>
   bool mAreGroupNamesQueried = false;
   bool mAreUserNamesQueried = false;
   Dictionary<string, string> mUid2Name = new Dictionary<string, string>(64);

   protected IUdfDefinitionAccess udfAccess;
   #endregion

   #region //Constructor
   public static IAccessContext FromToken(string token)
   {
      string _server, _database, _application, _vendor;
      string uid = TokenManager.ConstructTokenManager(false).GetUserIdentity(token, out _database, out _server, out _application, out _vendor);

      // A null uid means the token could not be resolved, so no context is created.
      if (uid == null)
         return null;

      return new AccessContext2()
      {
         Token = token,
         Server = _server,
         Database = _database,
         CurrentUserId = uid,
         VendorId = _vendor,
         ApplicationId = _application,
         AddressBookKey = Valraria.Data.AddressBook.GenerateAddressBookKey(_database, _server)
      };
   }

   public static IAccessContext FromLogin(string server, string database,
      string userId, string pwdHashed, string vendorToken, string applicationToken)
   {
      // Logs in with the hashed password against the given database, and the returned token
      // becomes the context's Token.
      string _token = LoginManagerSQL.Login(
         TokenManager.ConstructTokenManager(false),
         database, userId, pwdHashed, applicationToken, vendorToken,
         LoginManager.AppType.ZetaAccount);

      if (userId == null)
         return null;

      return new AccessContext2()
      {
         Token = _token,
         Server = server,
         Database = database,
         CurrentUserId = userId,
         VendorId = vendorToken,
         ApplicationId = applicationToken,
         AddressBookKey = Valraria.Data.AddressBook.GenerateAddressBookKey(database, server)
      };
   }

   /// <summary>
   /// Protected, so instances are created through FromToken, FromLogin or a subclass.
   /// </summary>
   protected AccessContext2()
   {
   }
   #endregion

   #region //Properties
   /// <summary>
   /// Gets the authentication token from the login server 
   /// that is used for validating by the data server.
   /// </summary>
   public string Token
   {
      get { return mToken; }
      protected set { mToken = value; }
   }

   /// <summary>
   /// Returns the same token as Token.
   /// </summary>
   public string LoginString
   {
      get { return mToken; }
   }

   /// <summary>
   /// Gets the vendor ID used for login.
   /// </summary>
   public string VendorId
   {
      get { return mVendorId; }
      protected set { mVendorId = value; }
   }

   /// <summary>
   /// Gets the application ID used for login.
   /// </summary>
   public string ApplicationId
   {
      get { return mApplicationId; }
      protected set { mApplicationId = value; }
   }

   /// <summary>
   /// Gets the server name used for login. This is the DataServer which serves the database and user's login.
   /// </summary>
   public string Server
   {
      get { return mServer; }
      protected set { mServer = value; }
   }

   /// <summary>
   /// Gets the database name which the current user has logon with.
   /// </summary>
   public string Database
   {
      get { return mDatabase; }
      protected set { mDatabase = value; }
   }

   /// <summary>
   /// Gets the uid of the user who have logon.
   /// </summary>
   public string CurrentUserId
   {
      get { return mCurrentUserId; }
      protected set { mCurrentUserId = value; }
   }

   /// <summary>
   /// Gets the address book key.
   /// </summary>
   public string AddressBookKey
   {
      get { return mAddressBookKey; }
      protected set { mAddressBookKey = value; }
   }

   public bool ImGod
   {
      get
      {
         // Example: if ReadGodFlag returns 1, the cache holds 1 and the result is true. If it
         // returns -1, the cache stays -1, this call returns false and the next call retries.
         if (godFlagCache < 0)
         {
            godFlagCache = ReadGodFlag(CurrentUserId);
         }
         return godFlagCache > 0;
      }
   }

   /// <summary>
   /// - 0 : false
   /// - 1 : true
   /// - -1 : cannot determine.
   /// </summary>
   /// <param name="uid"></param>
   /// <returns></returns>
   internal virtual int ReadGodFlag(string uid)
   {
      try
      {
         using (var db = DatabaseConnection.OpenForAccessContext(this, null))
         using (var cmd = db.Connection.CreateCommand())
         {
            // Runs a query with the uid as its parameter and tests bit 512 of the scalar result.
            cmd.CommandText = StringTableLoader.GetString(17146);
            cmd.Parameters.Add(StringTableLoader.GetString(16965), SqlDbType.VarChar).Value = uid;
            
            // Example: a value of 515 has bit 512 set (515 & 512 = 512), giving 1, while 256 gives
            // 0. ToInt32Value is passed 0 as its fallback argument.
            var result = (SecureRecordBase.DataColumn.ToInt32Value(cmd.ExecuteScalar(), 0) & 512) == 512 ? 1 : 0;
            return result;
         }
      }
      catch
      { }

      // Any exception while connecting or querying is swallowed and reported as -1, meaning cannot
      // determine.
      return -1;
   }

   public Valraria.Model.Security.ISecContext Security
   {
      // The base CreateSecurityContext returns null, so the cache stays empty and the factory is
      // called again on each access until an override returns a context.
      get { if (securityContext == null) securityContext = CreateSecurityContext(this); return securityContext; }
   }

   /// <summary>
   /// Receives this context so that a subclass can build its security context on it.
   /// </summary>
   internal virtual Valraria.Model.Security.ISecContext CreateSecurityContext(AccessContext2 _delegate)
   {
      return null;
   }

   public IDateTimeContext DateTimeContext
   {
      get { return dateTimeSource; }
   }

   /// <summary>
   /// The base implementation returns null for any T. CorporateCurrencyCode and Uid2DisplayValue
   /// rely on an override to get a usable access object.
   /// </summary>
   public virtual T CreateAccess<T>(Action<T> Config = null, string fname = null) where T : class, IAccess
   {
      return default(T);
   }

   /// <summary>
   /// Gets the version info of the server protocol used by this context. 
   /// </summary>
   public VersionInfo Version
   {
      get { return mVersion; }
      protected set { mVersion = value; }
   }

   /// <summary>
   /// Change the overall version used for data exchange with server. 
   /// </summary>
   public bool ChangeCompatibility(VersionInfo vinfo)
   {
      // A null request counts as compatible and changes nothing.
      if (vinfo == null) return true;

      // Any version with Major of at least 3 and Minor 0, such as 3.0 or 4.0, replaces the current
      // Version. Others, such as 3.1 or 2.0, are accepted only if they compare equal by == to the
      // current Version.
      if (vinfo.Major >= 3)
      {
         if (vinfo.Minor == 0)
         {
            Version = vinfo;
            return true;
         }
      }

      return Version == vinfo;
   }

   public bool GetCompatibility(string mxtype, out VersionInfo vinfo)
   {
      vinfo = null;
      if (mTypewiseOverriddenVersion == null) return false;
      // Looks up the override for the type using the dictionary's ModelHelpers.SysString.Comparer.
      return mTypewiseOverriddenVersion.TryGetValue(mxtype, out vinfo);
   }

   public void AddCompatibilities(Dictionary<string, VersionInfo> versions)
   {
      if (mTypewiseOverriddenVersion == null)
         mTypewiseOverriddenVersion = new Dictionary<string, VersionInfo>(ModelHelpers.SysString.Comparer);
      foreach (var cl in versions)
      {
         // Dictionary.Add throws on a key already present. A duplicate type therefore stops the
         // loop, and the entries of the batch added before it stay in place.
         mTypewiseOverriddenVersion.Add(cl.Key, cl.Value);
      }
   }

   public void AddCompatibility(string mxtype, VersionInfo vinfo)
   {
      if (mTypewiseOverriddenVersion == null)
         mTypewiseOverriddenVersion = new Dictionary<string, VersionInfo>(ModelHelpers.SysString.Comparer);
      // As in the batch method, registering the same type twice throws.
      mTypewiseOverriddenVersion.Add(mxtype, vinfo);
   }

   public IEnumerable<VersionInfo> EnumerateVersions()
   {
      // Always yields 3.0 first, then the current Version, which is null if nothing has set it.
      yield return new VersionInfo(3, 0);
      yield return Version;
   }

   /// <summary>The schemas of ModelHelpers.GetSchemas by type name; the first of a name wins, as in AccessContext.</summary>
   public System.Collections.Generic.IReadOnlyDictionary<string, MxFieldSchema> Schema => schemaByType ?? (schemaByType = System.Linq.Enumerable.ToDictionary(System.Linq.Enumerable.GroupBy(ModelHelpers.GetSchemas(this), s => s.ValrariaType), g => g.Key, g => System.Linq.Enumerable.First(g)));
   /// <summary>
   /// Built once on the first Schema access and reused afterwards; later schema changes are not
   /// picked up.
   /// </summary>
   private System.Collections.Generic.Dictionary<string, MxFieldSchema> schemaByType;

   public string CorporateCurrencyCode
   {
      get
      {
         if (!corporateCurrencyLoaded)
         {
            string CCC = null;
            try
            {
               // In the base class CreateAccess returns null, so this call fails and is caught,
               // which leaves the code null.
               using (var access = this.CreateAccess<ICurrencyAccess>(null, StringTableLoader.GetString(16973)))
               {
                  CCC = access.ReadCorporateCurrencyCode();
               }
            }
            catch { }

            corporateCurrencyLoaded = true;

            // An empty string from the reader is stored as null, so callers see either a non-empty
            // code or null.
            if (!string.IsNullOrEmpty(CCC)) corporateCurrency = CCC; else corporateCurrency = null;
         }

         return corporateCurrency;
      }
   }

   public int FiscalStart
   {
      get { if (fiscalStartCache == -1) fiscalStartCache = ReadFiscalStart(); return fiscalStartCache; }
   }

   internal virtual int ReadFiscalStart()
   {
      try
      {
         using (var db = DatabaseConnection.OpenForAccessContext(this, null))
         using (var cmd = db.Connection.CreateCommand())
         {
            cmd.CommandText = StringTableLoader.GetString(17015);
            // The scalar is converted with 0 passed as the fallback argument.
            return SecureRecordBase.DataColumn.ToInt32Value(cmd.ExecuteScalar(), 0);
         }
      }
      catch
      {
      }

      return 0;
   }

   public LabelManager CustomizationLabel
   {
      get
      {
         // The label, mandatory and formula managers are each created empty with capacity 512 on
         // first access, and the same instance is returned afterwards.
         if (labelManager == null)
            labelManager = new LabelManager(new Dictionary<string, string>(512));
         return labelManager;
      }
   }

   public MandatoryManager Mandatory
   {
      get
      {
         // Unlike the other two managers, MandatoryManager also receives this context.
         if (mandatoryManager == null)
            mandatoryManager = new MandatoryManager(this, new Dictionary<Tuple<int, int>, string>(512));
         return mandatoryManager;
      }
   }

   public FormulaManager Formula
   {
      get
      {
         if (formulaManager == null)
            formulaManager = new FormulaManager(new Dictionary<Tuple<int, int>, string>(512));
         return formulaManager;
      }
   }

   public virtual string Uid2DisplayValue(string uid)
   {
      // The group branch runs only for the first group uid. A non-group uid, or a group uid after
      // groups were loaded, falls to the user branch, which also runs only once.
      if (!mAreGroupNamesQueried && UidKey.IsGroup(uid, false))
      {
         var scope = new Scope(new string[] { StringTableLoader.GetString(16879), StringTableLoader.GetString(16875) });

         // The scope asks for two string-table columns, and the second of these supplies the
         // display name stored for each uid.
         var schema = new SecGroupSchema(this, new FieldCode("00000000-0001-5977-fe3d-eda37f0920ad"));

         using (var secGroupSet = this.CreateAccess<ISecGroupSearcher>(null, StringTableLoader.GetString(16775)))
         {
            // On a successful read, every group uid not yet cached is mapped to its name. On a
            // failed read, only the requested uid gets the formatted placeholder.
            if (secGroupSet.Read(schema, scope, null, new ReadOption(0)))
            {
               foreach (var group in secGroupSet)
               {
                  if (!mUid2Name.ContainsKey(group.Key.Uid))
                     mUid2Name.Add(group.Key.Uid, group.Property<IStringValue>(StringTableLoader.GetString(16875)).Value);
               }
            }
            else {
               //Speeds up performance by requering group list once if the requested uid is not found in the first place.
               mUid2Name.Add(uid, string.Format(StringTableLoader.GetString(16811), uid));
            }
         }

         //Never requery again for performance even if the uid was not found in the first place.
         mAreGroupNamesQueried = true;
      }
      else if (!mAreUserNamesQueried)
      {
         var scope = new Scope(new string[] { StringTableLoader.GetString(16879), StringTableLoader.GetString(16875) });
         var schema = new UserSchema(this, new FieldCode("00000000-0001-4242-f0ea-52e9ddd44e76"));

         using (var usrs = this.CreateAccess<IUserSearcher>(null, StringTableLoader.GetString(16711)))
         {
            // Mirrors the group branch, but checks for an existing entry before adding the
            // placeholder.
            if (usrs.Read(schema, scope, (Valraria.Model.Query.Clause)null, 0))
            {
               foreach (var group in usrs)
               {
                  if (!mUid2Name.ContainsKey(group.Key.Uid))
                     mUid2Name.Add(group.Key.Uid, group.Property<IStringValue>(StringTableLoader.GetString(16875)).Value);
               }
            }
            else
            {
               //Speeds up performance by requering user list once if the requested uid is not found in the first place.
               if (!mUid2Name.ContainsKey(uid))
                  mUid2Name.Add(uid, string.Format(StringTableLoader.GetString(16811), uid));
            }
         }

         //Never requery again for performance even if the uid was not found in the first place.
         mAreUserNamesQueried = true;
      }

      string r;
      // A uid found in neither list gets the placeholder format filled with the uid, and this
      // fallback is not cached.
      if (!mUid2Name.TryGetValue(uid, out r)) r = string.Format(StringTableLoader.GetString(16811), uid);
      return r;
   }

   public virtual IUdfDefinitionAccess UdfDefinitionAccess
   {
      get { return udfAccess; }
   }

   protected override void Dispose(bool disposing)
   {
      // udfAccess is disposed only when disposing is true, and the base cleanup runs in both
      // cases.
      if (disposing && udfAccess != null)
      {
         udfAccess.Dispose();
      }
      base.Dispose(disposing);
   }

   #endregion
}
