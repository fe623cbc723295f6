/*
 * Turns the conditions of a search string into filter calls on an ICustomIndependent access
 * object. SetupFieldInfo registers each searchable field under a key in FieldMap, with the
 * operators it allows and whether date or user search constants apply. SetFilters stores the
 * access object and then runs the inherited SetFiltersGeneric. The overridden Do*Filter methods
 * then write every condition into that object: basic fields go through typed properties,
 * SetLikeValue or SetRange, and UDF fields go through an MxKey whose two values give an offset and
 * a packed type code. Grouped conditions are bracketed by SubFilterStart and SubFilterEnd calls on
 * the same object.
 */
using System;


using BridaTix;


namespace Valraria.Data
{
	/// <summary>
	/// Every filter override dereferences maAccessObj, so a filter can only be built after
	/// SetFilters has supplied it. The field names it compares against come from the static
	/// fieldNames table, which all instances share.
	/// </summary>
	public class CustomIndependentSearchString : MxSearchString
	{
		/// <summary>
		/// The object that receives all filter calls. It stays null until SetFilters sets it, and
		/// every Do* override uses it without a null check.
		/// </summary>
		protected ICustomIndependent maAccessObj;
		// The integer-keyed table of the field names this class searches on.
		private static readonly HiddenStringTable fieldNames = new HiddenStringTable();
		// Prefixes of the messages for a rejected negation and for a field that takes no range.
		private readonly string NOT_NEGOTIABLE = "NOT_NEGOTIABLE";
		private readonly string VALID_RANGE_FIELDS_ARE = "VALID_RANGE_FIELDS_ARE";

		/// <summary>
		/// Host and login are stored first, then the search string goes to the inherited
		/// InitString. If any step throws, the instance is disposed and `throw;` rethrows the
		/// original exception with its stack intact.
		/// </summary>
		public CustomIndependentSearchString( IMaHost pMaHost, string sLoginString, String s )
		{
            try
            {
                this.maHost = pMaHost;
                this.loginString = sLoginString;

                InitString( s );
            }
            catch (System.Exception)
            {
                Dispose(true);
                throw;
            }
		}

		/// <summary>
		/// Starts from an empty search string and leaves maHost and loginString unset. It uses the
		/// same dispose-then-rethrow handling as the other constructor.
		/// </summary>
		public CustomIndependentSearchString()
		{
            try
            {
                InitString( "" );
            }
            catch (System.Exception)
            {
                Dispose(true);
                throw;
            }
        }


		/// <summary>
		/// The parameter is passed by ref but only read, so the field ends up referring to the same
		/// object as the caller's variable. The assignment must come before SetFiltersGeneric,
		/// because the overrides it leads to write into maAccessObj.
		/// </summary>
		public void SetFilters( ref ICustomIndependent pMaAccessObj )
		{
			this.maAccessObj = pMaAccessObj;
			SetFiltersGeneric();
		}


		// some methods implementing the abstract methods follow

		protected override void DoKeyFilter( string sKeyValue )
		{
			// A key search filters on the two key columns.
			CustomIndependent.FillRecordFromKeyString( ref this.maAccessObj, sKeyValue );
			return;
		}
		
