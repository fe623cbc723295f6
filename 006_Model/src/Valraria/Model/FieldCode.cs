/*
 * Parses and represents slash-separated field codes: a code is split into a path of leading
 * segments and a final ID, and FID is those parts joined again. Constructors that take a parent
 * extend the parent's path with the parent's ID and keep a link up the chain. Static helpers read
 * a code one segment at a time and match those segments against a FieldCode and its parents.
 * Instance members compare strings with the ID, the aliases or the whole FID. All state is set in
 * constructors; subclasses then overwrite _maxId and _alias.
 */
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System;

namespace Valraria.Model
{
    public class FieldCode
    {
        // Codes the callers compare field codes with; each names the field it stands for.
        /// <summary>Code of an object's key property.</summary>
        public static readonly string PK = MxValue.ID_CODE;
        public const string ActualPrice = "ActualPrice";
        public const string AddressKey = "AddressKey";
        public const string Any_Entity = "Any_Entity";
        public const string ChangedOn = "ChangedOn";
        public const string ClassicEntity = "ClassicEntity";
        public const string Classification_Current = "Classification_Current";
        public const string Classification_History = "Classification_History";
        public const string CorporatePreferences = "CorporatePreferences";
        public const string Cost = "Cost";
        public const string CreationDate = "CreationDate";
        public const string EntitySecurity = "EntitySecurity";
        public const string EntityType = "EntityType";
        public const string HybridEntity = "HybridEntity";
        public const string HybridProductPreferences = "HybridProductPreferences";
        public const string HybridProductSetup = "HybridProductSetup";
        public const string HybridSecurity = "HybridSecurity";
        public const string HybridTaxability = "HybridTaxability";
        public const string IDAlias = "IDAlias";
        public const string Inactive = "Inactive";
        public const string KeyDelim = "\t";
        public const string KnowledgebaseLinks = "KnowledgebaseLinks";
        public const string LinkSource = "LinkSource";
        public const string ModernEntity = "ModernEntity";
        public const string Owner = "Owner";
        public const string Price = "Price";
        public const string ProductCode = "ProductCode";
        public const string ProductDesc = "ProductDesc";
        public const string RestrictedKey = "RestrictedKey";
        public const string SECSTR_DEF_ACCESS = "SECSTR_DEF_ACCESS";
        public const string SECSTR_DEF_READ = "SECSTR_DEF_READ";
        public const string SECSTR_DEF_WRITE = "SECSTR_DEF_WRITE";
        public const string SECSTR_WRITE = "SECSTR_WRITE";
        public const string SecurityCurrent = "SecurityCurrent";
        public const string TargetLink = "TargetLink";
        public const string Wildcard = "*";
        public const string hybridNotes = "hybridNotes";
        public const string hybridPrice = "hybridPrice";
        public const string hybridProductCode = "hybridProductCode";
        public const string hybridProductDesc = "hybridProductDesc";
        public const string hybridProductVendor = "hybridProductVendor";
        public const string hybridUOfM = "hybridUOfM";
        public const string hybridVendor = "hybridVendor";

        /// <summary>
        /// Last segment of the parsed code, or the code given with a parent as it stands; equality
        /// and hashing use only this value.
        /// </summary>
        protected string _id;

        private string _fid;
        /// <summary>
        /// Starts equal to the ID in every constructor here; subclasses replace it.
        /// </summary>
        protected string _maxId;
        /// <summary>
        /// Extra codes that Any, GetIDs and AnyDescendant accept in place of the ID; null when none
        /// were given.
        /// </summary>
        protected string[] _alias;
        public string ID {
            get { return _id; }
        }
        public string[] Alias
        {
            get { return _alias; }
        }

        //well defined field path
        public string FID {
            get { return _fid; }
            protected set { _fid = value; }
        }

        internal string MaxID
        {
            get { return _maxId; }
            set { _maxId = value; }
        }

        /// <summary>
        /// Segments before the ID, in order. An absolute code's list starts with the delimiter
        /// element itself, and isRelative and HasParent depend on that.
        /// </summary>
        protected List<string> _path;
        public List<string> Path
        {
            get { return _path; }
        }



        /// <summary>
        /// Evaluation against another relative field code,
        /// </summary>
        /// <param name="relativeTo"></param>
        /// <returns></returns>
        public string GetRID(string relativeTo)
        {
            // Returns FID after the first case-insensitive occurrence of relativeTo, or the whole
            // FID when relativeTo does not occur; a relativeTo equal to FID gives an empty string.
            int index = FID.IndexOf(relativeTo, 0, StringComparison.OrdinalIgnoreCase);
            if (index < 0)
                return FID;
            return FID.Substring(index + relativeTo.Length); ;
        }

