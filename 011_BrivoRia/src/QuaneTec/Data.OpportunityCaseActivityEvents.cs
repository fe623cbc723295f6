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
                DocumentGetFieldInfoCompletedEventHandler handler71;
                DocumentGetFieldInfoCompletedEventHandler handler70 = documentGetFieldInfoCompleted;
                do {
                    handler71 = handler70;
                    // Delegates are immutable, so Combine builds a new invocation list and leaves
                    // the snapshot untouched. Discarding it after a failed exchange is harmless. A
                    // null value returns the snapshot unchanged, and a null snapshot returns value
                    // alone, so the first subscriber needs no special case.
                    DocumentGetFieldInfoCompletedEventHandler handler72 = ((DocumentGetFieldInfoCompletedEventHandler)(System.Delegate.Combine(handler71, value)));
                    // CompareExchange stores the combined list in the field only if the field still holds the
                    // snapshot taken on the previous pass, and it returns whatever the field held just
                    // before. If another thread subscribed or unsubscribed in between, the return
                    // value differs from the snapshot, the loop repeats with the fresh value, and
                    // no subscription is lost.
                    handler70 = System.Threading.Interlocked.CompareExchange<DocumentGetFieldInfoCompletedEventHandler>(ref documentGetFieldInfoCompleted, handler72, handler71);
                }
                while ((object)handler70 != (object)handler71);
            }
            // The remove accessor mirrors add on the same field documentGetFieldInfoCompleted. Both must target the same
            // field, or an unsubscribe would never reach the list that add built.
            remove {
                DocumentGetFieldInfoCompletedEventHandler handler74;
                DocumentGetFieldInfoCompletedEventHandler handler73 = documentGetFieldInfoCompleted;
                do {
                    handler74 = handler73;
                    // Remove takes out the last occurrence of value only. If a handler was added
                    // twice, one removal leaves one copy still subscribed. If value is not in the
                    // list, the same instance comes back and the exchange rewrites the field with what it
                    // already held. Removing the only handler yields null.
                    DocumentGetFieldInfoCompletedEventHandler handler75 = ((DocumentGetFieldInfoCompletedEventHandler)(System.Delegate.Remove(handler74, value)));
                    // Removal needs the same retry as addition. A plain assignment here could
                    // overwrite a handler that another thread added after the snapshot was read.
                    handler73 = System.Threading.Interlocked.CompareExchange<DocumentGetFieldInfoCompletedEventHandler>(ref documentGetFieldInfoCompleted, handler75, handler74);
                }
                while ((object)handler73 != (object)handler74);
            }
        }
        
        /// <summary>
        /// This event and the ones below use the same lock-free pattern, each with its own backing
        /// field. Pairing the wrong field in an add or remove would silently route handlers to
        /// another event's list.
        /// </summary>
        public event DocumentGetFieldOptionsCompletedEventHandler DocumentGetFieldOptionsCompleted {
            add {
                DocumentGetFieldOptionsCompletedEventHandler handler76;
                DocumentGetFieldOptionsCompletedEventHandler handler75 = documentGetFieldOptionsCompleted;
                do {
                    handler76 = handler75;
                    // Combine appends, so handlers run in subscription order. Adding the same
                    // handler twice makes it run twice per completion.
                    DocumentGetFieldOptionsCompletedEventHandler handler77 = ((DocumentGetFieldOptionsCompletedEventHandler)(System.Delegate.Combine(handler76, value)));
                    // The return value is the field's prior content. Equality with the snapshot,
                    // checked by reference below, means the new list was published.
                    handler75 = System.Threading.Interlocked.CompareExchange<DocumentGetFieldOptionsCompletedEventHandler>(ref documentGetFieldOptionsCompleted, handler77, handler76);
                }
                while ((object)handler75 != (object)handler76);
            }
            // Unsubscribing a handler that was never added leaves documentGetFieldOptionsCompleted as it was, not an error.
            remove {
                DocumentGetFieldOptionsCompletedEventHandler handler79;
                DocumentGetFieldOptionsCompletedEventHandler handler78 = documentGetFieldOptionsCompleted;
                do {
                    handler79 = handler78;
                    // When the last handler goes, the field becomes null, and any code raising this event
                    // must tolerate that.
                    DocumentGetFieldOptionsCompletedEventHandler handler80 = ((DocumentGetFieldOptionsCompletedEventHandler)(System.Delegate.Remove(handler79, value)));
                    handler78 = System.Threading.Interlocked.CompareExchange<DocumentGetFieldOptionsCompletedEventHandler>(ref documentGetFieldOptionsCompleted, handler80, handler79);
                }
                while ((object)handler78 != (object)handler79);
            }
        }
        
        /// <summary>
        /// The completion event for file uploads. Thread-safe add and remove go through the backing
        /// field uploadFileCompleted.
        /// </summary>
        public event UploadFileCompletedEventHandler UploadFileCompleted {
            add {
                UploadFileCompletedEventHandler handler81;
                UploadFileCompletedEventHandler handler80 = uploadFileCompleted;
                do {
                    handler81 = handler80;
                    // value may arrive from any thread. The snapshot in handler81 is only a local
                    // copy, and the shared state changes only through the exchange.
                    UploadFileCompletedEventHandler handler82 = ((UploadFileCompletedEventHandler)(System.Delegate.Combine(handler81, value)));
                    // A contended exchange only costs another pass. The loop ends once no other
                    // writer touched uploadFileCompleted between the read and the swap.
                    handler80 = System.Threading.Interlocked.CompareExchange<UploadFileCompletedEventHandler>(ref uploadFileCompleted, handler82, handler81);
                }
                while ((object)handler80 != (object)handler81);
            }
            // Unsubscribing from uploadFileCompleted uses the same swap so that concurrent subscriptions survive a
            // removal.
            remove {
                UploadFileCompletedEventHandler handler84;
                UploadFileCompletedEventHandler handler83 = uploadFileCompleted;
                do {
                    handler84 = handler83;
                    // Removal matches by delegate equality: the same method on the same target, or
                    // the same static method. A new lambda with identical code does not match one
                    // added earlier.
                    UploadFileCompletedEventHandler handler85 = ((UploadFileCompletedEventHandler)(System.Delegate.Remove(handler84, value)));
                    handler83 = System.Threading.Interlocked.CompareExchange<UploadFileCompletedEventHandler>(ref uploadFileCompleted, handler85, handler84);
                }
                while ((object)handler83 != (object)handler84);
            }
        }
        
        /// <summary>
        /// The completion event for document copies, backed by documentCopyCompleted.
        /// </summary>
        public event DocumentCopyCompletedEventHandler DocumentCopyCompleted {
            add {
                DocumentCopyCompletedEventHandler handler86;
                DocumentCopyCompletedEventHandler handler85 = documentCopyCompleted;
                do {
                    handler86 = handler85;
                    DocumentCopyCompletedEventHandler handler87 = ((DocumentCopyCompletedEventHandler)(System.Delegate.Combine(handler86, value)));
                    // The exchange succeeds only if documentCopyCompleted is reference-identical to handler86.
                    // Otherwise the freshly read list seeds the next attempt.
                    handler85 = System.Threading.Interlocked.CompareExchange<DocumentCopyCompletedEventHandler>(ref documentCopyCompleted, handler87, handler86);
                }
                while ((object)handler85 != (object)handler86);
            }
            // The remove accessor for documentCopyCompleted. The null and duplicate rules match the other remove
            // accessors.
            remove {
                DocumentCopyCompletedEventHandler handler89;
                DocumentCopyCompletedEventHandler handler88 = documentCopyCompleted;
                do {
                    handler89 = handler88;
                    DocumentCopyCompletedEventHandler handler90 = ((DocumentCopyCompletedEventHandler)(System.Delegate.Remove(handler89, value)));
                    handler88 = System.Threading.Interlocked.CompareExchange<DocumentCopyCompletedEventHandler>(ref documentCopyCompleted, handler90, handler89);
                }
                while ((object)handler88 != (object)handler89);
            }
        }
        
        /// <summary>
        /// The completion event for opportunity creation, backed by opportunityCreateCompleted.
        /// </summary>
        public event OpportunityCreateCompletedEventHandler OpportunityCreateCompleted {
            add {
                OpportunityCreateCompletedEventHandler handler91;
                OpportunityCreateCompletedEventHandler handler90 = opportunityCreateCompleted;
                do {
                    handler91 = handler90;
                    OpportunityCreateCompletedEventHandler handler92 = ((OpportunityCreateCompletedEventHandler)(System.Delegate.Combine(handler91, value)));
                    // The retry keeps concurrent adds to opportunityCreateCompleted from dropping each other's handlers.
                    handler90 = System.Threading.Interlocked.CompareExchange<OpportunityCreateCompletedEventHandler>(ref opportunityCreateCompleted, handler92, handler91);
                }
                while ((object)handler90 != (object)handler91);
            }
            // The remove accessor for opportunityCreateCompleted. Only the last matching occurrence is taken out on each
            // call.
            remove {
                OpportunityCreateCompletedEventHandler handler94;
                OpportunityCreateCompletedEventHandler handler93 = opportunityCreateCompleted;
                do {
                    handler94 = handler93;
                    OpportunityCreateCompletedEventHandler handler95 = ((OpportunityCreateCompletedEventHandler)(System.Delegate.Remove(handler94, value)));
                    handler93 = System.Threading.Interlocked.CompareExchange<OpportunityCreateCompletedEventHandler>(ref opportunityCreateCompleted, handler95, handler94);
                }
                while ((object)handler93 != (object)handler94);
            }
        }
        
        /// <summary>
        /// The completion event for opportunity reads, backed by opportunityReadCompleted.
        /// </summary>
        public event OpportunityReadCompletedEventHandler OpportunityReadCompleted {
            add {
                OpportunityReadCompletedEventHandler handler96;
                OpportunityReadCompletedEventHandler handler95 = opportunityReadCompleted;
                do {
                    handler96 = handler95;
                    OpportunityReadCompletedEventHandler handler97 = ((OpportunityReadCompletedEventHandler)(System.Delegate.Combine(handler96, value)));
                    // This publishes the combined list only if opportunityReadCompleted has not moved since handler95
                    // was read.
                    handler95 = System.Threading.Interlocked.CompareExchange<OpportunityReadCompletedEventHandler>(ref opportunityReadCompleted, handler97, handler96);
                }
                while ((object)handler95 != (object)handler96);
            }
            // The remove accessor for opportunityReadCompleted. An empty result leaves it null.
            remove {
                OpportunityReadCompletedEventHandler handler99;
                OpportunityReadCompletedEventHandler handler98 = opportunityReadCompleted;
                do {
                    handler99 = handler98;
                    OpportunityReadCompletedEventHandler handler100 = ((OpportunityReadCompletedEventHandler)(System.Delegate.Remove(handler99, value)));
                    handler98 = System.Threading.Interlocked.CompareExchange<OpportunityReadCompletedEventHandler>(ref opportunityReadCompleted, handler100, handler99);
                }
                while ((object)handler98 != (object)handler99);
            }
        }
        
        /// <summary>
        /// The completion event for opportunity updates, backed by opportunityUpdateCompleted.
        /// </summary>
        public event OpportunityUpdateCompletedEventHandler OpportunityUpdateCompleted {
            add {
                OpportunityUpdateCompletedEventHandler handler101;
                OpportunityUpdateCompletedEventHandler handler100 = opportunityUpdateCompleted;
                do {
                    handler101 = handler100;
                    OpportunityUpdateCompletedEventHandler handler102 = ((OpportunityUpdateCompletedEventHandler)(System.Delegate.Combine(handler101, value)));
                    // CompareExchange is generic over the handler type, so no cast is needed on
                    // the field itself, only on the Combine result above.
                    handler100 = System.Threading.Interlocked.CompareExchange<OpportunityUpdateCompletedEventHandler>(ref opportunityUpdateCompleted, handler102, handler101);
                }
                while ((object)handler100 != (object)handler101);
            }
            // The remove accessor for opportunityUpdateCompleted. A missing handler is a no-op.
            remove {
                OpportunityUpdateCompletedEventHandler handler104;
                OpportunityUpdateCompletedEventHandler handler103 = opportunityUpdateCompleted;
                do {
                    handler104 = handler103;
                    OpportunityUpdateCompletedEventHandler handler105 = ((OpportunityUpdateCompletedEventHandler)(System.Delegate.Remove(handler104, value)));
                    handler103 = System.Threading.Interlocked.CompareExchange<OpportunityUpdateCompletedEventHandler>(ref opportunityUpdateCompleted, handler105, handler104);
                }
                while ((object)handler103 != (object)handler104);
            }
        }
        
        /// <summary>
        /// The completion event for opportunity deletion, backed by opportunityDeleteCompleted.
        /// </summary>
        public event OpportunityDeleteCompletedEventHandler OpportunityDeleteCompleted {
            add {
                OpportunityDeleteCompletedEventHandler handler106;
                OpportunityDeleteCompletedEventHandler handler105 = opportunityDeleteCompleted;
                do {
                    handler106 = handler105;
                    OpportunityDeleteCompletedEventHandler handler107 = ((OpportunityDeleteCompletedEventHandler)(System.Delegate.Combine(handler106, value)));
                    // The retry loop keeps opportunityDeleteCompleted consistent under concurrent subscription.
                    handler105 = System.Threading.Interlocked.CompareExchange<OpportunityDeleteCompletedEventHandler>(ref opportunityDeleteCompleted, handler107, handler106);
                }
                while ((object)handler105 != (object)handler106);
            }
            // The remove accessor for opportunityDeleteCompleted. The exchange guards against overwriting a concurrent
            // add.
            remove {
                OpportunityDeleteCompletedEventHandler handler109;
                OpportunityDeleteCompletedEventHandler handler108 = opportunityDeleteCompleted;
                do {
                    handler109 = handler108;
                    OpportunityDeleteCompletedEventHandler handler110 = ((OpportunityDeleteCompletedEventHandler)(System.Delegate.Remove(handler109, value)));
                    handler108 = System.Threading.Interlocked.CompareExchange<OpportunityDeleteCompletedEventHandler>(ref opportunityDeleteCompleted, handler110, handler109);
                }
                while ((object)handler108 != (object)handler109);
            }
        }
        
        /// <summary>
        /// The completion event for opportunity field-info calls, backed by opportunityGetFieldInfoCompleted.
        /// </summary>
        public event OpportunityGetFieldInfoCompletedEventHandler OpportunityGetFieldInfoCompleted {
            add {
                OpportunityGetFieldInfoCompletedEventHandler handler111;
                OpportunityGetFieldInfoCompletedEventHandler handler110 = opportunityGetFieldInfoCompleted;
                do {
                    handler111 = handler110;
                    OpportunityGetFieldInfoCompletedEventHandler handler112 = ((OpportunityGetFieldInfoCompletedEventHandler)(System.Delegate.Combine(handler111, value)));
                    // This publishes to opportunityGetFieldInfoCompleted only if the snapshot is still current.
                    handler110 = System.Threading.Interlocked.CompareExchange<OpportunityGetFieldInfoCompletedEventHandler>(ref opportunityGetFieldInfoCompleted, handler112, handler111);
                }
                while ((object)handler110 != (object)handler111);
            }
            // The remove accessor for opportunityGetFieldInfoCompleted. A handler added twice needs two removals.
            remove {
                OpportunityGetFieldInfoCompletedEventHandler handler114;
                OpportunityGetFieldInfoCompletedEventHandler handler113 = opportunityGetFieldInfoCompleted;
                do {
                    handler114 = handler113;
                    OpportunityGetFieldInfoCompletedEventHandler handler115 = ((OpportunityGetFieldInfoCompletedEventHandler)(System.Delegate.Remove(handler114, value)));
                    handler113 = System.Threading.Interlocked.CompareExchange<OpportunityGetFieldInfoCompletedEventHandler>(ref opportunityGetFieldInfoCompleted, handler115, handler114);
                }
                while ((object)handler113 != (object)handler114);
            }
        }
        
        /// <summary>
        /// The completion event for opportunity field-options calls, backed by opportunityGetFieldOptionsCompleted.
        /// </summary>
        public event OpportunityGetFieldOptionsCompletedEventHandler OpportunityGetFieldOptionsCompleted {
            add {
                OpportunityGetFieldOptionsCompletedEventHandler handler116;
                OpportunityGetFieldOptionsCompletedEventHandler handler115 = opportunityGetFieldOptionsCompleted;
                do {
                    handler116 = handler115;
                    OpportunityGetFieldOptionsCompletedEventHandler handler117 = ((OpportunityGetFieldOptionsCompletedEventHandler)(System.Delegate.Combine(handler116, value)));
                    // The reference check after this call decides whether to retry.
                    handler115 = System.Threading.Interlocked.CompareExchange<OpportunityGetFieldOptionsCompletedEventHandler>(ref opportunityGetFieldOptionsCompleted, handler117, handler116);
                }
                while ((object)handler115 != (object)handler116);
            }
            // The remove accessor for opportunityGetFieldOptionsCompleted. Removing the final handler sets it to null.
            remove {
                OpportunityGetFieldOptionsCompletedEventHandler handler119;
                OpportunityGetFieldOptionsCompletedEventHandler handler118 = opportunityGetFieldOptionsCompleted;
                do {
                    handler119 = handler118;
                    OpportunityGetFieldOptionsCompletedEventHandler handler120 = ((OpportunityGetFieldOptionsCompletedEventHandler)(System.Delegate.Remove(handler119, value)));
                    handler118 = System.Threading.Interlocked.CompareExchange<OpportunityGetFieldOptionsCompletedEventHandler>(ref opportunityGetFieldOptionsCompleted, handler120, handler119);
                }
                while ((object)handler118 != (object)handler119);
            }
        }
        
        /// <summary>
        /// The completion event for case creation, backed by caseCreateCompleted.
        /// </summary>
        public event CaseCreateCompletedEventHandler CaseCreateCompleted {
            add {
                CaseCreateCompletedEventHandler handler121;
                CaseCreateCompletedEventHandler handler120 = caseCreateCompleted;
                do {
                    handler121 = handler120;
                    CaseCreateCompletedEventHandler handler122 = ((CaseCreateCompletedEventHandler)(System.Delegate.Combine(handler121, value)));
                    // The swap on caseCreateCompleted retries until no competing writer intervenes.
                    handler120 = System.Threading.Interlocked.CompareExchange<CaseCreateCompletedEventHandler>(ref caseCreateCompleted, handler122, handler121);
                }
                while ((object)handler120 != (object)handler121);
            }
            // The remove accessor for caseCreateCompleted, using the same last-occurrence semantics.
            remove {
                CaseCreateCompletedEventHandler handler124;
                CaseCreateCompletedEventHandler handler123 = caseCreateCompleted;
                do {
                    handler124 = handler123;
                    CaseCreateCompletedEventHandler handler125 = ((CaseCreateCompletedEventHandler)(System.Delegate.Remove(handler124, value)));
                    handler123 = System.Threading.Interlocked.CompareExchange<CaseCreateCompletedEventHandler>(ref caseCreateCompleted, handler125, handler124);
                }
                while ((object)handler123 != (object)handler124);
            }
        }
        
        /// <summary>
        /// The completion event for case reads, backed by caseReadCompleted.
        /// </summary>
        public event CaseReadCompletedEventHandler CaseReadCompleted {
            add {
                CaseReadCompletedEventHandler handler126;
                CaseReadCompletedEventHandler handler125 = caseReadCompleted;
                do {
                    handler126 = handler125;
                    CaseReadCompletedEventHandler handler127 = ((CaseReadCompletedEventHandler)(System.Delegate.Combine(handler126, value)));
                    // A failed exchange returns the current caseReadCompleted, which becomes the next snapshot.
                    handler125 = System.Threading.Interlocked.CompareExchange<CaseReadCompletedEventHandler>(ref caseReadCompleted, handler127, handler126);
                }
                while ((object)handler125 != (object)handler126);
            }
            // The remove accessor for caseReadCompleted. It is a no-op if the handler is absent.
            remove {
                CaseReadCompletedEventHandler handler129;
                CaseReadCompletedEventHandler handler128 = caseReadCompleted;
                do {
                    handler129 = handler128;
                    CaseReadCompletedEventHandler handler130 = ((CaseReadCompletedEventHandler)(System.Delegate.Remove(handler129, value)));
                    handler128 = System.Threading.Interlocked.CompareExchange<CaseReadCompletedEventHandler>(ref caseReadCompleted, handler130, handler129);
                }
                while ((object)handler128 != (object)handler129);
            }
        }
        
        /// <summary>
        /// The completion event for case updates, backed by caseUpdateCompleted.
        /// </summary>
        public event CaseUpdateCompletedEventHandler CaseUpdateCompleted {
            add {
                CaseUpdateCompletedEventHandler handler131;
                CaseUpdateCompletedEventHandler handler130 = caseUpdateCompleted;
                do {
                    handler131 = handler130;
                    CaseUpdateCompletedEventHandler handler132 = ((CaseUpdateCompletedEventHandler)(System.Delegate.Combine(handler131, value)));
                    // The combined list replaces caseUpdateCompleted atomically, or the loop tries again.
                    handler130 = System.Threading.Interlocked.CompareExchange<CaseUpdateCompletedEventHandler>(ref caseUpdateCompleted, handler132, handler131);
                }
                while ((object)handler130 != (object)handler131);
            }
            // The remove accessor for caseUpdateCompleted. Concurrent adds are preserved.
            remove {
                CaseUpdateCompletedEventHandler handler134;
                CaseUpdateCompletedEventHandler handler133 = caseUpdateCompleted;
                do {
                    handler134 = handler133;
                    CaseUpdateCompletedEventHandler handler135 = ((CaseUpdateCompletedEventHandler)(System.Delegate.Remove(handler134, value)));
                    handler133 = System.Threading.Interlocked.CompareExchange<CaseUpdateCompletedEventHandler>(ref caseUpdateCompleted, handler135, handler134);
                }
                while ((object)handler133 != (object)handler134);
            }
        }
        
        /// <summary>
        /// The completion event for case deletion, backed by caseDeleteCompleted.
        /// </summary>
        public event CaseDeleteCompletedEventHandler CaseDeleteCompleted {
            add {
                CaseDeleteCompletedEventHandler handler136;
                CaseDeleteCompletedEventHandler handler135 = caseDeleteCompleted;
                do {
                    handler136 = handler135;
                    CaseDeleteCompletedEventHandler handler137 = ((CaseDeleteCompletedEventHandler)(System.Delegate.Combine(handler136, value)));
                    // The exchange on caseDeleteCompleted follows the same compare-and-retry rule.
                    handler135 = System.Threading.Interlocked.CompareExchange<CaseDeleteCompletedEventHandler>(ref caseDeleteCompleted, handler137, handler136);
                }
                while ((object)handler135 != (object)handler136);
            }
            // The remove accessor for caseDeleteCompleted. It may end up null.
            remove {
                CaseDeleteCompletedEventHandler handler139;
                CaseDeleteCompletedEventHandler handler138 = caseDeleteCompleted;
                do {
                    handler139 = handler138;
                    CaseDeleteCompletedEventHandler handler140 = ((CaseDeleteCompletedEventHandler)(System.Delegate.Remove(handler139, value)));
                    handler138 = System.Threading.Interlocked.CompareExchange<CaseDeleteCompletedEventHandler>(ref caseDeleteCompleted, handler140, handler139);
                }
                while ((object)handler138 != (object)handler139);
            }
        }
        
        /// <summary>
        /// The completion event for case field-info calls, backed by caseGetFieldInfoCompleted.
        /// </summary>
        public event CaseGetFieldInfoCompletedEventHandler CaseGetFieldInfoCompleted {
            add {
                CaseGetFieldInfoCompletedEventHandler handler141;
                CaseGetFieldInfoCompletedEventHandler handler140 = caseGetFieldInfoCompleted;
                do {
                    handler141 = handler140;
                    CaseGetFieldInfoCompletedEventHandler handler142 = ((CaseGetFieldInfoCompletedEventHandler)(System.Delegate.Combine(handler141, value)));
                    // This publishes only if caseGetFieldInfoCompleted still equals the snapshot by reference.
                    handler140 = System.Threading.Interlocked.CompareExchange<CaseGetFieldInfoCompletedEventHandler>(ref caseGetFieldInfoCompleted, handler142, handler141);
                }
                while ((object)handler140 != (object)handler141);
            }
            // The remove accessor for caseGetFieldInfoCompleted.
            remove {
                CaseGetFieldInfoCompletedEventHandler handler144;
                CaseGetFieldInfoCompletedEventHandler handler143 = caseGetFieldInfoCompleted;
                do {
                    handler144 = handler143;
                    CaseGetFieldInfoCompletedEventHandler handler145 = ((CaseGetFieldInfoCompletedEventHandler)(System.Delegate.Remove(handler144, value)));
                    handler143 = System.Threading.Interlocked.CompareExchange<CaseGetFieldInfoCompletedEventHandler>(ref caseGetFieldInfoCompleted, handler145, handler144);
                }
                while ((object)handler143 != (object)handler144);
            }
        }
        
        /// <summary>
        /// The completion event for case field-options calls, backed by caseGetFieldOptionsCompleted.
        /// </summary>
        public event CaseGetFieldOptionsCompletedEventHandler CaseGetFieldOptionsCompleted {
            add {
                CaseGetFieldOptionsCompletedEventHandler handler146;
                CaseGetFieldOptionsCompletedEventHandler handler145 = caseGetFieldOptionsCompleted;
                do {
                    handler146 = handler145;
                    CaseGetFieldOptionsCompletedEventHandler handler147 = ((CaseGetFieldOptionsCompletedEventHandler)(System.Delegate.Combine(handler146, value)));
                    // The retry keeps handlers on caseGetFieldOptionsCompleted intact when threads race.
                    handler145 = System.Threading.Interlocked.CompareExchange<CaseGetFieldOptionsCompletedEventHandler>(ref caseGetFieldOptionsCompleted, handler147, handler146);
                }
                while ((object)handler145 != (object)handler146);
            }
            // The remove accessor for caseGetFieldOptionsCompleted. A duplicate subscription loses one copy per call.
            remove {
                CaseGetFieldOptionsCompletedEventHandler handler149;
                CaseGetFieldOptionsCompletedEventHandler handler148 = caseGetFieldOptionsCompleted;
                do {
                    handler149 = handler148;
                    CaseGetFieldOptionsCompletedEventHandler handler150 = ((CaseGetFieldOptionsCompletedEventHandler)(System.Delegate.Remove(handler149, value)));
                    handler148 = System.Threading.Interlocked.CompareExchange<CaseGetFieldOptionsCompletedEventHandler>(ref caseGetFieldOptionsCompleted, handler150, handler149);
                }
                while ((object)handler148 != (object)handler149);
            }
        }
        
        /// <summary>
        /// The completion event for appointment creation, backed by appointmentCreateCompleted.
        /// </summary>
        public event AppointmentCreateCompletedEventHandler AppointmentCreateCompleted {
            add {
                AppointmentCreateCompletedEventHandler handler151;
                AppointmentCreateCompletedEventHandler handler150 = appointmentCreateCompleted;
                do {
                    handler151 = handler150;
                    AppointmentCreateCompletedEventHandler handler152 = ((AppointmentCreateCompletedEventHandler)(System.Delegate.Combine(handler151, value)));
                    // The swap on appointmentCreateCompleted retries until it lands.
                    handler150 = System.Threading.Interlocked.CompareExchange<AppointmentCreateCompletedEventHandler>(ref appointmentCreateCompleted, handler152, handler151);
                }
                while ((object)handler150 != (object)handler151);
            }
            // The remove accessor for appointmentCreateCompleted.
            remove {
                AppointmentCreateCompletedEventHandler handler154;
                AppointmentCreateCompletedEventHandler handler153 = appointmentCreateCompleted;
                do {
                    handler154 = handler153;
                    AppointmentCreateCompletedEventHandler handler155 = ((AppointmentCreateCompletedEventHandler)(System.Delegate.Remove(handler154, value)));
                    handler153 = System.Threading.Interlocked.CompareExchange<AppointmentCreateCompletedEventHandler>(ref appointmentCreateCompleted, handler155, handler154);
                }
                while ((object)handler153 != (object)handler154);
            }
        }
        
        /// <summary>
        /// The completion event for appointment reads, backed by appointmentReadCompleted.
        /// </summary>
        public event AppointmentReadCompletedEventHandler AppointmentReadCompleted {
            add {
                AppointmentReadCompletedEventHandler handler156;
                AppointmentReadCompletedEventHandler handler155 = appointmentReadCompleted;
                do {
                    handler156 = handler155;
                    AppointmentReadCompletedEventHandler handler157 = ((AppointmentReadCompletedEventHandler)(System.Delegate.Combine(handler156, value)));
                    // A failed exchange hands back the newer appointmentReadCompleted for another pass.
                    handler155 = System.Threading.Interlocked.CompareExchange<AppointmentReadCompletedEventHandler>(ref appointmentReadCompleted, handler157, handler156);
                }
                while ((object)handler155 != (object)handler156);
            }
            // The remove accessor for appointmentReadCompleted. Removing an absent handler changes nothing.
            remove {
                AppointmentReadCompletedEventHandler handler159;
                AppointmentReadCompletedEventHandler handler158 = appointmentReadCompleted;
                do {
                    handler159 = handler158;
                    AppointmentReadCompletedEventHandler handler160 = ((AppointmentReadCompletedEventHandler)(System.Delegate.Remove(handler159, value)));
                    handler158 = System.Threading.Interlocked.CompareExchange<AppointmentReadCompletedEventHandler>(ref appointmentReadCompleted, handler160, handler159);
                }
                while ((object)handler158 != (object)handler159);
            }
        }
        
        /// <summary>
        /// The completion event for appointment updates, backed by appointmentUpdateCompleted.
        /// </summary>
        public event AppointmentUpdateCompletedEventHandler AppointmentUpdateCompleted {
            add {
                AppointmentUpdateCompletedEventHandler handler161;
                AppointmentUpdateCompletedEventHandler handler160 = appointmentUpdateCompleted;
                do {
                    handler161 = handler160;
                    AppointmentUpdateCompletedEventHandler handler162 = ((AppointmentUpdateCompletedEventHandler)(System.Delegate.Combine(handler161, value)));
                    // The combined list is published to appointmentUpdateCompleted only on an unchanged snapshot.
                    handler160 = System.Threading.Interlocked.CompareExchange<AppointmentUpdateCompletedEventHandler>(ref appointmentUpdateCompleted, handler162, handler161);
                }
                while ((object)handler160 != (object)handler161);
            }
            // The remove accessor for appointmentUpdateCompleted.
            remove {
                AppointmentUpdateCompletedEventHandler handler164;
                AppointmentUpdateCompletedEventHandler handler163 = appointmentUpdateCompleted;
                do {
                    handler164 = handler163;
                    AppointmentUpdateCompletedEventHandler handler165 = ((AppointmentUpdateCompletedEventHandler)(System.Delegate.Remove(handler164, value)));
                    handler163 = System.Threading.Interlocked.CompareExchange<AppointmentUpdateCompletedEventHandler>(ref appointmentUpdateCompleted, handler165, handler164);
                }
                while ((object)handler163 != (object)handler164);
            }
        }
        
        /// <summary>
        /// The completion event for appointment deletion, backed by appointmentDeleteCompleted.
        /// </summary>
        public event AppointmentDeleteCompletedEventHandler AppointmentDeleteCompleted {
            add {
                AppointmentDeleteCompletedEventHandler handler166;
                AppointmentDeleteCompletedEventHandler handler165 = appointmentDeleteCompleted;
                do {
                    handler166 = handler165;
                    AppointmentDeleteCompletedEventHandler handler167 = ((AppointmentDeleteCompletedEventHandler)(System.Delegate.Combine(handler166, value)));
                    // The compare-and-swap keeps concurrent subscribers to appointmentDeleteCompleted.
                    handler165 = System.Threading.Interlocked.CompareExchange<AppointmentDeleteCompletedEventHandler>(ref appointmentDeleteCompleted, handler167, handler166);
                }
                while ((object)handler165 != (object)handler166);
            }
            // The remove accessor for appointmentDeleteCompleted. It leaves null once empty.
            remove {
                AppointmentDeleteCompletedEventHandler handler169;
                AppointmentDeleteCompletedEventHandler handler168 = appointmentDeleteCompleted;
                do {
                    handler169 = handler168;
                    AppointmentDeleteCompletedEventHandler handler170 = ((AppointmentDeleteCompletedEventHandler)(System.Delegate.Remove(handler169, value)));
                    handler168 = System.Threading.Interlocked.CompareExchange<AppointmentDeleteCompletedEventHandler>(ref appointmentDeleteCompleted, handler170, handler169);
                }
                while ((object)handler168 != (object)handler169);
            }
        }
        
        /// <summary>
        /// The completion event for appointment field-info calls, backed by appointmentGetFieldInfoCompleted.
        /// </summary>
        public event AppointmentGetFieldInfoCompletedEventHandler AppointmentGetFieldInfoCompleted {
            add {
                AppointmentGetFieldInfoCompletedEventHandler handler171;
                AppointmentGetFieldInfoCompletedEventHandler handler170 = appointmentGetFieldInfoCompleted;
                do {
                    handler171 = handler170;
                    AppointmentGetFieldInfoCompletedEventHandler handler172 = ((AppointmentGetFieldInfoCompletedEventHandler)(System.Delegate.Combine(handler171, value)));
                    // The loop repeats while another thread changes appointmentGetFieldInfoCompleted between the read and the
                    // swap.
                    handler170 = System.Threading.Interlocked.CompareExchange<AppointmentGetFieldInfoCompletedEventHandler>(ref appointmentGetFieldInfoCompleted, handler172, handler171);
                }
                while ((object)handler170 != (object)handler171);
            }
            // The remove accessor for appointmentGetFieldInfoCompleted.
            remove {
                AppointmentGetFieldInfoCompletedEventHandler handler174;
                AppointmentGetFieldInfoCompletedEventHandler handler173 = appointmentGetFieldInfoCompleted;
                do {
                    handler174 = handler173;
                    AppointmentGetFieldInfoCompletedEventHandler handler175 = ((AppointmentGetFieldInfoCompletedEventHandler)(System.Delegate.Remove(handler174, value)));
                    handler173 = System.Threading.Interlocked.CompareExchange<AppointmentGetFieldInfoCompletedEventHandler>(ref appointmentGetFieldInfoCompleted, handler175, handler174);
                }
                while ((object)handler173 != (object)handler174);
            }
        }
        
        /// <summary>
        /// The completion event for appointment field-options calls, backed by appointmentGetFieldOptionsCompleted.
        /// </summary>
        public event AppointmentGetFieldOptionsCompletedEventHandler AppointmentGetFieldOptionsCompleted {
            add {
                AppointmentGetFieldOptionsCompletedEventHandler handler176;
                AppointmentGetFieldOptionsCompletedEventHandler handler175 = appointmentGetFieldOptionsCompleted;
                do {
                    handler176 = handler175;
                    AppointmentGetFieldOptionsCompletedEventHandler handler177 = ((AppointmentGetFieldOptionsCompletedEventHandler)(System.Delegate.Combine(handler176, value)));
                    // This publishes to appointmentGetFieldOptionsCompleted atomically.
                    handler175 = System.Threading.Interlocked.CompareExchange<AppointmentGetFieldOptionsCompletedEventHandler>(ref appointmentGetFieldOptionsCompleted, handler177, handler176);
                }
                while ((object)handler175 != (object)handler176);
            }
            // The remove accessor for appointmentGetFieldOptionsCompleted. Only the last matching entry is removed.
            remove {
                AppointmentGetFieldOptionsCompletedEventHandler handler179;
                AppointmentGetFieldOptionsCompletedEventHandler handler178 = appointmentGetFieldOptionsCompleted;
                do {
                    handler179 = handler178;
                    AppointmentGetFieldOptionsCompletedEventHandler handler180 = ((AppointmentGetFieldOptionsCompletedEventHandler)(System.Delegate.Remove(handler179, value)));
                    handler178 = System.Threading.Interlocked.CompareExchange<AppointmentGetFieldOptionsCompletedEventHandler>(ref appointmentGetFieldOptionsCompleted, handler180, handler179);
                }
                while ((object)handler178 != (object)handler179);
            }
        }
        
        /// <summary>
        /// The completion event for free-time reads, backed by freeTimeReadCompleted.
        /// </summary>
        public event FreeTimeReadCompletedEventHandler FreeTimeReadCompleted {
            add {
                FreeTimeReadCompletedEventHandler handler181;
                FreeTimeReadCompletedEventHandler handler180 = freeTimeReadCompleted;
                do {
                    handler181 = handler180;
                    FreeTimeReadCompletedEventHandler handler182 = ((FreeTimeReadCompletedEventHandler)(System.Delegate.Combine(handler181, value)));
                    // The swap on freeTimeReadCompleted retries on contention.
                    handler180 = System.Threading.Interlocked.CompareExchange<FreeTimeReadCompletedEventHandler>(ref freeTimeReadCompleted, handler182, handler181);
                }
                while ((object)handler180 != (object)handler181);
            }
            // The remove accessor for freeTimeReadCompleted.
            remove {
                FreeTimeReadCompletedEventHandler handler184;
                FreeTimeReadCompletedEventHandler handler183 = freeTimeReadCompleted;
                do {
                    handler184 = handler183;
                    FreeTimeReadCompletedEventHandler handler185 = ((FreeTimeReadCompletedEventHandler)(System.Delegate.Remove(handler184, value)));
                    handler183 = System.Threading.Interlocked.CompareExchange<FreeTimeReadCompletedEventHandler>(ref freeTimeReadCompleted, handler185, handler184);
                }
                while ((object)handler183 != (object)handler184);
            }
        }
        
        /// <summary>
        /// The completion event for free-time field-info calls, backed by freeTimeGetFieldInfoCompleted.
        /// </summary>
        public event FreeTimeGetFieldInfoCompletedEventHandler FreeTimeGetFieldInfoCompleted {
            add {
                FreeTimeGetFieldInfoCompletedEventHandler handler186;
                FreeTimeGetFieldInfoCompletedEventHandler handler185 = freeTimeGetFieldInfoCompleted;
                do {
                    handler186 = handler185;
                    FreeTimeGetFieldInfoCompletedEventHandler handler187 = ((FreeTimeGetFieldInfoCompletedEventHandler)(System.Delegate.Combine(handler186, value)));
                    // The exchange on freeTimeGetFieldInfoCompleted succeeds only against an unchanged snapshot.
                    handler185 = System.Threading.Interlocked.CompareExchange<FreeTimeGetFieldInfoCompletedEventHandler>(ref freeTimeGetFieldInfoCompleted, handler187, handler186);
                }
                while ((object)handler185 != (object)handler186);
            }
            // The remove accessor for freeTimeGetFieldInfoCompleted.
            remove {
                FreeTimeGetFieldInfoCompletedEventHandler handler189;
                FreeTimeGetFieldInfoCompletedEventHandler handler188 = freeTimeGetFieldInfoCompleted;
                do {
                    handler189 = handler188;
                    FreeTimeGetFieldInfoCompletedEventHandler handler190 = ((FreeTimeGetFieldInfoCompletedEventHandler)(System.Delegate.Remove(handler189, value)));
                    handler188 = System.Threading.Interlocked.CompareExchange<FreeTimeGetFieldInfoCompletedEventHandler>(ref freeTimeGetFieldInfoCompleted, handler190, handler189);
                }
                while ((object)handler188 != (object)handler189);
            }
        }
        
        /// <summary>
        /// The completion event for free-time field-options calls, backed by freeTimeGetFieldOptionsCompleted.
        /// </summary>
        public event FreeTimeGetFieldOptionsCompletedEventHandler FreeTimeGetFieldOptionsCompleted {
            add {
                FreeTimeGetFieldOptionsCompletedEventHandler handler191;
                FreeTimeGetFieldOptionsCompletedEventHandler handler190 = freeTimeGetFieldOptionsCompleted;
                do {
                    handler191 = handler190;
                    FreeTimeGetFieldOptionsCompletedEventHandler handler192 = ((FreeTimeGetFieldOptionsCompletedEventHandler)(System.Delegate.Combine(handler191, value)));
                    // The retry protects concurrent adds to freeTimeGetFieldOptionsCompleted.
                    handler190 = System.Threading.Interlocked.CompareExchange<FreeTimeGetFieldOptionsCompletedEventHandler>(ref freeTimeGetFieldOptionsCompleted, handler192, handler191);
                }
                while ((object)handler190 != (object)handler191);
            }
            // The remove accessor for freeTimeGetFieldOptionsCompleted. Removing the final handler leaves null.
            remove {
                FreeTimeGetFieldOptionsCompletedEventHandler handler194;
                FreeTimeGetFieldOptionsCompletedEventHandler handler193 = freeTimeGetFieldOptionsCompleted;
                do {
                    handler194 = handler193;
                    FreeTimeGetFieldOptionsCompletedEventHandler handler195 = ((FreeTimeGetFieldOptionsCompletedEventHandler)(System.Delegate.Remove(handler194, value)));
                    handler193 = System.Threading.Interlocked.CompareExchange<FreeTimeGetFieldOptionsCompletedEventHandler>(ref freeTimeGetFieldOptionsCompleted, handler195, handler194);
                }
                while ((object)handler193 != (object)handler194);
            }
        }
        
        /// <summary>
        /// The completion event for task creation, backed by taskCreateCompleted.
        /// </summary>
        public event TaskCreateCompletedEventHandler TaskCreateCompleted {
            add {
                TaskCreateCompletedEventHandler handler196;
                TaskCreateCompletedEventHandler handler195 = taskCreateCompleted;
                do {
                    handler196 = handler195;
                    TaskCreateCompletedEventHandler handler197 = ((TaskCreateCompletedEventHandler)(System.Delegate.Combine(handler196, value)));
                    // The combined list is published to taskCreateCompleted or the loop retries.
                    handler195 = System.Threading.Interlocked.CompareExchange<TaskCreateCompletedEventHandler>(ref taskCreateCompleted, handler197, handler196);
                }
                while ((object)handler195 != (object)handler196);
            }
            // The remove accessor for taskCreateCompleted.
            remove {
                TaskCreateCompletedEventHandler handler199;
                TaskCreateCompletedEventHandler handler198 = taskCreateCompleted;
                do {
                    handler199 = handler198;
                    TaskCreateCompletedEventHandler handler200 = ((TaskCreateCompletedEventHandler)(System.Delegate.Remove(handler199, value)));
                    handler198 = System.Threading.Interlocked.CompareExchange<TaskCreateCompletedEventHandler>(ref taskCreateCompleted, handler200, handler199);
                }
                while ((object)handler198 != (object)handler199);
            }
        }
        
        /// <summary>
        /// The completion event for task reads, backed by taskReadCompleted.
        /// </summary>
        public event TaskReadCompletedEventHandler TaskReadCompleted {
            add {
                TaskReadCompletedEventHandler handler201;
                TaskReadCompletedEventHandler handler200 = taskReadCompleted;
                do {
                    handler201 = handler200;
                    TaskReadCompletedEventHandler handler202 = ((TaskReadCompletedEventHandler)(System.Delegate.Combine(handler201, value)));
                    // A failed swap returns the current taskReadCompleted for the next pass.
                    handler200 = System.Threading.Interlocked.CompareExchange<TaskReadCompletedEventHandler>(ref taskReadCompleted, handler202, handler201);
                }
                while ((object)handler200 != (object)handler201);
            }
            // The remove accessor for taskReadCompleted. It is a no-op if the handler is absent.
            remove {
                TaskReadCompletedEventHandler handler204;
                TaskReadCompletedEventHandler handler203 = taskReadCompleted;
                do {
                    handler204 = handler203;
                    TaskReadCompletedEventHandler handler205 = ((TaskReadCompletedEventHandler)(System.Delegate.Remove(handler204, value)));
                    handler203 = System.Threading.Interlocked.CompareExchange<TaskReadCompletedEventHandler>(ref taskReadCompleted, handler205, handler204);
                }
                while ((object)handler203 != (object)handler204);
            }
        }
        
        /// <summary>
        /// The completion event for task updates, backed by taskUpdateCompleted.
        /// </summary>
        public event TaskUpdateCompletedEventHandler TaskUpdateCompleted {
            add {
                TaskUpdateCompletedEventHandler handler206;
                TaskUpdateCompletedEventHandler handler205 = taskUpdateCompleted;
                do {
                    handler206 = handler205;
                    TaskUpdateCompletedEventHandler handler207 = ((TaskUpdateCompletedEventHandler)(System.Delegate.Combine(handler206, value)));
                    // The exchange on taskUpdateCompleted retries until no competing writer intervenes.
                    handler205 = System.Threading.Interlocked.CompareExchange<TaskUpdateCompletedEventHandler>(ref taskUpdateCompleted, handler207, handler206);
                }
                while ((object)handler205 != (object)handler206);
            }
            // The remove accessor for taskUpdateCompleted, with the same last-occurrence and null-when-empty rules
            // as the other events.
            remove {
                TaskUpdateCompletedEventHandler handler209;
                TaskUpdateCompletedEventHandler handler208 = taskUpdateCompleted;
                do {
                    handler209 = handler208;
                    TaskUpdateCompletedEventHandler handler210 = ((TaskUpdateCompletedEventHandler)(System.Delegate.Remove(handler209, value)));
                    handler208 = System.Threading.Interlocked.CompareExchange<TaskUpdateCompletedEventHandler>(ref taskUpdateCompleted, handler210, handler209);
                }
                while ((object)handler208 != (object)handler209);
            }
        }
    }
}