		// the long list
		protected override void SetupFieldInfo()
		{
			// Each block builds one MxFieldInfo with a display name, taken from fieldNames or
			// given as a literal, enables all six operators, sets the two search-constant flags
			// and adds the entry under the key in the second argument. Display names taken from
			// fieldNames are the same strings DoEqualFilter and DoRangeFilter compare against,
			// which is how those methods recognise a field.
			MxFieldInfo KNL;

			KNL = new MxFieldInfo( fieldNames[0x01CB] );
			KNL.CanEQ = true;
			KNL.CanNEQ = true;
			KNL.CanLIKE = true;
			KNL.CanNLIKE = true;
			KNL.CanRANGE = true;
			KNL.CanNRANGE = true;
			KNL.SupportDateSearchConstant = false;
			KNL.SupportUserSearchConstant = false;
			FieldMap.Add( "custom_independent_key", KNL );

			
			KNL = new MxFieldInfo( fieldNames[0x0019] );
			KNL.CanEQ = true;
			KNL.CanNEQ = true;
			KNL.CanLIKE = true;
			KNL.CanNLIKE = true;
			KNL.CanRANGE = true;
			KNL.CanNRANGE = true;
			KNL.SupportDateSearchConstant = false;
			KNL.SupportUserSearchConstant = false;
			FieldMap.Add( "custom_independent_action_number", KNL );

			
			KNL = new MxFieldInfo( fieldNames[0x00D9] );
			KNL.CanEQ = true;
			KNL.CanNEQ = true;
			KNL.CanLIKE = true;
			KNL.CanNLIKE = true;
			KNL.CanRANGE = true;
			KNL.CanNRANGE = true;
			KNL.SupportDateSearchConstant = false;
			// This is one of only two entries with user search constants enabled, the other being
			// LastEditor. Its display name, fieldNames[0x00D9], is also checked in DoEqualFilter,
			// where equality searches are parsed as MxKey values.
			KNL.SupportUserSearchConstant = true;
			FieldMap.Add( "Owner", KNL );

			
			KNL = new MxFieldInfo( fieldNames[0x00E3] );
			KNL.CanEQ = true;
			KNL.CanNEQ = true;
			KNL.CanLIKE = true;
			KNL.CanNLIKE = true;
			KNL.CanRANGE = true;
			KNL.CanNRANGE = true;
			// Date constants are enabled here. DoRangeFilter matches this display name,
			// fieldNames[0x00E3], and converts the upper bound with MxDateTime.ToSearchString.
			KNL.SupportDateSearchConstant = true;
			KNL.SupportUserSearchConstant = false;
			FieldMap.Add( "custom_independent_last_edit_date", KNL );

			
			KNL = new MxFieldInfo( fieldNames[0x0047] );
			KNL.CanEQ = true;
			KNL.CanNEQ = true;
			KNL.CanLIKE = true;
			KNL.CanNLIKE = true;
			KNL.CanRANGE = true;
			KNL.CanNRANGE = true;
			KNL.SupportDateSearchConstant = false;
			KNL.SupportUserSearchConstant = false;
			FieldMap.Add( "custom_independent_flag", KNL );

			
			KNL = new MxFieldInfo( fieldNames[0x0001] );
			KNL.CanEQ = true;
			KNL.CanNEQ = true;
			KNL.CanLIKE = true;
			KNL.CanNLIKE = true;
			KNL.CanRANGE = true;
			KNL.CanNRANGE = true;
			KNL.SupportDateSearchConstant = false;
			KNL.SupportUserSearchConstant = false;
			FieldMap.Add( "custom_independent_contact_number", KNL );

			
			KNL = new MxFieldInfo( fieldNames[0x01D7] );
			KNL.CanEQ = true;
			KNL.CanNEQ = true;
			KNL.CanLIKE = true;
			KNL.CanNLIKE = true;
			KNL.CanRANGE = true;
			KNL.CanNRANGE = true;
			KNL.SupportDateSearchConstant = false;
			KNL.SupportUserSearchConstant = false;
			FieldMap.Add( "custom_independent_custom_number", KNL );

			
			KNL = new MxFieldInfo( "custom_independent_number_1" );
			KNL.CanEQ = true;
			KNL.CanNEQ = true;
			KNL.CanLIKE = true;
			KNL.CanNLIKE = true;
			KNL.CanRANGE = true;
			KNL.CanNRANGE = true;
			KNL.SupportDateSearchConstant = false;
			KNL.SupportUserSearchConstant = false;
			FieldMap.Add( "custom_independent_number_1", KNL );

			
			KNL = new MxFieldInfo( "custom_independent_number_2" );
			KNL.CanEQ = true;
			KNL.CanNEQ = true;
			KNL.CanLIKE = true;
			KNL.CanNLIKE = true;
			KNL.CanRANGE = true;
			KNL.CanNRANGE = true;
			KNL.SupportDateSearchConstant = false;
			KNL.SupportUserSearchConstant = false;
			FieldMap.Add( "custom_independent_number_2", KNL );

			
			KNL = new MxFieldInfo( "custom_independent_number_3" );
			KNL.CanEQ = true;
			KNL.CanNEQ = true;
			KNL.CanLIKE = true;
			KNL.CanNLIKE = true;
			KNL.CanRANGE = true;
			KNL.CanNRANGE = true;
			KNL.SupportDateSearchConstant = false;
			KNL.SupportUserSearchConstant = false;
			FieldMap.Add( "custom_independent_number_3", KNL );

			
			KNL = new MxFieldInfo( "custom_independent_number_4" );
			KNL.CanEQ = true;
			KNL.CanNEQ = true;
			KNL.CanLIKE = true;
			KNL.CanNLIKE = true;
			KNL.CanRANGE = true;
			KNL.CanNRANGE = true;
			KNL.SupportDateSearchConstant = false;
			KNL.SupportUserSearchConstant = false;
			FieldMap.Add( "custom_independent_number_4", KNL );

			
			KNL = new MxFieldInfo( "custom_independent_number_5" );
			KNL.CanEQ = true;
			KNL.CanNEQ = true;
			KNL.CanLIKE = true;
			KNL.CanNLIKE = true;
			KNL.CanRANGE = true;
			KNL.CanNRANGE = true;
			KNL.SupportDateSearchConstant = false;
			KNL.SupportUserSearchConstant = false;
			FieldMap.Add( "custom_independent_number_5", KNL );

			
			KNL = new MxFieldInfo( "custom_independent_number_6" );
			KNL.CanEQ = true;
			KNL.CanNEQ = true;
			KNL.CanLIKE = true;
			KNL.CanNLIKE = true;
			KNL.CanRANGE = true;
			KNL.CanNRANGE = true;
			KNL.SupportDateSearchConstant = false;
			KNL.SupportUserSearchConstant = false;
			FieldMap.Add( "custom_independent_number_6", KNL );

			
			KNL = new MxFieldInfo( "custom_independent_number_7" );
			KNL.CanEQ = true;
			KNL.CanNEQ = true;
			KNL.CanLIKE = true;
			KNL.CanNLIKE = true;
			KNL.CanRANGE = true;
			KNL.CanNRANGE = true;
			KNL.SupportDateSearchConstant = false;
			KNL.SupportUserSearchConstant = false;
			FieldMap.Add( "custom_independent_number_7", KNL );

			
			KNL = new MxFieldInfo( "custom_independent_number_8" );
			KNL.CanEQ = true;
			KNL.CanNEQ = true;
			KNL.CanLIKE = true;
			KNL.CanNLIKE = true;
			KNL.CanRANGE = true;
			KNL.CanNRANGE = true;
			KNL.SupportDateSearchConstant = false;
			KNL.SupportUserSearchConstant = false;
			FieldMap.Add( "custom_independent_number_8", KNL );

			
			KNL = new MxFieldInfo( "custom_independent_currency_1" );
			KNL.CanEQ = true;
			KNL.CanNEQ = true;
			KNL.CanLIKE = true;
			KNL.CanNLIKE = true;
			KNL.CanRANGE = true;
			KNL.CanNRANGE = true;
			KNL.SupportDateSearchConstant = false;
			KNL.SupportUserSearchConstant = false;
			FieldMap.Add( "custom_independent_currency_1", KNL );

			
			KNL = new MxFieldInfo( "custom_independent_currency_2" );
			KNL.CanEQ = true;
			KNL.CanNEQ = true;
			KNL.CanLIKE = true;
			KNL.CanNLIKE = true;
			KNL.CanRANGE = true;
			KNL.CanNRANGE = true;
			KNL.SupportDateSearchConstant = false;
			KNL.SupportUserSearchConstant = false;
			FieldMap.Add( "custom_independent_currency_2", KNL );

			
			KNL = new MxFieldInfo( "custom_independent_currency_3" );
			KNL.CanEQ = true;
			KNL.CanNEQ = true;
			KNL.CanLIKE = true;
			KNL.CanNLIKE = true;
			KNL.CanRANGE = true;
			KNL.CanNRANGE = true;
			KNL.SupportDateSearchConstant = false;
			KNL.SupportUserSearchConstant = false;
			FieldMap.Add( "custom_independent_currency_3", KNL );

			
			KNL = new MxFieldInfo( "custom_independent_currency_4" );
			KNL.CanEQ = true;
			KNL.CanNEQ = true;
			KNL.CanLIKE = true;
			KNL.CanNLIKE = true;
			KNL.CanRANGE = true;
			KNL.CanNRANGE = true;
			KNL.SupportDateSearchConstant = false;
			KNL.SupportUserSearchConstant = false;
			FieldMap.Add( "custom_independent_currency_4", KNL );

			
			KNL = new MxFieldInfo( "custom_independent_provider_id" );
			KNL.CanEQ = true;
			KNL.CanNEQ = true;
			KNL.CanLIKE = true;
			KNL.CanNLIKE = true;
			KNL.CanRANGE = true;
			KNL.CanNRANGE = true;
			KNL.SupportDateSearchConstant = false;
			KNL.SupportUserSearchConstant = false;
			FieldMap.Add( "custom_independent_provider_id", KNL );

			
			KNL = new MxFieldInfo( "custom_independent_source_id" );
			KNL.CanEQ = true;
			KNL.CanNEQ = true;
			KNL.CanLIKE = true;
			KNL.CanNLIKE = true;
			KNL.CanRANGE = true;
			KNL.CanNRANGE = true;
			KNL.SupportDateSearchConstant = false;
			KNL.SupportUserSearchConstant = false;
			FieldMap.Add( "custom_independent_source_id", KNL );

			
			KNL = new MxFieldInfo( "custom_independent_user_id" );
			KNL.CanEQ = true;
			KNL.CanNEQ = true;
			KNL.CanLIKE = true;
			KNL.CanNLIKE = true;
			KNL.CanRANGE = true;
			KNL.CanNRANGE = true;
			// Besides the two date entries, date search constants are also enabled for user_id,
			// ticker, reserved_1 and reserved_2.
			KNL.SupportDateSearchConstant = true;
			KNL.SupportUserSearchConstant = false;
			FieldMap.Add( "custom_independent_user_id", KNL );

			
			KNL = new MxFieldInfo( "custom_independent_ticker" );
			KNL.CanEQ = true;
			KNL.CanNEQ = true;
			KNL.CanLIKE = true;
			KNL.CanNLIKE = true;
			KNL.CanRANGE = true;
			KNL.CanNRANGE = true;
			KNL.SupportDateSearchConstant = true;
			KNL.SupportUserSearchConstant = false;
			FieldMap.Add( "custom_independent_ticker", KNL );

			
			KNL = new MxFieldInfo( "custom_independent_reserved_1" );
			KNL.CanEQ = true;
			KNL.CanNEQ = true;
			KNL.CanLIKE = true;
			KNL.CanNLIKE = true;
			KNL.CanRANGE = true;
			KNL.CanNRANGE = true;
			KNL.SupportDateSearchConstant = true;
			KNL.SupportUserSearchConstant = false;
			FieldMap.Add( "custom_independent_reserved_1", KNL );

			
			KNL = new MxFieldInfo( "custom_independent_reserved_2" );
			KNL.CanEQ = true;
			KNL.CanNEQ = true;
			KNL.CanLIKE = true;
			KNL.CanNLIKE = true;
			KNL.CanRANGE = true;
			KNL.CanNRANGE = true;
			KNL.SupportDateSearchConstant = true;
			KNL.SupportUserSearchConstant = false;
			FieldMap.Add( "custom_independent_reserved_2", KNL );

			
			KNL = new MxFieldInfo( "custom_independent_reserved_3" );
			KNL.CanEQ = true;
			KNL.CanNEQ = true;
			KNL.CanLIKE = true;
			KNL.CanNLIKE = true;
			KNL.CanRANGE = true;
			KNL.CanNRANGE = true;
			KNL.SupportDateSearchConstant = false;
			KNL.SupportUserSearchConstant = false;
			FieldMap.Add( "custom_independent_reserved_3", KNL );

			
			KNL = new MxFieldInfo( "custom_independent_reserved_4" );
			KNL.CanEQ = true;
			KNL.CanNEQ = true;
			KNL.CanLIKE = true;
			KNL.CanNLIKE = true;
			KNL.CanRANGE = true;
			KNL.CanNRANGE = true;
			KNL.SupportDateSearchConstant = false;
			KNL.SupportUserSearchConstant = false;
			FieldMap.Add( "custom_independent_reserved_4", KNL );

			
			KNL = new MxFieldInfo( "custom_independent_reserved_6" );
			KNL.CanEQ = true;
			KNL.CanNEQ = true;
			KNL.CanLIKE = true;
			KNL.CanNLIKE = true;
			KNL.CanRANGE = true;
			KNL.CanNRANGE = true;
			KNL.SupportDateSearchConstant = false;
			KNL.SupportUserSearchConstant = false;
			FieldMap.Add( "custom_independent_reserved_6", KNL );

			
			KNL = new MxFieldInfo( "custom_independent_reserved_7" );
			KNL.CanEQ = true;
			KNL.CanNEQ = true;
			KNL.CanLIKE = true;
			KNL.CanNLIKE = true;
			KNL.CanRANGE = true;
			KNL.CanNRANGE = true;
			KNL.SupportDateSearchConstant = false;
			KNL.SupportUserSearchConstant = false;
			FieldMap.Add( "custom_independent_reserved_7", KNL );

			
			// The display name fieldNames[0x00F3] is the second name DoEqualFilter sends through
			// the MxKey user path, alongside Owner.
			KNL = new MxFieldInfo( fieldNames[0x00F3] );
			KNL.CanEQ = true;
			KNL.CanNEQ = true;
			KNL.CanLIKE = true;
			KNL.CanNLIKE = true;
			KNL.CanRANGE = true;
			KNL.CanNRANGE = true;
			KNL.SupportDateSearchConstant = false;
			KNL.SupportUserSearchConstant = true;
			FieldMap.Add( "LastEditor", KNL );

			
			// fieldNames[0x01F5] is one of the two names DoRangeFilter treats as a date, with the
			// upper bound reformatted.
			KNL = new MxFieldInfo( fieldNames[0x01F5] );
			KNL.CanEQ = true;
			KNL.CanNEQ = true;
			KNL.CanLIKE = true;
			KNL.CanNLIKE = true;
			KNL.CanRANGE = true;
			KNL.CanNRANGE = true;
			KNL.SupportDateSearchConstant = true;
			KNL.SupportUserSearchConstant = false;
			FieldMap.Add( "custom_independent_create_date", KNL );
			}

