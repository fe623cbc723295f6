using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Valraria.Model
{
	/// <summary>
	/// Base schema for fields that can point at several kinds of records, holding the registered
	/// targets.
	/// </summary>
	public abstract class MutableSchema : MxFieldSchema
	{
		public static VersionInfo CurrentVersion = new VersionInfo(0, 2);

		protected string valrariaType;

		public override string ValrariaType
		{
			get
			{
				return valrariaType;
			}
		}

		public string[] AllowedTargets { get; set; }

		public IEnumerable<MutableTarget> Targets
		{
			get
			{
				return targets;
			}
		}

		protected List<MutableTarget> targets = new List<MutableTarget>();

		/// <summary>
		/// Initialize the new instance using specified access-context and its schema code.
		/// </summary>
		/// <param name="mtype">The valraria type applied</param>
		/// <param name="ctx">The <see cref="IAccessContext"/>interface.</param>
		/// <param name="code">The schema code</param>
		public MutableSchema(string mtype, IAccessContext ctx, FieldCode code) : base(ctx, code)
		{
			this.valrariaType = mtype;
		}

		

		/// <summary>
		/// Maps a client type number to its key class; Note and any unlisted number fall back to
		/// the plain entity key, so the result is never null.
		/// </summary>
		public IValue CreateKey(int entityType)
		{
			IValue key = null;
			switch (entityType)
			{
				case (int)Valraria.Model.ClientType.AbEntry:
					{
						key = new AbEntryKey(this);
					}
					break;
				case (int)Valraria.Model.ClientType.Opportunity:
					{
						key = new OpportunityKey(this);
					}
					break;
				case (int)Valraria.Model.ClientType.Lead:
					{
						key = new LeadKey(this);
					}
					break;
				case (int)Valraria.Model.ClientType.Case:
					{
						key = new CaseKey(this);
					}
					break;
				case (int)Valraria.Model.ClientType.Appointment:
					{
						key = new AppointmentKey(this);
					}
					break;
				case (int)Valraria.Model.ClientType.UniversalId:
					{
						key = new UidKey(this);
					}
					break;
				case (int)Valraria.Model.ClientType.Note:
				// Placing default beside Note here is legal C#; cases after it are still matched
				// by value.
				default:
					key = new MxEntityKey(this);
					break;
				case (int)Valraria.Model.ClientType.Custom:
					{
						key = new CustomKey(this);
					}
					break;
			}

			return key;
		}

		/// <summary>
		/// Intercepts the convert invocation.
		/// </summary>
		/// <returns>The object instance of the intended reference class</returns>
		public override T CreateObject<T>()
		{
			return new Mutable(this) as T;
		}

		/// <summary>
		/// Validates the specified value.
		/// </summary>
		/// <param name="v">The value to validate.</param>
		/// <param name="msg">The specified reference that will contains the error message.</param>
		/// <returns>Returns a value whether the specified value is valid.>/returns>
		public override bool Validate(IValue v, ref string msg)
		{
			// validate type
			if (!typeof(Mutable).IsAssignableFrom(v.GetType()))
			{
				return false;
			}
			return true;
		}

	
		/// <summary>
		/// Only unnamed targets are accepted here, so a fallback never collides with named
		/// registration in the object schema.
		/// </summary>
		public bool RegisterFallback(MutableTarget target)
		{
			if(target.Name == null)
			{
				this.targets.Add(target);
				return true;
			}
			return false;
		}

		public bool TryGetTarget(string name, out MutableTarget target)
		{
			// Matches either name or alias, ignoring case; the first registered target wins.
			return this.TryGetTarget(c => ModelHelpers.CaselessSysEqual(c.Name, name) || ModelHelpers.CaselessSysEqual(c.Alias, name), out target);
		}

		public bool TryGetTarget(Func<MutableTarget, bool> predicate, out MutableTarget target)
		{
			target = null;

			// Any exception thrown by the predicate is swallowed and reported as not found.
			try
			{
				target = targets.Where(predicate).FirstOrDefault();
				return target != null;
			}
			catch
			{
				// ignored
			}

			return false;
		}

		/// <summary>
		/// Override this method to initialize the attribute from the specified instance.
		/// </summary>
		/// <param name="attrb">The amxFieldSchema specified attribute instance. </param>
		/// <remarks>Called by the base-class of <see cref="Attributes"/>.</remarks>
		public override void GetAttributes(Attributes attrb)
		{
			attrb.SetValue("AllowedTargets", this.AllowedTargets);
		}

	}
}
