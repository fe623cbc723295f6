namespace Valraria.Model
{
	/// <summary>
	/// This key is used to uniquely identify an action plan.
	/// </summary>
	public class ActionPlanKey : MxEntityKeyBase
	{
        /// <summary>
        /// Entity name of an action plan.
        /// </summary>
        internal const string EntityName = "ActionPlan";
        /// <summary>
        /// Constructor for ActionPlanKey type.
        /// </summary>
        /// <param name="schema">Field schema used as context for the key.</param>
        public ActionPlanKey( KeySchema schema ) : base( schema, EntityName ) { EntityType = EntityType.ActionPlan; }
        /// <summary>
        /// Constructor for ActionPlanKey type.
        /// </summary>
        public ActionPlanKey() : base( EntityName ) { EntityType = EntityType.ActionPlan; }
		/// <summary>
		/// See base.
		/// </summary>
		public override void Clear()
		{
			// The base Clear may reset the entity type, so it is set back afterwards; a cleared
			// key always stays an action plan key.
			base.Clear();
			EntityType = EntityType.ActionPlan;
		}
	}
}