		/// <summary>
		/// An iType of 1 passes true as the first argument, and any other value passes false. The
		/// second argument is always false, so a group opened here is never negated.
		/// </summary>
		protected override void DoStartFilter( int iType )
		{
			this.maAccessObj.SubFilterStart(1==iType, false);		
		}

		/// <summary>
		/// Closes whichever group the most recent unclosed SubFilterStart on the access object
		/// opened.
		/// </summary>
		protected override void DoEndFilter()
		{
			this.maAccessObj.SubFilterEnd();
		}

		/// <summary>
		/// Negation is rejected before anything else. Friendly names are then tested in order with
		/// string.CompareTo, which compares by the current culture, and the first match wins. Names
		/// that match no branch fall through to a plain SetLikeValue.
		/// </summary>
		protected override void DoEqualFilter( String sFriendlyField, String sField, String sSearch, bool bNeg )
		{
			if( bNeg )
				throw new MxVerifyFieldSearchStringException( this.NOT_NEGOTIABLE + sFriendlyField );

            // The typed branches convert with Convert.ToInt32, which throws FormatException on
            // text such as "4.2" and OverflowException beyond the Int32 range. For example, "42"
            // sets Custom_Number to 42.
            if (0 == sFriendlyField.CompareTo(fieldNames[302]))
            {
                this.maAccessObj.Custom_Number = Convert.ToInt32(sSearch);
            }
            else if (0 == sFriendlyField.CompareTo(fieldNames[295]))
            {
				this.maAccessObj.Number1 = Convert.ToInt32(sSearch);
			}
			else if(0 == sFriendlyField.CompareTo(fieldNames[296]))
			{
				this.maAccessObj.Number2 = Convert.ToInt32(sSearch);
			}
			else if(0 == sFriendlyField.CompareTo(fieldNames[297]))
			{
				this.maAccessObj.Number3 = Convert.ToInt32(sSearch);
			}
			else if(0 == sFriendlyField.CompareTo(fieldNames[298]))
			{
				this.maAccessObj.Number4 = Convert.ToInt32(sSearch);
			}
			else if(0 == sFriendlyField.CompareTo(fieldNames[299]))
			{
				this.maAccessObj.Number5 = Convert.ToInt32(sSearch);
			}
			else if(0 == sFriendlyField.CompareTo(fieldNames[300]))
			{
				this.maAccessObj.Number6 = Convert.ToInt32(sSearch);
			}
			else if(0 == sFriendlyField.CompareTo(fieldNames[301]))
			{
				this.maAccessObj.Number7 = Convert.ToInt32(sSearch);
			}
			else if(0 == sFriendlyField.CompareTo(fieldNames[303]))
			{
				this.maAccessObj.Number8 = Convert.ToInt32(sSearch);
			}
			else if(0 == sFriendlyField.CompareTo(fieldNames[293]))
			{
				this.maAccessObj.Currency1 = Convert.ToDouble(sSearch);
			}
			else if(0 == sFriendlyField.CompareTo(fieldNames[294]))
			{
				this.maAccessObj.Currency2 = Convert.ToDouble(sSearch);
			}
			else if(0 == sFriendlyField.CompareTo(fieldNames[291]))
			{
				this.maAccessObj.Currency3 = Convert.ToDouble(sSearch);
			}
			else if(0 == sFriendlyField.CompareTo(fieldNames[292]))
			{
				this.maAccessObj.Currency4 = Convert.ToDouble(sSearch);
			}
			else if( 0 == sFriendlyField.CompareTo( fieldNames[0x00F3] ) ||
					 0 == sFriendlyField.CompareTo( fieldNames[0x00D9] )
				   )
			{
				// For the two user fields, the search text must parse as an MxKey. An "AC" key
				// adds a like condition on sField using the key's value. Any other object type
				// adds no condition on sField and instead sets Sequence_Number to the fixed value
				// -90909.
				MxKey key = new MxKey( sSearch );

				if( key.IsForObject( "AC" ) )
				{
					this.maAccessObj.SetLikeValue( sField, key.Value );
				}
				else
				{
					this.maAccessObj.Sequence_Number = -90909;
				}
			}
			else if( 0 == sFriendlyField.CompareTo( fieldNames[0x0364] ) )
			{
				// An empty search sets Private to 0. A non-empty search must be an "AC" or "CA"
				// key. Such a key opens a group that sets Owner_Id to the upper-cased key value
				// together with Private = 1. Any other key sets Private to 874.
				if( 0 < sSearch.Length )
				{
					MxKey key = new MxKey( sSearch );

					if( key.IsForObject( "AC" ) || key.IsForObject( "CA" ) )
					{
						this.maAccessObj.SubFilterStart( true, false );
						// ToUpper applies the current culture's casing rules to the key value.
						this.maAccessObj.Owner_Id	= key.Value.ToString().ToUpper();
						this.maAccessObj.Private	= 1;
						this.maAccessObj.SubFilterEnd();
					}
					else
					{
						this.maAccessObj.Private = 874;
					}
				}
				else
					this.maAccessObj.Private = 0;
			}
			else if( 0 == sFriendlyField.CompareTo( fieldNames[0x0331] ) )
			{
				// Follows the same pattern as the branch above, but the group sets ReadOnly_Id and
				// ReadPriv. The empty and unknown-key cases write Private, just as the branch
				// above does.
				if( 0 < sSearch.Length )
				{
					MxKey key = new MxKey( sSearch );

					if( key.IsForObject( "AC" ) || key.IsForObject( "CA" ) )
					{
						this.maAccessObj.SubFilterStart( true, false );
						this.maAccessObj.ReadOnly_Id = key.Value.ToString().ToUpper();
						this.maAccessObj.ReadPriv	 = 1;
						this.maAccessObj.SubFilterEnd();
					}
					else
					{
						this.maAccessObj.Private = 874;
					}
				}
				else
					this.maAccessObj.Private = 0;
			}
			else
			{
				// Unrecognised friendly names pass the raw search text to SetLikeValue under the
				// column name sField, with no conversion.
				this.maAccessObj.SetLikeValue( sField, sSearch );
			}
		}

