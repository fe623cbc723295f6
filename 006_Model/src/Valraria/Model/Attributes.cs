/*
 * Holds a bag of named values keyed by string, using the comparer from ModelHelpers.SysString, and
 * exposes them through an indexer, setters, a typed getter and enumeration. It counts as having a
 * value only when at least one entry exists, and it never has a display value. CopyTo merges its
 * entries into another Attributes instance and then lets the base class copy its own state.
 */
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System;

namespace Valraria.Model
{
	public class Attributes : MxValue, IEnumerable<KeyValuePair<string, object>>
	{
		protected Dictionary<string, object> values = new Dictionary<string, object>( 8, ModelHelpers.SysString.Comparer );
		public AttributesSchema Schema { get; protected set; }
		public override bool HasValue { get { return values.Count > 0; } }
		public object this[ string key ]
		{
			get
			{
				// Reading a missing key throws from the dictionary; GetValue is the non-throwing
				// alternative.
				return values[key];
			}
			set
			{
				values[key] = value;
			}
		}
		public override string DisplayValue { get { return null; } }
		public Attributes( AttributesSchema schema )
		{
			Schema = schema;
		}

		public override void Compact(IValue o) { }

		public override void Clear()
		{
			values.Clear();
			base.Clear();
		}

		public bool SetValue( string key, object value )
		{
			values[key] = value;
			return true;
		}

		public bool SetValues( Dictionary<string, object> values )
		{
			// Replaces rather than merges, because existing entries are dropped first. Keys that
			// collide under this comparer make Add throw.
			this.values.Clear();
			foreach ( var kv in values )
			{
				this.values.Add( kv.Key, kv.Value );
			}
			return true;
		}

		public bool GetValue<T>( string key, System.Action<T> setter )
		{
			object v;
			if ( !values.TryGetValue( key, out v ) )
			{
				return false;
			}
			// A stored value that cannot be cast to T, a null stored for a non-nullable value type
			// T, or a setter that throws all yield false instead of propagating.
			try
			{
				setter( (T)v );
			}
			catch ( Exception )
			{
				return false;
			}
			return true;
		}

		public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
		{
			return values.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		public override string ToString()
		{
			if ( !HasValue )
			{
				return "Attributes:(empty)";
			}
			// Entries print as key=value; joined by spaces, with nulls shown as <null>. For
			// example, a=1 and b=null give "a=1; b=<null>;".
			var sb = new StringBuilder( 1024 );
			foreach ( var kv in values )
			{
				if ( sb.Length > 0 )
				{
					sb.Append( " " );
				}
				sb.AppendFormat( "{0}={1};", kv.Key, kv.Value == null ? "<null>" : kv.Value.ToString() );
			}
			return sb.ToString();
		}

		public override void CopyTo( IValue o )
		{
			var attribs = o as Attributes;
			// A target that is not an Attributes is rejected with MxInvalidCastException before
			// anything is copied.
			if ( attribs == null )
			{
				throw new MxInvalidCastException( o, GetType().Name, null );
			}
			if ( HasValue )
			{
				foreach ( var kv in values )
				{
					attribs.SetValue( kv.Key, kv.Value );
				}
			}
			base.CopyTo( o );
		}
	}
}
