using System;
using Valraria.Model.Security;

namespace Valraria.Model
{
	/// <summary>
	/// Class SecStatus2LvlField.
	/// </summary>
	public class SecStatus2LvlField : SecStatusField
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SecStatus2LvlField"/> class.
		/// </summary>
		/// <param name="schema">The schema.</param>
		public SecStatus2LvlField(SecStatus2LvlSchema schema) : base(schema) { }

		/// <summary>
		/// Updates the specified sh.
		/// </summary>
		/// <param name="sh">The sh.</param>
		/// <param name="sd">The sd.</param>
		/// <param name="scope">The scope.</param>
		public void Update(ISecHandler2Lvl sh, ISecDescriptor2Lvl sd, IScope scope)
		{
			// Clearing first makes every flag not set below read as false.
			Clear();

			// With no scope only update is evaluated; the other flags read as false.
			if (scope == null)
			{
				CanUpdate = sh.CanUpdate(sd);
				return;
			}

			foreach (string s in scope.GetScope())
			{
				// Scope entries are matched case-insensitively.
				string code = ModelHelpers.SysString.ToLower(s);
				switch (code)
				{
					case "create":
						CanCreate = sh.CanCreate(sd);
						break;
					case "read":
						CanRead = sh.CanRead(sd);
						break;
					case "update":
						CanUpdate = sh.CanUpdate(sd);
						break;
					case "delete":
						CanDelete = sh.CanDelete(sd);
						break;
					default:
						// One string-table entry asks for all four flags; any other unknown entry
						// falls back to update only.
						if (code == StringTableLoader.GetString(31508))
						{
							CanCreate = sh.CanCreate(sd);
							CanRead = sh.CanRead(sd);
							CanUpdate = sh.CanUpdate(sd);
							CanDelete = sh.CanDelete(sd);
						}
						else CanUpdate = sh.CanUpdate(sd);
						break;
				}
			}
		}
		/// <summary>
		/// Updates the specified sh.
		/// </summary>
		/// <param name="sh">The sh.</param>
		/// <param name="sd">The sd.</param>
		/// <param name="scope">The scope.</param>
		public void Update(ISecHandler2LvlEx sh, ISecDescriptor2LvlEx sd, IScope scope)
		{
			// Same rules as the overload above, for the extended handler and descriptor.
			Clear();

			if (scope == null)
			{
				CanUpdate = sh.CanUpdate(sd);
				return;
			}

			foreach (string s in scope.GetScope())
			{
				string code = ModelHelpers.SysString.ToLower(s);
				switch (code)
				{
					case "create":
						CanCreate = sh.CanCreate(sd);
						break;
					case "read":
						CanRead = sh.CanRead(sd);
						break;
					case "update":
						CanUpdate = sh.CanUpdate(sd);
						break;
					case "delete":
						CanDelete = sh.CanDelete(sd);
						break;
					default:
						// One string-table entry asks for all four flags; any other unknown entry
						// falls back to update only.
						if (code == StringTableLoader.GetString(31508))
						{
							CanCreate = sh.CanCreate(sd);
							CanRead = sh.CanRead(sd);
							CanUpdate = sh.CanUpdate(sd);
							CanDelete = sh.CanDelete(sd);
						}
						else CanUpdate = sh.CanUpdate(sd);
						break;
				}
			}
		}

		/// <summary>
		/// Updates the specified parent.
		/// </summary>
		/// <param name="parent">The parent.</param>
		/// <param name="sh">The sh.</param>
		/// <param name="sd">The sd.</param>
		public void Update(ISecStatus parent, SecHandler2LvlBase sh, ISecDescriptor2Lvl sd)
		{
			// A flag can only be granted if the parent grants it; the handler is asked only then.
			Clear();

			// For example, a parent without create gives false here whatever the handler says.
			if (parent.CanCreate) CanCreate = sh.CanCreate(sd); else CanCreate = false;
			if (parent.CanRead) CanRead = sh.CanRead(sd); else CanRead = false;
			if (parent.CanUpdate) CanUpdate = sh.CanUpdate(sd); else CanUpdate = false;
			if (parent.CanDelete) CanDelete = sh.CanDelete(sd); else CanDelete = false;
		}