		/// <summary>
		/// Negation is refused with a literal message, not the NOT_NEGOTIABLE prefix. Otherwise the
		/// search text goes unchanged to SetLikeValue, the same as the fallback in DoEqualFilter.
		/// </summary>
		protected override void DoLikeFilter( String sFriendlyField, String sField, String sSearch, bool bNeg )
		{
			if( bNeg )
				throw new MxVerifyFieldSearchStringException( "Non-negotiable is only used on some fields: " + sFriendlyField );

			this.maAccessObj.SetLikeValue( sField, sSearch );
		}

		/// <summary>
		/// Unlike DoEqualFilter and DoLikeFilter, this method accepts negation. bNeg is passed as
		/// the second argument of the group it opens. Fields outside the listed names are rejected
		/// with the VALID_RANGE_FIELDS_ARE message.
		/// </summary>
		protected override void DoRangeFilter( String sFriendlyField, String sField, String sMin, String sMax, bool bNeg )
		{
			this.maAccessObj.SubFilterStart(false,bNeg);
			if( 0 == sFriendlyField.CompareTo( fieldNames[295] ) ||
				0 == sFriendlyField.CompareTo( fieldNames[296] ) ||
				0 == sFriendlyField.CompareTo( fieldNames[297] ) ||
				0 == sFriendlyField.CompareTo( fieldNames[298] ) ||
				0 == sFriendlyField.CompareTo( fieldNames[299] ) ||
				0 == sFriendlyField.CompareTo( fieldNames[300] ) ||
				0 == sFriendlyField.CompareTo( fieldNames[301] ) ||
				0 == sFriendlyField.CompareTo( fieldNames[303] )
			  )
			{
				// Integer bounds are passed as the original strings. Neither bound is parsed or
				// validated here.
				this.maAccessObj.SetRange( sField, sMin, sMax );
			}
			else if(	0 == sFriendlyField.CompareTo( fieldNames[293] ) ||  
				0 == sFriendlyField.CompareTo( fieldNames[294] ) ||
				0 == sFriendlyField.CompareTo( fieldNames[291] ) ||
				0 == sFriendlyField.CompareTo( fieldNames[292] )
			  )
			{
				// Currency bounds are likewise passed through as the original strings.
				this.maAccessObj.SetRange( sField, sMin, sMax );
			}

			else if( 0 == sFriendlyField.CompareTo( fieldNames[0x01F5] ) ||
				0 == sFriendlyField.CompareTo( fieldNames[0x00E3] ) 
				)
			{
				// Dates pass only the upper bound through MxDateTime.ToSearchString, as in the UDF range path.
				this.maAccessObj.SetRange( sField, sMin, MxDateTime.ToSearchString( sMax ) );
			}
			else if(0 == sFriendlyField.CompareTo( fieldNames[0x0119] ) ||
				0 == sFriendlyField.CompareTo( fieldNames[0x0131] ) 
				)
			{
				// fieldNames[0x0119] and fieldNames[0x0131] get the same treatment as the two date
				// names above: only the upper bound is reformatted.
				this.maAccessObj.SetRange( sField, sMin, MxDateTime.ToSearchString( sMax ) );
			}
			else
				throw new MxVerifyFieldSearchStringException( this.VALID_RANGE_FIELDS_ARE + sFriendlyField );
			// Closes the group opened at the start of the method.
			this.maAccessObj.SubFilterEnd();
		}