        /// <summary>
        /// Set only by the constructors that take a parent; MatchesInHierarchy and DescentFrom walk
        /// this chain upward.
        /// </summary>
        protected FieldCode _parent;
        internal FieldCode Parent
        {
            get
            {
                return _parent;
            }
        }


        public bool HasParent
        {
            get {
                // The first element of an absolute path is only the delimiter marker, so an
                // absolute code needs a second element before it has a parent segment.
                if (isRelative)
                    return _path.Count > 0;
                else
                    return _path.Count > 1;
            }
        }
        /// <summary>
        /// Relative unless the path begins with the delimiter element, which the string
        /// constructors add when the text starts with the delimiter.
        /// </summary>
        public bool isRelative
        {
            get { return _path.Count == 0 || _path.ElementAt(0) != Constants.SCODE_DELIMIT; }
        }

        public FieldCode(string fscode)
        {
            _path = new List<string>();

            if(fscode.StartsWith(Constants.SCODE_DELIMIT, StringComparison.OrdinalIgnoreCase))
                _path.Add(Constants.SCODE_DELIMIT);

            // Every segment except the last goes into _path, and the last becomes the ID. For a
            // plain "A/B/C" the path gains A and then B, and eCode is "C".
            var eCode = ParseScode(ref fscode, ref _path);
            FID = BuildScode(eCode, _path);

            _id = eCode;
            _maxId = eCode;
            _alias = null;
        }


        public FieldCode(FieldCode parent, string scode)
        {
            _parent = parent;
            _path = new List<string>();
            // The path is the parent's path plus the parent's ID, so FID extends the parent's FID;
            // scode is used as given and is not split.
            _path.AddRange(parent.Path);
            _path.Add(parent.ID);
            FID = BuildScode(scode, _path);

            _id = scode;
            _maxId = scode;
            _alias = null;
        }

        internal FieldCode(string c, params string[] d)
        {
            _path = new List<string>();

            if (c.StartsWith(Constants.SCODE_DELIMIT, StringComparison.OrdinalIgnoreCase))
                _path.Add(Constants.SCODE_DELIMIT);

            var eCode = ParseScode(ref c, ref _path);
            FID = BuildScode(eCode, _path);

            _id = eCode;
            _maxId = eCode;
            _alias = d.Length > 0 ? d : null;
        }


        /// <summary>A code given by field number: the number is the code's text.</summary>
        public FieldCode(int fieldNumber) : this(fieldNumber.ToString(System.Globalization.CultureInfo.InvariantCulture))
        {
        }

        /// <summary>
        /// Invariant culture keeps the digits the same whatever the current culture is.
        /// </summary>
        public FieldCode(FieldCode parent, int fieldNumber) : this(parent, fieldNumber.ToString(System.Globalization.CultureInfo.InvariantCulture))
        {
        }

        public FieldCode(FieldCode parent, string scode, params string[] scodes)
        {
            _parent = parent;
            _path = new List<string>();
            _path.AddRange(parent.Path);
            _path.Add(parent.ID);
            FID = BuildScode(scode, _path);

            _id = scode;
            _maxId = scode;
            // A null or empty alias list leaves _alias null, which Any and GetIDs treat as having
            // no aliases.
            _alias = scodes != null && scodes.Length > 0 ? scodes : null;
        }



        public IEnumerable<string> GetIDs() 
        {
            var ids = new List<string>();
            ids.Add(ID);
            if(Alias != null)
                ids.AddRange(Alias);
            return ids;
        }

        /// <summary>
        /// match a FieldCode in a separateed code
        /// </summary>
        /// <param name="fc"></param>
        /// <param name="code"></param>
        /// <returns></returns>
        public static string ParseFirst(FieldCode fc, string code)
        {
            
            // The loop body runs at most once. On a match the unread rest of code is returned,
            // which is null when the whole code matched. On a mismatch the original text comes
            // back only if no leading slash was skipped; otherwise the result is null.
            while (code != null)
            {
                var original = code;
                //skip leading white space and a separating slash
                bool skipped = TrySkipSlash(ref code);
                
                //parse out next code
                string cd = FieldCode.ReadSegment(ref code);
                // A code with nothing readable in it, such as whitespace only, yields no segment.
                if (cd == null)
                    return null;
                //check against fc
                if (MatchesInHierarchy(fc, cd, ref code))
                    return code;
                return skipped ? null : original;
            }
            return null;
        }

