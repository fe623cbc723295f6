/*
 * Holds a two-part version number with a beta flag as an MxValue, built by the constructors or by
 * Parse, which reads the first two dot-separated numbers. Equality is split. Equals compares
 * Major, Minor and Beta, while == and the ordering operators look only at Major and then Minor,
 * and rank null below every instance.
 */
using System;

namespace Valraria.Model
{
    public class VersionInfo : MxValue
    {
        /// <summary>
        /// Zero in both parts counts as no value, so 0.0 is empty while 0.1 is not.
        /// </summary>
        public override bool HasValue
        {
            get { return this.Major > 0 || this.Minor > 0; }
        }
        public short Major { get; set; }
        public short Minor { get; set; }
        public bool Beta { get; set; }
        public override string DisplayValue
        {
            get { return this.ToString(); }
        }
        /// <summary>
        /// Infers Beta from the major part: (0, 5) is beta, while (1, 0) is not.
        /// </summary>
        public VersionInfo(short major, short minor)
        {
            this.Major = major;
            this.Minor = minor;
            this.Beta = major == 0;
        }
        public VersionInfo (short major, short minor, bool beta)
        {
            this.Major = major;
            this.Minor = minor;
            this.Beta = beta;
        }
        public override void Clear()
        {
            this.Major = 0;
            this.Minor = 0;
            this.Beta = false;
            base.Clear();
        }
        public override void CopyTo(IValue dest)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Unlike GetHashCode, this includes Beta. It folds each part's hash code with a multiplier
        /// of 31 from a seed of 19 times 31, then adds 1 for beta.
        /// </summary>
        public override int GetETag()
        {
            return ((unchecked(19 * 31) + Major.GetHashCode()) * 31 + Minor.GetHashCode()) * 31 + (Beta ? 1 : 0);
        }
        public override void Compact(IValue o)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Takes the first part as Major and the second as Minor and ignores the rest, so "2.7.1"
        /// gives 2.7 and "3" gives 3.0. Beta is never set, so even "0.5" parses as non-beta, unlike
        /// the two-argument constructor. A null string, an empty or non-numeric part, or a number
        /// outside the short range throws inside the try, and Parse returns null.
        /// </summary>
        public static VersionInfo Parse(string vs)
        {
            VersionInfo vi;
            try
            {
                string[] parts = vs.Split ('.');
                short? major = null, minor = null;
                bool? beta = null;
                foreach (string part in parts)
                {
                    string sPart = part;
                    if (major.HasValue)
                    {
                        if (!minor.HasValue)
                            minor = Convert.ToInt16(sPart);
                    }
                    else
                    {
                        major = Convert.ToInt16(sPart);
                    }
                }
                vi = new VersionInfo(major.HasValue ? major.Value : (short)0, minor.HasValue ? minor.Value : (short)0, beta.HasValue ? beta.Value : false);
            }
            catch
            {
                vi = null;
            }
            return vi;
        }
        
        /// <summary>
        /// Includes Beta, so 1.2 beta and 1.2 non-beta are unequal here, although == treats them as
        /// equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            VersionInfo vi = obj as VersionInfo;
            if (vi == null)
                return false;
            if (this.Major != vi.Major)
                return false;
            if (this.Minor != vi.Minor)
                return false;
            if (this.Beta != vi.Beta)
                return false;
            return true;
        }

        /// <summary>
        /// Shifts Major into the high 16 bits, so 1.2 gives 65538. Leaving out Beta still gives
        /// objects that Equals treats as equal the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            return (this.Major << 16) + this.Minor;
        }

        /// <summary>
        /// Two nulls compare equal, and a null and an instance never do.
        /// </summary>
        public static bool operator ==(VersionInfo l, VersionInfo r)
        {
            if ((object)l == null)
                return (object)r == null;
            if ((object)r == null)
                return false;
            if (l.Major != r.Major)
                return false;
            if (l.Minor != r.Minor)
                return false;
            return true;
        }
        public static bool operator != (VersionInfo l, VersionInfo r)
        {
            return !(l == r);
        }
        public static bool operator > (VersionInfo l, VersionInfo r)
        {
            if ((object)l == null)
                return false;
            if ((object)r == null)
                return true;
            if (l.Major > r.Major)
                return true;
            if (l.Major == r.Major)
            {
                if (l.Minor > r.Minor)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Built on &gt;=, so null &lt; X is true for any instance, and null &lt; null is false.
        /// </summary>
        public static bool operator <(VersionInfo l, VersionInfo r)
        {
            return !(l >= r);
        }
        public static bool operator >=(VersionInfo l, VersionInfo r)
        {
            if ((object)l == null)
                return (object)r == null;    // null >= null
            if ((object)r == null)
                return true; // X >= null
            if (l.Major > r.Major)
                return true;
            if (l.Major == r.Major)
            {
                if (l.Minor >= r.Minor)
                    return true;
            }
            return false;
        }
        public static bool operator <=(VersionInfo l, VersionInfo r)
        {
            return !(l > r);
        }
        /// <summary>
        /// Beta versions get a leading space and a capital V, as in " V0.5", while others look like
        /// "v1.2".
        /// </summary>
        public override string ToString()
        {
            return this.Beta ? String.Format(" V{0}.{1}", Major, Minor) : String.Format ("v{0}.{1}", Major, Minor);
        }
    }
}
