/*
 * Sets up thread-safe subscription for twenty-seven completion events on the SOAP client class
 * Data, which derives from SoapHttpClientProtocol. Each event stores its handlers in a delegate
 * field with the same name in lower camel case. Every add and remove accessor updates that field
 * with a lock-free compare-and-swap loop instead of a lock. The accessor reads the field and
 * builds a new delegate with Delegate.Combine or Delegate.Remove. It publishes the new delegate
 * only if the field still holds the value it read, and otherwise retries from the newer value. No
 * call order is required, so handlers may attach or detach from any thread at any time.
 */
namespace BrivoRia.QuaneTec {
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    public partial class Data : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// The add and remove accessors here set the pattern that every event in this file repeats
        /// word for word. A change to one pair should be copied to all of them, or the events will
        /// behave differently when several threads subscribe at once.
        /// </summary>
        public event AuditLogUpdateCompletedEventHandler AuditLogUpdateCompleted {
            // Appends value to the invocation list. Delegates are immutable, so the accessor never
            // edits the current list. It builds a replacement and swaps it in atomically.
            add {
                // The field is read once, before the loop. After a failed exchange, the loop
                // reuses the value that CompareExchange returned, so it never reads the field a
                // second time.
                AuditLogUpdateCompletedEventHandler observed = this.auditLogUpdateCompleted;
                // snapshot is both the base for the new delegate and the value the exchange
                // expects to find in the field.
                AuditLogUpdateCompletedEventHandler snapshot;
                do {
                    // Each pass starts from the newest value seen. This ensures the rebuilt
                    // delegate includes any handler that another thread installed in the meantime.
                    snapshot = observed;
                    // Delegate.Combine(null, h) returns h, and Combine(A, null) returns A.
                    // Combine(A, B) returns a new delegate that calls A and then B. Adding the
                    // same handler twice lists it twice, so it runs twice per raise. Subscribing
                    // null leaves the field unchanged.
                    AuditLogUpdateCompletedEventHandler combined = ((AuditLogUpdateCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    // CompareExchange writes combined only if the field still references snapshot,
                    // and it always returns the value the field held. Example: this thread reads
                    // A, another thread installs A+B, and this exchange then sees A+B and returns
                    // it. The loop repeats and builds A+B+C. Without the retry, writing A+C would
                    // silently drop B.
                    observed = System.Threading.Interlocked.CompareExchange(ref this.auditLogUpdateCompleted, combined, snapshot);
                }
                while ((observed != snapshot));
            }
            // Removes value from the invocation list with the same read, build and swap loop as
            // add. A concurrent add or remove therefore cannot be lost.
            remove {
                AuditLogUpdateCompletedEventHandler observed = this.auditLogUpdateCompleted;
                AuditLogUpdateCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    // Delegate.Remove deletes the last occurrence of value's invocation list. For
                    // [h, g, h], removing h leaves [h, g]. If value is not present or is null,
                    // Remove returns snapshot unchanged, so the exchange writes the same reference
                    // and the loop ends. Removing the only handler yields null, which returns the
                    // field to its empty state.
                    AuditLogUpdateCompletedEventHandler remaining = ((AuditLogUpdateCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    // The exchange succeeds only if the field still holds snapshot. On a race,
                    // observed takes the newer list, and the removal is computed again against it.
                    observed = System.Threading.Interlocked.CompareExchange(ref this.auditLogUpdateCompleted, remaining, snapshot);
                }
                while ((observed != snapshot));
            }
        }
        
        /// <summary>
        /// Same lock-free add and remove pair as AuditLogUpdateCompleted, applied to the audit-log
        /// delete completion field.
        /// </summary>
        public event AuditLogDeleteCompletedEventHandler AuditLogDeleteCompleted {
            add {
                AuditLogDeleteCompletedEventHandler observed = this.auditLogDeleteCompleted;
                AuditLogDeleteCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    // If the field is null because no handler is attached yet, Combine returns
                    // value itself. The first exchange then installs the new handler directly.
                    AuditLogDeleteCompletedEventHandler combined = ((AuditLogDeleteCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange(ref this.auditLogDeleteCompleted, combined, snapshot);
                }
                while ((observed != snapshot));
            }
            // Unsubscribing a handler that was never added costs one pass. Remove returns the same
            // reference, and the exchange stores it back unchanged.
            remove {
                AuditLogDeleteCompletedEventHandler observed = this.auditLogDeleteCompleted;
                AuditLogDeleteCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    AuditLogDeleteCompletedEventHandler remaining = ((AuditLogDeleteCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    // Under contention, each failed exchange costs one more Remove call on the
                    // newer list. No thread blocks, and at least one competing update succeeds on
                    // each round.
                    observed = System.Threading.Interlocked.CompareExchange(ref this.auditLogDeleteCompleted, remaining, snapshot);
                }
                while ((observed != snapshot));
            }
        }
        
        /// <summary>
        /// Subscription pair for the audit-log field-info completion handlers, using the same
        /// compare-and-swap pattern.
        /// </summary>
        public event AuditLogGetFieldInfoCompletedEventHandler AuditLogGetFieldInfoCompleted {
            add {
                AuditLogGetFieldInfoCompletedEventHandler observed = this.auditLogGetFieldInfoCompleted;
                AuditLogGetFieldInfoCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    // Invocation order follows subscription order. If h1 is added and then h2,
                    // Combine yields [h1, h2], and h1 runs first whenever the delegate is invoked.
                    AuditLogGetFieldInfoCompletedEventHandler combined = ((AuditLogGetFieldInfoCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange(ref this.auditLogGetFieldInfoCompleted, combined, snapshot);
                }
                while ((observed != snapshot));
            }
            // Removing h1 from [h1, h2] leaves [h2]. The relative order of the remaining handlers
            // is unchanged.
            remove {
                AuditLogGetFieldInfoCompletedEventHandler observed = this.auditLogGetFieldInfoCompleted;
                AuditLogGetFieldInfoCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    AuditLogGetFieldInfoCompletedEventHandler remaining = ((AuditLogGetFieldInfoCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    // A reader that copied the field before this exchange still holds the old
                    // list. The exchange replaces the field's reference rather than editing the
                    // delegate that reader copied.
                    observed = System.Threading.Interlocked.CompareExchange(ref this.auditLogGetFieldInfoCompleted, remaining, snapshot);
                }
                while ((observed != snapshot));
            }
        }
        
        /// <summary>
        /// Subscription pair for the audit-log field-options completion handlers. The loops match
        /// the other events exactly.
        /// </summary>
        public event AuditLogGetFieldOptionsCompletedEventHandler AuditLogGetFieldOptionsCompleted {
            add {
                AuditLogGetFieldOptionsCompletedEventHandler observed = this.auditLogGetFieldOptionsCompleted;
                AuditLogGetFieldOptionsCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    // Passing a multicast delegate [a, b] as value appends both entries. Combine
                    // of [x] with [a, b] gives [x, a, b].
                    AuditLogGetFieldOptionsCompletedEventHandler combined = ((AuditLogGetFieldOptionsCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange(ref this.auditLogGetFieldOptionsCompleted, combined, snapshot);
                }
                while ((observed != snapshot));
            }
            // Removal also accepts a multicast value. Remove matches it only as a contiguous run
            // at the end-most position where it occurs.
            remove {
                AuditLogGetFieldOptionsCompletedEventHandler observed = this.auditLogGetFieldOptionsCompleted;
                AuditLogGetFieldOptionsCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    AuditLogGetFieldOptionsCompletedEventHandler remaining = ((AuditLogGetFieldOptionsCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    // If Remove finds [a, b] inside [x, a, b, y], the result is [x, y]. If the
                    // entries are not adjacent, such as in [a, x, b], nothing is removed.
                    observed = System.Threading.Interlocked.CompareExchange(ref this.auditLogGetFieldOptionsCompleted, remaining, snapshot);
                }
                while ((observed != snapshot));
            }
        }
        
        /// <summary>
        /// Subscription pair for schema creation completion. Its backing field is independent of
        /// every other event, so contention on one event never forces retries on another.
        /// </summary>
        public event SchemaCreateCompletedEventHandler SchemaCreateCompleted {
            add {
                SchemaCreateCompletedEventHandler observed = this.schemaCreateCompleted;
                SchemaCreateCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    // combined is a fresh delegate object, or snapshot itself when value is null.
                    // Either way, snapshot stays valid as the expected value for the exchange.
                    SchemaCreateCompletedEventHandler combined = ((SchemaCreateCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange(ref this.schemaCreateCompleted, combined, snapshot);
                }
                while ((observed != snapshot));
            }
            // Remove pair for schema creation, mirroring the add loop above it.
            remove {
                SchemaCreateCompletedEventHandler observed = this.schemaCreateCompleted;
                SchemaCreateCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    SchemaCreateCompletedEventHandler remaining = ((SchemaCreateCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    // The loop exits once the value CompareExchange found matches the snapshot the
                    // removal was built from.
                    observed = System.Threading.Interlocked.CompareExchange(ref this.schemaCreateCompleted, remaining, snapshot);
                }
                while ((observed != snapshot));
            }
        }
        
        /// <summary>
        /// Subscription pair for schema read completion, following the same lock-free scheme.
        /// </summary>
        public event SchemaReadCompletedEventHandler SchemaReadCompleted {
            add {
                SchemaReadCompletedEventHandler observed = this.schemaReadCompleted;
                SchemaReadCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    // Two threads adding h and k at the same moment both succeed. One wins the
                    // first exchange, and the other retries and appends to the winner's list,
                    // giving [h, k] or [k, h].
                    SchemaReadCompletedEventHandler combined = ((SchemaReadCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange(ref this.schemaReadCompleted, combined, snapshot);
                }
                while ((observed != snapshot));
            }
            // Remove pair for schema read completion.
            remove {
                SchemaReadCompletedEventHandler observed = this.schemaReadCompleted;
                SchemaReadCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    SchemaReadCompletedEventHandler remaining = ((SchemaReadCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    // An add and a remove racing on the same field serialize through the exchange.
                    // The loser recomputes against the winner's result, so the final list reflects
                    // both operations.
                    observed = System.Threading.Interlocked.CompareExchange(ref this.schemaReadCompleted, remaining, snapshot);
                }
                while ((observed != snapshot));
            }
        }
        
        /// <summary>
        /// Subscription pair for schema update completion.
        /// </summary>
        public event SchemaUpdateCompletedEventHandler SchemaUpdateCompleted {
            add {
                SchemaUpdateCompletedEventHandler observed = this.schemaUpdateCompleted;
                SchemaUpdateCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    // Combine does not check for duplicates. A caller that subscribes the same
                    // handler twice must also unsubscribe it twice to detach it fully.
                    SchemaUpdateCompletedEventHandler combined = ((SchemaUpdateCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange(ref this.schemaUpdateCompleted, combined, snapshot);
                }
                while ((observed != snapshot));
            }
            // Remove pair for schema update completion.
            remove {
                SchemaUpdateCompletedEventHandler observed = this.schemaUpdateCompleted;
                SchemaUpdateCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    SchemaUpdateCompletedEventHandler remaining = ((SchemaUpdateCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    // After the first of two removals of a doubly added handler, one copy remains.
                    // Only the second removal clears it.
                    observed = System.Threading.Interlocked.CompareExchange(ref this.schemaUpdateCompleted, remaining, snapshot);
                }
                while ((observed != snapshot));
            }
        }
        
        /// <summary>
        /// Subscription pair for schema deletion completion, identical in structure to the other
        /// events.
        /// </summary>
        public event SchemaDeleteCompletedEventHandler SchemaDeleteCompleted {
            add {
                SchemaDeleteCompletedEventHandler observed = this.schemaDeleteCompleted;
                SchemaDeleteCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    // Casting Combine's result to SchemaDeleteCompletedEventHandler always
                    // succeeds here, because both operands are null or of that delegate type.
                    SchemaDeleteCompletedEventHandler combined = ((SchemaDeleteCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange(ref this.schemaDeleteCompleted, combined, snapshot);
                }
                while ((observed != snapshot));
            }
            // Remove pair for schema deletion completion.
            remove {
                SchemaDeleteCompletedEventHandler observed = this.schemaDeleteCompleted;
                SchemaDeleteCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    SchemaDeleteCompletedEventHandler remaining = ((SchemaDeleteCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    // When the list becomes empty, the field is set to null rather than to an
                    // empty delegate. Code that invokes the field must allow for null.
                    observed = System.Threading.Interlocked.CompareExchange(ref this.schemaDeleteCompleted, remaining, snapshot);
                }
                while ((observed != snapshot));
            }
        }
        
        /// <summary>
        /// Subscription pair for schema field-info completion.
        /// </summary>
        public event SchemaGetFieldInfoCompletedEventHandler SchemaGetFieldInfoCompleted {
            add {
                SchemaGetFieldInfoCompletedEventHandler observed = this.schemaGetFieldInfoCompleted;
                SchemaGetFieldInfoCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    // With no handlers attached and a null value, Combine(null, null) returns
                    // null. The exchange writes null over null, and the loop ends after one pass.
                    SchemaGetFieldInfoCompletedEventHandler combined = ((SchemaGetFieldInfoCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange(ref this.schemaGetFieldInfoCompleted, combined, snapshot);
                }
                while ((observed != snapshot));
            }
            // Remove pair for schema field-info completion.
            remove {
                SchemaGetFieldInfoCompletedEventHandler observed = this.schemaGetFieldInfoCompleted;
                SchemaGetFieldInfoCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    SchemaGetFieldInfoCompletedEventHandler remaining = ((SchemaGetFieldInfoCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    // Each retry reuses observed as the next snapshot, so the field is read once
                    // per attempt through CompareExchange's return value.
                    observed = System.Threading.Interlocked.CompareExchange(ref this.schemaGetFieldInfoCompleted, remaining, snapshot);
                }
                while ((observed != snapshot));
            }
        }
        
        /// <summary>
        /// Subscription pair for schema field-options completion.
        /// </summary>
        public event SchemaGetFieldOptionsCompletedEventHandler SchemaGetFieldOptionsCompleted {
            add {
                SchemaGetFieldOptionsCompletedEventHandler observed = this.schemaGetFieldOptionsCompleted;
                SchemaGetFieldOptionsCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    // The build step has no side effects. A pass that loses the race discards its
                    // combined delegate, and nothing needs undoing.
                    SchemaGetFieldOptionsCompletedEventHandler combined = ((SchemaGetFieldOptionsCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange(ref this.schemaGetFieldOptionsCompleted, combined, snapshot);
                }
                while ((observed != snapshot));
            }
            // Remove pair for schema field-options completion.
            remove {
                SchemaGetFieldOptionsCompletedEventHandler observed = this.schemaGetFieldOptionsCompleted;
                SchemaGetFieldOptionsCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    SchemaGetFieldOptionsCompletedEventHandler remaining = ((SchemaGetFieldOptionsCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    // A discarded remaining delegate from a lost race is simply dropped. Only the
                    // value that wins the exchange becomes visible.
                    observed = System.Threading.Interlocked.CompareExchange(ref this.schemaGetFieldOptionsCompleted, remaining, snapshot);
                }
                while ((observed != snapshot));
            }
        }
        
        /// <summary>
        /// Subscription pair for the schema create-or-update completion handlers.
        /// </summary>
        public event SchemaCreateOrUpdateCompletedEventHandler SchemaCreateOrUpdateCompleted {
            add {
                SchemaCreateOrUpdateCompletedEventHandler observed = this.schemaCreateOrUpdateCompleted;
                SchemaCreateOrUpdateCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    // Example with three handlers added in turn to an empty field: null becomes
                    // [h1], then [h1, h2], then [h1, h2, h3]. Each step is one successful exchange
                    // when uncontended.
                    SchemaCreateOrUpdateCompletedEventHandler combined = ((SchemaCreateOrUpdateCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange(ref this.schemaCreateOrUpdateCompleted, combined, snapshot);
                }
                while ((observed != snapshot));
            }
            // Remove pair for schema create-or-update completion.
            remove {
                SchemaCreateOrUpdateCompletedEventHandler observed = this.schemaCreateOrUpdateCompleted;
                SchemaCreateOrUpdateCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    SchemaCreateOrUpdateCompletedEventHandler remaining = ((SchemaCreateOrUpdateCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    // Removing h2 from [h1, h2, h3] gives [h1, h3], installed only if the field
                    // still holds the three-handler list.
                    observed = System.Threading.Interlocked.CompareExchange(ref this.schemaCreateOrUpdateCompleted, remaining, snapshot);
                }
                while ((observed != snapshot));
            }
        }
        
        /// <summary>
        /// Subscription pair for schema folder creation completion, the first of the seven
        /// schema-folder events, which all share this pattern.
        /// </summary>
        public event SchemaFolderCreateCompletedEventHandler SchemaFolderCreateCompleted {
            add {
                SchemaFolderCreateCompletedEventHandler observed = this.schemaFolderCreateCompleted;
                SchemaFolderCreateCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    // The add loop needs no lock object, so subscribing never waits on another
                    // thread. A thread can only be asked to repeat its short build step.
                    SchemaFolderCreateCompletedEventHandler combined = ((SchemaFolderCreateCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange(ref this.schemaFolderCreateCompleted, combined, snapshot);
                }
                while ((observed != snapshot));
            }
            // Remove pair for schema folder creation completion.
            remove {
                SchemaFolderCreateCompletedEventHandler observed = this.schemaFolderCreateCompleted;
                SchemaFolderCreateCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    SchemaFolderCreateCompletedEventHandler remaining = ((SchemaFolderCreateCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    // Exchange and retry work as in the add accessor. Only the delegate built
                    // differs.
                    observed = System.Threading.Interlocked.CompareExchange(ref this.schemaFolderCreateCompleted, remaining, snapshot);
                }
                while ((observed != snapshot));
            }
        }
        
        /// <summary>
        /// Subscription pair for schema folder read completion.
        /// </summary>
        public event SchemaFolderReadCompletedEventHandler SchemaFolderReadCompleted {
            add {
                SchemaFolderReadCompletedEventHandler observed = this.schemaFolderReadCompleted;
                SchemaFolderReadCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    // A handler that is a lambda closing over local state counts as a distinct
                    // delegate each time the lambda expression is evaluated. Equal-looking lambdas
                    // do not merge.
                    SchemaFolderReadCompletedEventHandler combined = ((SchemaFolderReadCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange(ref this.schemaFolderReadCompleted, combined, snapshot);
                }
                while ((observed != snapshot));
            }
            // Remove pair for schema folder read completion.
            remove {
                SchemaFolderReadCompletedEventHandler observed = this.schemaFolderReadCompleted;
                SchemaFolderReadCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    SchemaFolderReadCompletedEventHandler remaining = ((SchemaFolderReadCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    // To unsubscribe a lambda, pass the same delegate instance that was added, or
                    // an equal one with the same target and method. Otherwise Remove finds no
                    // match and leaves the list as it was.
                    observed = System.Threading.Interlocked.CompareExchange(ref this.schemaFolderReadCompleted, remaining, snapshot);
                }
                while ((observed != snapshot));
            }
        }
        
        /// <summary>
        /// Subscription pair for schema folder update completion.
        /// </summary>
        public event SchemaFolderUpdateCompletedEventHandler SchemaFolderUpdateCompleted {
            add {
                SchemaFolderUpdateCompletedEventHandler observed = this.schemaFolderUpdateCompleted;
                SchemaFolderUpdateCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    // value may already contain handlers of this event. Combine flattens it into
                    // the new list rather than nesting it.
                    SchemaFolderUpdateCompletedEventHandler combined = ((SchemaFolderUpdateCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange(ref this.schemaFolderUpdateCompleted, combined, snapshot);
                }
                while ((observed != snapshot));
            }
            // Remove pair for schema folder update completion.
            remove {
                SchemaFolderUpdateCompletedEventHandler observed = this.schemaFolderUpdateCompleted;
                SchemaFolderUpdateCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    SchemaFolderUpdateCompletedEventHandler remaining = ((SchemaFolderUpdateCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    // A successful exchange publishes the shortened list to all threads at once,
                    // because CompareExchange is a full memory barrier.
                    observed = System.Threading.Interlocked.CompareExchange(ref this.schemaFolderUpdateCompleted, remaining, snapshot);
                }
                while ((observed != snapshot));
            }
        }
        
        /// <summary>
        /// Subscription pair for schema folder deletion completion.
        /// </summary>
        public event SchemaFolderDeleteCompletedEventHandler SchemaFolderDeleteCompleted {
            add {
                SchemaFolderDeleteCompletedEventHandler observed = this.schemaFolderDeleteCompleted;
                SchemaFolderDeleteCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    // Handlers bound to instance methods keep their target objects reachable for
                    // as long as they stay in this field.
                    SchemaFolderDeleteCompletedEventHandler combined = ((SchemaFolderDeleteCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange(ref this.schemaFolderDeleteCompleted, combined, snapshot);
                }
                while ((observed != snapshot));
            }
            // Remove pair for schema folder deletion completion.
            remove {
                SchemaFolderDeleteCompletedEventHandler observed = this.schemaFolderDeleteCompleted;
                SchemaFolderDeleteCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    SchemaFolderDeleteCompletedEventHandler remaining = ((SchemaFolderDeleteCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    // Detaching removes the reference to the handler's target. Once no other
                    // references remain, that object can be collected.
                    observed = System.Threading.Interlocked.CompareExchange(ref this.schemaFolderDeleteCompleted, remaining, snapshot);
                }
                while ((observed != snapshot));
            }
        }
        
        /// <summary>
        /// Subscription pair for schema folder field-info completion.
        /// </summary>
        public event SchemaFolderGetFieldInfoCompletedEventHandler SchemaFolderGetFieldInfoCompleted {
            add {
                SchemaFolderGetFieldInfoCompletedEventHandler observed = this.schemaFolderGetFieldInfoCompleted;
                SchemaFolderGetFieldInfoCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    // Combine is called on every pass, even when value is null. In that case
                    // combined equals snapshot, and the exchange writes it back unchanged.
                    SchemaFolderGetFieldInfoCompletedEventHandler combined = ((SchemaFolderGetFieldInfoCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange(ref this.schemaFolderGetFieldInfoCompleted, combined, snapshot);
                }
                while ((observed != snapshot));
            }
            // Remove pair for schema folder field-info completion.
            remove {
                SchemaFolderGetFieldInfoCompletedEventHandler observed = this.schemaFolderGetFieldInfoCompleted;
                SchemaFolderGetFieldInfoCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    SchemaFolderGetFieldInfoCompletedEventHandler remaining = ((SchemaFolderGetFieldInfoCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    // Removing from a null field gives Remove(null, value), which is null, so the
                    // field stays null and the loop ends at once.
                    observed = System.Threading.Interlocked.CompareExchange(ref this.schemaFolderGetFieldInfoCompleted, remaining, snapshot);
                }
                while ((observed != snapshot));
            }
        }
        
        /// <summary>
        /// Subscription pair for schema folder field-options completion.
        /// </summary>
        public event SchemaFolderGetFieldOptionsCompletedEventHandler SchemaFolderGetFieldOptionsCompleted {
            add {
                SchemaFolderGetFieldOptionsCompletedEventHandler observed = this.schemaFolderGetFieldOptionsCompleted;
                SchemaFolderGetFieldOptionsCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    // Appends value after the existing handlers and publishes the result only if
                    // no other thread has changed the field since it was read.
                    SchemaFolderGetFieldOptionsCompletedEventHandler combined = ((SchemaFolderGetFieldOptionsCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange(ref this.schemaFolderGetFieldOptionsCompleted, combined, snapshot);
                }
                while ((observed != snapshot));
            }
            // Remove pair for schema folder field-options completion.
            remove {
                SchemaFolderGetFieldOptionsCompletedEventHandler observed = this.schemaFolderGetFieldOptionsCompleted;
                SchemaFolderGetFieldOptionsCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    SchemaFolderGetFieldOptionsCompletedEventHandler remaining = ((SchemaFolderGetFieldOptionsCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    // Drops the last occurrence of value and publishes the shorter list under the
                    // same compare-and-swap check.
                    observed = System.Threading.Interlocked.CompareExchange(ref this.schemaFolderGetFieldOptionsCompleted, remaining, snapshot);
                }
                while ((observed != snapshot));
            }
        }
        
        /// <summary>
        /// Subscription pair for the schema folder create-or-update completion handlers.
        /// </summary>
        public event SchemaFolderCreateOrUpdateCompletedEventHandler SchemaFolderCreateOrUpdateCompleted {
            add {
                SchemaFolderCreateOrUpdateCompletedEventHandler observed = this.schemaFolderCreateOrUpdateCompleted;
                SchemaFolderCreateOrUpdateCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    // As in every add accessor here, the new list is the old list followed by
                    // value's entries, in that order.
                    SchemaFolderCreateOrUpdateCompletedEventHandler combined = ((SchemaFolderCreateOrUpdateCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange(ref this.schemaFolderCreateOrUpdateCompleted, combined, snapshot);
                }
                while ((observed != snapshot));
            }
            // Remove pair for schema folder create-or-update completion.
            remove {
                SchemaFolderCreateOrUpdateCompletedEventHandler observed = this.schemaFolderCreateOrUpdateCompleted;
                SchemaFolderCreateOrUpdateCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    SchemaFolderCreateOrUpdateCompletedEventHandler remaining = ((SchemaFolderCreateOrUpdateCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    // The loop retries only on interference. An uncontended call makes exactly one
                    // Remove and one CompareExchange.
                    observed = System.Threading.Interlocked.CompareExchange(ref this.schemaFolderCreateOrUpdateCompleted, remaining, snapshot);
                }
                while ((observed != snapshot));
            }
        }
        
        /// <summary>
        /// Subscription pair for configuration read completion, the first of four configuration
        /// events.
        /// </summary>
        public event ConfigurationReadCompletedEventHandler ConfigurationReadCompleted {
            add {
                ConfigurationReadCompletedEventHandler observed = this.configurationReadCompleted;
                ConfigurationReadCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    // A failed exchange returns the current list, which becomes the next snapshot.
                    // The retry needs no separate read of the field.
                    ConfigurationReadCompletedEventHandler combined = ((ConfigurationReadCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange(ref this.configurationReadCompleted, combined, snapshot);
                }
                while ((observed != snapshot));
            }
            // Remove pair for configuration read completion.
            remove {
                ConfigurationReadCompletedEventHandler observed = this.configurationReadCompleted;
                ConfigurationReadCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    ConfigurationReadCompletedEventHandler remaining = ((ConfigurationReadCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    // Publishes the list without value, or the unchanged list if value was not
                    // subscribed.
                    observed = System.Threading.Interlocked.CompareExchange(ref this.configurationReadCompleted, remaining, snapshot);
                }
                while ((observed != snapshot));
            }
        }
        
        /// <summary>
        /// Subscription pair for configuration save completion.
        /// </summary>
        public event ConfigurationSaveCompletedEventHandler ConfigurationSaveCompleted {
            add {
                ConfigurationSaveCompletedEventHandler observed = this.configurationSaveCompleted;
                ConfigurationSaveCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    // Subscribing the same method through two separately created delegates still
                    // adds two entries, because Combine appends without comparing them.
                    ConfigurationSaveCompletedEventHandler combined = ((ConfigurationSaveCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange(ref this.configurationSaveCompleted, combined, snapshot);
                }
                while ((observed != snapshot));
            }
            // Remove pair for configuration save completion.
            remove {
                ConfigurationSaveCompletedEventHandler observed = this.configurationSaveCompleted;
                ConfigurationSaveCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    ConfigurationSaveCompletedEventHandler remaining = ((ConfigurationSaveCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    // One Remove call takes out only one of two equal entries, namely the later
                    // one.
                    observed = System.Threading.Interlocked.CompareExchange(ref this.configurationSaveCompleted, remaining, snapshot);
                }
                while ((observed != snapshot));
            }
        }
        
        /// <summary>
        /// Subscription pair for configuration-setting get completion.
        /// </summary>
        public event ConfigurationSettingGetCompletedEventHandler ConfigurationSettingGetCompleted {
            add {
                ConfigurationSettingGetCompletedEventHandler observed = this.configurationSettingGetCompleted;
                ConfigurationSettingGetCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    // Builds the extended list from the snapshot, leaving the original delegate
                    // intact for any thread still using it.
                    ConfigurationSettingGetCompletedEventHandler combined = ((ConfigurationSettingGetCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange(ref this.configurationSettingGetCompleted, combined, snapshot);
                }
                while ((observed != snapshot));
            }
            // Remove pair for configuration-setting get completion.
            remove {
                ConfigurationSettingGetCompletedEventHandler observed = this.configurationSettingGetCompleted;
                ConfigurationSettingGetCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    ConfigurationSettingGetCompletedEventHandler remaining = ((ConfigurationSettingGetCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    // Installs the reduced list only if the field is still the snapshot, and
                    // otherwise retries with the list found there.
                    observed = System.Threading.Interlocked.CompareExchange(ref this.configurationSettingGetCompleted, remaining, snapshot);
                }
                while ((observed != snapshot));
            }
        }
        
        /// <summary>
        /// Subscription pair for configuration-setting set completion.
        /// </summary>
        public event ConfigurationSettingSetCompletedEventHandler ConfigurationSettingSetCompleted {
            add {
                ConfigurationSettingSetCompletedEventHandler observed = this.configurationSettingSetCompleted;
                ConfigurationSettingSetCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    // Combining with a null value returns the snapshot as is, so a null
                    // subscription is a no-op that takes one pass.
                    ConfigurationSettingSetCompletedEventHandler combined = ((ConfigurationSettingSetCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange(ref this.configurationSettingSetCompleted, combined, snapshot);
                }
                while ((observed != snapshot));
            }
            // Remove pair for configuration-setting set completion.
            remove {
                ConfigurationSettingSetCompletedEventHandler observed = this.configurationSettingSetCompleted;
                ConfigurationSettingSetCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    ConfigurationSettingSetCompletedEventHandler remaining = ((ConfigurationSettingSetCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    // The loop ends once the exchange finds the field equal to the snapshot the
                    // removal used.
                    observed = System.Threading.Interlocked.CompareExchange(ref this.configurationSettingSetCompleted, remaining, snapshot);
                }
                while ((observed != snapshot));
            }
        }
        
        /// <summary>
        /// Subscription pair for user creation completion, the first of five user events.
        /// </summary>
        public event UserCreateCompletedEventHandler UserCreateCompleted {
            add {
                UserCreateCompletedEventHandler observed = this.userCreateCompleted;
                UserCreateCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    // Handlers accumulate in subscription order. The first handler added is the
                    // first one invoked.
                    UserCreateCompletedEventHandler combined = ((UserCreateCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange(ref this.userCreateCompleted, combined, snapshot);
                }
                while ((observed != snapshot));
            }
            // Remove pair for user creation completion.
            remove {
                UserCreateCompletedEventHandler observed = this.userCreateCompleted;
                UserCreateCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    UserCreateCompletedEventHandler remaining = ((UserCreateCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    // When this removes the last remaining handler, the field returns to null, as
                    // it was before any subscription.
                    observed = System.Threading.Interlocked.CompareExchange(ref this.userCreateCompleted, remaining, snapshot);
                }
                while ((observed != snapshot));
            }
        }
        
        /// <summary>
        /// Subscription pair for user read completion.
        /// </summary>
        public event UserReadCompletedEventHandler UserReadCompleted {
            add {
                UserReadCompletedEventHandler observed = this.userReadCompleted;
                UserReadCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    // Each add produces a new delegate whose length is the snapshot's length plus
                    // value's length. For example, 2 existing handlers plus 1 gives 3.
                    UserReadCompletedEventHandler combined = ((UserReadCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange(ref this.userReadCompleted, combined, snapshot);
                }
                while ((observed != snapshot));
            }
            // Remove pair for user read completion.
            remove {
                UserReadCompletedEventHandler observed = this.userReadCompleted;
                UserReadCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    UserReadCompletedEventHandler remaining = ((UserReadCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    // A successful match shortens the list by value's length, for example from 3
                    // entries to 2. With no match, the list stays at 3.
                    observed = System.Threading.Interlocked.CompareExchange(ref this.userReadCompleted, remaining, snapshot);
                }
                while ((observed != snapshot));
            }
        }
        
        /// <summary>
        /// Subscription pair for user update completion.
        /// </summary>
        public event UserUpdateCompletedEventHandler UserUpdateCompleted {
            add {
                UserUpdateCompletedEventHandler observed = this.userUpdateCompleted;
                UserUpdateCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    // Concurrent adds from many threads each land exactly once. Every thread
                    // retries until its exchange finds the list it extended.
                    UserUpdateCompletedEventHandler combined = ((UserUpdateCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange(ref this.userUpdateCompleted, combined, snapshot);
                }
                while ((observed != snapshot));
            }
            // Remove pair for user update completion.
            remove {
                UserUpdateCompletedEventHandler observed = this.userUpdateCompleted;
                UserUpdateCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    UserUpdateCompletedEventHandler remaining = ((UserUpdateCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    // A removal racing with an add of the same handler ends with whichever
                    // exchange was applied last, built on the other's result.
                    observed = System.Threading.Interlocked.CompareExchange(ref this.userUpdateCompleted, remaining, snapshot);
                }
                while ((observed != snapshot));
            }
        }
        
        /// <summary>
        /// Subscription pair for user deletion completion.
        /// </summary>
        public event UserDeleteCompletedEventHandler UserDeleteCompleted {
            add {
                UserDeleteCompletedEventHandler observed = this.userDeleteCompleted;
                UserDeleteCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    // Builds the candidate list for this attempt. It is discarded if the exchange
                    // below finds the field changed.
                    UserDeleteCompletedEventHandler combined = ((UserDeleteCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange(ref this.userDeleteCompleted, combined, snapshot);
                }
                while ((observed != snapshot));
            }
            // Remove pair for user deletion completion.
            remove {
                UserDeleteCompletedEventHandler observed = this.userDeleteCompleted;
                UserDeleteCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    UserDeleteCompletedEventHandler remaining = ((UserDeleteCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    // Publishes the candidate list only if no other update came first, and
                    // otherwise loops with the newer value.
                    observed = System.Threading.Interlocked.CompareExchange(ref this.userDeleteCompleted, remaining, snapshot);
                }
                while ((observed != snapshot));
            }
        }
        
        /// <summary>
        /// Subscription pair for user field-info completion, the last event in this file, built
        /// exactly like the rest.
        /// </summary>
        public event UserGetFieldInfoCompletedEventHandler UserGetFieldInfoCompleted {
            add {
                UserGetFieldInfoCompletedEventHandler observed = this.userGetFieldInfoCompleted;
                UserGetFieldInfoCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    // Appends value to the current handlers, or returns value alone when none are
                    // attached yet.
                    UserGetFieldInfoCompletedEventHandler combined = ((UserGetFieldInfoCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange(ref this.userGetFieldInfoCompleted, combined, snapshot);
                }
                while ((observed != snapshot));
            }
            // Remove pair for user field-info completion.
            remove {
                UserGetFieldInfoCompletedEventHandler observed = this.userGetFieldInfoCompleted;
                UserGetFieldInfoCompletedEventHandler snapshot;
                do {
                    snapshot = observed;
                    UserGetFieldInfoCompletedEventHandler remaining = ((UserGetFieldInfoCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    // Swaps in the list without value, retrying against any list another thread
                    // installed between the read and the exchange.
                    observed = System.Threading.Interlocked.CompareExchange(ref this.userGetFieldInfoCompleted, remaining, snapshot);
                }
                while ((observed != snapshot));
            }
        }
    }
}