        /// <summary>
        /// Parse out the next separated code.
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static string ParseNext(
            ref string code)
        {
            while (code != null)
            {
                TrySkipSlash(ref code);
                return ReadSegment(ref code);
            }
            return null;
        }

        /// <summary>
        /// Skips leading whitespace and then one slash, so "  /A" becomes "A" and the result is
        /// true. If a non-whitespace character comes first, or there is no slash at all, c is left
        /// unchanged and the result is false.
        /// </summary>
        internal static bool TrySkipSlash(ref string c)
        {
            if (c == null)
                return false;
            var l = c.Length;
            for (int  i = 0; i < l; i++)
            {
                char t = c[i];
                if (t == '/')
                {
                    c = c.Substring(i + 1);
                    return true;
                }
                if (char.IsWhiteSpace(t) == false)
                    break;
            }
            return false;
        }

        /// <summary>
        /// Matches the segments of code from the root of fc's parent chain downward. Example: fc is
        /// C, its parent is B and B's parent is A, with cd "A" and code "B/C". C and B both fail on
        /// "A" and A matches. B then reads "B" and C reads "C", which leaves code null and returns
        /// true. A segment that fails at any level, or code running out before the chain is
        /// covered, gives false.
        /// </summary>
        internal static bool MatchesInHierarchy(FieldCode fc, string cd, ref string code)
        {
            //match code
            if (fc.Any(cd))
                return true;
            if (code == null)
                return false;

            //go up the parent chain
            if (fc._parent != null)
            {
                if (MatchesInHierarchy(fc._parent, cd, ref code) == false)
                    return false;
                if (code == null)
                    return false;
            }

            //move onto next
            return fc.Any(ReadSegment(ref code));
        }

        /// <summary>
        /// Reads one segment up to the first slash outside a bracketed run and moves code past it.
        /// '$' opens such a run and ')' closes it; inside the run slashes and whitespace are kept,
        /// and outside it whitespace is dropped. Example: " A /B" gives "A" with code "B", and
        /// "$x/y)/z" gives "$x/y)" with code "z". code must be non-null.
        /// </summary>
        internal static string ReadSegment(ref string code)
        {
            int l = code.Length;

            bool parenthesis = false;
            string w = null;
            int n;

            StringBuilder sb = new StringBuilder(l);
            for (n = 0; n < l; n++)
            {
                char c = code[n];
                switch (c)
                {
                    case '$':
                        {
                            sb.Append(c);
                            parenthesis = true;
                            break;
                        }
                    case ')':
                        {
                            sb.Append(c);
                            parenthesis = false;
                            break;
                        }
                    default:
                        {
                            if (c == '/')
                            {
                                if (parenthesis)
                                {
                                    sb.Append(c);
                                    break;
                                }
                                else
                                {
                                    // A slash with nothing read before it is returned as the
                                    // delimiter itself, as its own segment.
                                    if (sb.Length == 0)
                                    {
                                        w = Constants.SCODE_DELIMIT;
                                        // A slash as the last character leaves code null rather
                                        // than an empty string.
                                        code = n + 1 < l ? code.Substring(++n) : null;
                                        return w;
                                    }
                                    w = sb.ToString();

                                    // A segment equal to FS_CONDITION does not end at this slash.
                                    // The slash is kept and bracketed mode is turned on, so the
                                    // following text joins the same segment up to a closing ')'.
                                    if (!ModelHelpers.SysString.Equal(w, Constants.FS_CONDITION))
                                    {
                                        code = n + 1 < l ? code.Substring(++n) : null;
                                        return w;
                                    }
                                    //reset for full separation
                                    parenthesis = true;
                                    w = null;
                                    sb.Append(c);
                                    break;
                                }
                            }
                            else
                            {
                                if (parenthesis || char.IsWhiteSpace(c) == false)
                                    sb.Append(c);
                                break;
                            }
                        }
                }
            }

            if (sb.Length > 0)
                w = sb.ToString();

            // Reaching the end consumes the whole input; if the buffer is empty the result is
            // null.
            code = null;


            return w;
        }

        /// <summary>
        /// Reads one segment into scode; the result is false when fcode is null or no segment is
        /// found.
        /// </summary>
        public static bool ParseCode(out string scode, ref string fcode)
        {
            while (fcode != null)
            {
                scode = ReadSegment(ref fcode);
                return scode != null;
            }
            scode = null;
            return false;
        }

        public static string ParseScode(FieldCode fld, ref string code)
        {
            string scode = ParseScode(ref code, fld.FID);
            return scode;
        }