		/// <summary>
		/// Only "CA" and "CN" keys are accepted, and any other key type throws MxKeyTypeException.
		/// An empty search adds no condition. Value1 is the UDF offset and Value2 a packed type.
		/// For example, Value2 = 0x0203 gives (0x0203 &gt;&gt; 8) &amp; 0x1F = 2, and the low byte,
		/// 3, is discarded.
		/// </summary>
		protected override void DoEqualFilterUDF( String sFieldKey, String sSearch, bool bNeg )
		{
			MxKey key = new MxKey( sFieldKey );
			int iOffset;

			if( key.IsForObject( "CA" ) || key.IsForObject( "CN" ) )
			{
				if( 0 < sSearch.Length )
				{
					int iType;
					int iTypeValue;

					iOffset = Convert.ToInt32( key.Value1 );
					iTypeValue = Convert.ToInt32( key.Value2 );
					// shift 8 bits to lose the edittype bits
					iType = ( ( iTypeValue >> 8 ) & 0x1F );
					// SetUdfFieldNoValue returns true, after adding its own range, only when the
					// search equals m_NoValueAssignedCode, ignoring case. In every other case the
					// value is matched with SetDetailIn.
					if( !this.SetUdfFieldNoValue( iOffset, iType, sSearch, bNeg ) )
					{
						this.maAccessObj.SetDetailIn( iOffset, iType, sSearch, bNeg );
					}
				}
			}
			else
				throw new MxKeyTypeException( sFieldKey );
		}

