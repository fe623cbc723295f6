/*
 * Extension helpers that connect data-layer records to model security and queries. They build
 * security descriptors from records, sort UDF definitions into system ones and others, read string
 * fields so that null gives an empty string, format date search values, and join a UDF's folder
 * and field name.
 */
using Valraria.Data;
using Valraria.Model.Query;
using Valraria.Model.Security;

namespace Valraria.Model.Access
{
    public static class ValrariaDataExtensions
    {
        internal class ApplicationSecDescriptor : ISecDescriptor2LvlAppl, ISecDescriptor2Lvl, ISecDataDescriptor, ISecDescriptor
        {
            public string ApplicationId { get; protected set; }
            public string FullAccess { get; protected set; }
            public string ReadAccess { get; protected set; }
            public ApplicationSecDescriptor(string applicationId, string fullAccess, string readAccess)
            {
                ApplicationId = applicationId;
                FullAccess = fullAccess;
                ReadAccess = readAccess;
            }
        }
        internal class SecDescriptor : ISecDescriptor2Lvl, ISecDataDescriptor, ISecDescriptor
        {
            public string FullAccess { get; protected set; }
            public string ReadAccess { get; protected set; }
            public SecDescriptor(string fullAccess, string readAccess)
            {
                FullAccess = fullAccess;
                ReadAccess = readAccess;
            }
        }


        /// <summary>
        /// The record's Owner becomes FullAccess, and the result is null when T is a type the
        /// internal descriptor does not implement.
        /// </summary>
        public static T Cast<T>(this CustomIndependent This)
            where T : class, ISecDescriptor2LvlAppl
        {
            var securObj = new ApplicationSecDescriptor(This.ApplicationId.GetStringOrEmpty(), This.Owner.GetUid(), This.ReadAccess.GetUid());
            return securObj as T;

        }
        public static T Cast<T>(this CustomChild This)
            where T : class, ISecDescriptor2LvlAppl
        {
            var securObj = new ApplicationSecDescriptor(This.ApplicationId.GetStringOrEmpty(), This.Owner.GetUid(), This.ReadAccess.GetUid());
            return securObj as T;
        }
        /// <summary>
        /// A definition counts as system if its TypeId is one of the listed values or is at least
        /// 60000.
        /// </summary>
        public static bool IsSystem(this UdfDefinition def)
        {
            switch (def.TypeId)
            {
                case 58850:
                case 58851:
                case 58852:
                case 58853:
                case 58854:
                case 59900:
                    return true;
            }

            return def.TypeId >= 60000; // Starting at 60000 is considered a user define
        }

        public static string GetFullAccess(this UdfDefinition def)
        {
            // System definitions get this fixed marker in place of the owner stored on them, and
            // GetReadAccess does the same.
            if (def.IsSystem())
            {
                return "!@#188";
            }
            return def.FullAccess.GetUid();
        }

        public static string GetReadAccess(this UdfDefinition def)
        {
            if (def.IsSystem())
            {
                return "!@#188";
            }
            return def.ReadAccess.GetUid();
        }

        public static string GetStringOrEmpty(this MxString obj)
        {

            if (obj == null)
            {
                return "";
            }

            return obj.Value ?? "";
        }

        public static string GetUid(this MxString obj)
        {
            // A null field gives an empty string and is not looked up.
            return obj == null ? "" : User.GetUserIdFromKey(obj.Value);
        }

        public static string GetUid(this string obj)
        {
            return User.GetUserIdFromKey(obj);
        }

        public static string ToSearchString(this DateTimeClause o, IDateTimeValue dt)
        {
            string str;
            // Time is added only when the schema's AllowTime is not negative and the value has a
            // time; for example, 2014-12-12 08:30 gives "2014-12-12 08:30:00".
            if (o.Schema.AllowTime >= 0 && dt.HasTime)
            {
                str = dt.Value.ToString("yyyy-MM-dd HH:mm:ss");
            }
            else
            {
                str = dt.Value.ToString("yyyy-MM-dd");
            }
            // The part before the first dash becomes "%", so "2014-12-12" turns into "%-12-12".
            if (o.IgnoreYear)
            {
                //0123
                //2014-12-12
                str = "%" + str.Substring(str.IndexOf("-"));
            }
            // The year is replaced with "0000" for lower-bound operators, so "%-12-12" from the
            // step above also ends up as "0000-12-12".
            if ((o.OP == ">" || o.OP == ">=") && o.Schema.IgnoreYear)
            {
                //0123
                //2014-12-12
                str = "0000" + str.Substring(str.IndexOf("-"));
            }
            return str;
        }

        /// <summary>
        /// Folder "A" and field "B" give "A.B", and an empty folder gives just "B".
        /// </summary>
        public static string MakeFullName(this UdfDefinition def)
        {
            if (string.IsNullOrEmpty(def.Folder))
            {
                return def.FieldName;
            }
            return string.Join(".", def.Folder, def.FieldName);
        }

        /// <summary>
        /// The descriptor built here has no application id.
        /// </summary>
        public static T Cast<T>(this UdfSetup This) where T : class, ISecDescriptor2Lvl
        {
            var securObj = new SecDescriptor(This.Owner.GetUid(), This.ReadAccess.GetUid());
            return securObj as T;
        }
    }
}
