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
                DocumentGetFieldInfoCompletedEventHandler handler70 = ey;
                do {
                    handler71 = handler70;
                    // Delegates are immutable, so Combine builds a new invocation list and leaves
                    // the snapshot untouched. Discarding it after a failed exchange is harmless. A
                    // null value returns the snapshot unchanged, and a null snapshot returns value
                    // alone, so the first subscriber needs no special case.
                    DocumentGetFieldInfoCompletedEventHandler handler72 = ((DocumentGetFieldInfoCompletedEventHandler)(System.Delegate.Combine(handler71, value)));
                    // CompareExchange stores the combined list in ey only if ey still holds the
                    // snapshot taken on the previous pass, and it returns whatever ey held just
                    // before. If another thread subscribed or unsubscribed in between, the return
                    // value differs from the snapshot, the loop repeats with the fresh value, and
                    // no subscription is lost.
                    handler70 = System.Threading.Interlocked.CompareExchange<DocumentGetFieldInfoCompletedEventHandler>(ref ey, handler72, handler71);
                }
                while ((object)handler70 != (object)handler71);
            }
            // The remove accessor mirrors add on the same field ey. Both must target the same
            // field, or an unsubscribe would never reach the list that add built.
            remove {
                DocumentGetFieldInfoCompletedEventHandler handler74;
                DocumentGetFieldInfoCompletedEventHandler handler73 = ey;
                do {
                    handler74 = handler73;
                    // Remove takes out the last occurrence of value only. If a handler was added
                    // twice, one removal leaves one copy still subscribed. If value is not in the
                    // list, the same instance comes back and the exchange rewrites ey with what it
                    // already held. Removing the only handler yields null.
                    DocumentGetFieldInfoCompletedEventHandler handler75 = ((DocumentGetFieldInfoCompletedEventHandler)(System.Delegate.Remove(handler74, value)));
                    // Removal needs the same retry as addition. A plain assignment here could
                    // overwrite a handler that another thread added after the snapshot was read.
                    handler73 = System.Threading.Interlocked.CompareExchange<DocumentGetFieldInfoCompletedEventHandler>(ref ey, handler75, handler74);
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
                DocumentGetFieldOptionsCompletedEventHandler handler75 = ez;
                do {
                    handler76 = handler75;
                    // Combine appends, so handlers run in subscription order. Adding the same
                    // handler twice makes it run twice per completion.
                    DocumentGetFieldOptionsCompletedEventHandler handler77 = ((DocumentGetFieldOptionsCompletedEventHandler)(System.Delegate.Combine(handler76, value)));
                    // The return value is the field's prior content. Equality with the snapshot,
                    // checked by reference below, means the new list was published.
                    handler75 = System.Threading.Interlocked.CompareExchange<DocumentGetFieldOptionsCompletedEventHandler>(ref ez, handler77, handler76);
                }
                while ((object)handler75 != (object)handler76);
            }
            // Unsubscribing a handler that was never added leaves ez as it was, not an error.
            remove {
                DocumentGetFieldOptionsCompletedEventHandler handler79;
                DocumentGetFieldOptionsCompletedEventHandler handler78 = ez;
                do {
                    handler79 = handler78;
                    // When the last handler goes, ez becomes null, and any code raising this event
                    // must tolerate that.
                    DocumentGetFieldOptionsCompletedEventHandler handler80 = ((DocumentGetFieldOptionsCompletedEventHandler)(System.Delegate.Remove(handler79, value)));
                    handler78 = System.Threading.Interlocked.CompareExchange<DocumentGetFieldOptionsCompletedEventHandler>(ref ez, handler80, handler79);
                }
                while ((object)handler78 != (object)handler79);
            }
        }
        
        /// <summary>
        /// The completion event for file uploads. Thread-safe add and remove go through the backing
        /// field fa.
        /// </summary>
        public event UploadFileCompletedEventHandler UploadFileCompleted {
            add {
                UploadFileCompletedEventHandler handler81;
                UploadFileCompletedEventHandler handler80 = fa;
                do {
                    handler81 = handler80;
                    // value may arrive from any thread. The snapshot in handler81 is only a local
                    // copy, and the shared state changes only through the exchange.
                    UploadFileCompletedEventHandler handler82 = ((UploadFileCompletedEventHandler)(System.Delegate.Combine(handler81, value)));
                    // A contended exchange only costs another pass. The loop ends once no other
                    // writer touched fa between the read and the swap.
                    handler80 = System.Threading.Interlocked.CompareExchange<UploadFileCompletedEventHandler>(ref fa, handler82, handler81);
                }
                while ((object)handler80 != (object)handler81);
            }
            // Unsubscribing from fa uses the same swap so that concurrent subscriptions survive a
            // removal.
            remove {
                UploadFileCompletedEventHandler handler84;
                UploadFileCompletedEventHandler handler83 = fa;
                do {
                    handler84 = handler83;
                    // Removal matches by delegate equality: the same method on the same target, or
                    // the same static method. A new lambda with identical code does not match one
                    // added earlier.
                    UploadFileCompletedEventHandler handler85 = ((UploadFileCompletedEventHandler)(System.Delegate.Remove(handler84, value)));
                    handler83 = System.Threading.Interlocked.CompareExchange<UploadFileCompletedEventHandler>(ref fa, handler85, handler84);
                }
                while ((object)handler83 != (object)handler84);
            }
        }
        
        /// <summary>
        /// The completion event for document copies, backed by fb.
        /// </summary>
        public event DocumentCopyCompletedEventHandler DocumentCopyCompleted {
            add {
                DocumentCopyCompletedEventHandler handler86;
                DocumentCopyCompletedEventHandler handler85 = fb;
                do {
                    handler86 = handler85;
                    DocumentCopyCompletedEventHandler handler87 = ((DocumentCopyCompletedEventHandler)(System.Delegate.Combine(handler86, value)));
                    // The exchange succeeds only if fb is reference-identical to handler86.
                    // Otherwise the freshly read list seeds the next attempt.
                    handler85 = System.Threading.Interlocked.CompareExchange<DocumentCopyCompletedEventHandler>(ref fb, handler87, handler86);
                }
                while ((object)handler85 != (object)handler86);
            }
            // The remove accessor for fb. The null and duplicate rules match the other remove
            // accessors.
            remove {
                DocumentCopyCompletedEventHandler handler89;
                DocumentCopyCompletedEventHandler handler88 = fb;
                do {
                    handler89 = handler88;
                    DocumentCopyCompletedEventHandler handler90 = ((DocumentCopyCompletedEventHandler)(System.Delegate.Remove(handler89, value)));
                    handler88 = System.Threading.Interlocked.CompareExchange<DocumentCopyCompletedEventHandler>(ref fb, handler90, handler89);
                }
                while ((object)handler88 != (object)handler89);
            }
        }
        
        /// <summary>
        /// The completion event for opportunity creation, backed by fc.
        /// </summary>
        public event OpportunityCreateCompletedEventHandler OpportunityCreateCompleted {
            add {
                OpportunityCreateCompletedEventHandler handler91;
                OpportunityCreateCompletedEventHandler handler90 = fc;
                do {
                    handler91 = handler90;
                    OpportunityCreateCompletedEventHandler handler92 = ((OpportunityCreateCompletedEventHandler)(System.Delegate.Combine(handler91, value)));
                    // The retry keeps concurrent adds to fc from dropping each other's handlers.
                    handler90 = System.Threading.Interlocked.CompareExchange<OpportunityCreateCompletedEventHandler>(ref fc, handler92, handler91);
                }
                while ((object)handler90 != (object)handler91);
            }
            // The remove accessor for fc. Only the last matching occurrence is taken out on each
            // call.
            remove {
                OpportunityCreateCompletedEventHandler handler94;
                OpportunityCreateCompletedEventHandler handler93 = fc;
                do {
                    handler94 = handler93;
                    OpportunityCreateCompletedEventHandler handler95 = ((OpportunityCreateCompletedEventHandler)(System.Delegate.Remove(handler94, value)));
                    handler93 = System.Threading.Interlocked.CompareExchange<OpportunityCreateCompletedEventHandler>(ref fc, handler95, handler94);
                }
                while ((object)handler93 != (object)handler94);
            }
        }
        
        /// <summary>
        /// The completion event for opportunity reads, backed by fd.
        /// </summary>
        public event OpportunityReadCompletedEventHandler OpportunityReadCompleted {
            add {
                OpportunityReadCompletedEventHandler handler96;
                OpportunityReadCompletedEventHandler handler95 = fd;
                do {
                    handler96 = handler95;
                    OpportunityReadCompletedEventHandler handler97 = ((OpportunityReadCompletedEventHandler)(System.Delegate.Combine(handler96, value)));
                    // This publishes the combined list only if fd has not moved since handler95
                    // was read.
                    handler95 = System.Threading.Interlocked.CompareExchange<OpportunityReadCompletedEventHandler>(ref fd, handler97, handler96);
                }
                while ((object)handler95 != (object)handler96);
            }
            // The remove accessor for fd. An empty result leaves fd null.
            remove {
                OpportunityReadCompletedEventHandler handler99;
                OpportunityReadCompletedEventHandler handler98 = fd;
                do {
                    handler99 = handler98;
                    OpportunityReadCompletedEventHandler handler100 = ((OpportunityReadCompletedEventHandler)(System.Delegate.Remove(handler99, value)));
                    handler98 = System.Threading.Interlocked.CompareExchange<OpportunityReadCompletedEventHandler>(ref fd, handler100, handler99);
                }
                while ((object)handler98 != (object)handler99);
            }
        }
        
        /// <summary>
        /// The completion event for opportunity updates, backed by fe.
        /// </summary>
        public event OpportunityUpdateCompletedEventHandler OpportunityUpdateCompleted {
            add {
                OpportunityUpdateCompletedEventHandler handler101;
                OpportunityUpdateCompletedEventHandler handler100 = fe;
                do {
                    handler101 = handler100;
                    OpportunityUpdateCompletedEventHandler handler102 = ((OpportunityUpdateCompletedEventHandler)(System.Delegate.Combine(handler101, value)));
                    // CompareExchange is generic over the handler type, so no cast is needed on
                    // the field itself, only on the Combine result above.
                    handler100 = System.Threading.Interlocked.CompareExchange<OpportunityUpdateCompletedEventHandler>(ref fe, handler102, handler101);
                }
                while ((object)handler100 != (object)handler101);
            }
            // The remove accessor for fe. A missing handler is a no-op.
            remove {
                OpportunityUpdateCompletedEventHandler handler104;
                OpportunityUpdateCompletedEventHandler handler103 = fe;
                do {
                    handler104 = handler103;
                    OpportunityUpdateCompletedEventHandler handler105 = ((OpportunityUpdateCompletedEventHandler)(System.Delegate.Remove(handler104, value)));
                    handler103 = System.Threading.Interlocked.CompareExchange<OpportunityUpdateCompletedEventHandler>(ref fe, handler105, handler104);
                }
                while ((object)handler103 != (object)handler104);
            }
        }
        
        /// <summary>
        /// The completion event for opportunity deletion, backed by ff.
        /// </summary>
        public event OpportunityDeleteCompletedEventHandler OpportunityDeleteCompleted {
            add {
                OpportunityDeleteCompletedEventHandler handler106;
                OpportunityDeleteCompletedEventHandler handler105 = ff;
                do {
                    handler106 = handler105;
                    OpportunityDeleteCompletedEventHandler handler107 = ((OpportunityDeleteCompletedEventHandler)(System.Delegate.Combine(handler106, value)));
                    // The retry loop keeps ff consistent under concurrent subscription.
                    handler105 = System.Threading.Interlocked.CompareExchange<OpportunityDeleteCompletedEventHandler>(ref ff, handler107, handler106);
                }
                while ((object)handler105 != (object)handler106);
            }
            // The remove accessor for ff. The exchange guards against overwriting a concurrent
            // add.
            remove {
                OpportunityDeleteCompletedEventHandler handler109;
                OpportunityDeleteCompletedEventHandler handler108 = ff;
                do {
                    handler109 = handler108;
                    OpportunityDeleteCompletedEventHandler handler110 = ((OpportunityDeleteCompletedEventHandler)(System.Delegate.Remove(handler109, value)));
                    handler108 = System.Threading.Interlocked.CompareExchange<OpportunityDeleteCompletedEventHandler>(ref ff, handler110, handler109);
                }
                while ((object)handler108 != (object)handler109);
            }
        }
        
        /// <summary>
        /// The completion event for opportunity field-info calls, backed by fg.
        /// </summary>
        public event OpportunityGetFieldInfoCompletedEventHandler OpportunityGetFieldInfoCompleted {
            add {
                OpportunityGetFieldInfoCompletedEventHandler handler111;
                OpportunityGetFieldInfoCompletedEventHandler handler110 = fg;
                do {
                    handler111 = handler110;
                    OpportunityGetFieldInfoCompletedEventHandler handler112 = ((OpportunityGetFieldInfoCompletedEventHandler)(System.Delegate.Combine(handler111, value)));
                    // This publishes to fg only if the snapshot is still current.
                    handler110 = System.Threading.Interlocked.CompareExchange<OpportunityGetFieldInfoCompletedEventHandler>(ref fg, handler112, handler111);
                }
                while ((object)handler110 != (object)handler111);
            }
            // The remove accessor for fg. A handler added twice needs two removals.
            remove {
                OpportunityGetFieldInfoCompletedEventHandler handler114;
                OpportunityGetFieldInfoCompletedEventHandler handler113 = fg;
                do {
                    handler114 = handler113;
                    OpportunityGetFieldInfoCompletedEventHandler handler115 = ((OpportunityGetFieldInfoCompletedEventHandler)(System.Delegate.Remove(handler114, value)));
                    handler113 = System.Threading.Interlocked.CompareExchange<OpportunityGetFieldInfoCompletedEventHandler>(ref fg, handler115, handler114);
                }
                while ((object)handler113 != (object)handler114);
            }
        }
        
        /// <summary>
        /// The completion event for opportunity field-options calls, backed by fh.
        /// </summary>
        public event OpportunityGetFieldOptionsCompletedEventHandler OpportunityGetFieldOptionsCompleted {
            add {
                OpportunityGetFieldOptionsCompletedEventHandler handler116;
                OpportunityGetFieldOptionsCompletedEventHandler handler115 = fh;
                do {
                    handler116 = handler115;
                    OpportunityGetFieldOptionsCompletedEventHandler handler117 = ((OpportunityGetFieldOptionsCompletedEventHandler)(System.Delegate.Combine(handler116, value)));
                    // The reference check after this call decides whether to retry.
                    handler115 = System.Threading.Interlocked.CompareExchange<OpportunityGetFieldOptionsCompletedEventHandler>(ref fh, handler117, handler116);
                }
                while ((object)handler115 != (object)handler116);
            }
            // The remove accessor for fh. Removing the final handler sets fh to null.
            remove {
                OpportunityGetFieldOptionsCompletedEventHandler handler119;
                OpportunityGetFieldOptionsCompletedEventHandler handler118 = fh;
                do {
                    handler119 = handler118;
                    OpportunityGetFieldOptionsCompletedEventHandler handler120 = ((OpportunityGetFieldOptionsCompletedEventHandler)(System.Delegate.Remove(handler119, value)));
                    handler118 = System.Threading.Interlocked.CompareExchange<OpportunityGetFieldOptionsCompletedEventHandler>(ref fh, handler120, handler119);
                }
                while ((object)handler118 != (object)handler119);
            }
        }
        
        /// <summary>
        /// The completion event for case creation, backed by fi.
        /// </summary>
        public event CaseCreateCompletedEventHandler CaseCreateCompleted {
            add {
                CaseCreateCompletedEventHandler handler121;
                CaseCreateCompletedEventHandler handler120 = fi;
                do {
                    handler121 = handler120;
                    CaseCreateCompletedEventHandler handler122 = ((CaseCreateCompletedEventHandler)(System.Delegate.Combine(handler121, value)));
                    // The swap on fi retries until no competing writer intervenes.
                    handler120 = System.Threading.Interlocked.CompareExchange<CaseCreateCompletedEventHandler>(ref fi, handler122, handler121);
                }
                while ((object)handler120 != (object)handler121);
            }
            // The remove accessor for fi, using the same last-occurrence semantics.
            remove {
                CaseCreateCompletedEventHandler handler124;
                CaseCreateCompletedEventHandler handler123 = fi;
                do {
                    handler124 = handler123;
                    CaseCreateCompletedEventHandler handler125 = ((CaseCreateCompletedEventHandler)(System.Delegate.Remove(handler124, value)));
                    handler123 = System.Threading.Interlocked.CompareExchange<CaseCreateCompletedEventHandler>(ref fi, handler125, handler124);
                }
                while ((object)handler123 != (object)handler124);
            }
        }
        
        /// <summary>
        /// The completion event for case reads, backed by fj.
        /// </summary>
        public event CaseReadCompletedEventHandler CaseReadCompleted {
            add {
                CaseReadCompletedEventHandler handler126;
                CaseReadCompletedEventHandler handler125 = fj;
                do {
                    handler126 = handler125;
                    CaseReadCompletedEventHandler handler127 = ((CaseReadCompletedEventHandler)(System.Delegate.Combine(handler126, value)));
                    // A failed exchange returns the current fj, which becomes the next snapshot.
                    handler125 = System.Threading.Interlocked.CompareExchange<CaseReadCompletedEventHandler>(ref fj, handler127, handler126);
                }
                while ((object)handler125 != (object)handler126);
            }
            // The remove accessor for fj. It is a no-op if the handler is absent.
            remove {
                CaseReadCompletedEventHandler handler129;
                CaseReadCompletedEventHandler handler128 = fj;
                do {
                    handler129 = handler128;
                    CaseReadCompletedEventHandler handler130 = ((CaseReadCompletedEventHandler)(System.Delegate.Remove(handler129, value)));
                    handler128 = System.Threading.Interlocked.CompareExchange<CaseReadCompletedEventHandler>(ref fj, handler130, handler129);
                }
                while ((object)handler128 != (object)handler129);
            }
        }
        
        /// <summary>
        /// The completion event for case updates, backed by fk.
        /// </summary>
        public event CaseUpdateCompletedEventHandler CaseUpdateCompleted {
            add {
                CaseUpdateCompletedEventHandler handler131;
                CaseUpdateCompletedEventHandler handler130 = fk;
                do {
                    handler131 = handler130;
                    CaseUpdateCompletedEventHandler handler132 = ((CaseUpdateCompletedEventHandler)(System.Delegate.Combine(handler131, value)));
                    // The combined list replaces fk atomically, or the loop tries again.
                    handler130 = System.Threading.Interlocked.CompareExchange<CaseUpdateCompletedEventHandler>(ref fk, handler132, handler131);
                }
                while ((object)handler130 != (object)handler131);
            }
            // The remove accessor for fk. Concurrent adds are preserved.
            remove {
                CaseUpdateCompletedEventHandler handler134;
                CaseUpdateCompletedEventHandler handler133 = fk;
                do {
                    handler134 = handler133;
                    CaseUpdateCompletedEventHandler handler135 = ((CaseUpdateCompletedEventHandler)(System.Delegate.Remove(handler134, value)));
                    handler133 = System.Threading.Interlocked.CompareExchange<CaseUpdateCompletedEventHandler>(ref fk, handler135, handler134);
                }
                while ((object)handler133 != (object)handler134);
            }
        }
        
        /// <summary>
        /// The completion event for case deletion, backed by fl.
        /// </summary>
        public event CaseDeleteCompletedEventHandler CaseDeleteCompleted {
            add {
                CaseDeleteCompletedEventHandler handler136;
                CaseDeleteCompletedEventHandler handler135 = fl;
                do {
                    handler136 = handler135;
                    CaseDeleteCompletedEventHandler handler137 = ((CaseDeleteCompletedEventHandler)(System.Delegate.Combine(handler136, value)));
                    // The exchange on fl follows the same compare-and-retry rule.
                    handler135 = System.Threading.Interlocked.CompareExchange<CaseDeleteCompletedEventHandler>(ref fl, handler137, handler136);
                }
                while ((object)handler135 != (object)handler136);
            }
            // The remove accessor for fl. fl may end up null.
            remove {
                CaseDeleteCompletedEventHandler handler139;
                CaseDeleteCompletedEventHandler handler138 = fl;
                do {
                    handler139 = handler138;
                    CaseDeleteCompletedEventHandler handler140 = ((CaseDeleteCompletedEventHandler)(System.Delegate.Remove(handler139, value)));
                    handler138 = System.Threading.Interlocked.CompareExchange<CaseDeleteCompletedEventHandler>(ref fl, handler140, handler139);
                }
                while ((object)handler138 != (object)handler139);
            }
        }
        
        /// <summary>
        /// The completion event for case field-info calls, backed by fm.
        /// </summary>
        public event CaseGetFieldInfoCompletedEventHandler CaseGetFieldInfoCompleted {
            add {
                CaseGetFieldInfoCompletedEventHandler handler141;
                CaseGetFieldInfoCompletedEventHandler handler140 = fm;
                do {
                    handler141 = handler140;
                    CaseGetFieldInfoCompletedEventHandler handler142 = ((CaseGetFieldInfoCompletedEventHandler)(System.Delegate.Combine(handler141, value)));
                    // This publishes only if fm still equals the snapshot by reference.
                    handler140 = System.Threading.Interlocked.CompareExchange<CaseGetFieldInfoCompletedEventHandler>(ref fm, handler142, handler141);
                }
                while ((object)handler140 != (object)handler141);
            }
            // The remove accessor for fm.
            remove {
                CaseGetFieldInfoCompletedEventHandler handler144;
                CaseGetFieldInfoCompletedEventHandler handler143 = fm;
                do {
                    handler144 = handler143;
                    CaseGetFieldInfoCompletedEventHandler handler145 = ((CaseGetFieldInfoCompletedEventHandler)(System.Delegate.Remove(handler144, value)));
                    handler143 = System.Threading.Interlocked.CompareExchange<CaseGetFieldInfoCompletedEventHandler>(ref fm, handler145, handler144);
                }
                while ((object)handler143 != (object)handler144);
            }
        }
        
        /// <summary>
        /// The completion event for case field-options calls, backed by fo.
        /// </summary>
        public event CaseGetFieldOptionsCompletedEventHandler CaseGetFieldOptionsCompleted {
            add {
                CaseGetFieldOptionsCompletedEventHandler handler146;
                CaseGetFieldOptionsCompletedEventHandler handler145 = fo;
                do {
                    handler146 = handler145;
                    CaseGetFieldOptionsCompletedEventHandler handler147 = ((CaseGetFieldOptionsCompletedEventHandler)(System.Delegate.Combine(handler146, value)));
                    // The retry keeps handlers on fo intact when threads race.
                    handler145 = System.Threading.Interlocked.CompareExchange<CaseGetFieldOptionsCompletedEventHandler>(ref fo, handler147, handler146);
                }
                while ((object)handler145 != (object)handler146);
            }
            // The remove accessor for fo. A duplicate subscription loses one copy per call.
            remove {
                CaseGetFieldOptionsCompletedEventHandler handler149;
                CaseGetFieldOptionsCompletedEventHandler handler148 = fo;
                do {
                    handler149 = handler148;
                    CaseGetFieldOptionsCompletedEventHandler handler150 = ((CaseGetFieldOptionsCompletedEventHandler)(System.Delegate.Remove(handler149, value)));
                    handler148 = System.Threading.Interlocked.CompareExchange<CaseGetFieldOptionsCompletedEventHandler>(ref fo, handler150, handler149);
                }
                while ((object)handler148 != (object)handler149);
            }
        }
        
        /// <summary>
        /// The completion event for appointment creation, backed by fp.
        /// </summary>
        public event AppointmentCreateCompletedEventHandler AppointmentCreateCompleted {
            add {
                AppointmentCreateCompletedEventHandler handler151;
                AppointmentCreateCompletedEventHandler handler150 = fp;
                do {
                    handler151 = handler150;
                    AppointmentCreateCompletedEventHandler handler152 = ((AppointmentCreateCompletedEventHandler)(System.Delegate.Combine(handler151, value)));
                    // The swap on fp retries until it lands.
                    handler150 = System.Threading.Interlocked.CompareExchange<AppointmentCreateCompletedEventHandler>(ref fp, handler152, handler151);
                }
                while ((object)handler150 != (object)handler151);
            }
            // The remove accessor for fp.
            remove {
                AppointmentCreateCompletedEventHandler handler154;
                AppointmentCreateCompletedEventHandler handler153 = fp;
                do {
                    handler154 = handler153;
                    AppointmentCreateCompletedEventHandler handler155 = ((AppointmentCreateCompletedEventHandler)(System.Delegate.Remove(handler154, value)));
                    handler153 = System.Threading.Interlocked.CompareExchange<AppointmentCreateCompletedEventHandler>(ref fp, handler155, handler154);
                }
                while ((object)handler153 != (object)handler154);
            }
        }
        
        /// <summary>
        /// The completion event for appointment reads, backed by fq.
        /// </summary>
        public event AppointmentReadCompletedEventHandler AppointmentReadCompleted {
            add {
                AppointmentReadCompletedEventHandler handler156;
                AppointmentReadCompletedEventHandler handler155 = fq;
                do {
                    handler156 = handler155;
                    AppointmentReadCompletedEventHandler handler157 = ((AppointmentReadCompletedEventHandler)(System.Delegate.Combine(handler156, value)));
                    // A failed exchange hands back the newer fq for another pass.
                    handler155 = System.Threading.Interlocked.CompareExchange<AppointmentReadCompletedEventHandler>(ref fq, handler157, handler156);
                }
                while ((object)handler155 != (object)handler156);
            }
            // The remove accessor for fq. Removing an absent handler changes nothing.
            remove {
                AppointmentReadCompletedEventHandler handler159;
                AppointmentReadCompletedEventHandler handler158 = fq;
                do {
                    handler159 = handler158;
                    AppointmentReadCompletedEventHandler handler160 = ((AppointmentReadCompletedEventHandler)(System.Delegate.Remove(handler159, value)));
                    handler158 = System.Threading.Interlocked.CompareExchange<AppointmentReadCompletedEventHandler>(ref fq, handler160, handler159);
                }
                while ((object)handler158 != (object)handler159);
            }
        }
        
        /// <summary>
        /// The completion event for appointment updates, backed by fr.
        /// </summary>
        public event AppointmentUpdateCompletedEventHandler AppointmentUpdateCompleted {
            add {
                AppointmentUpdateCompletedEventHandler handler161;
                AppointmentUpdateCompletedEventHandler handler160 = fr;
                do {
                    handler161 = handler160;
                    AppointmentUpdateCompletedEventHandler handler162 = ((AppointmentUpdateCompletedEventHandler)(System.Delegate.Combine(handler161, value)));
                    // The combined list is published to fr only on an unchanged snapshot.
                    handler160 = System.Threading.Interlocked.CompareExchange<AppointmentUpdateCompletedEventHandler>(ref fr, handler162, handler161);
                }
                while ((object)handler160 != (object)handler161);
            }
            // The remove accessor for fr.
            remove {
                AppointmentUpdateCompletedEventHandler handler164;
                AppointmentUpdateCompletedEventHandler handler163 = fr;
                do {
                    handler164 = handler163;
                    AppointmentUpdateCompletedEventHandler handler165 = ((AppointmentUpdateCompletedEventHandler)(System.Delegate.Remove(handler164, value)));
                    handler163 = System.Threading.Interlocked.CompareExchange<AppointmentUpdateCompletedEventHandler>(ref fr, handler165, handler164);
                }
                while ((object)handler163 != (object)handler164);
            }
        }
        
        /// <summary>
        /// The completion event for appointment deletion, backed by fs.
        /// </summary>
        public event AppointmentDeleteCompletedEventHandler AppointmentDeleteCompleted {
            add {
                AppointmentDeleteCompletedEventHandler handler166;
                AppointmentDeleteCompletedEventHandler handler165 = fs;
                do {
                    handler166 = handler165;
                    AppointmentDeleteCompletedEventHandler handler167 = ((AppointmentDeleteCompletedEventHandler)(System.Delegate.Combine(handler166, value)));
                    // The compare-and-swap keeps concurrent subscribers to fs.
                    handler165 = System.Threading.Interlocked.CompareExchange<AppointmentDeleteCompletedEventHandler>(ref fs, handler167, handler166);
                }
                while ((object)handler165 != (object)handler166);
            }
            // The remove accessor for fs. It leaves null once empty.
            remove {
                AppointmentDeleteCompletedEventHandler handler169;
                AppointmentDeleteCompletedEventHandler handler168 = fs;
                do {
                    handler169 = handler168;
                    AppointmentDeleteCompletedEventHandler handler170 = ((AppointmentDeleteCompletedEventHandler)(System.Delegate.Remove(handler169, value)));
                    handler168 = System.Threading.Interlocked.CompareExchange<AppointmentDeleteCompletedEventHandler>(ref fs, handler170, handler169);
                }
                while ((object)handler168 != (object)handler169);
            }
        }
        
        /// <summary>
        /// The completion event for appointment field-info calls, backed by ft.
        /// </summary>
        public event AppointmentGetFieldInfoCompletedEventHandler AppointmentGetFieldInfoCompleted {
            add {
                AppointmentGetFieldInfoCompletedEventHandler handler171;
                AppointmentGetFieldInfoCompletedEventHandler handler170 = ft;
                do {
                    handler171 = handler170;
                    AppointmentGetFieldInfoCompletedEventHandler handler172 = ((AppointmentGetFieldInfoCompletedEventHandler)(System.Delegate.Combine(handler171, value)));
                    // The loop repeats while another thread changes ft between the read and the
                    // swap.
                    handler170 = System.Threading.Interlocked.CompareExchange<AppointmentGetFieldInfoCompletedEventHandler>(ref ft, handler172, handler171);
                }
                while ((object)handler170 != (object)handler171);
            }
            // The remove accessor for ft.
            remove {
                AppointmentGetFieldInfoCompletedEventHandler handler174;
                AppointmentGetFieldInfoCompletedEventHandler handler173 = ft;
                do {
                    handler174 = handler173;
                    AppointmentGetFieldInfoCompletedEventHandler handler175 = ((AppointmentGetFieldInfoCompletedEventHandler)(System.Delegate.Remove(handler174, value)));
                    handler173 = System.Threading.Interlocked.CompareExchange<AppointmentGetFieldInfoCompletedEventHandler>(ref ft, handler175, handler174);
                }
                while ((object)handler173 != (object)handler174);
            }
        }
        
        /// <summary>
        /// The completion event for appointment field-options calls, backed by fu.
        /// </summary>
        public event AppointmentGetFieldOptionsCompletedEventHandler AppointmentGetFieldOptionsCompleted {
            add {
                AppointmentGetFieldOptionsCompletedEventHandler handler176;
                AppointmentGetFieldOptionsCompletedEventHandler handler175 = fu;
                do {
                    handler176 = handler175;
                    AppointmentGetFieldOptionsCompletedEventHandler handler177 = ((AppointmentGetFieldOptionsCompletedEventHandler)(System.Delegate.Combine(handler176, value)));
                    // This publishes to fu atomically.
                    handler175 = System.Threading.Interlocked.CompareExchange<AppointmentGetFieldOptionsCompletedEventHandler>(ref fu, handler177, handler176);
                }
                while ((object)handler175 != (object)handler176);
            }
            // The remove accessor for fu. Only the last matching entry is removed.
            remove {
                AppointmentGetFieldOptionsCompletedEventHandler handler179;
                AppointmentGetFieldOptionsCompletedEventHandler handler178 = fu;
                do {
                    handler179 = handler178;
                    AppointmentGetFieldOptionsCompletedEventHandler handler180 = ((AppointmentGetFieldOptionsCompletedEventHandler)(System.Delegate.Remove(handler179, value)));
                    handler178 = System.Threading.Interlocked.CompareExchange<AppointmentGetFieldOptionsCompletedEventHandler>(ref fu, handler180, handler179);
                }
                while ((object)handler178 != (object)handler179);
            }
        }
        
        /// <summary>
        /// The completion event for free-time reads, backed by fv.
        /// </summary>
        public event FreeTimeReadCompletedEventHandler FreeTimeReadCompleted {
            add {
                FreeTimeReadCompletedEventHandler handler181;
                FreeTimeReadCompletedEventHandler handler180 = fv;
                do {
                    handler181 = handler180;
                    FreeTimeReadCompletedEventHandler handler182 = ((FreeTimeReadCompletedEventHandler)(System.Delegate.Combine(handler181, value)));
                    // The swap on fv retries on contention.
                    handler180 = System.Threading.Interlocked.CompareExchange<FreeTimeReadCompletedEventHandler>(ref fv, handler182, handler181);
                }
                while ((object)handler180 != (object)handler181);
            }
            // The remove accessor for fv.
            remove {
                FreeTimeReadCompletedEventHandler handler184;
                FreeTimeReadCompletedEventHandler handler183 = fv;
                do {
                    handler184 = handler183;
                    FreeTimeReadCompletedEventHandler handler185 = ((FreeTimeReadCompletedEventHandler)(System.Delegate.Remove(handler184, value)));
                    handler183 = System.Threading.Interlocked.CompareExchange<FreeTimeReadCompletedEventHandler>(ref fv, handler185, handler184);
                }
                while ((object)handler183 != (object)handler184);
            }
        }
        
        /// <summary>
        /// The completion event for free-time field-info calls, backed by fw.
        /// </summary>
        public event FreeTimeGetFieldInfoCompletedEventHandler FreeTimeGetFieldInfoCompleted {
            add {
                FreeTimeGetFieldInfoCompletedEventHandler handler186;
                FreeTimeGetFieldInfoCompletedEventHandler handler185 = fw;
                do {
                    handler186 = handler185;
                    FreeTimeGetFieldInfoCompletedEventHandler handler187 = ((FreeTimeGetFieldInfoCompletedEventHandler)(System.Delegate.Combine(handler186, value)));
                    // The exchange on fw succeeds only against an unchanged snapshot.
                    handler185 = System.Threading.Interlocked.CompareExchange<FreeTimeGetFieldInfoCompletedEventHandler>(ref fw, handler187, handler186);
                }
                while ((object)handler185 != (object)handler186);
            }
            // The remove accessor for fw.
            remove {
                FreeTimeGetFieldInfoCompletedEventHandler handler189;
                FreeTimeGetFieldInfoCompletedEventHandler handler188 = fw;
                do {
                    handler189 = handler188;
                    FreeTimeGetFieldInfoCompletedEventHandler handler190 = ((FreeTimeGetFieldInfoCompletedEventHandler)(System.Delegate.Remove(handler189, value)));
                    handler188 = System.Threading.Interlocked.CompareExchange<FreeTimeGetFieldInfoCompletedEventHandler>(ref fw, handler190, handler189);
                }
                while ((object)handler188 != (object)handler189);
            }
        }
        
        /// <summary>
        /// The completion event for free-time field-options calls, backed by fx.
        /// </summary>
        public event FreeTimeGetFieldOptionsCompletedEventHandler FreeTimeGetFieldOptionsCompleted {
            add {
                FreeTimeGetFieldOptionsCompletedEventHandler handler191;
                FreeTimeGetFieldOptionsCompletedEventHandler handler190 = fx;
                do {
                    handler191 = handler190;
                    FreeTimeGetFieldOptionsCompletedEventHandler handler192 = ((FreeTimeGetFieldOptionsCompletedEventHandler)(System.Delegate.Combine(handler191, value)));
                    // The retry protects concurrent adds to fx.
                    handler190 = System.Threading.Interlocked.CompareExchange<FreeTimeGetFieldOptionsCompletedEventHandler>(ref fx, handler192, handler191);
                }
                while ((object)handler190 != (object)handler191);
            }
            // The remove accessor for fx. Removing the final handler leaves null.
            remove {
                FreeTimeGetFieldOptionsCompletedEventHandler handler194;
                FreeTimeGetFieldOptionsCompletedEventHandler handler193 = fx;
                do {
                    handler194 = handler193;
                    FreeTimeGetFieldOptionsCompletedEventHandler handler195 = ((FreeTimeGetFieldOptionsCompletedEventHandler)(System.Delegate.Remove(handler194, value)));
                    handler193 = System.Threading.Interlocked.CompareExchange<FreeTimeGetFieldOptionsCompletedEventHandler>(ref fx, handler195, handler194);
                }
                while ((object)handler193 != (object)handler194);
            }
        }
        
        /// <summary>
        /// The completion event for task creation, backed by fy.
        /// </summary>
        public event TaskCreateCompletedEventHandler TaskCreateCompleted {
            add {
                TaskCreateCompletedEventHandler handler196;
                TaskCreateCompletedEventHandler handler195 = fy;
                do {
                    handler196 = handler195;
                    TaskCreateCompletedEventHandler handler197 = ((TaskCreateCompletedEventHandler)(System.Delegate.Combine(handler196, value)));
                    // The combined list is published to fy or the loop retries.
                    handler195 = System.Threading.Interlocked.CompareExchange<TaskCreateCompletedEventHandler>(ref fy, handler197, handler196);
                }
                while ((object)handler195 != (object)handler196);
            }
            // The remove accessor for fy.
            remove {
                TaskCreateCompletedEventHandler handler199;
                TaskCreateCompletedEventHandler handler198 = fy;
                do {
                    handler199 = handler198;
                    TaskCreateCompletedEventHandler handler200 = ((TaskCreateCompletedEventHandler)(System.Delegate.Remove(handler199, value)));
                    handler198 = System.Threading.Interlocked.CompareExchange<TaskCreateCompletedEventHandler>(ref fy, handler200, handler199);
                }
                while ((object)handler198 != (object)handler199);
            }
        }
        
        /// <summary>
        /// The completion event for task reads, backed by fz.
        /// </summary>
        public event TaskReadCompletedEventHandler TaskReadCompleted {
            add {
                TaskReadCompletedEventHandler handler201;
                TaskReadCompletedEventHandler handler200 = fz;
                do {
                    handler201 = handler200;
                    TaskReadCompletedEventHandler handler202 = ((TaskReadCompletedEventHandler)(System.Delegate.Combine(handler201, value)));
                    // A failed swap returns the current fz for the next pass.
                    handler200 = System.Threading.Interlocked.CompareExchange<TaskReadCompletedEventHandler>(ref fz, handler202, handler201);
                }
                while ((object)handler200 != (object)handler201);
            }
            // The remove accessor for fz. It is a no-op if the handler is absent.
            remove {
                TaskReadCompletedEventHandler handler204;
                TaskReadCompletedEventHandler handler203 = fz;
                do {
                    handler204 = handler203;
                    TaskReadCompletedEventHandler handler205 = ((TaskReadCompletedEventHandler)(System.Delegate.Remove(handler204, value)));
                    handler203 = System.Threading.Interlocked.CompareExchange<TaskReadCompletedEventHandler>(ref fz, handler205, handler204);
                }
                while ((object)handler203 != (object)handler204);
            }
        }
        
        /// <summary>
        /// The completion event for task updates, backed by ga.
        /// </summary>
        public event TaskUpdateCompletedEventHandler TaskUpdateCompleted {
            add {
                TaskUpdateCompletedEventHandler handler206;
                TaskUpdateCompletedEventHandler handler205 = ga;
                do {
                    handler206 = handler205;
                    TaskUpdateCompletedEventHandler handler207 = ((TaskUpdateCompletedEventHandler)(System.Delegate.Combine(handler206, value)));
                    // The exchange on ga retries until no competing writer intervenes.
                    handler205 = System.Threading.Interlocked.CompareExchange<TaskUpdateCompletedEventHandler>(ref ga, handler207, handler206);
                }
                while ((object)handler205 != (object)handler206);
            }
            // The remove accessor for ga, with the same last-occurrence and null-when-empty rules
            // as the other events.
            remove {
                TaskUpdateCompletedEventHandler handler209;
                TaskUpdateCompletedEventHandler handler208 = ga;
                do {
                    handler209 = handler208;
                    TaskUpdateCompletedEventHandler handler210 = ((TaskUpdateCompletedEventHandler)(System.Delegate.Remove(handler209, value)));
                    handler208 = System.Threading.Interlocked.CompareExchange<TaskUpdateCompletedEventHandler>(ref ga, handler210, handler209);
                }
                while ((object)handler208 != (object)handler209);
            }
        }
    }
}