        /// <summary>
        /// Separates the outermost scode for specified entity type instead of
        /// last configured code, can split into three different segments
        /// </summary>
        /// <param name="v"></param>
        /// <param name="ename">Code to move past first</param>
        /// <returns></returns>
        public static string ParseScode(
            ref string v,
            string ename = null)
        {

            //match the dump field code
            if (ename != null)
            {
                // When ename is given, v is cut after the first case-insensitive occurrence of
                // ename followed by the delimiter, and the delimiter then left at the front is
                // dropped.
                int i = v.IndexOf(ename + Constants.SCODE_DELIMIT, StringComparison.OrdinalIgnoreCase);

                if (i >= 0)
                {
                    v = v.Substring(i + ename.Length);
                    if (v.StartsWith(Constants.SCODE_DELIMIT))
                        v = v.Substring(1);
                }
            }

            // A code is conditional when it starts with FS_CONDITION, or starts with NOT and
            // contains FS_CONDITION further on. Conditional codes are split into more pieces.
            bool fs = ModelHelpers.SysString.StartWith(v, Constants.FS_CONDITION) ? true : ModelHelpers.SysString.StartWith(v, Constants.NOT) ? ModelHelpers.SysString.IndexOf(v, Constants.FS_CONDITION, 0) > 0 ? true : false : false;
            bool then = false;
            if (fs)
            {
                // then is true when the text from ten characters past THEN up to the next ')'
                // contains a slash; this allows one more split piece.
                int j = ModelHelpers.SysString.IndexOf(v, Constants.THEN, 0);
                if (j >= 0)
                {
                    j += 10;
                    int k = v.IndexOf(')', j);
                    then = v.Substring(j, k - j).Contains('/');
                }
            }
            // The piece limit of 4, 3 or 2 keeps the rest of the code in the last piece. For a
            // plain "A/B/C" the split gives ["A","B/C"], so "A" is returned and v becomes "B/C".
            var s = v.Split(new char[] { '/' }, fs && then ? 4 : fs ? 3 : 2, StringSplitOptions.RemoveEmptyEntries);
            if (s.Length > 3 && then)
            {
                // For a conditional code, the leading pieces are rejoined with the delimiter into
                // one returned segment, and only the final piece stays in v.
                ename = s[0] + Constants.SCODE_DELIMIT + s[1] + Constants.SCODE_DELIMIT + s[2];
                v = s[3];
            }
            else if (s.Length > 2 && !then)
            {

                ename = s[0] + Constants.SCODE_DELIMIT + s[1];
                v = s[2];
            }
            else if (s.Length > 1 && !fs)
            {

                ename = s[0];
                v = s[1];
            }
            else
            {
                // Nothing is split off here. A conditional code is returned whole and a plain code
                // returns its only piece. v becomes null, which ends the callers' loops.
                if (fs)
                {
                    ename = v;
                }
                else
                {
                    ename = s[0];
                }

                v = null;
            }
            return ename;
        }

        /// <summary>
        /// Checks only the first case-insensitive occurrence of rname. Text after it is returned
        /// when a slash follows, null when rname ends scode, and scode unchanged otherwise.
        /// Example: ("Pay/Amount", "Pay") gives "Amount", and ("PayAmount", "Pay") gives
        /// "PayAmount".
        /// </summary>
        public static string ParseRelative(string scode, string rname)
        {
            var i = scode.IndexOf(rname, StringComparison.OrdinalIgnoreCase);
            if (i < 0)
                return scode;    
            var j = i + rname.Length;
            if (j == scode.Length)
                return null;
            if (scode[j] != '/')
                return scode;
            return scode.Substring(j + 1);
        }


        /// <summary>
        /// Recurses once per segment: each segment with more text after it is appended to p, and
        /// the last one is returned. ename is applied again at every level.
        /// </summary>
        public static string ParseScode(ref string fcode, ref List<string> p, string ename = null)
        {
            string scode = ParseScode(ref fcode, ename);
            while (fcode != null)
            {
                p.Add(scode);
                //move past it
                return ParseScode(ref fcode, ref p, ename);
            }
            return scode;
        }

        /// <summary>
        /// Joins the path and the ID with the delimiter, and an empty path returns id alone. A
        /// result that starts with "//" has its first character removed.
        /// </summary>
        public static string BuildScode(string id, List<string> path)
        {

            while (path.Count > 0)
            {
                var r = string.Join(Constants.SCODE_DELIMIT, string.Join(Constants.SCODE_DELIMIT, path), id);
                if (r.StartsWith("//"))
                    return r.Remove(0, 1);
                return r;
            }
            return id;
        }

