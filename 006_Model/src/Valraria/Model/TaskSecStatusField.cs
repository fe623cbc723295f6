using Valraria.Model.Security;

namespace Valraria.Model
{
	/// <summary>
	/// Task Security Fields.
	/// </summary>
	public class TaskSecStatusSchema : SecStatusSchema
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public TaskSecStatusSchema(IAccessContext ctx, FieldCode code) : base(ctx, code) { }

		/// <summary>
		/// Create task schema
		/// </summary>
		public override T CreateObject<T>()
		{
			// Any T that TaskSecStatusField can be assigned to gets a new field bound to this
			// schema; any other T gets default(T).
			return typeof (T).IsAssignableFrom(typeof (TaskSecStatusField)) ? new TaskSecStatusField(this) as T : default(T);
		}
	}

	/// <summary>
	/// TaskSecStatus
	/// </summary>
	public class TaskSecStatusField : SecStatusField
	{
		/// <summary>Lower-case codes of the read, update and delete rights in a scope.</summary>
		private const string KEYWORD_READ = "read";
		private const string KEYWORD_UPDATE = "update";
		private const string KEYWORD_DELETE = "delete";
		/// <summary>
		/// Constructor.
		/// </summary>
		public TaskSecStatusField(SecStatusSchema sch) : base(sch) { }

		/// <summary>
		/// Compute the security status of the task target group
		/// </summary>
		/// <param name="sh">The task security handler to use</param>
		/// <param name="sd">A task descriptor used in security check</param>
		public void Update(TaskSecHandler sh, ISecDataDescriptor sd, IScope scope)
		{
			// Each right is computed only when its code is in the scope; rights outside the scope
			// keep their earlier values.
			foreach (var fcode in scope.GetScope())
			{
				// Codes are lowered before matching, so the case labels have to be lower-case
				// strings to ever match.
				var fc = fcode.ToLower();
				switch (fc)
				{
					case KEYWORD_READ:
						CanRead = sh.CanRead(sd);
						break;
					case KEYWORD_UPDATE:
						CanUpdate = sh.CanUpdate(sd);
						break;
					case KEYWORD_DELETE:
						CanDelete = sh.CanDelete(sd);
						break;
				}
			}
		}

	}

}
