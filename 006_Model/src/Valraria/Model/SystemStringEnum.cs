/*
 * String list field that keeps its schema and renders its values as short text for display.
 */
using System.Linq;

namespace Valraria.Model
{
    public class SystemStringEnum : MxListEnumBase<string>
    {
        private SystemStringEnumSchema _schema;

        public SystemStringEnumSchema Schema
        {
            get { return _schema; }
            protected set { _schema = value; }
        }

        public SystemStringEnum(SystemStringEnumSchema sch)
        {
            Schema = sch;
        }

        public override string ToString()
        {
            // Empty gives "Empty Object" and one value gives that value. Two values give both, so
            // ["A","B"] gives "A , B". Three or more give only the first value followed by "value
            // total".
            for (; !HasValue;)
                return "Empty Object";
            for (; Count != 1;)
            {
                for (; Count != 2;)
                    return string.Format("{0} value total", this.First(), Count);
                return string.Format("{0} , {1}", this.First(), this.Skip(1).First());
            }
            return string.Format("{0}", this.First());
        }
    }
}
