/*
 * Holds the per-session state for one address book and login: identity values, the date/time and
 * security contexts, and the label, mandatory and formula managers. Most other members are filled
 * on first use and then kept for the object's lifetime. These include the schema map, corporate
 * currency code, fiscal start, user and group display names, UDF definition access, address book
 * master and MaAccess manager. Data accesses come from CreateAccess, which resolves one for the
 * requested interface and binds it to this context. The time-related properties read dctx, so they
 * need the constructor that supplies an IDateTimeContext.
 */
using System;
using System.Collections.Generic;
using Valraria.Model.Access;
using Valraria.Model.Customization;
using Valraria.Model.Access.Sql;
using Valraria.Model.Security;
using System.Globalization;
using Valraria.Model.Mandatory;
using Valraria.Model.Formula;
using System.Collections.Concurrent;
using Valraria.Data;
using Valraria.Authentication;

namespace Valraria.Model
{
    public class AccessContext : MxDisposable, IAccessContext
    {
        #region Property
        #region Identification
        public string AddressBookKey { get; protected set; }
        public string LoginString { get; protected set; }
        public string ApplicationId { get; protected set; }
        public string CurrentUserId { get; protected set; }
        public bool ImGod { get; protected set; }
        public VersionInfo Version { get; protected set; }

        /// <summary>
        /// Null until Schema is first read; Schema then builds and keeps the map.
        /// </summary>
        private Dictionary<string, MxFieldSchema> schemaByType;

        public IReadOnlyDictionary<string, MxFieldSchema> Schema
        {
            get
            {
                // Built once, keeping the first schema seen for each ValrariaType; if GetSchemas
                // yields two schemas with the same type, the later one is dropped.
                if (schemaByType == null)
                {
                    var byType = new Dictionary<string, MxFieldSchema>();
                    foreach (var schema in ModelHelpers.GetSchemas(this))
                        if (!byType.ContainsKey(schema.ValrariaType)) byType.Add(schema.ValrariaType, schema);
                    // Assigned only after the loop finishes, so if GetSchemas throws, the field
                    // stays null and the next read tries again.
                    schemaByType = byType;
                }
                return schemaByType;
            }
        }
        public ISecContext Security { get { return sctx; } }
        #endregion
        #endregion

        /// <summary>
        /// Only the three managers are set up here; the identification properties, dctx and sctx
        /// stay null.
        /// </summary>
        public AccessContext(string token)
        {
            labelCustomization = new LabelManager(new Dictionary<string, string>(512));
            mandatory = new MandatoryManager(this, new Dictionary<Tuple<int, int>, string>(512));
            formula = new FormulaManager(new Dictionary<Tuple<int, int>, string>(512));
        }
        /// <summary>
        /// Sets only the login string and address book key, which are the values FiscalStart,
        /// ValrariaData and MaAccess read.
        /// </summary>
        internal AccessContext(string loginString, string abKey)
        {
            LoginString = loginString;
            AddressBookKey = abKey;
            labelCustomization = new LabelManager(new Dictionary<string, string>(512));
            mandatory = new MandatoryManager(this, new Dictionary<Tuple<int, int>, string>(512));
            formula = new FormulaManager(new Dictionary<Tuple<int, int>, string>(512));
        }
        public AccessContext(IDateTimeContext ctx, ISecContext sctx, string abKey, string loginString, string appId, string currentUid, bool god, VersionInfo ver)
        {
            this.dctx = ctx;
            this.sctx = sctx;
            this.AddressBookKey = abKey;
            this.LoginString = loginString;
            this.ApplicationId = appId;
            this.CurrentUserId = currentUid;
            this.ImGod = god;
            this.labelCustomization = new LabelManager(new Dictionary<string, string>(512));
            this.mandatory = new MandatoryManager(this, new Dictionary<Tuple<int, int>, string>(512));
            this.formula = new FormulaManager(new Dictionary<Tuple<int, int>, string>(512));
            this.Version = ver;
        }

        #region Context        
        public IDateTimeContext DateTimeContext
        {
            get { return dctx; }
        }

