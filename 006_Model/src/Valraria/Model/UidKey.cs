/*
 * Converts between a plain user or group identifier and the encoded key string kept in Value, and
 * keeps the two in step on each key object. Uid2Key builds a key from an identifier, tagging
 * identifiers that start with "G:" as groups and all others as users. Key2Uid reverses this by
 * decoding tokens and requiring exactly two, led by a user or group tag. Assign(string) and
 * TryParse both go through these converters and change the object only when conversion succeeds.
 * The static constructor builds the shared Public and CurrentUser instances, and UidKeyEx adds a
 * fixed display text.
 */
using System;
using System.Text.RegularExpressions;
using System.Security;

using Valraria.Authentication;

namespace Valraria.Model
{
    public partial class UidKey : MxKey
    {
        internal const string UserLabel = "User";
        internal const string GroupLabel = "Group";

        public static readonly UidKey Public;
        public static readonly UidKey CurrentUser;

        private string _Uid;
        public string Uid { get { return _Uid; } protected set { _Uid = value; } }

        public override string DisplayValue
        {
            get
            {
                // A UidKeySchema supplies the display text when present; otherwise an unset key
                // shows as an empty string.
                if (Schema is UidKeySchema)
                    return ((UidKeySchema)Schema).GetDisplayValue(this);
                else
                  if (HasValue)
                    return Uid;
                else
                    return "";
            }
        }

        #region Keycode
        public static readonly string MULTI;
        public static readonly string CURRENTUSER;
        /// <summary>
        /// CURRENTUSER must be assigned before CurrentUser is built from it; a null identifier
        /// would make the constructor skip assignment and leave the key unset.
        /// </summary>
        static UidKey()
        {
            MULTI = M._T("*");
            CURRENTUSER = M._T("User");

            Public = new UidKeyEx(M._T("Public"), false, M._T("Public"));
            CurrentUser = new UidKey(CURRENTUSER);
        }
        public static bool IsPublic(UidKey key)
        {
            // The key must not be null; its Uid, not its encoded Value, is tested.
            return IsPublic(key.Uid);
        }

        public static bool IsCurrentUserExpression(UidKey key)
        {
            return IsCurrentUserExpression(key.Value);
        }

        /// <summary>
        /// With mxKey the full encoded value is compared with Public.Value; otherwise an empty
        /// string or the public label both count as public.
        /// </summary>
        public static bool IsPublic(string v, bool mxKey = false)
        {
            if (mxKey)
                return (v == Public.Value);

            if (v == "" || v == M._T("Public"))
                return true;

            return false;
        }

        public static bool IsMulti(string v, bool mxKey = false)
        {
            if (mxKey)
                throw new NotImplementedException();
            return ModelHelpers.EqualSysCaseless(v, MULTI);
        }

        public static bool IsGroup(string v, bool mxKey = false)
        {
            if (mxKey)
                throw new NotImplementedException();

            return ModelHelpers.SysString.StartWith(v, M._T("G:"));
        }
        #endregion

        /// <summary>
        /// Valid means not blank and not the multi marker.
        /// </summary>
        public static bool IsValid(string v)
        {
            if (string.IsNullOrWhiteSpace(v))
                return false;
            return !IsMulti(v);
        }

        public static bool IsCurrentUserExpression(string v)
        {
            return ModelHelpers.SysString.StartWith(v, M._T("User:"));
        }


        /// <summary>
        /// Uid(for public, its userid or "Public") => complete key
        /// </summary>
        public static string Uid2Key(string uid)
        {
            // Blank input yields null, which Assign(string) treats as failure.
            if (string.IsNullOrWhiteSpace(uid))
                return null;

            // Current-user expressions pass through unchanged, so they serve as both identifier
            // and key.
            if (IsCurrentUserExpression(uid))
                return uid;

            string key;
            // The "G:" prefix is kept inside the encoded identifier: "G:x" becomes
            // JoinEncoded(KEY_GROUP, "G:x").
            if (ModelHelpers.SysString.StartWith(uid, M._T("G:")))
                key = MxKey.JoinEncoded(MxKey.KEY_GROUP, uid);
            else
                key = MxKey.JoinEncoded(MxKey.KEY_USER, uid);

            return key;
        }

        /// <summary>
        /// Complete key => Uid(for public, its userid or "Public")
        /// </summary>
        public static string Key2Uid(string skey)
        {
            if (string.IsNullOrWhiteSpace(skey))
                return null;

            if (IsCurrentUserExpression(skey))
                return skey;

            try
            {
                string[] ss;
                // A decode failure, a tag that is neither user nor group, or a token count other
                // than two all give null, and exceptions are mapped to null too, so callers only
                // ever see null on failure.
                if (!TryDecodeTokens(out ss, skey))
                    return null;

                if (!AnyKeyMatches(ss, KEY_USER, KEY_GROUP))
                    return null;
                if (ss.Length != 2)
                    return null;

                // The first token is the tag and the second is the identifier.
                return ss[1];
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        internal UidKey()
        {
            Uid = null;
        }

        public UidKey(MxFieldSchema schema)
          : base(schema)
        {
            Uid = null;
        }

        /// <summary>
        /// The key flag chooses whether uid is parsed as an encoded key or assigned as a bare
        /// identifier; empty input leaves the key unset, and conversion failure is not reported
        /// because the result is dropped.
        /// </summary>
        public UidKey(MxFieldSchema schema, string uid, bool key = false)
          : base(schema)
        {
            if (!string.IsNullOrEmpty(uid))
                if (key) TryParse(uid);
                else Assign(uid);
        }

        public UidKey(string uid, bool key = false)
        {
            if (!string.IsNullOrEmpty(uid))
                if (key) TryParse(uid);
                else Assign(uid);
        }

        /// <summary>
        /// Uid is cleared along with the base state so the identifier and key cannot disagree.
        /// </summary>
        public override void Clear()
        {
            Uid = null;
            base.Clear();
        }

        /// <summary>
        /// Copies both fields directly without reconverting; a null argument throws
        /// InvalidKeyException.
        /// </summary>
        public void Assign(UidKey key)
        {
            if (key == null)
                throw new InvalidKeyException(M._T("No value"));

            Value = key.Value;
            Uid = key.Uid;
        }

        public virtual bool Assign(string uid)
        {
            string skey;

            if ((skey = Uid2Key(uid)) == null)
                return false;

            Value = skey;
            Uid = uid;

            return true;
        }

        public override bool TryParse(string skey)
        {
            string uid;

            if ((uid = Key2Uid(skey)) == null)
                return false;

            Uid = uid;
            Value = skey;

            return true;
        }

        public override string ToString()
        {
            if (HasValue)
                return string.Format("UID({0})", Uid);
            else
                return "NOT SET";
        }
    }


    /// <summary>
    /// A display text given at construction takes precedence over the schema-derived or raw
    /// display.
    /// </summary>
    public class UidKeyEx : UidKey
    {
        protected string displayValue;
        public override string DisplayValue
        {
            get
            {
                if (displayValue != null)
                    return displayValue;
                else
                    return base.DisplayValue;
            }
        }

        public UidKeyEx(string uid)
        {
            // The string is stored as both key and identifier without going through Uid2Key, so it
            // receives no user or group encoding.
            Value = uid;
            Uid = uid;
            displayValue = null;
        }

        public UidKeyEx(string uid, bool key, string displayValue)
          : base(uid, key)
        {
            this.displayValue = displayValue;
        }
    }
}
