/*
 * Keeps six role flags as nullable booleans, where null means the flag was never set, which is
 * different from false. Each flag can be read and written through a bool property and tested
 * through HasPropertyValue by its property code. DisplayValue, Equals, GetHashCode and ToString
 * all treat unset flags apart from set ones. Clear returns every flag to unset, and CopyTo carries
 * over each flag's set or unset state along with its value; both then call the MxValue base for
 * its own state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valraria.Model
{
    public class Role : MxValue, IRole
    {
        /// <summary>Property codes of the six role flags: the names of the IRole flags.</summary>
        public const string Administrator_SCode = "Administrator";
        public const string SalesManager_SCode = "SalesManager";
        public const string SalesRepresentative_SCode = "SalesRepresentative";
        public const string CustomerServiceManager_SCode = "CustomerServiceManager";
        public const string CustomerServiceRepresentative_SCode = "CustomerServiceRepresentative";
        public const string KnowledgeBaseApprover_SCode = "KnowledgeBaseApprover";

        private RoleSchema roleSchema;

        /// <summary>
        /// Backing store for the flags. Null means "not set", so a Role can hold an explicit false
        /// that stays distinct from having no value.
        /// </summary>
        protected bool? _admn;
        protected bool? _salesmgr;
        protected bool? _salesrep;
        protected bool? _csmsgr;
        protected bool? _csrep;
        protected bool? _approver;

        public RoleSchema Schema { get { return roleSchema; } protected set { roleSchema = value; } }

        /// <summary>
        /// True as soon as any one flag has been set, whether to true or false; only a Role with
        /// all six flags null reports no value.
        /// </summary>
        public override bool HasValue
        {
            get
            {
                if (_admn.HasValue) return true;
                if (_salesmgr.HasValue) return true;
                if (_salesrep.HasValue) return true;
                if (_csmsgr.HasValue) return true;
                if (_csrep.HasValue) return true;
                if (_approver.HasValue) return true;

                return false;
            }
        }

        #region roles availability properties

        /// <summary>
        /// Each getter reads Nullable.Value and throws InvalidOperationException when the flag is
        /// unset, so check HasPropertyValue first; each setter marks its flag as set.
        /// </summary>
        public bool Administrator { get { return _admn.Value; } set { _admn = value; } }
        public bool SalesManager { get { return _salesmgr.Value; } set { _salesmgr = value; } }
        public bool SalesRepresentative { get { return _salesrep.Value; } set { _salesrep = value; } }
        public bool CustomerServiceManager { get { return _csmsgr.Value; } set { _csmsgr = value; } }
        public bool CustomerServiceRepresentative { get { return _csrep.Value; } set { _csrep = value; } }
        public bool KnowledgeBaseApprover { get { return _approver.Value; } set { _approver = value; } }

        #endregion

        /// <summary>
        /// Lists only flags that are set and true, joined by "|". For example, Administrator=true,
        /// SalesManager=false and SalesRepresentative=true give
        /// "Administrator|SalesRepresentative"; with no true flag the result is an empty string.
        /// </summary>
        public override string DisplayValue
        {
            get
            {
                var dsp = new List<string>();
                if (_admn.HasValue && _admn.Value) dsp.Add("Administrator");
                if (_salesmgr.HasValue && _salesmgr.Value) dsp.Add("SalesManager");
                if (_salesrep.HasValue && _salesrep.Value) dsp.Add("SalesRepresentative");
                if (_csmsgr.HasValue && _csmsgr.Value) dsp.Add("CustomerServiceManager");
                if (_csrep.HasValue && _csrep.Value) dsp.Add("CustomerServiceRepresentative");
                if (_approver.HasValue && _approver.Value) dsp.Add("KnowledegeBaseApprover");

                return string.Join("|", dsp);
            }
        }

        public Role(RoleSchema schema)
        {
            this.Schema = schema;
        }

        #region IHasPropertyValue

        /// <summary>
        /// Matches against the *_SCode constants, so the accepted codes follow those constants; any
        /// other code returns false.
        /// </summary>
        public bool HasPropertyValue(string scode)
        {
            switch (scode)
            {
                case Administrator_SCode: return _admn.HasValue;
                case SalesManager_SCode: return _salesmgr.HasValue;
                case SalesRepresentative_SCode: return _salesrep.HasValue;
                case CustomerServiceManager_SCode: return _csmsgr.HasValue;
                case CustomerServiceRepresentative_SCode: return _csrep.HasValue;
                case KnowledgeBaseApprover_SCode: return _approver.HasValue;
                default: return false;
            }
        }

        public bool HasPropertyValue<T>(string scode, Func<T, bool> check) where T : class, IValue
        {
            return false;
        }

        #endregion

        public override void Clear()
        {
            _admn = null;
            _salesmgr = null;
            _salesrep = null;
            _csmsgr = null;
            _csrep = null;
            _approver = null;
            base.Clear();
        }

        /// <summary>
        /// Accepts only another Role and throws MxInvalidCastException for anything else. Unset
        /// states are copied too, so a target flag becomes unset wherever this one is unset.
        /// </summary>
        public override void CopyTo(IValue obj)
        {
            if (!(obj is Role o)) throw new MxInvalidCastException(obj, nameof(Role));

            o._admn = _admn;
            o._approver = _approver;
            o._csmsgr = _csmsgr;
            o._csrep = _csrep;
            o._salesmgr = _salesmgr;
            o._salesrep = _salesrep;

            base.CopyTo(obj);
        }

        /// <summary>
        /// The ETag is the hash code, so it is derived only from the flags.
        /// </summary>
        public override int GetETag() { return GetHashCode(); }
        public override void Compact(IValue o) { }

        /// <summary>
        /// Both the object and IValue overloads feed into Equals(Role), so a non-Role argument
        /// arrives there as null and compares unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
           return Equals(obj as Role);
        }
        public virtual bool Equals(IValue o)
        {
            return Equals(o as Role);
        }
        /// <summary>
        /// Compares flag by flag: an unset flag matches only an unset flag, and a set flag matches
        /// only the same value. For example, Administrator=false here against an unset flag there
        /// fails the second check, because false.Equals(null) is false.
        /// </summary>
        public bool Equals(Role o)
        {
            if (o == null) return false;
            if (_admn == null && o._admn != null) return false;
            if (_admn.HasValue && !_admn.Equals(o._admn)) return false;
            if (_salesmgr == null && o._salesmgr != null) return false;
            if (_salesmgr.HasValue && !_salesmgr.Equals(o._salesmgr)) return false;
            if (_salesrep == null && o._salesrep != null) return false;
            if (_salesrep.HasValue && !_salesrep.Equals(o._salesrep)) return false;
            if (_csmsgr == null && o._csmsgr != null) return false;
            if (_csmsgr.HasValue && !_csmsgr.Equals(o._csmsgr)) return false;
            if (_csrep == null && o._csrep != null) return false;
            if (_csrep.HasValue && !_csrep.Equals(o._csrep)) return false;
            if (_approver == null && o._approver != null) return false;
            if (_approver.HasValue && !_approver.Equals(o._approver)) return false;
            return true;
        }

        /// <summary>
        /// Starts at 19 and folds in each set flag as res*31+hash, where a bool hashes to 1 for
        /// true and 0 for false; unset flags are skipped. For example, only Administrator=true
        /// gives 19*31+1 = 590, and no flags set gives 19.
        /// </summary>
        public override int GetHashCode()
        {
            var res = 19;

            if (_admn.HasValue) res = res * 31 + _admn.GetHashCode();
            if (_salesmgr.HasValue) res = res * 31 + _salesmgr.GetHashCode();
            if (_salesrep.HasValue) res = res * 31 + _salesrep.GetHashCode();
            if (_csmsgr.HasValue) res = res * 31 + _csmsgr.GetHashCode();
            if (_csrep.HasValue) res = res * 31 + _csrep.GetHashCode();
            if (_approver.HasValue) res = res * 31 + _approver.GetHashCode();

            return res;
        }

        /// <summary>
        /// Prints the schema code ID, then each flag's value or "?" when unset, for example
        /// "id={A=True, SM=?, SR=False, CSM=?, CSR=?, KA=?}". A Role with no flag set prints
        /// "id=&lt;null&gt;". Schema must be non-null on both paths.
        /// </summary>
        public override string ToString()
        {
            if (!HasValue) return string.Format("{0}=<null>", Schema.Code.ID);
            else return string.Format("{0}={{A={1}, SM={2}, SR={3}, CSM={4}, CSR={5}, KA={6}}}",
                                      Schema.Code.ID,
                                      HasPropertyValue(Administrator_SCode) ? _admn.ToString() : "?",
                                      HasPropertyValue(SalesManager_SCode) ? _salesmgr.ToString() : "?",
                                      HasPropertyValue(SalesRepresentative_SCode) ? _salesrep.ToString() : "?",
                                      HasPropertyValue(CustomerServiceManager_SCode) ? _csmsgr.ToString() : "?",
                                      HasPropertyValue(CustomerServiceRepresentative_SCode) ? _csrep.ToString() : "?",
                                      HasPropertyValue(KnowledgeBaseApprover_SCode) ? _approver.ToString() : "?");
        }
    }
}
