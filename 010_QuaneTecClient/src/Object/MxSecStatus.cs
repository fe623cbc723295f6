/*
 * Holds three security permissions: read, update and delete. Each one can be true, false or not
 * yet known. Code can ask HasValue whether any permission is set, and HasPropertyValue which ones
 * are set. CloneTo merges permissions into another status without overwriting what that status
 * already has, and ToString prints "NoValue" for each permission that is unset.
 */
namespace QuaneTec.Client.Object
{
	using System;
	using System.Text;

	public class MxSecStatus : MxValue
	{
		public MxSecStatusSchema Schema { get; protected set; }

		/// <summary>
		/// The backing field is null until set, and reading CanRead while it is null throws
		/// InvalidOperationException, because that is how Nullable&lt;T&gt;.Value behaves. The same
		/// holds for CanUpdate and CanDelete.
		/// </summary>
		protected bool? _canRead;
		public bool CanRead 
		{ 
		    get
		    {
		        return _canRead.Value;
		    }
		    set
            {
                _canRead = value;
            }
		}

		protected bool? _canUpdate;
		public bool CanUpdate 
		{ 
		    get
		    {
		        return _canUpdate.Value;
		    }
		    set
            {
                _canUpdate = value;
            }
		}

		protected bool? _canDelete;
		public bool CanDelete 
		{
		    get
		    {
		        return _canDelete.Value;
		    }
		    set
		    {
		        _canDelete = value;
		    }
		}

		public override string DisplayValue { get; set; }

		public override bool HasValue
		{
			get 
			{
			    // The result is true when at least one permission is known, even if the other two
			    // are still null.
			    return _canRead.HasValue ||  _canUpdate.HasValue || _canDelete.HasValue;
			}
		}

        public MxSecStatus()
        {
            Schema = null;
            _canRead = null;
            _canUpdate = null;
            _canDelete = null;
        }

		public MxSecStatus(MxSecStatusSchema sch)
		{
			Schema = sch;
			_canRead = null;
			_canUpdate = null;
			_canDelete = null;
		}
		
		public override void  Clear ()
		{
            _canRead = null;
            _canUpdate = null;
            _canDelete = null;
		}

		/// <summary>
		/// Only permissions that the target lacks and this object has are copied, so values already
		/// set on the target win. A target that is not an MxSecStatus raises InvalidCastException.
		/// </summary>
		public override void CloneTo (MxObject  v)
		{
			MxSecStatus v2 = v as MxSecStatus;
			if (v2 == null)
			{
				throw new InvalidCastException();
			}

            if(!v2.HasPropertyValue("canread") && HasPropertyValue("canread"))
            {
                v2._canRead = _canRead;
            }

            if(!v2.HasPropertyValue("canupdate") && HasPropertyValue("canupdate"))
            {
                v2._canUpdate = _canUpdate;
            }

            if(!v2.HasPropertyValue("candelete") && HasPropertyValue("candelete"))
            {
                v2._canDelete = _canDelete;
            }

		}

        /// <summary>
        /// The name is lower-cased before matching, so "CanRead" and "canread" are treated the
        /// same. Any unrecognised name returns false.
        /// </summary>
        public bool HasPropertyValue(string property)
        {
            switch (property.ToLower()) 
            {
            case "canread":
                return _canRead.HasValue; 
            case "canupdate":
                return _canUpdate.HasValue;
            case "candelete":
                return _canDelete.HasValue;
            }

            return false;
        }

		/// <summary>
		/// Each permission prints on its own. For example, with only CanRead set to true the result
		/// is "CanRead=True, CanUpdate=NoValue, CanDelete=NoValue".
		/// </summary>
		public override string ToString ()
		{
			if (HasValue)
			{
				StringBuilder r = new StringBuilder();

				if (HasPropertyValue("canread"))
				{
				    r.AppendFormat("CanRead={0}" + ", ", CanRead);
				}
				else
				{
				    r.Append("CanRead=NoValue" + ", ");
				}

				if (HasPropertyValue("canupdate"))
				{
				    r.AppendFormat("CanUpdate={0}" + ", ", CanUpdate);
				}
				else
				{
				    r.Append("CanUpdate=NoValue" + ", ");
				}

				if (HasPropertyValue("candelete"))
				{
				    r.AppendFormat("CanDelete={0}", CanDelete);
				}
				else
				{
				    r.Append("CanDelete=NoValue");
				}

				return r.ToString();
			}

			return "CanRead=NoValue" + ", " +
				   "CanUpdate=NoValue" + ", " +
				   "CanDelete=NoValue";
		}
	}
}