        /// <summary>
        /// Each call builds a new AccessRegistry and resolves T against this context, passing
        /// Config and fname through; callers in this class dispose the result with using.
        /// </summary>
        public virtual T CreateAccess<T>(Action<T> Config = null, string fname = null) where T : class, IAccess
        {
            AccessRegistry<T> factory = new AccessRegistry<T>();
            return factory.Resolve(this, Config, fname);
        }
        /// <summary>
        /// Set current compatibility level and enable/disable classic behavior.
        /// </summary>
        /// <param name="vinfo">New version info to set. Use new version info of current valraria version to disable classic behaviour or use new with lower version to enable and specific version for the current version info.</param>
        /// <returns>True if success, otherwise false.</returns>
        public bool ChangeCompatibility(VersionInfo vinfo)
        {
            // A null version counts as success and leaves Version unchanged.
            if (vinfo == null)
                return true;

            // Versions with major 3 or higher and minor 0 replace Version, e.g. 3.0 or 4.0; any
            // other version, e.g. 3.1, changes nothing and returns whether it equals the current
            // Version under ==.
            if (vinfo.Major >= 3 && vinfo.Minor == 0)
            {
                this.Version = vinfo;
                return true;
            }
            return this.Version == vinfo;
        }
        /// <summary>
        /// Get compatibility version of mxtype for classic execution.
        /// </summary>
        public bool GetCompatibility(string mxtype, out VersionInfo vinfo)
        {
            // vinfo stays null when no map exists yet or the type has no entry.
            vinfo = null;
            if (compatibilities == null)
                return false;
            return compatibilities.TryGetValue(mxtype, out vinfo);
        }
        public void SetCompatibility(Dictionary<string, VersionInfo> vinfos)
        {
            // Created on first use with ModelHelpers.SysString.Comparer for keys; Dictionary.Add
            // throws on a key already present, so one type cannot be registered twice.
            if (compatibilities == null)
                compatibilities = new Dictionary<string, VersionInfo>(ModelHelpers.SysString.Comparer);
            foreach (var kvp in vinfos)
                compatibilities.Add(kvp.Key, kvp.Value);
        }
        public void AddCompatibility(string mxtype, VersionInfo vinfo)
        {
            if (compatibilities == null)
                compatibilities = new Dictionary<string, VersionInfo>(ModelHelpers.SysString.Comparer);
            compatibilities.Add(mxtype, vinfo);
        }
        /// <summary>
        /// Yields 3.0 first and then the current Version, which may be the same value twice.
        /// </summary>
        public IEnumerable<VersionInfo> GetSupportedVersions()
        {
            yield return new VersionInfo(3, 0);
            yield return this.Version;
        }
        public string CorporateCurrencyCode
        {
            get
            {
                // The flag, not a null check, marks the cache as filled, so a null result from a
                // failed or empty read is also kept and never re-fetched.
                if (corporateCurrencyCodeCacheFlag)
                    return corporateCurrencyCodeCache;
                string o = null;
                // Any exception from creating the access or reading the code is swallowed and ends
                // as a null result.
                try
                {
                    using (var ca = this.CreateAccess<ICurrencyAccess>(fname: "Execute::GetCorporateCurrencyCode"))
                        o = ca.ReadCorporateCurrencyCode();
                }
                catch
                {
                }
                corporateCurrencyCodeCacheFlag = true;
                if (string.IsNullOrEmpty(o))
                    corporateCurrencyCodeCache = null;
                else
                    corporateCurrencyCodeCache = o;
                return corporateCurrencyCodeCache;
            }
        }
        public int FiscalStart
        {
            get
            {
                // -1 means not yet loaded; if GetFiscalStart itself returns -1, the lookup runs
                // again on the next read.
                int test = this._fiscalStart;
                if (test == -1)
                {
                    this._fiscalStart = LSHelper.GetFiscalStart(LoginString, AddressBookKey);
                }
                return this._fiscalStart;
            }
        }
        #region CustomizationLabel
        public LabelManager CustomizationLabel { get { return labelCustomization; } }
        #endregion
        #region Mandatory
        public MandatoryManager Mandatory { get { return mandatory; } }
        #endregion
        #region Formula
        public FormulaManager Formula { get { return formula; } }
        #endregion
        /// <summary>
        /// Fills uid2unameCache in bulk: the first group uid loads all groups, and otherwise the
        /// first call with users not yet loaded loads all users. Each list is fetched at most once
        /// per context, and the lookup falls back to the formatted uid.
        /// </summary>
        public virtual string Uid2DisplayValue(string uid)
        {
            string o1;
            // A group uid arriving after groups are loaded falls to the else branch and triggers
            // the user load if that has not yet happened.
            if (!groupCache && UidKey.IsGroup(uid))
            {
                IScope scope = new Scope(new string[] { GenericUserGroup.Code_Key, GenericUserGroup.Code_Name });
                SecGroupSchema si = new SecGroupSchema(this, new FieldCode(FieldName.SecGroup));
                using (var sgs = this.CreateAccess<ISecGroupSearcher>(fname: UidKey.Query4GroupsSym))
                    if (sgs.Read(si, scope, null, new ReadOption(0)))
                    {
                        foreach (var o in sgs)
                        {
                            // Existing entries win, so a uid already cached keeps its first name.
                            if (!uid2unameCache.ContainsKey(o.Key.Uid))
                                uid2unameCache.Add(o.Key.Uid, o.Property<IStringValue>(GenericUserGroup.Code_Name).Value);
                        }
                    }
                    else uid2unameCache.Add(uid, string.Format(CultureInfo.CurrentCulture, UidKey.GetUid, uid));
                // Set even when Read fails, so groups are not queried again for this context.
                groupCache = true;
            }
            else if (!useridCache)
            {
                IScope scope_ = new Scope(new string[] { User.Code_Key, User.Code_Name });
                UserSchema sj = new UserSchema(this, new FieldCode(FieldName.User));
                using (var sgs = this.CreateAccess<IUserSearcher>(fname: UidKey.Query4UsersSym))
                    if (sgs.Read(sj, scope_))
                    {
                        foreach (var o in sgs)
                        {
                            if (!uid2unameCache.ContainsKey(o.Key.Uid))
                                uid2unameCache.Add(o.Key.Uid, o.Property<IStringValue>(User.Code_Name).Value);
                        }
                    }
                    else uid2unameCache.Add(uid, string.Format(CultureInfo.CurrentCulture, UidKey.GetUid, uid));
                useridCache = true;
            }
            // Uids not found, including all uids after a failed read, are shown as UidKey.GetUid
            // formatted with the uid.
            return uid2unameCache.TryGetValue(uid, out o1) ? o1 : string.Format(CultureInfo.CurrentCulture, UidKey.GetUid, uid);
        }
        public DateTime Now
        {
            get
            {
                // When the database stores UTC, Now is UTC as well, so it lines up with stored
                // values; otherwise it is local machine time.
                return IsDatabaseUtc ? DateTime.UtcNow : DateTime.Now;
            }
        }