		/// <summary>
		/// Accepts the same key types as the equality path. "EL" and every other type throw the
		/// same exception. Unlike DoEqualFilterUDF, an empty search is not skipped and still goes
		/// to SetDetailLike.
		/// </summary>
		protected override void DoLikeFilterUDF( String sFieldKey, String sSearch, bool bNeg )
		{
			MxKey key = new MxKey( sFieldKey );

			// determine for matching file
			if( key.IsForObject( "CA" ) || key.IsForObject( "CN" ) )
			{
				this.maAccessObj.SetDetailLike( Convert.ToInt32( key.Value1 ), sSearch, bNeg );
			}
			else if( key.IsForObject( "EL" ) )
				throw new MxKeyTypeException( sFieldKey );
			else
				throw new MxKeyTypeException( sFieldKey );
		}

		/// <summary>
		/// The search value is adjusted by GetExactDetailSearchValue before the key type is
		/// checked, so that call also runs for keys that are then rejected.
		/// </summary>
		protected override void DoExactInFilterUDF( String sFieldKey, String sSearch, bool bNeg )
		{
			String sLocalSearch = this.GetExactDetailSearchValue( sSearch );

			// determine for matching file
			MxKey key = new MxKey( sFieldKey );

			if( key.IsForObject( "CA" ) || key.IsForObject( "CN" ) )
			{
				this.maAccessObj.SetExactDetailIn( Convert.ToInt32( key.Value1 ), sLocalSearch, bNeg );
			}
			else if( key.IsForObject( "EL" ) )
				throw new MxKeyTypeException( sFieldKey );
			else
				throw new MxKeyTypeException( sFieldKey );
		}

