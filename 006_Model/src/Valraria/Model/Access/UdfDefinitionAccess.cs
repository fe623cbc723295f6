/*
 * Reads user defined field definitions, their folders and their list items from a definitions
 * table, and keeps them in a definition cache. Public methods reject a client type of -1 and check
 * their argument. They then call protected overloads that first try the cache by a code key built
 * from a type id, a name or a tag. On a miss those overloads query the table, keep rows that match
 * the client type bits and pass the read check, resolve the folder path and add the result to the
 * cache. Folders are definitions with style 0x400, a definition's CodeId is its parent folder id,
 * and paths are built by walking parents up to id 0.
 */
using BridaTix;
using Valraria.Model.Security;
using Valraria.Model.Udf;
using Valraria.Model.Utils;
using Valraria.Security;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Valraria.Model.Access
{
    /// <summary>
    /// Access Collection API for User Defined Fields
    /// </summary>
    public class UdfDefinitionAccess : MxDisposable, IUdfDefinitionAccess, IAccess, IDisposable
    {
        /// <summary>
        /// Source of the table objects, fetched by name in UdfDefsTbl and FormulaTbl.
        /// </summary>
        protected MaAccessAccessManager ma;
        /// <summary>
        /// Set to true by UseCache() when this instance creates its own cache, and to false by
        /// UseCache(cache) when a cache is supplied.
        /// </summary>
        protected bool internalCache = false;
        /// <summary>
        /// Shared by every cached lookup, so a record read by one public method is returned from
        /// memory by the others.
        /// </summary>
        protected IUdfDefinitionCache<UdfDefinitionRecord> Cache;
        /// <summary>
        /// Decides whether a non-system definition may be returned. System definitions bypass it in
        /// every read below.
        /// </summary>
        protected UdfSecHandler handler;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ctx">Access context</param>
        /// <param name="Config">Optional configuration function. Use to configure defaults for the built-in cache and the default SHEET ON/OFF state</param>
        public UdfDefinitionAccess(AccessContext ctx, Action<IUdfDefinitionAccess> Config = default(Action<IUdfDefinitionAccess>))
        {
            // The cache is created before Config runs, so Config can replace it through UseCache.
            this.ma = ctx.MaAccess;
            this.handler = new UdfSecHandler(ctx.Security);
            this.Cache = new UdfDefinitionCache<UdfDefinitionRecord>();

            if (Config != null)
                Config(this);
        }

        //======================
        //== APIStyleFolder
        //========================

        /// <summary>
        /// Reads a UDF definition (td_UDF_DEFS table) folder given its codeId
        /// </summary>
        /// <param name="id">bc_cd_id</param>
        /// <returns>A special UdfDefinitionRecord that identifies a folder</returns>
        public UdfDefinitionRecord ReadFolderById(int clientType, int id)
        {
            // The same -1 check opens most public methods. Client type 0 is accepted and means no
            // client filtering in the protected reads.
            if (clientType == -1)
                throw new InvalidOperationException(/*MSG[Client Type Not Set]*/);
            // Ids of zero or below return null without a query, which keeps 0, the root folder id,
            // from being read as a record.
            if (id <= 0)
                return null;

            // Non-folder ids also give null, because the protected overload drops any record whose
            // style is not 0x400.
            return ReadFolderById(this.UdfDefsTbl, clientType, id, this.Cache);
        }

        /// <summary>
        /// Reads a UDF definition (td_UDF_DEFS table) folder given its path
        /// </summary>
        /// <param name="path">Full path '\'-delimited path of folder</param>
        /// <returns>A special UdfDefinitionRecord that identifies a folder</returns>
        public UdfDefinitionRecord ReadFolderByName(int clientType, string path)
        {
            if (clientType == -1)
                throw new InvalidOperationException(/*MSG[Client Type Not Set]*/);
            // A non-empty path is split on backslashes and walked from the root. See
            // ReadFolderByName(tbl, clientType, path, cache).
            if (string.IsNullOrEmpty(path))
                return null;

            return ReadFolderByName(this.UdfDefsTbl, clientType, path, this.Cache);
        }

        //======================
        //== APIStyleField, APIStyleItem
        //========================

        public UdfDefinitionRecord ReadById(int clientType, int id)
        {
            if (clientType == -1)
                throw new InvalidOperationException(/*MSG[Client Type Not Set]*/);
            if (id <= 0)
                return null;

            // The cache is checked first under the TypeId2Code key, so a hit skips the query and
            // the client and permission checks.
            return ReadById(this.UdfDefsTbl, clientType, id, this.Cache);
        }

        public UdfDefinitionRecord ReadByName(int clientType, string fname)
        {
            if (clientType == -1)
                throw new InvalidOperationException(/*MSG[Client Type Not Set]*/);
            if (string.IsNullOrEmpty(fname))
                return null;

            // fname may include a backslash-separated folder path. The part after the last
            // backslash is the field's own name.
            return ReadByName(this.UdfDefsTbl, clientType, fname, this.Cache);
        }

        public UdfDefinitionRecord ReadByCode(int clientType, string scode)
        {
            if (clientType == -1)
                throw new InvalidOperationException(/*MSG[Client Type Not Set]*/);

            // ResolveCode fills at most these out values. A code that does not resolve gives null
            // rather than an exception.
            int? typeId = null;
            string path = null;
            string tag = null;
            if (!UdfDefinitionRecord.ResolveCode(scode, ref typeId, ref path, ref tag))
                return null;

            // A type id wins over a tag, and a tag wins over a name. A code with none of these is
            // treated as a name.
            if (typeId != null)
                return this.ReadById(clientType, (int)typeId);
            else if (tag != null)
                return ReadByTag(this.UdfDefsTbl, clientType, tag, this.Cache);
            else
                return this.ReadByName(clientType, path);
        }

        public IEnumerable<UdfDefinitionRecord> Read(int clientType, int[] sharedTypeIds = null)
        {
            if (clientType == -1)
                throw new InvalidOperationException(/*MSG[Client Type Not Set]*/);
            // Copied into a list so the lazy folder filter from ReadAll runs once, and so the
            // cache is rebuilt as soon as Read is called.
            return new List<UdfDefinitionRecord>(this.ReadAll(
                this.UdfDefsTbl, 
                clientType, 
                includeItems: false, 
                cache: this.Cache,
                sharedTypeIds: sharedTypeIds));
        }

        public IEnumerable<UdfDefinitionRecord> ReadByPhrase(int clientType, string phrase)
        {
            return null;
        }

        //======================
        //== APIStyleCreate
        //========================

        public bool Create(UdfDefinitionRecord def)
        {
            return false;
        }

        //======================
        //== APIStyleCache
        //========================

        public int PreReadById(int clientType, IEnumerable<int> typeIds)
        {
            if (clientType == -1)
                throw new InvalidOperationException(/*MSG[Client Type Not Set]*/);
            // Returns -1 for a null collection, unlike PreReadItemsByIds, which returns 0.
            if (typeIds == null)
                return -1;
            // A new HashSet is built because IsCached removes entries from the set it is given, so
            // the caller's collection is left unchanged and duplicates collapse.
            return this.ReadByIds(this.UdfDefsTbl, clientType, new HashSet<int>(typeIds), this.Cache);
        }

        public int PreReadByCode(int clientType, IEnumerable<string> codes)
        {
            if (clientType == -1)
                throw new InvalidOperationException(/*MSG[Client Type Not Set]*/);

            HashSet<int> typeIds = null;
            HashSet<string> fnames = null; 
            HashSet<string> tags = null;
            // codes must be non-null. Codes that do not resolve are skipped and do not count.
            foreach (var c in codes)
            {
                int? typeId = null;
                string name = null;
                string tag = null;
                if (UdfDefinitionRecord.ResolveCode(c, ref typeId, ref name, ref tag))
                {
                    if (typeId != null)
                    {
                        if (typeIds == null)
                            typeIds = new HashSet<int>();
                        typeIds.Add((int)typeId);
                    }
                    else if (tag != null)
                    {
                        if (tags == null)
                            tags = new HashSet<string>();
                        tags.Add(tag);
                    }
                    else
                    {
                        if (fnames == null)
                            fnames = new HashSet<string>();
                        fnames.Add(name);
                    }
                }
            }
            // The count includes only records fetched from the table. Keys already cached are
            // removed before querying and add nothing: if all three codes are cached, the result
            // is 0.
            int nPreread = 0;
            if (typeIds != null)
                nPreread += this.ReadByIds(this.UdfDefsTbl, clientType, typeIds, this.Cache);
            if (tags != null)
                nPreread += this.ReadByTags(this.UdfDefsTbl, clientType, tags, this.Cache);
            if (fnames != null)
                nPreread += this.ReadByNames(this.UdfDefsTbl, clientType, fnames, this.Cache);
            return nPreread;
        }

        /// <summary>Loads the list items of these definitions into the cache; returns how many were read.</summary>
        public int PreReadItemsByIds(IEnumerable<int> typeIds)
        {
            if (typeIds == null)
                return 0;
            int n = 0;
            // Goes straight to the protected overload with client type 0, so ItemsInScope is not
            // consulted here. The count includes item lists that were already cached.
            foreach (var typeId in new HashSet<int>(typeIds))
                n += ReadItemsById(this.UdfDefsTbl, 0, typeId, this.Cache).Count;
            return n;
        }

        /// <summary>
        /// When false, ReadItemsById returns an empty list without touching the table or the cache.
        /// </summary>
        public bool ItemsInScope { get; set; } = true;

        public List<UdfDefinitionRecord> ReadItemsById(int clientType, int id)
        {
            if (clientType == -1)
                throw new InvalidOperationException(/*MSG[Client Type Not Set]*/);
            // Unlike ReadById, a non-positive id throws here instead of returning null.
            if (id <= 0)
                throw new InvalidOperationException(/*MSG[ID Cannot Be Null]*/);

            if (!this.ItemsInScope)
                return new List<UdfDefinitionRecord>();

            return ReadItemsById(this.UdfDefsTbl, clientType, id, this.Cache);
        }

        public List<UdfDefinitionRecord> ReadItemsByPhrase(int clientType, int typeId, string phrase)
        {
            return null;
        }

        public int PreRead(int clientType)
        {
            if (clientType == -1)
                throw new InvalidOperationException(/*MSG[Client Type Not Set]*/);
            // Counts non-folder definitions only, since ReadAll filters folders out of its result
            // while still caching them.
            List<UdfDefinitionRecord> defs = new List<UdfDefinitionRecord>(
                this.ReadAll(
                    this.UdfDefsTbl,
                    clientType,
                    includeItems: false,
                    cache: this.Cache,
                    sharedTypeIds: null));

            return defs.Count;
        }

        //================
        //== PROTECTED FETCH BY TypeId, CodeId, or Name
        //=======================

        protected UdfDefinitionRecord ReadById(IUDFDefsTbl tbl, int clientType, int typeId)
        {
            // Table_Id 1 selects definition rows. Items are read with Table_Id 2 in ReadItemsById.
            tbl.Clear();
            tbl.Table_Id = 1;
            tbl.Type_Id = typeId;
            if (!tbl.Select(/*Prefetch*/1))
                return null;

            // Client type 0 accepts any row. Otherwise the bit masks must overlap: a request for 2
            // accepts a row with 3 (2 & 3 = 2) and rejects a row with 4.
            if (clientType != 0 && (clientType & tbl.Client_Type) == 0)
                return null;

            var def = UdfDefinitionRecord.CreateFrom(tbl);
            // System definitions are returned without asking the security handler.
            if (def.IsSystem() || handler.CanRead(def))
                return def;
            else
                return null;
        }

        protected List<UdfDefinitionRecord> ReadByIds(IUDFDefsTbl tbl, int clientType, IEnumerable<int> ids)
        {
            var defs = new List<UdfDefinitionRecord>();

            // Ids are joined with hyphens, for example {3, 7, 12} becomes "3-7-12", and passed as
            // one value for a multi-value match.
            var names = new StringBuilder();
            foreach (var id in ids)
            {
                if (names.Length > 0)
                    names.Append("-");
                names.Append(id);
            }
            tbl.Clear();
            tbl.Table_Id = 1;
            tbl.SetEnumValue(StringTableLoader.GetString(47860), names.ToString());
            // Each matching row gets the same client and permission filtering as ReadById. Rows
            // that fail are skipped rather than ending the scan.
            for (var found = tbl.Select(/*Prefetch*/0); found; found = tbl.GetNext())
            {
                if (clientType != 0 && (clientType & tbl.Client_Type) == 0)
                    continue;
                var def = UdfDefinitionRecord.CreateFrom(tbl);
                if (def.IsSystem() || handler.CanRead(def))
                    defs.Add(def);
            }
            return defs;
        }

        protected UdfDefinitionRecord ReadByName(IUDFDefsTbl tbl, int clientType, int folderId, string name)
        {
            tbl.Clear();
            tbl.Table_Id = 1;
            // Names are matched within one folder: Code_Id is the parent folder id, and 0 is the
            // root.
            tbl.Code_Id = folderId;
            tbl.Description = name;
            if (!tbl.Select(/*Prefetch*/1))
                return null;

            if (clientType != 0 && (clientType & tbl.Client_Type) == 0)
                return null;

            var def = UdfDefinitionRecord.CreateFrom(tbl);
            if (def.IsSystem() || handler.CanRead(def))
                return def;
            else
                return null;
        }

        protected List<UdfDefinitionRecord> ReadByNames(IUDFDefsTbl tbl, int clientType, int folderId, HashSet<string> names)
        {
            var defs = new List<UdfDefinitionRecord>();

            // Names are joined with hyphens like the ids in ReadByIds, for example {"a", "b"}
            // becomes "a-b", within the folder set on Code_Id.
            var fnames = new StringBuilder();
            foreach (var fname in names)
            {
                if (fnames.Length > 0)
                    fnames.Append("-");
                fnames.AppendFormat("{0}", fname);
            }
            tbl.Clear();
            tbl.Table_Id = 1;
            tbl.SetEnumValue(StringTableLoader.GetString(18395), fnames.ToString());
            tbl.Code_Id = folderId;
            // The first row comes from Select and the rest from GetNext. Both go through the same
            // client and permission filter.
            if (tbl.Select(/*Prefetch*/0))
            {
                if (clientType == 0 || (clientType & tbl.Client_Type) != 0)
                {
                    var def = UdfDefinitionRecord.CreateFrom(tbl);
                    if (def.IsSystem() || handler.CanRead(def))
                        defs.Add(def);
                }
                while (tbl.GetNext())
                {
                    if (clientType == 0 || (clientType & tbl.Client_Type) != 0)
                    {
                        var def = UdfDefinitionRecord.CreateFrom(tbl);
                        if (def.IsSystem() || handler.CanRead(def))
                            defs.Add(def);
                    }
                }
            }
            return defs;
        }

        protected UdfDefinitionRecord ReadById(IUDFDefsTbl def, int clientType, int typeId, IUdfDefinitionCache<UdfDefinitionRecord> cache)
        {
            if (cache != null)
            {
                UdfDefinitionRecord or;
                if (cache.Get(UdfDefinitionRecord.TypeId2Code(typeId), out or))
                    return or;
            }

            var or2 = ReadById(def, clientType, typeId);
            if (or2 == null)
                return null;

            // The path is resolved before caching, so cached records already carry a full path.
            // This can read and cache every parent folder up to the root.
            or2.Path = this.ReadPath(def, clientType, or2.CodeId, cache);
            if (cache != null)
                cache.Add(or2);
            return or2;
        }

        protected int ReadByIds(IUDFDefsTbl tbl, int clientType, HashSet<int> ids, IUdfDefinitionCache<UdfDefinitionRecord> cache)
        {
            // IsCached removes the ids already in the cache from the set, so the batch query below
            // asks only for the missing ones.
            if (this.IsCached<int>(cache, ids, id => UdfDefinitionRecord.TypeId2Code(id)))
                return ids.Count;

            // The list is complete before ReadPath runs, because ReadPath reuses the same table
            // object for its own selects.
            var list = ReadByIds(tbl, clientType, ids);
            foreach (var def in list)
            {
                def.Path = this.ReadPath(tbl, clientType, def.CodeId, cache);
                cache.Add(def);
            }
            return list.Count;
        }

        protected UdfDefinitionRecord ReadByName(IUDFDefsTbl def, int clientType, string fname, IUdfDefinitionCache<UdfDefinitionRecord> cache)
        {
            if (cache != null)
            {
                UdfDefinitionRecord or;
                if (cache.Get(UdfDefinitionRecord.Name2Code(fname), out or))
                    return or;
            }

            // Splits "A\\B\\f" into folder path "A\\B" and name "f". A name with no backslash, or
            // one that only starts with one, is looked up at the root.
            var lix = fname.LastIndexOf('\\');
            UdfDefinitionRecord record = null;
            if (lix > 0)
            {
                var path = fname.Substring(0, lix);
                // Walks the folder chain A, then B, caching each folder. If any folder is missing
                // the result is null.
                var parent = this.ReadFolderByName(def, clientType, path, cache);
                if (parent != null)
                {
                    record = this.ReadByName(def, clientType, parent.TypeId, fname.Substring(lix + 1));
                    if (record != null)
                        record.Path = path;
                }
                else
                    record = null;
            }
            else
            {
                record = this.ReadByName(def, clientType, 0, fname);
                if (record != null)
                    record.Path = "";
            }
            if (cache != null && record != null)
                cache.Add(record);
            return record;
        }

        protected UdfDefinitionRecord ReadByName(IUDFDefsTbl def, int clientType, UdfDefinitionRecord parent, string name, IUdfDefinitionCache<UdfDefinitionRecord> cache)
        {
            if (parent != null)
            {
                UdfDefinitionRecord or;
                var fname = parent.FullName + "\\" + name;
                // The cache key is the parent's full name plus this name, which matches the key
                // used when the record is found by ReadByName(fname).
                if (cache.Get(UdfDefinitionRecord.Name2Code(fname), out or))
                    return or;

                var record = this.ReadByName(def, clientType, parent.TypeId, name);
                if (record == null)
                    return null;
                record.Path = this.ReadPath(def, clientType, record.CodeId, cache);
                cache.Add(record);
                return record;
            }
            else
            {
                UdfDefinitionRecord or;
                var fname = name;
                if (cache.Get(UdfDefinitionRecord.Name2Code(fname), out or))
                    return or;

                var record = this.ReadByName(def, clientType, 0, name);
                if (record == null)
                    return null;
                record.Path = this.ReadPath(def, clientType, record.CodeId, cache);
                cache.Add(record);
                return record;
            }
        }

        protected int ReadByNames(IUDFDefsTbl tbl, int clientType, HashSet<string> fnames, IUdfDefinitionCache<UdfDefinitionRecord> cache)
        {
            // Cached names are removed from the set first. If all are cached, the method returns
            // 0.
            if (this.IsCached<string>(cache, fnames, fn => UdfDefinitionRecord.Name2Code(fn)))
                return fnames.Count;

            bool folder = false;
            string path = "";
            HashSet<string> names = new HashSet<string>();
            foreach (var fname in fnames)
            {
                string fn, nm;
                if (UdfDefinitionRecord.GetPathAndNameFromFullName(fname, out fn, out nm))
                {
                    // path starts as "" and takes the folder of the first parsed name. Any later
                    // name in a different folder sets folder to true, which switches to a full
                    // reload. For example, {"A\\x", "A\\y"} stays on folder "A" with names {x, y},
                    // while {"A\\x", "B\\y"} calls ReadAll.
                    if (path == "")
                        path = fn;
                    else if ((path == null && fn != null) || path != fn)
                    {
                        folder = true;
                        break;
                    }
                    names.Add(nm);
                }
            }
            if (!folder)
            {
                UdfDefinitionRecord parent = null;
                // If path is still "", splitting it gives one empty segment, so ReadFolderByName
                // returns null and the names are searched at the root, with folder id 0.
                if (path != null)
                    parent = this.ReadFolderByName(tbl, clientType, path, cache);
                var list = this.ReadByNames(tbl, clientType, parent != null ? parent.TypeId : 0, names);
                foreach (var item in list)
                {
                    // Every record in the batch shares the one parent, so its full name is reused
                    // instead of calling ReadPath for each record.
                    item.Path = parent != null ? parent.FullName : "";
                    cache.Add(item);
                }
                return list.Count;
            }
            else
                return this.ReadAll(tbl, clientType, false, cache).Count();
        }

        protected UdfDefinitionRecord ReadByTag(IUDFDefsTbl tbl, int clientType, string tag, IUdfDefinitionCache<UdfDefinitionRecord> cache)
        {
            if (cache != null)
            {
                UdfDefinitionRecord or;
                // Tags have their own key space through Tag2Code, separate from type id and name
                // keys.
                if (cache.Get(UdfDefinitionRecord.Tag2Code(tag), out or))
                    return or;
            }

            var or2 = ReadByTag(tbl, clientType, tag);
            if (or2 == null)
                return null;

            or2.Path = ReadPath(tbl, clientType, or2.CodeId, cache);
            if (cache != null)
                cache.Add(or2);
            return or2;
        }

        protected int ReadByTags(IUDFDefsTbl tbl, int clientType, HashSet<string> tags, IUdfDefinitionCache<UdfDefinitionRecord> cache)
        {
            // Cached tags are removed from the set, so only missing tags are queried. If all are
            // cached, the result is 0.
            if (this.IsCached<string>(cache, tags, ids => UdfDefinitionRecord.Tag2Code(ids)))
                return tags.Count;

            // The batch is read completely before ReadPath reuses tbl for folder lookups.
            var list = ReadByTags(tbl, clientType, tags);
            foreach (var item in list)
            {
                item.Path = ReadPath(tbl, clientType, item.CodeId, cache);
                cache.Add(item);
            }
            return list.Count;
        }

        protected UdfDefinitionRecord ReadByTag(IUDFDefsTbl tbl, int clientType, string tag)
        {
            tbl.Clear();
            tbl.Table_Id = 1;
            // Single-row lookup by tag, with the same client type and read check as ReadById.
            tbl.Tag = tag;
            if (!tbl.Select(1))
                return null;

            if (clientType != 0 && (clientType & tbl.Client_Type) == 0)
                return null;

            var def = UdfDefinitionRecord.CreateFrom(tbl);
            if (def.IsSystem() || handler.CanRead(def))
                return def;
            else
                return null;
        }

        protected List<UdfDefinitionRecord> ReadByTags(IUDFDefsTbl tbl, int clientType, IEnumerable<string> tags)
        {
            var defs = new List<UdfDefinitionRecord>();

            // Tags are joined with hyphens, for example {"x", "y"} becomes "x-y", for a
            // multi-value match.
            var names = new StringBuilder();
            foreach (var tag in tags)
            {
                if (names.Length > 0)
                    names.Append("-");
                names.AppendFormat("{0}", tag);
            }
            tbl.Clear();
            tbl.Table_Id = 1;
            tbl.SetEnumValue(StringTableLoader.GetString(26307), names.ToString());
            for (var found = tbl.Select(/*Prefetch*/0); found; found = tbl.GetNext())
            {
                if (clientType == 0 || (clientType & tbl.Client_Type) != 0)
                {
                    var def = UdfDefinitionRecord.CreateFrom(tbl);
                    if (def.IsSystem() || handler.CanRead(def))
                        defs.Add(def);
                }
            }
            return defs;
        }

        protected UdfDefinitionRecord ReadFolderById(IUDFDefsTbl def, int clientType, int id, IUdfDefinitionCache<UdfDefinitionRecord> cache)
        {
            UdfDefinitionRecord fr = null;
            // A cache hit is still checked for folder style, has its path re-resolved and is added
            // to the cache again.
            if (cache != null)
                cache.Get(UdfDefinitionRecord.TypeId2Code(id), out fr);

            // ReadById applies the client and permission checks, so a folder the caller cannot
            // read gives null here.
            if (fr == null)
                fr = this.ReadById(def, clientType, id);
            if (fr == null)
                return null;
            else if (fr.StyleId != /*CF_DEF_STYLE_ID_FOLDER*/0x400)
                return null;
            // ReadPath calls back into this method for the parent id, so the chain is resolved
            // recursively up to id 0, caching each folder on the way.
            fr.Path = ReadPath(def, clientType, fr.CodeId, cache);
            if (cache != null)
                cache.Add(fr);
            return fr;
        }

        protected UdfDefinitionRecord ReadFolderByName(IUDFDefsTbl def, int clientType, string path, IUdfDefinitionCache<UdfDefinitionRecord> cache)
        {
            UdfDefinitionRecord parent = null;
            // Each segment is looked up under the previous folder's TypeId, starting at the root.
            // For "A\\B", A is read first at the root, then B under A.
            foreach (var p in path.Split('\\'))
            {
                string name = p;
                // An empty segment, as in "A\\\\B", in a trailing backslash or in an empty path,
                // makes the whole lookup return null.
                if (string.IsNullOrEmpty(name))
                    return null;
                parent = this.ReadFolderByName(def, clientType, parent, name, cache);
                // The loop stops at the first missing or non-folder segment, and null is returned.
                if (parent == null)
                    break;
            }
            return parent;
        }

        protected UdfDefinitionRecord ReadFolderByName(IUDFDefsTbl def, int clientType, UdfDefinitionRecord parent, string name, IUdfDefinitionCache<UdfDefinitionRecord> cache)
        {
            //Check for this specific value in dictionary
            if (parent != null)
            {
                // The cache key is the full name, so the same folder name under different parents
                // does not collide.
                string fname = parent.FullName + "\\" + name;
                UdfDefinitionRecord fr = null;
                if (cache != null)
                    cache.Get(UdfDefinitionRecord.Name2Code(fname), out fr);
                if (fr == null)
                    fr = this.ReadByName(def, clientType, parent != null ? parent.TypeId : 0, name);
                if (fr == null)
                    return null;
                else if (fr.StyleId != 0x400)
                    return null;
                fr.Path = ReadPath(def, clientType, fr.CodeId, cache);
                if (cache != null)
                    cache.Add(fr);
                return fr;
            }
            else
            {
                string fname = name;
                UdfDefinitionRecord fr = null;
                if (cache != null)
                    cache.Get(UdfDefinitionRecord.Name2Code(fname), out fr);
                if (fr == null)
                    fr = this.ReadByName(def, clientType, 0, name);
                if (fr == null)
                    return null;
                else if (fr.StyleId != /*CF_DEF_STYLE_ID_FOLDER*/0x400)
                    return null;
                fr.Path = this.ReadPath(def, clientType, fr.CodeId, cache);
                if (cache != null)
                    cache.Add(fr);
                return fr;
            }
        }

        protected IEnumerable<UdfDefinitionRecord> ReadAll(IUDFDefsTbl tbl, int clientType, bool includeItems, IUdfDefinitionCache<UdfDefinitionRecord> cache, int[] sharedTypeIds = default(int[]))
        {
            var defs = new Dictionary<int, UdfDefinitionRecord>();
            tbl.Clear();
            tbl.Table_Id = 1;
            // A client type from 1 to 7 is passed as a maximum of 7 rather than an exact value.
            // The bitwise check in the loop then narrows the rows to the requested bits. Any other
            // non-zero type must match exactly, and 0 reads every row.
            if (clientType > 0 && clientType <= (0x00000001 | 0x00000002 | 0x00000004))
                tbl.SetMaxValue(StringTableLoader.GetString(45175), (object)(0x00000001 | 0x00000002 | 0x00000004), true);
            else if (clientType != 0)
                tbl.Client_Type = clientType;

            tbl.SetSortOrder(StringTableLoader.GetString(45179));
            tbl.SetSortOrder(StringTableLoader.GetString(45071));
            // Rows come in the order set above, and only the first row for each TypeId is kept.
            for (var found = tbl.Select(/*Prefetch*/0); found; found = tbl.GetNext())
            {
                var def = UdfDefinitionRecord.CreateFrom(tbl);
                if ((clientType == 0 || (def.ClientType & clientType) != 0)
                    && !defs.ContainsKey(def.TypeId)
                    && (def.IsSystem() || handler.CanRead(def)))
                {
                    defs.Add(def.TypeId, def);
                }
            }
            // Shared type ids are read with client type 0, so they skip the client filter;
            // one already loaded by the loop above keeps its first row.
            if (sharedTypeIds != null) // Force load of shared parent fields
            {
                foreach (var def in this.ReadByIds(tbl, 0, sharedTypeIds))
                    if (!defs.ContainsKey(def.TypeId))
                        defs.Add(def.TypeId, def);
            }

            // Paths are built in memory from the loaded set, without further queries. A definition
            // whose parent chain cannot be resolved is given an empty path instead of failing the
            // whole read.
            foreach (var def in defs)
            {
                try
                {
                    def.Value.Path = GetPath(defs, def.Value.CodeId);
                }
                catch (Exception)
                {
                    def.Value.Path = "";
                }
            }

            if (cache != null)
            {
                // Drops cached entries that share a bit with the client type before adding the
                // fresh set. With client type 0 the test is always false, so nothing is dropped.
                cache.Clear(newDef => (newDef.ClientType & clientType) != 0);
                
                if (sharedTypeIds != null)
                {
                    // Shared definitions are removed from the cache by TypeId, since they may
                    // carry other client bits that the clear above does not cover.
                    foreach (int typeId in sharedTypeIds)
                        cache.Clear(def => def.TypeId == typeId);
                }
                    
                foreach (var def in defs)
                    cache.Add(def.Value);
            }

            // Folders stay in the cache but are left out of the result. The result is a lazy query
            // over the dictionary, so callers enumerate it each time they count or copy it.
            return defs.Values.Where(def => def.StyleId != /*CF_DEF_STYLE_ID_FOLDER*/0x400);
        }

        public void UseCache()
        {
            this.internalCache = true;
            // Replaces the current cache with a new empty one, so entries cached earlier are no
            // longer used.
            this.Cache = new UdfDefinitionCache<UdfDefinitionRecord>();
        }

        public void UseCache(IUdfDefinitionCache<UdfDefinitionRecord> cache)
        {
            this.internalCache = false;
            // The given cache is used as is, including whatever it already holds.
            this.Cache = cache;
        }

        protected string GetPath(Dictionary<int, UdfDefinitionRecord> defs, int folderId)
        {
            // The loop body always returns, so it runs at most once, and the walk up the folders
            // is done by recursion. For example, with folder 5 named "A" under 0 and folder 9
            // named "B" under 5, GetPath(9) gives GetPath(5) + "\\B", which is "A\\B".
            while (folderId != 0)
            {
                UdfDefinitionRecord fld;
                if (!defs.TryGetValue(folderId, out fld))
                    throw new MxInvalidFolderException(folderId, /*MSG[Can Not Read All Folders]*/"Could not read all folders.");
                // Catches a folder that names itself as its parent, which would otherwise recurse
                // on the same id.
                if (fld.CodeId == folderId)
                    throw new MxInvalidFolderException(folderId, /*MSG[Can Not Define SELF AS PARENT FOLDER]*/"Folder can not be it's own parent.");
                if (fld.StyleId != /*CF_DEF_STYLE_ID_FOLDER*/0x400)
                    throw new MxInvalidFolderException(folderId, /*MSG[INVALID PARENT FOLDER - NOT A FOLDER]*/"Invalid parent folder.  Parent ID refers to non-folder type.");
                var fullPath = GetPath(defs, fld.CodeId);
                if (!string.IsNullOrEmpty(fullPath))
                    fullPath += "\\" + fld.Name;
                else
                    fullPath = fld.Name;
                return fullPath;
            }
            return "";
        }

        protected string ReadPath(IUDFDefsTbl def, int clientType, int folderId, IUdfDefinitionCache<UdfDefinitionRecord> cache)
        {
            // Folder id 0 is the root, so top-level definitions get an empty path.
            if (folderId == 0)
                return "";
            UdfDefinitionRecord fr = this.ReadFolderById(def, clientType, folderId, cache);
            // A missing, unreadable or non-folder parent throws rather than giving a partial path.
            if (fr == null)
                throw new MxException(String.Format(/*MSG[NOT FOUND FOLDER - %d]*/"Cannot find folder with ID {0}.", folderId));
            return fr.FullName;
        }

        protected List<UdfDefinitionRecord> ReadItemsById(IUDFDefsTbl def, int clientType, int typeId, IUdfDefinitionCache<UdfDefinitionRecord> cache)
        {
            if (cache != null)
            {
                List<UdfDefinitionRecord> e;
                // An item list is cached under its definition's TypeId2Code key, separately from
                // the definition itself.
                if (cache.GetItems(UdfDefinitionRecord.TypeId2Code(typeId), out e))
                    return e;
            }

            var items = new List<UdfDefinitionRecord>();
            def.Clear();
            def.Table_Id = 2;
            def.Type_Id = typeId;
            for (var more = def.Select(/*Prefetch*/0); more; more = def.GetNext())
                items.Add(UdfDefinitionRecord.CreateFrom(def, ""));
            // An empty list is cached too, so a definition without items is not queried again.
            if (cache != null)
                cache.AddItems(UdfDefinitionRecord.TypeId2Code(typeId), items);
            return items;
        }

        public bool FormulaInScope { get; set; } = true;

        public string ReadDurationFormulaById(int clientType, int typeId)
        {
            string formula = null;
            if (FormulaInScope)
            {
                var udfDefsTbl = UdfDefsTbl;
                udfDefsTbl.Clear();
                // Client_Type is set to an exact value here, not matched by bits, and Table_Id is
                // not set.
                udfDefsTbl.Client_Type = clientType;
                udfDefsTbl.Type_Id = typeId;
                if (udfDefsTbl.Select(1))
                {
                    var formulaTbl = FormulaTbl;
                    formulaTbl.Clear();
                    // The formula row is found through the definition row's Data_Machine_Id and
                    // Sequence_Number, not through its type id.
                    formulaTbl.Ref_Data_Machine_Id = udfDefsTbl.Data_Machine_Id;
                    formulaTbl.Ref_Sequence_Number = udfDefsTbl.Sequence_Number;
                    if (formulaTbl.Select(1))
                        formula = formulaTbl.Formula_Text;
                }
            }
            // Null when FormulaInScope is false, when no definition matches or when it has no
            // formula row.
            return formula;
        }

        public int ReadTypeIdByDataMachineId(UInt64 Data_Machine_Id, UInt32 Sequence_Number)
        {
            // Returns 0 when no definition row has this machine id and sequence number pair.
            int type_id = 0;
            var udfDefsTbl = UdfDefsTbl;
            udfDefsTbl.Clear();
            // The unsigned arguments are cast to int to fill the table fields.
            udfDefsTbl.Data_Machine_Id = (int)Data_Machine_Id;
            udfDefsTbl.Sequence_Number = (int)Sequence_Number;
            udfDefsTbl.Table_Id = 1;
            if (udfDefsTbl.Select(1))
                type_id = udfDefsTbl.Type_Id;
            return type_id;
        }

        protected bool IsCached<T>(IUdfDefinitionCache<UdfDefinitionRecord> cache, HashSet<T> ids, Func<T, string> fmtKey)
        {
            if (cache != null)
                ids.RemoveWhere(c => cache.Contains(fmtKey(c)));
            return ids.Count == 0;
        }

        public void Dispose()
        {
        }

        protected virtual IUDFDefsTbl UdfDefsTbl
        {
            get
            {
                // Each access asks the access manager for the table by name.
                return this.ma.Get<IUDFDefsTbl>("UDFDefsTbl");
            }
        }

        protected virtual IFormulaTbl FormulaTbl
        {
            get
            {
                return this.ma.Get<IFormulaTbl>("FormulaTbl");
            }
        }
    }
}
