using Valraria.Model.Properties;
using System;

namespace Valraria.Model
{
	/// <summary>
	/// Compound primary key used by Event objects.
	/// </summary>
	public class EventKey : MxKeyBase
    {
		private int _recordId;
		private int _year;

		/// <summary>
		/// Record Id value
		/// </summary>
		public int RecordId
		{
			get { return _recordId; }
			protected set { _recordId = value; }
        }

		/// <summary>
		/// Record Year value
		/// </summary>
		public int Year
		{
			get { return _year; }
			protected set { _year = value; }
		}
		/// <summary>
		/// Display value
		/// </summary>
		public override string DisplayValue
        {
			get
			{
				return HasValue ? String.Format(Strings.YearIdDisplayFormat, RecordId, Year) : "";
			}
		}

		internal EventKey(): base(EntityType.Event) { RecordId = 0; Year = 0; }
		public EventKey(KeySchema schema): base(schema, EntityType.Event) { RecordId = 0; Year = 0; }
		/// <summary>
		/// Assigns values to this Key using the provided key object.
		/// </summary>
		/// <param name="key">Key object, which must be EventKey</param>
		public void Assign(EventKey key)
		{
			Value = key.Value;
			RecordId = key.RecordId;
			Year = key.Year;
		}

		/// <summary>
		/// Populates the keys with the provided values.
		/// </summary>
		/// <returns>true if success; false if parse error, in which case contents are unpredictable</returns>
		public bool Assign(int recordId, int year)
		{
			// A zero record id, or a year outside 1 to 9999, is refused before anything changes,
			// so a failed call leaves the key untouched.
			if (recordId == 0 || year <= 0 || year > 9999) { return false; }
            // Token layout: type tag, record id, year, joined by the key delimiter and URL-safe
            // Base64 encoded.
            Value = Valraria.Model.MxKey.EncodeUrlSafeBase64(_ts0_50 + FieldCode.KeyDelim + System.Convert.ToString(recordId) + FieldCode.KeyDelim + System.Convert.ToString(year));
			RecordId = recordId;
			Year = year;
			return true;
		}

		/// <summary>
		/// Attempts to parse the contents of the input key into this Key object, for demarshalling.
		/// </summary>
		/// <param name="key">String-serialized input key.</param>
		/// <returns>true if success; false if parse error, in which case contents are unpredictable</returns>
		public override bool TryParse(string key)
		{
			try
			{
				string[] a;
                if (!MxKey.TryDecodeTokens(out a, key)) { return false; }
				
				if (3 == a.Length)
				{
					// Applies the same limits as Assign(int, int), so a token it could not have
					// produced is rejected; non-numeric parts throw and give false.
					if(!MxKey.FirstKeyEquals(a, _ts0_50) || System.Convert.ToInt32(a[1])==0 || System.Convert.ToInt32(a[2])<=0 || System.Convert.ToInt32(a[2])>9999)
					{
						return false;
					}
					Value = key;
				}
				else
				{
					return false;
				}

				// These are reached only after validation, so they never see bad input here.
				RecordId = System.Convert.ToInt32(a[1]);
				Year = System.Convert.ToInt32(a[2]);
			}
			catch(Exception)
			{
				return false;
			}
			return true;
		}

        public override void Clear()
        {
            RecordId = 0;
            Year = 0;
            base.Clear();
        }

        public override void CopyTo(IValue o)
        {
            EventKey keyTo = o as EventKey;
            if (keyTo == null)
            {
                throw new MxInvalidCastException(o, Strings.EventKey);
            }
            else if (!this.HasValue)
            {
            	keyTo.Clear();
	            return;
            }

            // Copies by re-parsing the token, which recomputes the record id and year from Value
            // rather than copying the fields.
            keyTo.TryParse(Value);
        }

        public override string ToString()
        {
			return (HasValue) ? String.Format(Strings.YearIdDisplayFormat, RecordId, Year) : "";
		}
    }
}
