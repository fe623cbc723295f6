/*
 * Query clause matching a field code against ConfigurationSettingKey values. It can start empty,
 * hold one key built from up to four codes, or take arbitrary values, and it can carry an optional
 * OrNull flag.
 */
using QuaneTec.Client;
using QuaneTec.Client.Object;

namespace QuaneTec.Client.Query
{
	public class ConfigurationSettingKeyClause: MxFieldClause<ConfigurationSettingKey>
  	{
		protected bool? _OrNull;

		public bool HasAttributes { get { return (_OrNull != null); } }

		public bool OrNull
		{
			// Reading this before any set throws InvalidOperationException; HasAttributes tells
			// whether it was set.
			get { return _OrNull.Value; }
			set { _OrNull = value; }
		}

		public ConfigurationSettingKeyClause(string fcode, string op)
			: base(fcode, op)
		{
		}

		public ConfigurationSettingKeyClause(string fcode, string op, string code1, string code2 = null, string code3 = null, string code4 = null)
			: base(fcode, op)
		{
			this.Add(new ConfigurationSettingKey(code1, code2, code3, code4));
		}

		public ConfigurationSettingKeyClause(string fcode, string op, params object[] values)
			: base(fcode, op, values)
		{
		}
	}
}
