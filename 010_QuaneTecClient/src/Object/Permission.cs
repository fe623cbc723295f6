/*
 * Holds one create/read/update/delete permission set as four nullable flags, where null means
 * unspecified. HasValue is true once any flag is set, CloneTo copies the flags and display text
 * into another Permission, and ToString renders a four-character code.
 */
namespace QuaneTec.Client.Object
{
	using System;

	/// <summary>
	/// Represents an Users permissions.
	/// </summary>
	public class Permission : MxValue
	{
		public PermissionSchema Schema
		{
			get;
			protected set;
		}

		#region Properties

		/// <summary>
		/// Each flag has three states (true, false or null); the constructor and Clear reset all
		/// four to null.
		/// </summary>
		protected Boolean? c = null, r = null, u = null, d = null;

		public Boolean? Create
		{
			get { return c; }
			set { c = value; }
		}

		public Boolean? Read
		{
			get { return r; }
			set { r = value; }
		}

		public Boolean? Update
		{
			get { return u; }
			set { u = value; }
		}

		public Boolean? Delete
		{
			get { return d; }
			set { d = value; }
		}

		public override string DisplayValue { get; set; } = null;

		public override bool HasValue { get { return c.HasValue || r.HasValue || u.HasValue || d.HasValue; } }

		#endregion // Properties

		/// <summary>
		/// Permission types
		/// </summary>
		public Permission(PermissionSchema sch)
		{
			Schema = sch;
			c = r = u = d = null;
			DisplayValue = null;
		}

		public override void Clear()
		{
			c = r = u = d = null;
			DisplayValue = null;
		}

		public override void CloneTo(MxObject v)
		{
			// The target must itself be a Permission; any other object raises
			// InvalidCastException.
			if (!(v is Permission o)) throw new InvalidCastException();

			o.c = c;
			o.r = r;
			o.u = u;
			o.d = d;
			o.DisplayValue = DisplayValue;
		}

		public override string ToString()
		{
			string str;
			if (HasValue)
			{
				// Upper case marks a granted flag, lower case a denied one and an underscore an
				// unset one; for example Create true, Read false and the rest null gives "Cr__".
				str = (c.HasValue ? (c.Value ? "C" : "c") : "_")
					+ (r.HasValue ? (r.Value ? "R" : "r") : "_")
					+ (u.HasValue ? (u.Value ? "U" : "u") : "_")
					+ (d.HasValue ? (d.Value ? "D" : "d") : "_");
			}
			else
			{
				str = "NoValue";
			}
			return str;
		}
	}
}