        public static string BuildScode(string fhid, string id)
        {
            return string.Join(Constants.SCODE_DELIMIT, fhid, id);
        }

        public static bool Equals(string scode1, string scode2)
        {
            return string.Compare(scode1, scode2, StringComparison.OrdinalIgnoreCase) == 0;
        }


        /// <summary>True when the code's ID equals the given short code under the given comparison.</summary>
        public bool Equals(string scode, StringComparison comparison)
        {
            return string.Equals(_id, scode, comparison);
        }

        public static bool Contains(string fscode, string scode)
        {
            return fscode.IndexOf(scode, 0, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// Hashes the lower-cased ID, so codes whose IDs differ only in case share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            return _id.ToLower().GetHashCode();
        }


        /// <summary>
        /// Another FieldCode is equal when the IDs match ignoring case, whatever their paths are. A
        /// string that starts with the delimiter is compared with FID, and any other string is
        /// matched against the ID and the aliases. Any other object is unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var fc = obj as FieldCode;
            if (fc != null)
            {
                return Equals(_id, fc._id);
            }

            string to = obj as string;
            if (to != null)
            {
                if (to.StartsWith(Constants.SCODE_DELIMIT))
                {
                    return ModelHelpers.CaselessSysEqual(FID, to);
                }
                else
                {
                    return Any(new string[]{ to });
                }
            }


            return false;
        }


        /// <summary>
        /// True when any given code equals the ID or one of the aliases under SysString comparison;
        /// an empty list gives false.
        /// </summary>
        public bool Any(params string[] scodes)
        {
            for (int i = 0; i < scodes.Length; i++)
            {
                var s = scodes[i];
                bool f = ModelHelpers.SysString.Equals(_id, s);
                if (f == true)
                    return true;
                if (_alias != null)
                {
                    if (Alias.Any(c => ModelHelpers.SysString.Equal(c, s)))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A substring test against the whole FID, so a code that appears anywhere in the path
        /// counts, including inside a longer segment.
        /// </summary>
        public bool Is(params string[] scodes)
        {
            for (int i = 0; i < scodes.Length; i++)
            {
                var s = scodes[i];
                if (ModelHelpers.SysString.IndexOf(FID, s, 0) >= 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Matches the codes from last to first against this code, then its parent, grandparent and
        /// so on. For C under B under A, ("A","B","C") and ("B","C") are true. ("X","A","B","C") is
        /// false because the chain runs out before X. An empty list gives true.
        /// </summary>
        public bool DescentFrom(params string[] scodes)
        {
            FieldCode f = this;

            foreach (var scode in scodes.Reverse())
            {

                if (f == null)
                    return false;
                if (f.Any(scode) == false)
                    return false;
                f = f._parent;
            }

            return true;
        }

        /// <summary>
        /// indefinately checks to see if the string given shows up anywhere in this
        /// </summary>
        /// <param name="scode"></param>
        /// <returns></returns>
        public bool AnyDescendant(string scode)
        {
            if (Equals(_id, scode))
                return true;

            // The next test looks for scode followed by the delimiter anywhere in FID, as when
            // scode names an ancestor segment.
            if (Contains(FID, scode + Constants.SCODE_DELIMIT))
                return true;

            if (Alias != null)
            {
                for (int i = 0; i < Alias.Length; i++)
                {
                    if (Equals(Alias[i], scode))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Finds this code's ID or one of its aliases inside scode and returns the text after it,
        /// skipping the one character that follows. For an absolute scode the search text is this
        /// code's path plus the ID; for a relative scode it is the ID alone. Example: relative
        /// "Pay/Amount" with ID "Pay" gives "Amount". A match at the very end, or no match at all,
        /// gives null.
        /// </summary>
        public string ParseSubProperty(string scode)
        {
            // For an absolute scode the path elements after the first are joined with the
            // delimiter; the leading delimiter element supplies the first slash.
            var fn = ModelHelpers.SysString.StartWith(scode, Constants.SCODE_DELIMIT) ? string.Concat(Path.Take(1)) + string.Join(Constants.SCODE_DELIMIT, Path.Skip(1)) : null;

            var ids = GetIDs();
            foreach(var id in ids)
            {
                var fhid = fn != null ? fn + Constants.SCODE_DELIMIT : "";
                //get full field code name
                var fullId = fhid + id;
                var mod = ModelHelpers.SysString.IndexOf(scode, fullId, 0);
                if (mod < 0)
                    continue;
                var q = mod + fullId.Length;
                if (q == scode.Length)
                    return null;
                return scode.Substring(q + 1);
            }
            return null;
        }

        public override string ToString() =>
            $"{ID}";
    }
}