        public DateTime UtcNow
        {
            get
            {
                return DateTime.UtcNow;
            }
        }

        public bool IsDatabaseUtc
        {
            get
            {
                return this.dctx.IsDatabaseUtc;
            }
        }

        public bool TimeZoneDesignator
        {
            get
            {
                return dctx.TimeZoneDesignator;
            }
        }

        public TimeZoneInfo TimeZoneInfo
        {
            get
            {
                return dctx.TimeZoneInfo;
            }
        }

        public CultureInfo CultureInfo
        {
            get
            {
                return dctx.CultureInfo;
            }
        }
        #endregion
        #region Private
        /// <summary>
        /// Only the two members created on demand are disposed, and only if they were created; the
        /// managers and contexts are not disposed here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.accessUdfDefinition != null)
                    this.accessUdfDefinition.Dispose();
                if (maAccess != null)
                    maAccess.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// -1 marks the fiscal start as not yet loaded; see FiscalStart.
        /// </summary>
        protected int _fiscalStart = -1;
        private bool useridCache;
        protected string corporateCurrencyCodeCache;
        protected bool corporateCurrencyCodeCacheFlag;
        private bool groupCache;
        /// <summary>
        /// Shared by the group and user loads in Uid2DisplayValue; it only grows.
        /// </summary>
        private Dictionary<string, string> uid2unameCache = new Dictionary<string, string>(64);
        private Dictionary<string, VersionInfo> compatibilities;
        protected LabelManager labelCustomization;
        protected Mandatory.MandatoryManager mandatory;
        protected Formula.FormulaManager formula;
        protected IDateTimeContext dctx;
        protected ISecContext sctx;
        protected IUdfDefinitionAccess accessUdfDefinition;
        public virtual IUdfDefinitionAccess UdfDefinitionAccess
        {
            get
            {
                // Created on first access with caching turned on, and disposed in Dispose.
                if (accessUdfDefinition == null)
                    accessUdfDefinition = new UdfDefinitionAccess3(this, acc => acc.UseCache());
                return this.accessUdfDefinition;
            }
        }
        #endregion
        #region Internal
        public Valraria.Data.AddressBookMaster ValrariaData
        {
            get
            {
                // Reads the field once into a local, then assigns the loaded master to both field
                // and local.
                var mz = this.mz;
                if (mz == null)
                    mz = this.mz = ModelLoginManager.GetAddressBookMaster(this.LoginString, this.AddressBookKey);
                return mz;
            }
        }
        AddressBookMaster mz;
        private Valraria.Model.Access.MaAccessAccessManager maAccess;
        public Valraria.Model.Access.MaAccessAccessManager MaAccess
        {
            get
            {
                // Created on demand from the address book key and login string, and disposed in
                // Dispose.
                if (maAccess == null)
                    maAccess = new Access.MaAccessAccessManager(this.AddressBookKey, this.LoginString);
                return this.maAccess;
            }
        }
        #endregion
    }
}
