using System;
using System.Collections.Generic;
using Valraria.Model;

/// <summary>
/// Holds a single link row for a schema.
/// </summary>
internal class LinkEntry
{
	private LinkSchema m_schema;

	private LinkAccess.LinkRecord m_row;

	/// <summary>
	/// Gets or sets the schema.
	/// </summary>
	/// <value>
	/// The schema.
	/// </value>
	public LinkSchema Schema
	{
		get { return m_schema; }
		protected set { m_schema = value; }
	}

	/// <summary>
	/// Gets or sets the current row.
	/// </summary>
	/// <value>
	/// The row.
	/// </value>
	public LinkAccess.LinkRecord Row
	{
		get { return m_row; }
		set { m_row = value; }
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="LinkEntry"/> class.
	/// </summary>
	/// <param name="schema">The schema.</param>
	public LinkEntry( LinkSchema schema )
	{
		this.Schema = schema;
	}

	/// <summary>
	/// Clears the values of the row holding the link info.
	/// </summary>
	public void Reset()
	{
		if ( this.Row == null )
			return;

		this.Row.ClearValues();
	}

	/// <summary>
	/// Clones this instance.
	/// </summary>
	/// <returns>A LinkEntry</returns>
	public LinkEntry Clone()
	{
		LinkEntry newNode = new LinkEntry( this.Schema );

		if ( this.Row != null )
			newNode.Row = this.Row.Duplicate();

		return newNode;
	}

	/// <summary>
	/// Determines whether the row holds both sides of the link and a type.
	/// </summary>
	public bool IsIncomplete( LinkAccess.LinkRecord row )
	{
		bool hasRight = false;
		bool hasLeft = false;

		// A right id counts only when it is neither DBNull nor empty; the cast expects the id to
		// be a string.
		if ( !DbValueConverter.IsDbNull( row.RightId ) && !string.IsNullOrEmpty( (string)row.RightId ) )
			hasRight = true;

		if ( !DbValueConverter.IsDbNull( row.LeftId ) && !string.IsNullOrEmpty( (string)row.LeftId ) )
			hasLeft = true;

		// Despite its name, this returns true only when both ids are present and the type is not
		// null.
		if ( DbValueConverter.IsDbNull( row.Type ) )
			return false;

		return hasRight & hasLeft;
	}

	/// <summary>
	/// Initializes this node with the specified data.
	/// </summary>
	/// <param name="left">Key to the left entity.</param>
	/// <param name="right">Key to the right entity.</param>
	/// <param name="type">The type.</param>
	public void SetLink( MxEntityKey left, MxEntityKey right, int type )
	{
		// Without both keys the current Row is left as it was, whether it is null or an older
		// link.
		if ( !left.HasValue || !right.HasValue )
			return;

		this.Row = LinkAccess.CreateLink( left, right, type );
	}

	/// <summary>
	/// Gets the value corresponding to the specified field from the row.
	/// </summary>
	/// <param name="field">The field.</param>
	/// <returns>
	/// The value or, if the row is null, <see cref="System.DBNull"/>.
	/// </returns>
	public object GetValue( int field )
	{
		if ( this.Row == null )
			return DBNull.Value;

		object value = this.Row[ field ];
		return value;
	}

	/// <summary>
	/// Compares the local row with the root row and collects the rows to add and to remove.
	/// </summary>
	/// <param name="collectA">The rows to add.</param>
	/// <param name="collectB">Not used.</param>
	/// <param name="local">The rows to remove.</param>
	/// <param name="root">The entry to compare with.</param>
	internal void CompareWith( ref List<LinkAccess.LinkRecord> collectA, ref List<LinkAccess.LinkRecord> collectB, ref List<LinkAccess.LinkRecord> local, LinkEntry root )
	{
		// If there is no local row, any root row has to be removed.
		if ( this.Row == null )
		{
			if ( root.Row != null )
				EnsureList( ref local ).Add( root.Row );
			return;
		}

		if ( root.Row == null )
		{
			if ( this.IsIncomplete( this.Row ) )
				EnsureList( ref collectA ).Add( this.Row );
			return;
		}

		// A local row missing an id or type removes the root row and is not added itself.
		if ( !this.IsIncomplete( this.Row ) )
		{
			EnsureList( ref local ).Add( root.Row );
			return;
		}

		// test if the same node
		if ( !this.Row.Equals( (object)root.Row ) )
		{
			// if not, need to delete root and add local
			EnsureList( ref local ).Add( root.Row );
			EnsureList( ref collectA ).Add( this.Row );
		}
	}

	/// <summary>
	/// Processes the nodes for local/remote identification.
	/// </summary>
	/// <param name="collectA">The A.</param>
	/// <param name="collectB">The B.</param>
	/// <param name="local">The local.</param>
	internal static void CompareMaps( ref List<LinkAccess.LinkRecord> collectA, ref List<LinkAccess.LinkRecord> collectB, ref List<LinkAccess.LinkRecord> local, Dictionary<int, LinkEntry> rootCollection, Dictionary<int, LinkEntry> localCollection )
	{
		// With no root collection, every complete local row is treated as new.
		if ( rootCollection != null )
		{
			foreach ( KeyValuePair<int, LinkEntry> current in localCollection )
			{
				LinkEntry root;
				if ( !rootCollection.TryGetValue( current.Key, out root ) )
				{
					if ( current.Value.IsIncomplete( current.Value.Row ) )
						EnsureList( ref collectA ).Add( current.Value.Row );
				}
				else
				{
					current.Value.CompareWith( ref collectA, ref collectB, ref local, root );
				}
			}

			// Root entries with no local entry under the same key are removed.
			foreach ( KeyValuePair<int, LinkEntry> current in rootCollection )
			{
				LinkEntry leftover;
				if ( !localCollection.TryGetValue( current.Key, out leftover ) )
				{
					if ( current.Value.Row != null )
						EnsureList( ref local ).Add( current.Value.Row );
				}
			}
		}
		else
		{
			foreach ( KeyValuePair<int, LinkEntry> current in localCollection )
			{
				if ( current.Value.IsIncomplete( current.Value.Row ) )
					EnsureList( ref collectA ).Add( current.Value.Row );
			}
		}
	}

	/// <summary>
	/// Returns the list, creating it when it is null.
	/// </summary>
	public static List<LinkAccess.LinkRecord> EnsureList( ref List<LinkAccess.LinkRecord> target )
	{
		if ( target == null )
			target = new List<LinkAccess.LinkRecord>();
		return target;
	}
}