		/// <summary>
		/// Offset and type default to 0 and 3 (text), and errors while decoding the key are
		/// swallowed. If Value1 cannot be converted, the offset stays 0 and no condition is added.
		/// If only Value2 fails, the field is searched as text.
		/// </summary>
		protected override void DoRangeFilterUDF( String sFieldKey, String sMin, String sMax, bool bNeg )
		{
			MxKey key = new MxKey( sFieldKey );
			if( key.IsForObject( "CA" ) || key.IsForObject( "CN" ) )
			{
				int iOffset = 0;
				int iType = 3;
                bool bEditAsWeek = false;

                try
                {
					// convert to udf location
					iOffset = Convert.ToInt32( key.Value1 );
					int iTypeValue = Convert.ToInt32( key.Value2 );
					// shift 8 bits to lose the edittype bits (0001 1111 0000 0000)
					iType = ( ( iTypeValue >> 8 ) & 0x1F );
					int iEditType = iTypeValue & 0xFF;

                    // A date field is searched as weeks only when edit-type bits 0 and 1 are both
                    // set. For example, Value2 = 0x0103 gives iType 1 and iEditType 3, so week
                    // search applies, while 0x0101 stays a date search.
                    if ((1 == iType) && (1 == (iEditType & 0x0000001)))
                    {
                        bEditAsWeek = bEditAsWeek || (0 < (iEditType & 0x0000002));
                    }
                }
                catch (System.Exception)
                {
                }

                // A zero or negative offset, including one left over from a failed conversion,
                // returns without adding a condition or raising an error.
                if (0 < iOffset)			// a positive offset means the udf field holds a value.
				{
					String sSearchMin = sMin;
					String sSearchMax = sMax;		
 
					// Besides the edit-type flag, week search is also chosen when both bounds
					// start with "0000". The type passed on then becomes 4.
					if( 1 == iType)		// if edit is by a date
					{
						if(bEditAsWeek 
							|| (
								(0 == sMin.IndexOf("0000")) && (0 == sMax.IndexOf("0000"))
							   )
						  )
						{
							iType = 4;				// the udf date is ,in fact, storing a week, not a date.
							sSearchMin = MxDateTime.ToSearchString( sMin );
							sSearchMax = MxDateTime.ToSearchString( sMax );
							// Week search keeps only the two characters at offsets 5 and 8 of the
							// formatted value, so MxDateTime.ToSearchString must return at least 10
							// characters. A result shaped like "yyyy-MM-dd", such as "2024-03-15",
							// gives "0315". A shorter result throws here.
							sSearchMin = sSearchMin.Substring( 5,2 ) + sSearchMin.Substring( 8,2 );
							sSearchMax = sSearchMax.Substring( 5,2 ) + sSearchMax.Substring( 8,2 );
						}
						else
						{
							// Only the upper bound goes through MxDateTime.ToSearchString, so the lower bound
							// must already be in the form SetDetailRange expects.
							sSearchMax = MxDateTime.ToSearchString( sMax );
						}
					}
					else if( 2 == iType )		// number
					{
						// Bounds are parsed with the invariant culture, and an unparsable bound
						// falls back to ±999999999.0. For example, sMin "abc" with sMax "12.5"
						// gives the range -999999999.0 to 12.5. This branch calls the double
						// overload and returns early.
						double dMin;
						double dMax;
						
						try
						{
							dMin = Double.Parse(sMin,System.Globalization.CultureInfo.InvariantCulture);
						}
						catch(Exception)
						{
							dMin = -999999999.0;
						}		
						
						try
						{
							dMax = Double.Parse(sMax,System.Globalization.CultureInfo.InvariantCulture);
						}
						catch(Exception)
						{
							dMax = 999999999.0;
						}

						this.maAccessObj.SetDetailRange( iOffset, iType, dMin, dMax, bNeg );
						return;
					}
					else if( 3 == iType )		// text
					{
						// Appending "z" raises the upper bound, so values that begin with sMax
						// still fall in range. For example, "smith" becomes "smithz", which sorts
						// above "smithers".
						sSearchMax += "z";
					}

					// Date, week and text ranges all reach here with string bounds. A type code
					// outside 1 to 3 also reaches here, with both bounds unchanged.
					this.maAccessObj.SetDetailRange( iOffset, iType, sSearchMin, sSearchMax, bNeg );
				}
			}
			else
				throw new MxKeyTypeException( sFieldKey );
		}

