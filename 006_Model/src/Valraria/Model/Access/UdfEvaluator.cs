/*
 * Collects the type ids of UDF field codes met during evaluation, by adding EvaluateUdf to the
 * inherited Evaluators callbacks; the list is created on first use.
 */
namespace Valraria.Model.Access
{
    /// <summary>
    /// Basic query evaluator for a MxObjectSchema object.
    /// </summary>
    public class UdfEvaluator<T> : MxObjectEvaluator<T> 
        where T : MxObjectSchema
    {
        protected System.Collections.ArrayList _udfs;

        /// <summary>
        /// Turns true once Udfs is read, even with no UDF found, because that getter creates the
        /// list.
        /// </summary>
        public bool HasUdfs { get { return _udfs != null; } }
        public System.Collections.ArrayList Udfs { 
            get {
                if (_udfs == null)
                    _udfs = new System.Collections.ArrayList(10);
                return _udfs; 
            }
        }
        public UdfEvaluator(T sch) : base(sch) {
            _udfs = null;
            this.Evaluators += new MxObjectEvaluator<T>.Evaluator(
                                   this.EvaluateUdf); }


        public virtual void EvaluateUdf(FieldCode code, string scode)
        {
            if (code is UdfFieldCode)
                Udfs.Add(((UdfFieldCode)code).TypeId);
        }
    }
}
