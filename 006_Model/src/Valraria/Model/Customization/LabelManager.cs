namespace Valraria.Model.Customization 
{
    using System.Data.SqlClient;
    using System.Collections.Generic;

    using Valraria.Data;

    /// <summary>
    /// Provides logic for providing custom names for UI elements from custom ressource strings
    /// </summary>
    public class LabelManager
    {
        private bool is_cached_loaded = false;

        protected Dictionary<string, string> cache;

        /// <summary>
        /// Gets customization schema for custom resourcestrings
        /// </summary>
        public CustomizationStringSchema Schema { get; protected set; }

        /// <summary>
        /// Gets if manager is cached already and available for use
        /// </summary>
        public bool Cached { 
            get { 
                return is_cached_loaded; 
            }
            protected set {
                is_cached_loaded = value;
            }
        }

        /// <summary>
        /// Creates label manager with given custom names cache
        /// </summary>
        /// <param name="cache">Dictionary that cache labels ordered by resource id</param>
        public LabelManager(Dictionary<string, string> cache)
        {
            // A non-empty dictionary passed in counts as already loaded. A null dictionary throws
            // here because Count is read.
            this.Cached = cache.Count > 0;
            this.cache = cache;
        }
        
        /// <summary>
        /// Loads user-specific custom labels and cache them for further usage
        /// </summary>
        /// <param name="actx">Server connection information for accessing server</param>
        /// <returns>True on success, false otherwise</returns>
        public virtual bool PreRead(IAccessContext actx)        
        {
            using (var contx = DatabaseConnection.OpenConnection(
                DatabaseConnection.BuildConnectionString(actx.LoginString, actx.AddressBookKey, null))) {
                using (var cmd = contx.Connection.CreateCommand()) {
                    // Only rows for the current user are read. The user id goes in as a parameter
                    // rather than being pasted into the SQL text.
                    cmd.CommandText = @"Select string_id, string from resstr_cust where user_id = @userId";
                    cmd.Parameters.AddWithValue("@userId", actx.CurrentUserId);

                    using (var r = cmd.ExecuteReader()) {
                        if (r.HasRows) {
                            while (r.Read()) {
                                string key = SecureRecordBase.DataColumn.ToStringOrDefault(r[0], null), item = SecureRecordBase.DataColumn.ToStringOrDefault(r[1], null);
                                // Rows with a null or empty id or text are skipped. A repeated id
                                // overwrites the earlier text, so the last row read wins.
                                if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(item)) {
                                    if (cache.ContainsKey(key)) cache[key] = item;
                                    else cache.Add(key, item);
                                }
                            }
                        }
                        // This is set even when no rows come back, so an empty result still marks
                        // the cache as loaded.
                        this.Cached = true;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Gets custom label for specified resourceId if any, otherwise default resource obtained from resource file
        /// </summary>
        /// <param name="resourceId">Resource id, unique identifier for resource</param>
        /// <param name="defaultLabel">Default label to use when no custom label is exists</param>
        /// <returns>Custom label or default if no label is set/saved in database</returns>
        public string Get(string resourceId, string defaultLabel = null)
        {
            for (string res = resourceId; res != null;) {
                string label = null;
                // A null cache or an id with no entry falls back to defaultLabel. That fallback
                // may itself be null.
                if (cache != null && cache.TryGetValue(resourceId, out label)) return label;
                else break;
            }            
            return defaultLabel;
        }
    }
}