		/// <summary>
		/// Handles only the no-value code, compared case-insensitively. For each data type it
		/// chooses a range that covers any assigned value: 0 to 2147483646, the MxDateTime limits,
		/// the MxDouble limits, or "a" to ten 'z' characters. A type code outside 0 to 3 leaves
		/// both bounds null but still adds the range. Returning true tells the caller the condition
		/// has been handled.
		/// </summary>
		protected override bool SetUdfFieldNoValue( int udfTypeId, int udfDataType, string searchCondition, bool isNot )
		{
			int iSC = String.Compare( searchCondition, m_NoValueAssignedCode, true );

			if( iSC == 0 )
			{
				object min = null, max = null;
				
				switch( udfDataType )
				{
					case 0:		//0
						min = 0;
						max = 2147483646;
						break;
					case 1:		//1
						min = MxDateTime.MinValue;
						max = MxDateTime.MaxValue;
						break;
					case 2:		//2
						min = MxDouble.MinValue;
						max = MxDouble.MaxValue;
						break;
					case 3:		//3
						min = "a"; 
						max = new string( 'z', 10 ); 
						break;
				}

				if( isNot )		// want values that are not the default value
				{
					// With isNot set, the range is added directly and its own negation flag stays
					// false.
					this.maAccessObj.SetDetailRange( udfTypeId, udfDataType, min, max, false );
				}
				else			// want the default value
				{
					// Otherwise the same range goes inside a group opened with (true, true).
					this.maAccessObj.SubFilterStart( true, true );
					this.maAccessObj.SetDetailRange( udfTypeId, udfDataType, min, max, false );
					this.maAccessObj.SubFilterEnd();
				}
				return true;
			}

			return false;
		}

		/// <summary>
		/// Also matches only the no-value code, ignoring case. Date fields use MxDateTime.MinValue
		/// as the cutoff: a maximum for the no-value search, a minimum when isNot is set. Text
		/// fields use "a" in the same way. A field type not listed adds no filter but still returns
		/// true.
		/// </summary>
		protected override bool SetBasicFieldNoValue( string fieldName, int fieldType, string searchCondition, bool isNot )
		{
			int iSC = String.Compare( searchCondition, m_NoValueAssignedCode, true );
			if( iSC == 0 )
			{
				switch( fieldType )
				{
					case 1:		//1 (basic date)
						if( !isNot )
							this.maAccessObj.SetMaxValue( fieldName, MxDateTime.MinValue, false );
						else
							this.maAccessObj.SetMinValue( fieldName, MxDateTime.MinValue, false );
						break;
					case 3:		//3 (text)
						if( isNot )
						{
							this.maAccessObj.SetMinValue( fieldName, "a", true );
						}
						else
						{
							this.maAccessObj.SetMaxValue( fieldName, "a", false );
						}
						break;
					case 2:		//2 is a number
						{
							// bNot is just the inverse of isNot. A no-value search (isNot false)
							// therefore negates the full-range filter on the number field.
							bool bNot = ( !isNot )?true:false;
							double dMax, dMin;

							dMax = MxDouble.MaxValue;
							dMin = MxDouble.MinValue;
							// The double limits are converted with ToString() in the current
							// culture before going to SetFilterRange.
							this.maAccessObj.SetFilterRange( fieldName, dMin.ToString(), dMax.ToString(), bNot, false );
						}
						break;
				}
				return true;
			}

			return false;
		}

		/// <summary>
		/// Uses 0 as the cutoff for a no-value match. Without isNot it adds a maximum of 0, and
		/// with isNot a minimum of 0, with the last argument set to true and false respectively.
		/// </summary>
		protected override bool SetBasicUdfFieldNoValue( string fieldName, string searchCondition, bool isNot )
		{
			int iSC = String.Compare( searchCondition, m_NoValueAssignedCode, true );
			if( iSC == 0 )
			{
				if( !isNot )
					this.maAccessObj.SetMaxValue( fieldName, 0, true );
				else
					this.maAccessObj.SetMinValue( fieldName, 0, false );
				return true;
			}

			return false;
		}

		/// <summary>
		/// Both branches pass bDisposing on to the base class. The finally block makes
		/// base.Dispose(true) run for a disposing call, which both constructors make before
		/// rethrowing a setup failure. The attribute lets handlers in this method see
		/// corrupted-state exceptions on the .NET Framework.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose( bool bDisposing )
		{
			if ( bDisposing == true )
            {
                try
                {
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
			  base.Dispose(false);
            }


		}
	}
}
