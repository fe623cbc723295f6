/*
 * Base for named handlers that match a requested name against their own name or optional aliases;
 * subclasses decide which IMutable values they accept.
 */
using System.Linq;

namespace Valraria.Model
{
	public abstract class MutableHandler2 : IMutableHandler2 {

		public string Name {
			get {
				return name;
			}
			protected set {
				name = value;
			}
		}
		protected string[] Alias;

		public MutableHandler2(string name) {
			this.Name = name;
			this.Alias = null;
		}

		public MutableHandler2(string name, string[] alias)
		{
			this.Name = name;
			this.Alias = alias;
		}

		public bool Equal (string name) {
			// A null alias array means only Name is compared.
			return ModelHelpers.SysString.Equal(this.Name, name) || (Alias != null && Alias.Any(c => ModelHelpers.SysString.Equal(c, name)));
		}

		public abstract bool CanHandle (IMutable o);
		string name;
	}
}