		/// <summary>
		/// Updates the specified can update.
		/// </summary>
		/// <param name="canUpate">if set to <c>true</c> [can update].</param>
		/// <param name="sh">The sh.</param>
		/// <param name="sd">The sd.</param>
		public void Update(bool canUpate, SecHandler2LvlBase sh, ISecDescriptor2Lvl sd)
		{
			// Read is always granted; create and delete follow the resulting update flag.
			Clear();

			// The handler is asked only when the caller allows update.
			if (canUpate) CanUpdate = sh.CanUpdate(sd); else CanUpdate = false;
			CanRead = true;
			CanCreate = CanUpdate;
			CanDelete = CanUpdate;
		}
	}

	/// <summary>
	/// Flags for application-level records, filled from an application handler for a scope.
	/// </summary>
	public class SecStatus2LvlApplField : SecStatusField
	{
		public SecStatus2LvlApplField(SecStatus2LvlApplSchema schema) : base(schema) { }

		/// <summary>
		/// Updates the specified sh.
		/// </summary>
		/// <param name="sh">The sh.</param>
		/// <param name="sd">The sd.</param>
		/// <param name="scope">The scope.</param>
		public void Update(SecHandler2LvlApplBase sh, ISecDescriptor2LvlAppl sd, IScope scope)
		{
			Clear();

			// With no scope only update is evaluated; the other flags read as false.
			if (scope == null)
			{
				CanUpdate = sh.CanUpdate(sd);
				return;
			}

			foreach (string s in scope.GetScope())
			{
				string code = ModelHelpers.SysString.ToLower(s);
				switch (code)
				{
					case "create":
						CanCreate = sh.CanCreate(sd);
						break;
					case "read":
						CanRead = sh.CanRead(sd);
						break;
					case "update":
						CanUpdate = sh.CanUpdate(sd);
						break;
					case "delete":
						CanDelete = sh.CanDelete(sd);
						break;
					default:
						// One string-table entry asks for all four flags; any other unknown entry
						// falls back to update only.
						if (code == StringTableLoader.GetString(31508))
						{
							CanCreate = sh.CanCreate(sd);
							CanRead = sh.CanRead(sd);
							CanUpdate = sh.CanUpdate(sd);
							CanDelete = sh.CanDelete(sd);
						}
						else CanUpdate = sh.CanUpdate(sd);
						break;
				}
			}
		}
	}

	/// <summary>
	/// Flags filled either directly or from an extended handler for a scope.
	/// </summary>
	public class SecStatus2LvlExField : SecStatusField
	{
		public SecStatus2LvlExField(SecStatus2LvlExSchema schema) : base(schema) { }

		/// <summary>
		/// Updates the specified can create.
		/// </summary>
		/// <param name="canCreate">if set to <c>true</c> [can create].</param>
		/// <param name="canRead">if set to <c>true</c> [can read].</param>
		/// <param name="canUpdate">if set to <c>true</c> [can update].</param>
		/// <param name="canDelete">if set to <c>true</c> [can delete].</param>
		public void Update(bool canCreate, bool canRead, bool canUpdate, bool canDelete)
		{
			Clear();
			CanCreate = canCreate;
			CanRead = canRead;
			CanUpdate = canUpdate;
			CanDelete = canDelete;
		}

		public void Update(ISecHandler2LvlEx sh, ISecDescriptor2LvlEx sd, IScope scope)
		{
			Clear();

			// With no scope only update is evaluated; the other flags read as false.
			if (scope == null)
			{
				CanUpdate = sh.CanUpdate(sd);
				return;
			}

			foreach (string s in scope.GetScope())
			{
				string code = ModelHelpers.SysString.ToLower(s);
				switch (code)
				{
					case "create":
						CanCreate = sh.CanCreate(sd);
						break;
					case "read":
						CanRead = sh.CanRead(sd);
						break;
					case "update":
						CanUpdate = sh.CanUpdate(sd);
						break;
					case "delete":
						CanDelete = sh.CanDelete(sd);
						break;
					default:
						// One string-table entry asks for all four flags; any other unknown entry
						// falls back to update only.
						if (code == StringTableLoader.GetString(31508))
						{
							CanCreate = sh.CanCreate(sd);
							CanRead = sh.CanRead(sd);
							CanUpdate = sh.CanUpdate(sd);
							CanDelete = sh.CanDelete(sd);
						}
						else CanUpdate = sh.CanUpdate(sd);
						break;
				}
			}
		}
	}
}
