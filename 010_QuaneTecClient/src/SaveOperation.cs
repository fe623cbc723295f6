/*
 * Shared base for save requests that only holds the transformer, which subclasses must check for
 * null before use.
 */
using Newtonsoft.Json.Linq;
using QuaneTec.Client.TJson;

namespace QuaneTec.Client
{
    public abstract class SaveOperation : Operation
    {
        protected MxMultiValueTransformer transformer;
        public SaveOperation(string opName, MxMultiValueTransformer transformer)
            : base(opName)
        {
            this.transformer = transformer;
        }
    }
}
