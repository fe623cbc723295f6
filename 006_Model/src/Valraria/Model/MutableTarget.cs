/*
 * Base for resolvers that a MutableSchema holds and finds by Name or Alias, without regard to
 * case; each resolver says which Mutable values it handles and searches for their value.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Valraria.Model
{
	public abstract class MutableTarget
	{
		public string Name
		{
			get
			{
				return name;
			}
			protected set
			{
				name = value;
			}
		}

		public string Alias
		{
			get
			{
				return this.alias;
			}
			protected set
			{
				alias = value;
			}
		}

		private string name;
		private string alias;

		public MutableTarget(string name)
		{
			this.Name = name;
			this.Alias = string.Empty;
		}

		
		public MutableTarget(string name, string alias)
		{
			this.Name = name;
			this.Alias = alias;
		}


		public abstract IMutableHandler CreateHandler();

		public abstract bool CanHandle(Mutable o);

		public abstract IValue Search(Mutable o, IScope scope);

		/// <summary>
		/// Targets that do not override this return null for enum fields.
		/// </summary>
		public virtual IEnumerable<IValue> Search(MutableEnumField o, IScope scope)
		{
			return null;
		}
	}
}
