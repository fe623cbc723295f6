using System;
using System.Collections;
using System.Collections.Generic;
using Valraria.Model;
using Valraria.Model.Access;

/// <summary>
/// The state and the start of the two hand-written iterators of FieldOptionAccess.Iterators.cs, and the
/// sales-stage handler that hands the first one out.
/// </summary>
internal partial class FieldOptionAccess
{
    /// <summary>
    /// The sales stage setups that apply to an opportunity, read lazily through a sales stage setup
    /// searcher; the sequence can be enumerated more than once.
    /// </summary>
    public IEnumerable<ISalesStageSetupObject> ReadSalesStageSetup(SalesStageSetupSchema schema, IScope scope, IObject obj, FieldOption options)
    {
        return new SalesStageSetupEnumerator(-2)
        {
            Provider = this,
            PublicSalesStageSetupSchema = schema,
            PublicScope = scope,
            EntityObject = obj,
            FieldOption = options,
        };
    }

    private sealed partial class SalesStageSetupEnumerator
    {
        private int state;
        private ISalesStageSetupObject current;
        private int initialThreadId;
        private SalesStageSetupSchema salesStageSetupSchema;
        private IScope scope;
        private IObject entityObject;
        private FieldOption fieldOption;
        private ISalesStageSetupSearcher searcher;
        private IEnumerator<ISalesStageSetupObject> enumerator;

        public FieldOptionAccess Provider;
        public SalesStageSetupSchema PublicSalesStageSetupSchema;
        public IScope PublicScope;
        public IObject EntityObject;
        public FieldOption FieldOption;

        public SalesStageSetupEnumerator(int initialState)
        {
            state = initialState;
            initialThreadId = System.Environment.CurrentManagedThreadId;
        }
    }

    /// <summary>The case priority values, enumerated lazily by their hand-written iterator.</summary>
    internal IEnumerable<IIntegerValue> ReadCasePriorities(IntegerSchema schema, FieldOption options)
    {
        return new IntegerPrioritiesIterator(-2) { Schema = schema };
    }

    /// <summary>The case severity values, enumerated lazily by their hand-written iterator.</summary>
    internal IEnumerable<IIntegerValue> ReadCaseSeverities(IntegerSchema schema, FieldOption options)
    {
        return new IntegerSeveritiesIterator(-2) { Schema = schema };
    }

    private sealed partial class IntegerValueEnumerator
    {
        IEnumerator<IIntegerValue> IEnumerable<IIntegerValue>.GetEnumerator()
        {
            IntegerValueEnumerator result;
            // The first enumeration on the creating thread reuses this object; any other gets a
            // fresh copy with its own state.
            if (state == -2 && initialThreadId == System.Environment.CurrentManagedThreadId)
            {
                state = 0;
                result = this;
            }
            else
            {
                result = new IntegerValueEnumerator(0);
            }
            result.schema = Schema;
            return result;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<IIntegerValue>)this).GetEnumerator();
        }
    }
}
