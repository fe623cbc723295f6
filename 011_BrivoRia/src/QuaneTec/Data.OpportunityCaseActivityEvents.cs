namespace BrivoRia.QuaneTec {
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.Web.Services;
    
    
    public partial class Data : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Subscribing and unsubscribing run without a lock. Each accessor reads the backing field,
        /// builds a new delegate, and publishes it with a compare-and-swap retry loop, so callers
        /// on any thread can change handlers while a call completes. The same pattern repeats for
        /// every event in this class.
        /// </summary>
        public event DocumentGetFieldInfoCompletedEventHandler DocumentGetFieldInfoCompleted {
            add {
                // The loop exit compares references through object casts. Delegate equality
                // compares invocation lists by content, so two distinct lists with the same
                // targets would compare equal and end the loop even though the exchange had
                // failed. Every accessor below relies on this reference check.
                DocumentGetFieldInfoCompletedEventHandler snapshot;
                DocumentGetFieldInfoCompletedEventHandler observed = documentGetFieldInfoCompleted;
                do {
                    snapshot = observed;
                    // Delegates are immutable, so Combine builds a new invocation list and leaves
                    // the snapshot untouched. Discarding it after a failed exchange is harmless. A
                    // null value returns the snapshot unchanged, and a null snapshot returns value
                    // alone, so the first subscriber needs no special case.
                    DocumentGetFieldInfoCompletedEventHandler combined = ((DocumentGetFieldInfoCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    // CompareExchange stores the combined list in the field only if the field still holds the
                    // snapshot taken on the previous pass, and it returns whatever the field held just
                    // before. If another thread subscribed or unsubscribed in between, the return
                    // value differs from the snapshot, the loop repeats with the fresh value, and
                    // no subscription is lost.
                    observed = System.Threading.Interlocked.CompareExchange<DocumentGetFieldInfoCompletedEventHandler>(ref documentGetFieldInfoCompleted, combined, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
            // The remove accessor mirrors add on the same field documentGetFieldInfoCompleted. Both must target the same
            // field, or an unsubscribe would never reach the list that add built.
            remove {
                DocumentGetFieldInfoCompletedEventHandler snapshot;
                DocumentGetFieldInfoCompletedEventHandler observed = documentGetFieldInfoCompleted;
                do {
                    snapshot = observed;
                    // Remove takes out the last occurrence of value only. If a handler was added
                    // twice, one removal leaves one copy still subscribed. If value is not in the
                    // list, the same instance comes back and the exchange rewrites the field with what it
                    // already held. Removing the only handler yields null.
                    DocumentGetFieldInfoCompletedEventHandler remaining = ((DocumentGetFieldInfoCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    // Removal needs the same retry as addition. A plain assignment here could
                    // overwrite a handler that another thread added after the snapshot was read.
                    observed = System.Threading.Interlocked.CompareExchange<DocumentGetFieldInfoCompletedEventHandler>(ref documentGetFieldInfoCompleted, remaining, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
        }
        
        /// <summary>
        /// This event and the ones below use the same lock-free pattern, each with its own backing
        /// field. Pairing the wrong field in an add or remove would silently route handlers to
        /// another event's list.
        /// </summary>
        public event DocumentGetFieldOptionsCompletedEventHandler DocumentGetFieldOptionsCompleted {
            add {
                DocumentGetFieldOptionsCompletedEventHandler snapshot;
                DocumentGetFieldOptionsCompletedEventHandler observed = documentGetFieldOptionsCompleted;
                do {
                    snapshot = observed;
                    // Combine appends, so handlers run in subscription order. Adding the same
                    // handler twice makes it run twice per completion.
                    DocumentGetFieldOptionsCompletedEventHandler combined = ((DocumentGetFieldOptionsCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    // The return value is the field's prior content. Equality with the snapshot,
                    // checked by reference below, means the new list was published.
                    observed = System.Threading.Interlocked.CompareExchange<DocumentGetFieldOptionsCompletedEventHandler>(ref documentGetFieldOptionsCompleted, combined, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
            // Unsubscribing a handler that was never added leaves documentGetFieldOptionsCompleted as it was, not an error.
            remove {
                DocumentGetFieldOptionsCompletedEventHandler snapshot;
                DocumentGetFieldOptionsCompletedEventHandler observed = documentGetFieldOptionsCompleted;
                do {
                    snapshot = observed;
                    // When the last handler goes, the field becomes null, and any code raising this event
                    // must tolerate that.
                    DocumentGetFieldOptionsCompletedEventHandler remaining = ((DocumentGetFieldOptionsCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange<DocumentGetFieldOptionsCompletedEventHandler>(ref documentGetFieldOptionsCompleted, remaining, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
        }
        
        /// <summary>
        /// The completion event for file uploads. Thread-safe add and remove go through the backing
        /// field uploadFileCompleted.
        /// </summary>
        public event UploadFileCompletedEventHandler UploadFileCompleted {
            add {
                UploadFileCompletedEventHandler snapshot;
                UploadFileCompletedEventHandler observed = uploadFileCompleted;
                do {
                    snapshot = observed;
                    // value may arrive from any thread. The snapshot in snapshot is only a local
                    // copy, and the shared state changes only through the exchange.
                    UploadFileCompletedEventHandler combined = ((UploadFileCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    // A contended exchange only costs another pass. The loop ends once no other
                    // writer touched uploadFileCompleted between the read and the swap.
                    observed = System.Threading.Interlocked.CompareExchange<UploadFileCompletedEventHandler>(ref uploadFileCompleted, combined, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
            // Unsubscribing from uploadFileCompleted uses the same swap so that concurrent subscriptions survive a
            // removal.
            remove {
                UploadFileCompletedEventHandler snapshot;
                UploadFileCompletedEventHandler observed = uploadFileCompleted;
                do {
                    snapshot = observed;
                    // Removal matches by delegate equality: the same method on the same target, or
                    // the same static method. A new lambda with identical code does not match one
                    // added earlier.
                    UploadFileCompletedEventHandler remaining = ((UploadFileCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange<UploadFileCompletedEventHandler>(ref uploadFileCompleted, remaining, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
        }
        
        /// <summary>
        /// The completion event for document copies, backed by documentCopyCompleted.
        /// </summary>
        public event DocumentCopyCompletedEventHandler DocumentCopyCompleted {
            add {
                DocumentCopyCompletedEventHandler snapshot;
                DocumentCopyCompletedEventHandler observed = documentCopyCompleted;
                do {
                    snapshot = observed;
                    DocumentCopyCompletedEventHandler combined = ((DocumentCopyCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    // The exchange succeeds only if documentCopyCompleted is reference-identical to snapshot.
                    // Otherwise the freshly read list seeds the next attempt.
                    observed = System.Threading.Interlocked.CompareExchange<DocumentCopyCompletedEventHandler>(ref documentCopyCompleted, combined, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
            // The remove accessor for documentCopyCompleted. The null and duplicate rules match the other remove
            // accessors.
            remove {
                DocumentCopyCompletedEventHandler snapshot;
                DocumentCopyCompletedEventHandler observed = documentCopyCompleted;
                do {
                    snapshot = observed;
                    DocumentCopyCompletedEventHandler remaining = ((DocumentCopyCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange<DocumentCopyCompletedEventHandler>(ref documentCopyCompleted, remaining, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
        }
        
        /// <summary>
        /// The completion event for opportunity creation, backed by opportunityCreateCompleted.
        /// </summary>
        public event OpportunityCreateCompletedEventHandler OpportunityCreateCompleted {
            add {
                OpportunityCreateCompletedEventHandler snapshot;
                OpportunityCreateCompletedEventHandler observed = opportunityCreateCompleted;
                do {
                    snapshot = observed;
                    OpportunityCreateCompletedEventHandler combined = ((OpportunityCreateCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    // The retry keeps concurrent adds to opportunityCreateCompleted from dropping each other's handlers.
                    observed = System.Threading.Interlocked.CompareExchange<OpportunityCreateCompletedEventHandler>(ref opportunityCreateCompleted, combined, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
            // The remove accessor for opportunityCreateCompleted. Only the last matching occurrence is taken out on each
            // call.
            remove {
                OpportunityCreateCompletedEventHandler snapshot;
                OpportunityCreateCompletedEventHandler observed = opportunityCreateCompleted;
                do {
                    snapshot = observed;
                    OpportunityCreateCompletedEventHandler remaining = ((OpportunityCreateCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange<OpportunityCreateCompletedEventHandler>(ref opportunityCreateCompleted, remaining, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
        }
        
        /// <summary>
        /// The completion event for opportunity reads, backed by opportunityReadCompleted.
        /// </summary>
        public event OpportunityReadCompletedEventHandler OpportunityReadCompleted {
            add {
                OpportunityReadCompletedEventHandler snapshot;
                OpportunityReadCompletedEventHandler observed = opportunityReadCompleted;
                do {
                    snapshot = observed;
                    OpportunityReadCompletedEventHandler combined = ((OpportunityReadCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    // This publishes the combined list only if opportunityReadCompleted has not moved since observed
                    // was read.
                    observed = System.Threading.Interlocked.CompareExchange<OpportunityReadCompletedEventHandler>(ref opportunityReadCompleted, combined, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
            // The remove accessor for opportunityReadCompleted. An empty result leaves it null.
            remove {
                OpportunityReadCompletedEventHandler snapshot;
                OpportunityReadCompletedEventHandler observed = opportunityReadCompleted;
                do {
                    snapshot = observed;
                    OpportunityReadCompletedEventHandler remaining = ((OpportunityReadCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange<OpportunityReadCompletedEventHandler>(ref opportunityReadCompleted, remaining, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
        }
        
        /// <summary>
        /// The completion event for opportunity updates, backed by opportunityUpdateCompleted.
        /// </summary>
        public event OpportunityUpdateCompletedEventHandler OpportunityUpdateCompleted {
            add {
                OpportunityUpdateCompletedEventHandler snapshot;
                OpportunityUpdateCompletedEventHandler observed = opportunityUpdateCompleted;
                do {
                    snapshot = observed;
                    OpportunityUpdateCompletedEventHandler combined = ((OpportunityUpdateCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    // CompareExchange is generic over the handler type, so no cast is needed on
                    // the field itself, only on the Combine result above.
                    observed = System.Threading.Interlocked.CompareExchange<OpportunityUpdateCompletedEventHandler>(ref opportunityUpdateCompleted, combined, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
            // The remove accessor for opportunityUpdateCompleted. A missing handler is a no-op.
            remove {
                OpportunityUpdateCompletedEventHandler snapshot;
                OpportunityUpdateCompletedEventHandler observed = opportunityUpdateCompleted;
                do {
                    snapshot = observed;
                    OpportunityUpdateCompletedEventHandler remaining = ((OpportunityUpdateCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange<OpportunityUpdateCompletedEventHandler>(ref opportunityUpdateCompleted, remaining, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
        }
        
        /// <summary>
        /// The completion event for opportunity deletion, backed by opportunityDeleteCompleted.
        /// </summary>
        public event OpportunityDeleteCompletedEventHandler OpportunityDeleteCompleted {
            add {
                OpportunityDeleteCompletedEventHandler snapshot;
                OpportunityDeleteCompletedEventHandler observed = opportunityDeleteCompleted;
                do {
                    snapshot = observed;
                    OpportunityDeleteCompletedEventHandler combined = ((OpportunityDeleteCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    // The retry loop keeps opportunityDeleteCompleted consistent under concurrent subscription.
                    observed = System.Threading.Interlocked.CompareExchange<OpportunityDeleteCompletedEventHandler>(ref opportunityDeleteCompleted, combined, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
            // The remove accessor for opportunityDeleteCompleted. The exchange guards against overwriting a concurrent
            // add.
            remove {
                OpportunityDeleteCompletedEventHandler snapshot;
                OpportunityDeleteCompletedEventHandler observed = opportunityDeleteCompleted;
                do {
                    snapshot = observed;
                    OpportunityDeleteCompletedEventHandler remaining = ((OpportunityDeleteCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange<OpportunityDeleteCompletedEventHandler>(ref opportunityDeleteCompleted, remaining, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
        }
        
        /// <summary>
        /// The completion event for opportunity field-info calls, backed by opportunityGetFieldInfoCompleted.
        /// </summary>
        public event OpportunityGetFieldInfoCompletedEventHandler OpportunityGetFieldInfoCompleted {
            add {
                OpportunityGetFieldInfoCompletedEventHandler snapshot;
                OpportunityGetFieldInfoCompletedEventHandler observed = opportunityGetFieldInfoCompleted;
                do {
                    snapshot = observed;
                    OpportunityGetFieldInfoCompletedEventHandler combined = ((OpportunityGetFieldInfoCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    // This publishes to opportunityGetFieldInfoCompleted only if the snapshot is still current.
                    observed = System.Threading.Interlocked.CompareExchange<OpportunityGetFieldInfoCompletedEventHandler>(ref opportunityGetFieldInfoCompleted, combined, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
            // The remove accessor for opportunityGetFieldInfoCompleted. A handler added twice needs two removals.
            remove {
                OpportunityGetFieldInfoCompletedEventHandler snapshot;
                OpportunityGetFieldInfoCompletedEventHandler observed = opportunityGetFieldInfoCompleted;
                do {
                    snapshot = observed;
                    OpportunityGetFieldInfoCompletedEventHandler remaining = ((OpportunityGetFieldInfoCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange<OpportunityGetFieldInfoCompletedEventHandler>(ref opportunityGetFieldInfoCompleted, remaining, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
        }
        
        /// <summary>
        /// The completion event for opportunity field-options calls, backed by opportunityGetFieldOptionsCompleted.
        /// </summary>
        public event OpportunityGetFieldOptionsCompletedEventHandler OpportunityGetFieldOptionsCompleted {
            add {
                OpportunityGetFieldOptionsCompletedEventHandler snapshot;
                OpportunityGetFieldOptionsCompletedEventHandler observed = opportunityGetFieldOptionsCompleted;
                do {
                    snapshot = observed;
                    OpportunityGetFieldOptionsCompletedEventHandler combined = ((OpportunityGetFieldOptionsCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    // The reference check after this call decides whether to retry.
                    observed = System.Threading.Interlocked.CompareExchange<OpportunityGetFieldOptionsCompletedEventHandler>(ref opportunityGetFieldOptionsCompleted, combined, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
            // The remove accessor for opportunityGetFieldOptionsCompleted. Removing the final handler sets it to null.
            remove {
                OpportunityGetFieldOptionsCompletedEventHandler snapshot;
                OpportunityGetFieldOptionsCompletedEventHandler observed = opportunityGetFieldOptionsCompleted;
                do {
                    snapshot = observed;
                    OpportunityGetFieldOptionsCompletedEventHandler remaining = ((OpportunityGetFieldOptionsCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange<OpportunityGetFieldOptionsCompletedEventHandler>(ref opportunityGetFieldOptionsCompleted, remaining, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
        }
        
        /// <summary>
        /// The completion event for case creation, backed by caseCreateCompleted.
        /// </summary>
        public event CaseCreateCompletedEventHandler CaseCreateCompleted {
            add {
                CaseCreateCompletedEventHandler snapshot;
                CaseCreateCompletedEventHandler observed = caseCreateCompleted;
                do {
                    snapshot = observed;
                    CaseCreateCompletedEventHandler combined = ((CaseCreateCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    // The swap on caseCreateCompleted retries until no competing writer intervenes.
                    observed = System.Threading.Interlocked.CompareExchange<CaseCreateCompletedEventHandler>(ref caseCreateCompleted, combined, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
            // The remove accessor for caseCreateCompleted, using the same last-occurrence semantics.
            remove {
                CaseCreateCompletedEventHandler snapshot;
                CaseCreateCompletedEventHandler observed = caseCreateCompleted;
                do {
                    snapshot = observed;
                    CaseCreateCompletedEventHandler remaining = ((CaseCreateCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange<CaseCreateCompletedEventHandler>(ref caseCreateCompleted, remaining, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
        }
        
        /// <summary>
        /// The completion event for case reads, backed by caseReadCompleted.
        /// </summary>
        public event CaseReadCompletedEventHandler CaseReadCompleted {
            add {
                CaseReadCompletedEventHandler snapshot;
                CaseReadCompletedEventHandler observed = caseReadCompleted;
                do {
                    snapshot = observed;
                    CaseReadCompletedEventHandler combined = ((CaseReadCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    // A failed exchange returns the current caseReadCompleted, which becomes the next snapshot.
                    observed = System.Threading.Interlocked.CompareExchange<CaseReadCompletedEventHandler>(ref caseReadCompleted, combined, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
            // The remove accessor for caseReadCompleted. It is a no-op if the handler is absent.
            remove {
                CaseReadCompletedEventHandler snapshot;
                CaseReadCompletedEventHandler observed = caseReadCompleted;
                do {
                    snapshot = observed;
                    CaseReadCompletedEventHandler remaining = ((CaseReadCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange<CaseReadCompletedEventHandler>(ref caseReadCompleted, remaining, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
        }
        
        /// <summary>
        /// The completion event for case updates, backed by caseUpdateCompleted.
        /// </summary>
        public event CaseUpdateCompletedEventHandler CaseUpdateCompleted {
            add {
                CaseUpdateCompletedEventHandler snapshot;
                CaseUpdateCompletedEventHandler observed = caseUpdateCompleted;
                do {
                    snapshot = observed;
                    CaseUpdateCompletedEventHandler combined = ((CaseUpdateCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    // The combined list replaces caseUpdateCompleted atomically, or the loop tries again.
                    observed = System.Threading.Interlocked.CompareExchange<CaseUpdateCompletedEventHandler>(ref caseUpdateCompleted, combined, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
            // The remove accessor for caseUpdateCompleted. Concurrent adds are preserved.
            remove {
                CaseUpdateCompletedEventHandler snapshot;
                CaseUpdateCompletedEventHandler observed = caseUpdateCompleted;
                do {
                    snapshot = observed;
                    CaseUpdateCompletedEventHandler remaining = ((CaseUpdateCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange<CaseUpdateCompletedEventHandler>(ref caseUpdateCompleted, remaining, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
        }
        
        /// <summary>
        /// The completion event for case deletion, backed by caseDeleteCompleted.
        /// </summary>
        public event CaseDeleteCompletedEventHandler CaseDeleteCompleted {
            add {
                CaseDeleteCompletedEventHandler snapshot;
                CaseDeleteCompletedEventHandler observed = caseDeleteCompleted;
                do {
                    snapshot = observed;
                    CaseDeleteCompletedEventHandler combined = ((CaseDeleteCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    // The exchange on caseDeleteCompleted follows the same compare-and-retry rule.
                    observed = System.Threading.Interlocked.CompareExchange<CaseDeleteCompletedEventHandler>(ref caseDeleteCompleted, combined, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
            // The remove accessor for caseDeleteCompleted. It may end up null.
            remove {
                CaseDeleteCompletedEventHandler snapshot;
                CaseDeleteCompletedEventHandler observed = caseDeleteCompleted;
                do {
                    snapshot = observed;
                    CaseDeleteCompletedEventHandler remaining = ((CaseDeleteCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange<CaseDeleteCompletedEventHandler>(ref caseDeleteCompleted, remaining, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
        }
        
        /// <summary>
        /// The completion event for case field-info calls, backed by caseGetFieldInfoCompleted.
        /// </summary>
        public event CaseGetFieldInfoCompletedEventHandler CaseGetFieldInfoCompleted {
            add {
                CaseGetFieldInfoCompletedEventHandler snapshot;
                CaseGetFieldInfoCompletedEventHandler observed = caseGetFieldInfoCompleted;
                do {
                    snapshot = observed;
                    CaseGetFieldInfoCompletedEventHandler combined = ((CaseGetFieldInfoCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    // This publishes only if caseGetFieldInfoCompleted still equals the snapshot by reference.
                    observed = System.Threading.Interlocked.CompareExchange<CaseGetFieldInfoCompletedEventHandler>(ref caseGetFieldInfoCompleted, combined, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
            // The remove accessor for caseGetFieldInfoCompleted.
            remove {
                CaseGetFieldInfoCompletedEventHandler snapshot;
                CaseGetFieldInfoCompletedEventHandler observed = caseGetFieldInfoCompleted;
                do {
                    snapshot = observed;
                    CaseGetFieldInfoCompletedEventHandler remaining = ((CaseGetFieldInfoCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange<CaseGetFieldInfoCompletedEventHandler>(ref caseGetFieldInfoCompleted, remaining, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
        }
        
        /// <summary>
        /// The completion event for case field-options calls, backed by caseGetFieldOptionsCompleted.
        /// </summary>
        public event CaseGetFieldOptionsCompletedEventHandler CaseGetFieldOptionsCompleted {
            add {
                CaseGetFieldOptionsCompletedEventHandler snapshot;
                CaseGetFieldOptionsCompletedEventHandler observed = caseGetFieldOptionsCompleted;
                do {
                    snapshot = observed;
                    CaseGetFieldOptionsCompletedEventHandler combined = ((CaseGetFieldOptionsCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    // The retry keeps handlers on caseGetFieldOptionsCompleted intact when threads race.
                    observed = System.Threading.Interlocked.CompareExchange<CaseGetFieldOptionsCompletedEventHandler>(ref caseGetFieldOptionsCompleted, combined, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
            // The remove accessor for caseGetFieldOptionsCompleted. A duplicate subscription loses one copy per call.
            remove {
                CaseGetFieldOptionsCompletedEventHandler snapshot;
                CaseGetFieldOptionsCompletedEventHandler observed = caseGetFieldOptionsCompleted;
                do {
                    snapshot = observed;
                    CaseGetFieldOptionsCompletedEventHandler remaining = ((CaseGetFieldOptionsCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange<CaseGetFieldOptionsCompletedEventHandler>(ref caseGetFieldOptionsCompleted, remaining, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
        }
        
        /// <summary>
        /// The completion event for appointment creation, backed by appointmentCreateCompleted.
        /// </summary>
        public event AppointmentCreateCompletedEventHandler AppointmentCreateCompleted {
            add {
                AppointmentCreateCompletedEventHandler snapshot;
                AppointmentCreateCompletedEventHandler observed = appointmentCreateCompleted;
                do {
                    snapshot = observed;
                    AppointmentCreateCompletedEventHandler combined = ((AppointmentCreateCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    // The swap on appointmentCreateCompleted retries until it lands.
                    observed = System.Threading.Interlocked.CompareExchange<AppointmentCreateCompletedEventHandler>(ref appointmentCreateCompleted, combined, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
            // The remove accessor for appointmentCreateCompleted.
            remove {
                AppointmentCreateCompletedEventHandler snapshot;
                AppointmentCreateCompletedEventHandler observed = appointmentCreateCompleted;
                do {
                    snapshot = observed;
                    AppointmentCreateCompletedEventHandler remaining = ((AppointmentCreateCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange<AppointmentCreateCompletedEventHandler>(ref appointmentCreateCompleted, remaining, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
        }
        
        /// <summary>
        /// The completion event for appointment reads, backed by appointmentReadCompleted.
        /// </summary>
        public event AppointmentReadCompletedEventHandler AppointmentReadCompleted {
            add {
                AppointmentReadCompletedEventHandler snapshot;
                AppointmentReadCompletedEventHandler observed = appointmentReadCompleted;
                do {
                    snapshot = observed;
                    AppointmentReadCompletedEventHandler combined = ((AppointmentReadCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    // A failed exchange hands back the newer appointmentReadCompleted for another pass.
                    observed = System.Threading.Interlocked.CompareExchange<AppointmentReadCompletedEventHandler>(ref appointmentReadCompleted, combined, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
            // The remove accessor for appointmentReadCompleted. Removing an absent handler changes nothing.
            remove {
                AppointmentReadCompletedEventHandler snapshot;
                AppointmentReadCompletedEventHandler observed = appointmentReadCompleted;
                do {
                    snapshot = observed;
                    AppointmentReadCompletedEventHandler remaining = ((AppointmentReadCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange<AppointmentReadCompletedEventHandler>(ref appointmentReadCompleted, remaining, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
        }
        
        /// <summary>
        /// The completion event for appointment updates, backed by appointmentUpdateCompleted.
        /// </summary>
        public event AppointmentUpdateCompletedEventHandler AppointmentUpdateCompleted {
            add {
                AppointmentUpdateCompletedEventHandler snapshot;
                AppointmentUpdateCompletedEventHandler observed = appointmentUpdateCompleted;
                do {
                    snapshot = observed;
                    AppointmentUpdateCompletedEventHandler combined = ((AppointmentUpdateCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    // The combined list is published to appointmentUpdateCompleted only on an unchanged snapshot.
                    observed = System.Threading.Interlocked.CompareExchange<AppointmentUpdateCompletedEventHandler>(ref appointmentUpdateCompleted, combined, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
            // The remove accessor for appointmentUpdateCompleted.
            remove {
                AppointmentUpdateCompletedEventHandler snapshot;
                AppointmentUpdateCompletedEventHandler observed = appointmentUpdateCompleted;
                do {
                    snapshot = observed;
                    AppointmentUpdateCompletedEventHandler remaining = ((AppointmentUpdateCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange<AppointmentUpdateCompletedEventHandler>(ref appointmentUpdateCompleted, remaining, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
        }
        
        /// <summary>
        /// The completion event for appointment deletion, backed by appointmentDeleteCompleted.
        /// </summary>
        public event AppointmentDeleteCompletedEventHandler AppointmentDeleteCompleted {
            add {
                AppointmentDeleteCompletedEventHandler snapshot;
                AppointmentDeleteCompletedEventHandler observed = appointmentDeleteCompleted;
                do {
                    snapshot = observed;
                    AppointmentDeleteCompletedEventHandler combined = ((AppointmentDeleteCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    // The compare-and-swap keeps concurrent subscribers to appointmentDeleteCompleted.
                    observed = System.Threading.Interlocked.CompareExchange<AppointmentDeleteCompletedEventHandler>(ref appointmentDeleteCompleted, combined, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
            // The remove accessor for appointmentDeleteCompleted. It leaves null once empty.
            remove {
                AppointmentDeleteCompletedEventHandler snapshot;
                AppointmentDeleteCompletedEventHandler observed = appointmentDeleteCompleted;
                do {
                    snapshot = observed;
                    AppointmentDeleteCompletedEventHandler remaining = ((AppointmentDeleteCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange<AppointmentDeleteCompletedEventHandler>(ref appointmentDeleteCompleted, remaining, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
        }
        
        /// <summary>
        /// The completion event for appointment field-info calls, backed by appointmentGetFieldInfoCompleted.
        /// </summary>
        public event AppointmentGetFieldInfoCompletedEventHandler AppointmentGetFieldInfoCompleted {
            add {
                AppointmentGetFieldInfoCompletedEventHandler snapshot;
                AppointmentGetFieldInfoCompletedEventHandler observed = appointmentGetFieldInfoCompleted;
                do {
                    snapshot = observed;
                    AppointmentGetFieldInfoCompletedEventHandler combined = ((AppointmentGetFieldInfoCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    // The loop repeats while another thread changes appointmentGetFieldInfoCompleted between the read and the
                    // swap.
                    observed = System.Threading.Interlocked.CompareExchange<AppointmentGetFieldInfoCompletedEventHandler>(ref appointmentGetFieldInfoCompleted, combined, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
            // The remove accessor for appointmentGetFieldInfoCompleted.
            remove {
                AppointmentGetFieldInfoCompletedEventHandler snapshot;
                AppointmentGetFieldInfoCompletedEventHandler observed = appointmentGetFieldInfoCompleted;
                do {
                    snapshot = observed;
                    AppointmentGetFieldInfoCompletedEventHandler remaining = ((AppointmentGetFieldInfoCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange<AppointmentGetFieldInfoCompletedEventHandler>(ref appointmentGetFieldInfoCompleted, remaining, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
        }
        
        /// <summary>
        /// The completion event for appointment field-options calls, backed by appointmentGetFieldOptionsCompleted.
        /// </summary>
        public event AppointmentGetFieldOptionsCompletedEventHandler AppointmentGetFieldOptionsCompleted {
            add {
                AppointmentGetFieldOptionsCompletedEventHandler snapshot;
                AppointmentGetFieldOptionsCompletedEventHandler observed = appointmentGetFieldOptionsCompleted;
                do {
                    snapshot = observed;
                    AppointmentGetFieldOptionsCompletedEventHandler combined = ((AppointmentGetFieldOptionsCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    // This publishes to appointmentGetFieldOptionsCompleted atomically.
                    observed = System.Threading.Interlocked.CompareExchange<AppointmentGetFieldOptionsCompletedEventHandler>(ref appointmentGetFieldOptionsCompleted, combined, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
            // The remove accessor for appointmentGetFieldOptionsCompleted. Only the last matching entry is removed.
            remove {
                AppointmentGetFieldOptionsCompletedEventHandler snapshot;
                AppointmentGetFieldOptionsCompletedEventHandler observed = appointmentGetFieldOptionsCompleted;
                do {
                    snapshot = observed;
                    AppointmentGetFieldOptionsCompletedEventHandler remaining = ((AppointmentGetFieldOptionsCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange<AppointmentGetFieldOptionsCompletedEventHandler>(ref appointmentGetFieldOptionsCompleted, remaining, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
        }
        
        /// <summary>
        /// The completion event for free-time reads, backed by freeTimeReadCompleted.
        /// </summary>
        public event FreeTimeReadCompletedEventHandler FreeTimeReadCompleted {
            add {
                FreeTimeReadCompletedEventHandler snapshot;
                FreeTimeReadCompletedEventHandler observed = freeTimeReadCompleted;
                do {
                    snapshot = observed;
                    FreeTimeReadCompletedEventHandler combined = ((FreeTimeReadCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    // The swap on freeTimeReadCompleted retries on contention.
                    observed = System.Threading.Interlocked.CompareExchange<FreeTimeReadCompletedEventHandler>(ref freeTimeReadCompleted, combined, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
            // The remove accessor for freeTimeReadCompleted.
            remove {
                FreeTimeReadCompletedEventHandler snapshot;
                FreeTimeReadCompletedEventHandler observed = freeTimeReadCompleted;
                do {
                    snapshot = observed;
                    FreeTimeReadCompletedEventHandler remaining = ((FreeTimeReadCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange<FreeTimeReadCompletedEventHandler>(ref freeTimeReadCompleted, remaining, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
        }
        
        /// <summary>
        /// The completion event for free-time field-info calls, backed by freeTimeGetFieldInfoCompleted.
        /// </summary>
        public event FreeTimeGetFieldInfoCompletedEventHandler FreeTimeGetFieldInfoCompleted {
            add {
                FreeTimeGetFieldInfoCompletedEventHandler snapshot;
                FreeTimeGetFieldInfoCompletedEventHandler observed = freeTimeGetFieldInfoCompleted;
                do {
                    snapshot = observed;
                    FreeTimeGetFieldInfoCompletedEventHandler combined = ((FreeTimeGetFieldInfoCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    // The exchange on freeTimeGetFieldInfoCompleted succeeds only against an unchanged snapshot.
                    observed = System.Threading.Interlocked.CompareExchange<FreeTimeGetFieldInfoCompletedEventHandler>(ref freeTimeGetFieldInfoCompleted, combined, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
            // The remove accessor for freeTimeGetFieldInfoCompleted.
            remove {
                FreeTimeGetFieldInfoCompletedEventHandler snapshot;
                FreeTimeGetFieldInfoCompletedEventHandler observed = freeTimeGetFieldInfoCompleted;
                do {
                    snapshot = observed;
                    FreeTimeGetFieldInfoCompletedEventHandler remaining = ((FreeTimeGetFieldInfoCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange<FreeTimeGetFieldInfoCompletedEventHandler>(ref freeTimeGetFieldInfoCompleted, remaining, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
        }
        
        /// <summary>
        /// The completion event for free-time field-options calls, backed by freeTimeGetFieldOptionsCompleted.
        /// </summary>
        public event FreeTimeGetFieldOptionsCompletedEventHandler FreeTimeGetFieldOptionsCompleted {
            add {
                FreeTimeGetFieldOptionsCompletedEventHandler snapshot;
                FreeTimeGetFieldOptionsCompletedEventHandler observed = freeTimeGetFieldOptionsCompleted;
                do {
                    snapshot = observed;
                    FreeTimeGetFieldOptionsCompletedEventHandler combined = ((FreeTimeGetFieldOptionsCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    // The retry protects concurrent adds to freeTimeGetFieldOptionsCompleted.
                    observed = System.Threading.Interlocked.CompareExchange<FreeTimeGetFieldOptionsCompletedEventHandler>(ref freeTimeGetFieldOptionsCompleted, combined, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
            // The remove accessor for freeTimeGetFieldOptionsCompleted. Removing the final handler leaves null.
            remove {
                FreeTimeGetFieldOptionsCompletedEventHandler snapshot;
                FreeTimeGetFieldOptionsCompletedEventHandler observed = freeTimeGetFieldOptionsCompleted;
                do {
                    snapshot = observed;
                    FreeTimeGetFieldOptionsCompletedEventHandler remaining = ((FreeTimeGetFieldOptionsCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange<FreeTimeGetFieldOptionsCompletedEventHandler>(ref freeTimeGetFieldOptionsCompleted, remaining, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
        }
        
        /// <summary>
        /// The completion event for task creation, backed by taskCreateCompleted.
        /// </summary>
        public event TaskCreateCompletedEventHandler TaskCreateCompleted {
            add {
                TaskCreateCompletedEventHandler snapshot;
                TaskCreateCompletedEventHandler observed = taskCreateCompleted;
                do {
                    snapshot = observed;
                    TaskCreateCompletedEventHandler combined = ((TaskCreateCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    // The combined list is published to taskCreateCompleted or the loop retries.
                    observed = System.Threading.Interlocked.CompareExchange<TaskCreateCompletedEventHandler>(ref taskCreateCompleted, combined, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
            // The remove accessor for taskCreateCompleted.
            remove {
                TaskCreateCompletedEventHandler snapshot;
                TaskCreateCompletedEventHandler observed = taskCreateCompleted;
                do {
                    snapshot = observed;
                    TaskCreateCompletedEventHandler remaining = ((TaskCreateCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange<TaskCreateCompletedEventHandler>(ref taskCreateCompleted, remaining, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
        }
        
        /// <summary>
        /// The completion event for task reads, backed by taskReadCompleted.
        /// </summary>
        public event TaskReadCompletedEventHandler TaskReadCompleted {
            add {
                TaskReadCompletedEventHandler snapshot;
                TaskReadCompletedEventHandler observed = taskReadCompleted;
                do {
                    snapshot = observed;
                    TaskReadCompletedEventHandler combined = ((TaskReadCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    // A failed swap returns the current taskReadCompleted for the next pass.
                    observed = System.Threading.Interlocked.CompareExchange<TaskReadCompletedEventHandler>(ref taskReadCompleted, combined, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
            // The remove accessor for taskReadCompleted. It is a no-op if the handler is absent.
            remove {
                TaskReadCompletedEventHandler snapshot;
                TaskReadCompletedEventHandler observed = taskReadCompleted;
                do {
                    snapshot = observed;
                    TaskReadCompletedEventHandler remaining = ((TaskReadCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange<TaskReadCompletedEventHandler>(ref taskReadCompleted, remaining, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
        }
        
        /// <summary>
        /// The completion event for task updates, backed by taskUpdateCompleted.
        /// </summary>
        public event TaskUpdateCompletedEventHandler TaskUpdateCompleted {
            add {
                TaskUpdateCompletedEventHandler snapshot;
                TaskUpdateCompletedEventHandler observed = taskUpdateCompleted;
                do {
                    snapshot = observed;
                    TaskUpdateCompletedEventHandler combined = ((TaskUpdateCompletedEventHandler)(System.Delegate.Combine(snapshot, value)));
                    // The exchange on taskUpdateCompleted retries until no competing writer intervenes.
                    observed = System.Threading.Interlocked.CompareExchange<TaskUpdateCompletedEventHandler>(ref taskUpdateCompleted, combined, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
            // The remove accessor for taskUpdateCompleted, with the same last-occurrence and null-when-empty rules
            // as the other events.
            remove {
                TaskUpdateCompletedEventHandler snapshot;
                TaskUpdateCompletedEventHandler observed = taskUpdateCompleted;
                do {
                    snapshot = observed;
                    TaskUpdateCompletedEventHandler remaining = ((TaskUpdateCompletedEventHandler)(System.Delegate.Remove(snapshot, value)));
                    observed = System.Threading.Interlocked.CompareExchange<TaskUpdateCompletedEventHandler>(ref taskUpdateCompleted, remaining, snapshot);
                }
                while ((object)observed != (object)snapshot);
            }
        }
    }
}
