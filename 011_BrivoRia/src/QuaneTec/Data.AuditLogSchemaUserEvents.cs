namespace BrivoRia.QuaneTec {
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    public partial class Data : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Every event on this proxy uses the same lock-free add and remove. The handler list is
        /// read, a new combined delegate is built from it, and that delegate is stored only if the
        /// field still holds the list that was read. Subscribers on different threads can then add
        /// or remove handlers without a lock and without losing each other's changes.
        /// </summary>
        public event AuditLogUpdateCompletedEventHandler AuditLogUpdateCompleted {
            add {
                // The field is read once, before the loop. After that, each retry takes its
                // snapshot from the CompareExchange result, so no second plain read of the field
                // is needed.
                AuditLogUpdateCompletedEventHandler auditLogUpdateCompletedEventHandler1 = this.auditLogUpdateCompleted;
                AuditLogUpdateCompletedEventHandler auditLogUpdateCompletedEventHandler2;
                do {
                    auditLogUpdateCompletedEventHandler2 = auditLogUpdateCompletedEventHandler1;
                    // Delegate.Combine builds a new invocation list and leaves the snapshot
                    // unchanged, so a lost race wastes only this object. Combining with a null
                    // snapshot yields the value itself. A null value leaves the snapshot as it
                    // was, and the exchange then stores the same reference. Adding the same
                    // handler twice puts it in the list twice, so it runs twice.
                    AuditLogUpdateCompletedEventHandler auditLogUpdateCompletedEventHandler3 = ((AuditLogUpdateCompletedEventHandler)(System.Delegate.Combine(auditLogUpdateCompletedEventHandler2, value)));
                    // CompareExchange stores the new delegate only if the field still equals the
                    // snapshot, and it always returns what the field held before the call. If
                    // another thread changed the field in between, the return value differs from
                    // the snapshot, nothing is written, and the loop retries with that returned
                    // value as the new snapshot.
                    auditLogUpdateCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.auditLogUpdateCompleted, auditLogUpdateCompletedEventHandler3, auditLogUpdateCompletedEventHandler2);
                }
                while ((auditLogUpdateCompletedEventHandler1 != auditLogUpdateCompletedEventHandler2));
            }
            // This mirrors the add accessor, with Delegate.Remove in place of Combine. It follows
            // the same retry rule, so a removal racing with an add on another thread still lands.
            remove {
                AuditLogUpdateCompletedEventHandler auditLogUpdateCompletedEventHandler1 = this.auditLogUpdateCompleted;
                AuditLogUpdateCompletedEventHandler auditLogUpdateCompletedEventHandler2;
                do {
                    auditLogUpdateCompletedEventHandler2 = auditLogUpdateCompletedEventHandler1;
                    // Delegate.Remove drops only the last occurrence of the value. A handler added
                    // twice needs two removals. Removing a handler that is not in the list, or
                    // removing from an empty list, returns the snapshot unchanged, so the exchange
                    // succeeds and nothing happens. Removing the only handler yields null, which
                    // clears the field.
                    AuditLogUpdateCompletedEventHandler auditLogUpdateCompletedEventHandler3 = ((AuditLogUpdateCompletedEventHandler)(System.Delegate.Remove(auditLogUpdateCompletedEventHandler2, value)));
                    // This succeeds only if no other thread changed the field since the snapshot
                    // was taken. Otherwise the removal is redone against the newer list.
                    auditLogUpdateCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.auditLogUpdateCompleted, auditLogUpdateCompletedEventHandler3, auditLogUpdateCompletedEventHandler2);
                }
                while ((auditLogUpdateCompletedEventHandler1 != auditLogUpdateCompletedEventHandler2));
            }
        }
        
        /// <summary>
        /// This uses the same compare-and-swap subscription as AuditLogUpdateCompleted, applied to
        /// its own handler field.
        /// </summary>
        public event AuditLogDeleteCompletedEventHandler AuditLogDeleteCompleted {
            add {
                AuditLogDeleteCompletedEventHandler auditLogDeleteCompletedEventHandler1 = this.auditLogDeleteCompleted;
                AuditLogDeleteCompletedEventHandler auditLogDeleteCompletedEventHandler2;
                do {
                    auditLogDeleteCompletedEventHandler2 = auditLogDeleteCompletedEventHandler1;
                    AuditLogDeleteCompletedEventHandler auditLogDeleteCompletedEventHandler3 = ((AuditLogDeleteCompletedEventHandler)(System.Delegate.Combine(auditLogDeleteCompletedEventHandler2, value)));
                    // The handler is stored only if the field is unchanged since the snapshot;
                    // otherwise the loop retries.
                    auditLogDeleteCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.auditLogDeleteCompleted, auditLogDeleteCompletedEventHandler3, auditLogDeleteCompletedEventHandler2);
                }
                while ((auditLogDeleteCompletedEventHandler1 != auditLogDeleteCompletedEventHandler2));
            }
            remove {
                AuditLogDeleteCompletedEventHandler auditLogDeleteCompletedEventHandler1 = this.auditLogDeleteCompleted;
                AuditLogDeleteCompletedEventHandler auditLogDeleteCompletedEventHandler2;
                do {
                    auditLogDeleteCompletedEventHandler2 = auditLogDeleteCompletedEventHandler1;
                    AuditLogDeleteCompletedEventHandler auditLogDeleteCompletedEventHandler3 = ((AuditLogDeleteCompletedEventHandler)(System.Delegate.Remove(auditLogDeleteCompletedEventHandler2, value)));
                    // If the exchange loses a race, the removal is retried against the newer list.
                    auditLogDeleteCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.auditLogDeleteCompleted, auditLogDeleteCompletedEventHandler3, auditLogDeleteCompletedEventHandler2);
                }
                while ((auditLogDeleteCompletedEventHandler1 != auditLogDeleteCompletedEventHandler2));
            }
        }
        
        /// <summary>
        /// This uses the same lock-free add and remove as the events above, on its own field.
        /// </summary>
        public event AuditLogGetFieldInfoCompletedEventHandler AuditLogGetFieldInfoCompleted {
            add {
                AuditLogGetFieldInfoCompletedEventHandler auditLogGetFieldInfoCompletedEventHandler1 = this.auditLogGetFieldInfoCompleted;
                AuditLogGetFieldInfoCompletedEventHandler auditLogGetFieldInfoCompletedEventHandler2;
                do {
                    auditLogGetFieldInfoCompletedEventHandler2 = auditLogGetFieldInfoCompletedEventHandler1;
                    AuditLogGetFieldInfoCompletedEventHandler auditLogGetFieldInfoCompletedEventHandler3 = ((AuditLogGetFieldInfoCompletedEventHandler)(System.Delegate.Combine(auditLogGetFieldInfoCompletedEventHandler2, value)));
                    // A lost race is retried with the returned value as the new snapshot.
                    auditLogGetFieldInfoCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.auditLogGetFieldInfoCompleted, auditLogGetFieldInfoCompletedEventHandler3, auditLogGetFieldInfoCompletedEventHandler2);
                }
                while ((auditLogGetFieldInfoCompletedEventHandler1 != auditLogGetFieldInfoCompletedEventHandler2));
            }
            remove {
                AuditLogGetFieldInfoCompletedEventHandler auditLogGetFieldInfoCompletedEventHandler1 = this.auditLogGetFieldInfoCompleted;
                AuditLogGetFieldInfoCompletedEventHandler auditLogGetFieldInfoCompletedEventHandler2;
                do {
                    auditLogGetFieldInfoCompletedEventHandler2 = auditLogGetFieldInfoCompletedEventHandler1;
                    AuditLogGetFieldInfoCompletedEventHandler auditLogGetFieldInfoCompletedEventHandler3 = ((AuditLogGetFieldInfoCompletedEventHandler)(System.Delegate.Remove(auditLogGetFieldInfoCompletedEventHandler2, value)));
                    auditLogGetFieldInfoCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.auditLogGetFieldInfoCompleted, auditLogGetFieldInfoCompletedEventHandler3, auditLogGetFieldInfoCompletedEventHandler2);
                }
                while ((auditLogGetFieldInfoCompletedEventHandler1 != auditLogGetFieldInfoCompletedEventHandler2));
            }
        }
        
        /// <summary>
        /// The pattern is the same as the other audit-log events: read, combine or remove, and swap
        /// only if the field is unchanged.
        /// </summary>
        public event AuditLogGetFieldOptionsCompletedEventHandler AuditLogGetFieldOptionsCompleted {
            add {
                AuditLogGetFieldOptionsCompletedEventHandler auditLogGetFieldOptionsCompletedEventHandler1 = this.auditLogGetFieldOptionsCompleted;
                AuditLogGetFieldOptionsCompletedEventHandler auditLogGetFieldOptionsCompletedEventHandler2;
                do {
                    auditLogGetFieldOptionsCompletedEventHandler2 = auditLogGetFieldOptionsCompletedEventHandler1;
                    AuditLogGetFieldOptionsCompletedEventHandler auditLogGetFieldOptionsCompletedEventHandler3 = ((AuditLogGetFieldOptionsCompletedEventHandler)(System.Delegate.Combine(auditLogGetFieldOptionsCompletedEventHandler2, value)));
                    auditLogGetFieldOptionsCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.auditLogGetFieldOptionsCompleted, auditLogGetFieldOptionsCompletedEventHandler3, auditLogGetFieldOptionsCompletedEventHandler2);
                }
                while ((auditLogGetFieldOptionsCompletedEventHandler1 != auditLogGetFieldOptionsCompletedEventHandler2));
            }
            remove {
                AuditLogGetFieldOptionsCompletedEventHandler auditLogGetFieldOptionsCompletedEventHandler1 = this.auditLogGetFieldOptionsCompleted;
                AuditLogGetFieldOptionsCompletedEventHandler auditLogGetFieldOptionsCompletedEventHandler2;
                do {
                    auditLogGetFieldOptionsCompletedEventHandler2 = auditLogGetFieldOptionsCompletedEventHandler1;
                    AuditLogGetFieldOptionsCompletedEventHandler auditLogGetFieldOptionsCompletedEventHandler3 = ((AuditLogGetFieldOptionsCompletedEventHandler)(System.Delegate.Remove(auditLogGetFieldOptionsCompletedEventHandler2, value)));
                    auditLogGetFieldOptionsCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.auditLogGetFieldOptionsCompleted, auditLogGetFieldOptionsCompletedEventHandler3, auditLogGetFieldOptionsCompletedEventHandler2);
                }
                while ((auditLogGetFieldOptionsCompletedEventHandler1 != auditLogGetFieldOptionsCompletedEventHandler2));
            }
        }
        
        /// <summary>
        /// This is the first of the schema events, and it follows the same compare-and-swap handler
        /// list pattern. Each event keeps its own field, so subscribers to different events never
        /// contend with each other.
        /// </summary>
        public event SchemaCreateCompletedEventHandler SchemaCreateCompleted {
            add {
                SchemaCreateCompletedEventHandler schemaCreateCompletedEventHandler1 = this.schemaCreateCompleted;
                SchemaCreateCompletedEventHandler schemaCreateCompletedEventHandler2;
                do {
                    schemaCreateCompletedEventHandler2 = schemaCreateCompletedEventHandler1;
                    SchemaCreateCompletedEventHandler schemaCreateCompletedEventHandler3 = ((SchemaCreateCompletedEventHandler)(System.Delegate.Combine(schemaCreateCompletedEventHandler2, value)));
                    // Only a successful swap ends the loop. Concurrent subscribers to this one
                    // event may cause retries, but no handler is dropped.
                    schemaCreateCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.schemaCreateCompleted, schemaCreateCompletedEventHandler3, schemaCreateCompletedEventHandler2);
                }
                while ((schemaCreateCompletedEventHandler1 != schemaCreateCompletedEventHandler2));
            }
            remove {
                SchemaCreateCompletedEventHandler schemaCreateCompletedEventHandler1 = this.schemaCreateCompleted;
                SchemaCreateCompletedEventHandler schemaCreateCompletedEventHandler2;
                do {
                    schemaCreateCompletedEventHandler2 = schemaCreateCompletedEventHandler1;
                    SchemaCreateCompletedEventHandler schemaCreateCompletedEventHandler3 = ((SchemaCreateCompletedEventHandler)(System.Delegate.Remove(schemaCreateCompletedEventHandler2, value)));
                    // Removing a handler that was never added leaves the list unchanged, and the
                    // loop then ends after one pass.
                    schemaCreateCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.schemaCreateCompleted, schemaCreateCompletedEventHandler3, schemaCreateCompletedEventHandler2);
                }
                while ((schemaCreateCompletedEventHandler1 != schemaCreateCompletedEventHandler2));
            }
        }
        
        /// <summary>
        /// This uses the same lock-free subscription pattern, on its own field.
        /// </summary>
        public event SchemaReadCompletedEventHandler SchemaReadCompleted {
            add {
                SchemaReadCompletedEventHandler schemaReadCompletedEventHandler1 = this.schemaReadCompleted;
                SchemaReadCompletedEventHandler schemaReadCompletedEventHandler2;
                do {
                    schemaReadCompletedEventHandler2 = schemaReadCompletedEventHandler1;
                    SchemaReadCompletedEventHandler schemaReadCompletedEventHandler3 = ((SchemaReadCompletedEventHandler)(System.Delegate.Combine(schemaReadCompletedEventHandler2, value)));
                    schemaReadCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.schemaReadCompleted, schemaReadCompletedEventHandler3, schemaReadCompletedEventHandler2);
                }
                while ((schemaReadCompletedEventHandler1 != schemaReadCompletedEventHandler2));
            }
            remove {
                SchemaReadCompletedEventHandler schemaReadCompletedEventHandler1 = this.schemaReadCompleted;
                SchemaReadCompletedEventHandler schemaReadCompletedEventHandler2;
                do {
                    schemaReadCompletedEventHandler2 = schemaReadCompletedEventHandler1;
                    SchemaReadCompletedEventHandler schemaReadCompletedEventHandler3 = ((SchemaReadCompletedEventHandler)(System.Delegate.Remove(schemaReadCompletedEventHandler2, value)));
                    schemaReadCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.schemaReadCompleted, schemaReadCompletedEventHandler3, schemaReadCompletedEventHandler2);
                }
                while ((schemaReadCompletedEventHandler1 != schemaReadCompletedEventHandler2));
            }
        }
        
        /// <summary>
        /// This uses the same lock-free subscription pattern, on its own field.
        /// </summary>
        public event SchemaUpdateCompletedEventHandler SchemaUpdateCompleted {
            add {
                SchemaUpdateCompletedEventHandler schemaUpdateCompletedEventHandler1 = this.schemaUpdateCompleted;
                SchemaUpdateCompletedEventHandler schemaUpdateCompletedEventHandler2;
                do {
                    schemaUpdateCompletedEventHandler2 = schemaUpdateCompletedEventHandler1;
                    SchemaUpdateCompletedEventHandler schemaUpdateCompletedEventHandler3 = ((SchemaUpdateCompletedEventHandler)(System.Delegate.Combine(schemaUpdateCompletedEventHandler2, value)));
                    schemaUpdateCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.schemaUpdateCompleted, schemaUpdateCompletedEventHandler3, schemaUpdateCompletedEventHandler2);
                }
                while ((schemaUpdateCompletedEventHandler1 != schemaUpdateCompletedEventHandler2));
            }
            remove {
                SchemaUpdateCompletedEventHandler schemaUpdateCompletedEventHandler1 = this.schemaUpdateCompleted;
                SchemaUpdateCompletedEventHandler schemaUpdateCompletedEventHandler2;
                do {
                    schemaUpdateCompletedEventHandler2 = schemaUpdateCompletedEventHandler1;
                    SchemaUpdateCompletedEventHandler schemaUpdateCompletedEventHandler3 = ((SchemaUpdateCompletedEventHandler)(System.Delegate.Remove(schemaUpdateCompletedEventHandler2, value)));
                    schemaUpdateCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.schemaUpdateCompleted, schemaUpdateCompletedEventHandler3, schemaUpdateCompletedEventHandler2);
                }
                while ((schemaUpdateCompletedEventHandler1 != schemaUpdateCompletedEventHandler2));
            }
        }
        
        /// <summary>
        /// This uses the same lock-free subscription pattern, on its own field.
        /// </summary>
        public event SchemaDeleteCompletedEventHandler SchemaDeleteCompleted {
            add {
                SchemaDeleteCompletedEventHandler schemaDeleteCompletedEventHandler1 = this.schemaDeleteCompleted;
                SchemaDeleteCompletedEventHandler schemaDeleteCompletedEventHandler2;
                do {
                    schemaDeleteCompletedEventHandler2 = schemaDeleteCompletedEventHandler1;
                    SchemaDeleteCompletedEventHandler schemaDeleteCompletedEventHandler3 = ((SchemaDeleteCompletedEventHandler)(System.Delegate.Combine(schemaDeleteCompletedEventHandler2, value)));
                    schemaDeleteCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.schemaDeleteCompleted, schemaDeleteCompletedEventHandler3, schemaDeleteCompletedEventHandler2);
                }
                while ((schemaDeleteCompletedEventHandler1 != schemaDeleteCompletedEventHandler2));
            }
            remove {
                SchemaDeleteCompletedEventHandler schemaDeleteCompletedEventHandler1 = this.schemaDeleteCompleted;
                SchemaDeleteCompletedEventHandler schemaDeleteCompletedEventHandler2;
                do {
                    schemaDeleteCompletedEventHandler2 = schemaDeleteCompletedEventHandler1;
                    SchemaDeleteCompletedEventHandler schemaDeleteCompletedEventHandler3 = ((SchemaDeleteCompletedEventHandler)(System.Delegate.Remove(schemaDeleteCompletedEventHandler2, value)));
                    schemaDeleteCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.schemaDeleteCompleted, schemaDeleteCompletedEventHandler3, schemaDeleteCompletedEventHandler2);
                }
                while ((schemaDeleteCompletedEventHandler1 != schemaDeleteCompletedEventHandler2));
            }
        }
        
        /// <summary>
        /// This uses the same lock-free subscription pattern, on its own field.
        /// </summary>
        public event SchemaGetFieldInfoCompletedEventHandler SchemaGetFieldInfoCompleted {
            add {
                SchemaGetFieldInfoCompletedEventHandler schemaGetFieldInfoCompletedEventHandler1 = this.schemaGetFieldInfoCompleted;
                SchemaGetFieldInfoCompletedEventHandler schemaGetFieldInfoCompletedEventHandler2;
                do {
                    schemaGetFieldInfoCompletedEventHandler2 = schemaGetFieldInfoCompletedEventHandler1;
                    SchemaGetFieldInfoCompletedEventHandler schemaGetFieldInfoCompletedEventHandler3 = ((SchemaGetFieldInfoCompletedEventHandler)(System.Delegate.Combine(schemaGetFieldInfoCompletedEventHandler2, value)));
                    schemaGetFieldInfoCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.schemaGetFieldInfoCompleted, schemaGetFieldInfoCompletedEventHandler3, schemaGetFieldInfoCompletedEventHandler2);
                }
                while ((schemaGetFieldInfoCompletedEventHandler1 != schemaGetFieldInfoCompletedEventHandler2));
            }
            remove {
                SchemaGetFieldInfoCompletedEventHandler schemaGetFieldInfoCompletedEventHandler1 = this.schemaGetFieldInfoCompleted;
                SchemaGetFieldInfoCompletedEventHandler schemaGetFieldInfoCompletedEventHandler2;
                do {
                    schemaGetFieldInfoCompletedEventHandler2 = schemaGetFieldInfoCompletedEventHandler1;
                    SchemaGetFieldInfoCompletedEventHandler schemaGetFieldInfoCompletedEventHandler3 = ((SchemaGetFieldInfoCompletedEventHandler)(System.Delegate.Remove(schemaGetFieldInfoCompletedEventHandler2, value)));
                    schemaGetFieldInfoCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.schemaGetFieldInfoCompleted, schemaGetFieldInfoCompletedEventHandler3, schemaGetFieldInfoCompletedEventHandler2);
                }
                while ((schemaGetFieldInfoCompletedEventHandler1 != schemaGetFieldInfoCompletedEventHandler2));
            }
        }
        
        /// <summary>
        /// This uses the same lock-free subscription pattern, on its own field.
        /// </summary>
        public event SchemaGetFieldOptionsCompletedEventHandler SchemaGetFieldOptionsCompleted {
            add {
                SchemaGetFieldOptionsCompletedEventHandler schemaGetFieldOptionsCompletedEventHandler1 = this.schemaGetFieldOptionsCompleted;
                SchemaGetFieldOptionsCompletedEventHandler schemaGetFieldOptionsCompletedEventHandler2;
                do {
                    schemaGetFieldOptionsCompletedEventHandler2 = schemaGetFieldOptionsCompletedEventHandler1;
                    SchemaGetFieldOptionsCompletedEventHandler schemaGetFieldOptionsCompletedEventHandler3 = ((SchemaGetFieldOptionsCompletedEventHandler)(System.Delegate.Combine(schemaGetFieldOptionsCompletedEventHandler2, value)));
                    schemaGetFieldOptionsCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.schemaGetFieldOptionsCompleted, schemaGetFieldOptionsCompletedEventHandler3, schemaGetFieldOptionsCompletedEventHandler2);
                }
                while ((schemaGetFieldOptionsCompletedEventHandler1 != schemaGetFieldOptionsCompletedEventHandler2));
            }
            remove {
                SchemaGetFieldOptionsCompletedEventHandler schemaGetFieldOptionsCompletedEventHandler1 = this.schemaGetFieldOptionsCompleted;
                SchemaGetFieldOptionsCompletedEventHandler schemaGetFieldOptionsCompletedEventHandler2;
                do {
                    schemaGetFieldOptionsCompletedEventHandler2 = schemaGetFieldOptionsCompletedEventHandler1;
                    SchemaGetFieldOptionsCompletedEventHandler schemaGetFieldOptionsCompletedEventHandler3 = ((SchemaGetFieldOptionsCompletedEventHandler)(System.Delegate.Remove(schemaGetFieldOptionsCompletedEventHandler2, value)));
                    schemaGetFieldOptionsCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.schemaGetFieldOptionsCompleted, schemaGetFieldOptionsCompletedEventHandler3, schemaGetFieldOptionsCompletedEventHandler2);
                }
                while ((schemaGetFieldOptionsCompletedEventHandler1 != schemaGetFieldOptionsCompletedEventHandler2));
            }
        }
        
        /// <summary>
        /// This uses the same lock-free subscription pattern, on its own field.
        /// </summary>
        public event SchemaCreateOrUpdateCompletedEventHandler SchemaCreateOrUpdateCompleted {
            add {
                SchemaCreateOrUpdateCompletedEventHandler schemaCreateOrUpdateCompletedEventHandler1 = this.schemaCreateOrUpdateCompleted;
                SchemaCreateOrUpdateCompletedEventHandler schemaCreateOrUpdateCompletedEventHandler2;
                do {
                    schemaCreateOrUpdateCompletedEventHandler2 = schemaCreateOrUpdateCompletedEventHandler1;
                    SchemaCreateOrUpdateCompletedEventHandler schemaCreateOrUpdateCompletedEventHandler3 = ((SchemaCreateOrUpdateCompletedEventHandler)(System.Delegate.Combine(schemaCreateOrUpdateCompletedEventHandler2, value)));
                    schemaCreateOrUpdateCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.schemaCreateOrUpdateCompleted, schemaCreateOrUpdateCompletedEventHandler3, schemaCreateOrUpdateCompletedEventHandler2);
                }
                while ((schemaCreateOrUpdateCompletedEventHandler1 != schemaCreateOrUpdateCompletedEventHandler2));
            }
            remove {
                SchemaCreateOrUpdateCompletedEventHandler schemaCreateOrUpdateCompletedEventHandler1 = this.schemaCreateOrUpdateCompleted;
                SchemaCreateOrUpdateCompletedEventHandler schemaCreateOrUpdateCompletedEventHandler2;
                do {
                    schemaCreateOrUpdateCompletedEventHandler2 = schemaCreateOrUpdateCompletedEventHandler1;
                    SchemaCreateOrUpdateCompletedEventHandler schemaCreateOrUpdateCompletedEventHandler3 = ((SchemaCreateOrUpdateCompletedEventHandler)(System.Delegate.Remove(schemaCreateOrUpdateCompletedEventHandler2, value)));
                    schemaCreateOrUpdateCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.schemaCreateOrUpdateCompleted, schemaCreateOrUpdateCompletedEventHandler3, schemaCreateOrUpdateCompletedEventHandler2);
                }
                while ((schemaCreateOrUpdateCompletedEventHandler1 != schemaCreateOrUpdateCompletedEventHandler2));
            }
        }
        
        /// <summary>
        /// The schema-folder events use the same compare-and-swap add and remove, each on its own
        /// field.
        /// </summary>
        public event SchemaFolderCreateCompletedEventHandler SchemaFolderCreateCompleted {
            add {
                SchemaFolderCreateCompletedEventHandler schemaFolderCreateCompletedEventHandler1 = this.schemaFolderCreateCompleted;
                SchemaFolderCreateCompletedEventHandler schemaFolderCreateCompletedEventHandler2;
                do {
                    schemaFolderCreateCompletedEventHandler2 = schemaFolderCreateCompletedEventHandler1;
                    SchemaFolderCreateCompletedEventHandler schemaFolderCreateCompletedEventHandler3 = ((SchemaFolderCreateCompletedEventHandler)(System.Delegate.Combine(schemaFolderCreateCompletedEventHandler2, value)));
                    schemaFolderCreateCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.schemaFolderCreateCompleted, schemaFolderCreateCompletedEventHandler3, schemaFolderCreateCompletedEventHandler2);
                }
                while ((schemaFolderCreateCompletedEventHandler1 != schemaFolderCreateCompletedEventHandler2));
            }
            remove {
                SchemaFolderCreateCompletedEventHandler schemaFolderCreateCompletedEventHandler1 = this.schemaFolderCreateCompleted;
                SchemaFolderCreateCompletedEventHandler schemaFolderCreateCompletedEventHandler2;
                do {
                    schemaFolderCreateCompletedEventHandler2 = schemaFolderCreateCompletedEventHandler1;
                    SchemaFolderCreateCompletedEventHandler schemaFolderCreateCompletedEventHandler3 = ((SchemaFolderCreateCompletedEventHandler)(System.Delegate.Remove(schemaFolderCreateCompletedEventHandler2, value)));
                    schemaFolderCreateCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.schemaFolderCreateCompleted, schemaFolderCreateCompletedEventHandler3, schemaFolderCreateCompletedEventHandler2);
                }
                while ((schemaFolderCreateCompletedEventHandler1 != schemaFolderCreateCompletedEventHandler2));
            }
        }
        
        /// <summary>
        /// This uses the same lock-free subscription pattern, on its own field.
        /// </summary>
        public event SchemaFolderReadCompletedEventHandler SchemaFolderReadCompleted {
            add {
                SchemaFolderReadCompletedEventHandler schemaFolderReadCompletedEventHandler1 = this.schemaFolderReadCompleted;
                SchemaFolderReadCompletedEventHandler schemaFolderReadCompletedEventHandler2;
                do {
                    schemaFolderReadCompletedEventHandler2 = schemaFolderReadCompletedEventHandler1;
                    SchemaFolderReadCompletedEventHandler schemaFolderReadCompletedEventHandler3 = ((SchemaFolderReadCompletedEventHandler)(System.Delegate.Combine(schemaFolderReadCompletedEventHandler2, value)));
                    schemaFolderReadCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.schemaFolderReadCompleted, schemaFolderReadCompletedEventHandler3, schemaFolderReadCompletedEventHandler2);
                }
                while ((schemaFolderReadCompletedEventHandler1 != schemaFolderReadCompletedEventHandler2));
            }
            remove {
                SchemaFolderReadCompletedEventHandler schemaFolderReadCompletedEventHandler1 = this.schemaFolderReadCompleted;
                SchemaFolderReadCompletedEventHandler schemaFolderReadCompletedEventHandler2;
                do {
                    schemaFolderReadCompletedEventHandler2 = schemaFolderReadCompletedEventHandler1;
                    SchemaFolderReadCompletedEventHandler schemaFolderReadCompletedEventHandler3 = ((SchemaFolderReadCompletedEventHandler)(System.Delegate.Remove(schemaFolderReadCompletedEventHandler2, value)));
                    schemaFolderReadCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.schemaFolderReadCompleted, schemaFolderReadCompletedEventHandler3, schemaFolderReadCompletedEventHandler2);
                }
                while ((schemaFolderReadCompletedEventHandler1 != schemaFolderReadCompletedEventHandler2));
            }
        }
        
        /// <summary>
        /// This uses the same lock-free subscription pattern, on its own field.
        /// </summary>
        public event SchemaFolderUpdateCompletedEventHandler SchemaFolderUpdateCompleted {
            add {
                SchemaFolderUpdateCompletedEventHandler schemaFolderUpdateCompletedEventHandler1 = this.schemaFolderUpdateCompleted;
                SchemaFolderUpdateCompletedEventHandler schemaFolderUpdateCompletedEventHandler2;
                do {
                    schemaFolderUpdateCompletedEventHandler2 = schemaFolderUpdateCompletedEventHandler1;
                    SchemaFolderUpdateCompletedEventHandler schemaFolderUpdateCompletedEventHandler3 = ((SchemaFolderUpdateCompletedEventHandler)(System.Delegate.Combine(schemaFolderUpdateCompletedEventHandler2, value)));
                    schemaFolderUpdateCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.schemaFolderUpdateCompleted, schemaFolderUpdateCompletedEventHandler3, schemaFolderUpdateCompletedEventHandler2);
                }
                while ((schemaFolderUpdateCompletedEventHandler1 != schemaFolderUpdateCompletedEventHandler2));
            }
            remove {
                SchemaFolderUpdateCompletedEventHandler schemaFolderUpdateCompletedEventHandler1 = this.schemaFolderUpdateCompleted;
                SchemaFolderUpdateCompletedEventHandler schemaFolderUpdateCompletedEventHandler2;
                do {
                    schemaFolderUpdateCompletedEventHandler2 = schemaFolderUpdateCompletedEventHandler1;
                    SchemaFolderUpdateCompletedEventHandler schemaFolderUpdateCompletedEventHandler3 = ((SchemaFolderUpdateCompletedEventHandler)(System.Delegate.Remove(schemaFolderUpdateCompletedEventHandler2, value)));
                    schemaFolderUpdateCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.schemaFolderUpdateCompleted, schemaFolderUpdateCompletedEventHandler3, schemaFolderUpdateCompletedEventHandler2);
                }
                while ((schemaFolderUpdateCompletedEventHandler1 != schemaFolderUpdateCompletedEventHandler2));
            }
        }
        
        /// <summary>
        /// This uses the same lock-free subscription pattern, on its own field.
        /// </summary>
        public event SchemaFolderDeleteCompletedEventHandler SchemaFolderDeleteCompleted {
            add {
                SchemaFolderDeleteCompletedEventHandler schemaFolderDeleteCompletedEventHandler1 = this.schemaFolderDeleteCompleted;
                SchemaFolderDeleteCompletedEventHandler schemaFolderDeleteCompletedEventHandler2;
                do {
                    schemaFolderDeleteCompletedEventHandler2 = schemaFolderDeleteCompletedEventHandler1;
                    SchemaFolderDeleteCompletedEventHandler schemaFolderDeleteCompletedEventHandler3 = ((SchemaFolderDeleteCompletedEventHandler)(System.Delegate.Combine(schemaFolderDeleteCompletedEventHandler2, value)));
                    schemaFolderDeleteCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.schemaFolderDeleteCompleted, schemaFolderDeleteCompletedEventHandler3, schemaFolderDeleteCompletedEventHandler2);
                }
                while ((schemaFolderDeleteCompletedEventHandler1 != schemaFolderDeleteCompletedEventHandler2));
            }
            remove {
                SchemaFolderDeleteCompletedEventHandler schemaFolderDeleteCompletedEventHandler1 = this.schemaFolderDeleteCompleted;
                SchemaFolderDeleteCompletedEventHandler schemaFolderDeleteCompletedEventHandler2;
                do {
                    schemaFolderDeleteCompletedEventHandler2 = schemaFolderDeleteCompletedEventHandler1;
                    SchemaFolderDeleteCompletedEventHandler schemaFolderDeleteCompletedEventHandler3 = ((SchemaFolderDeleteCompletedEventHandler)(System.Delegate.Remove(schemaFolderDeleteCompletedEventHandler2, value)));
                    schemaFolderDeleteCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.schemaFolderDeleteCompleted, schemaFolderDeleteCompletedEventHandler3, schemaFolderDeleteCompletedEventHandler2);
                }
                while ((schemaFolderDeleteCompletedEventHandler1 != schemaFolderDeleteCompletedEventHandler2));
            }
        }
        
        /// <summary>
        /// This uses the same lock-free subscription pattern, on its own field.
        /// </summary>
        public event SchemaFolderGetFieldInfoCompletedEventHandler SchemaFolderGetFieldInfoCompleted {
            add {
                SchemaFolderGetFieldInfoCompletedEventHandler schemaFolderGetFieldInfoCompletedEventHandler1 = this.schemaFolderGetFieldInfoCompleted;
                SchemaFolderGetFieldInfoCompletedEventHandler schemaFolderGetFieldInfoCompletedEventHandler2;
                do {
                    schemaFolderGetFieldInfoCompletedEventHandler2 = schemaFolderGetFieldInfoCompletedEventHandler1;
                    SchemaFolderGetFieldInfoCompletedEventHandler schemaFolderGetFieldInfoCompletedEventHandler3 = ((SchemaFolderGetFieldInfoCompletedEventHandler)(System.Delegate.Combine(schemaFolderGetFieldInfoCompletedEventHandler2, value)));
                    schemaFolderGetFieldInfoCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.schemaFolderGetFieldInfoCompleted, schemaFolderGetFieldInfoCompletedEventHandler3, schemaFolderGetFieldInfoCompletedEventHandler2);
                }
                while ((schemaFolderGetFieldInfoCompletedEventHandler1 != schemaFolderGetFieldInfoCompletedEventHandler2));
            }
            remove {
                SchemaFolderGetFieldInfoCompletedEventHandler schemaFolderGetFieldInfoCompletedEventHandler1 = this.schemaFolderGetFieldInfoCompleted;
                SchemaFolderGetFieldInfoCompletedEventHandler schemaFolderGetFieldInfoCompletedEventHandler2;
                do {
                    schemaFolderGetFieldInfoCompletedEventHandler2 = schemaFolderGetFieldInfoCompletedEventHandler1;
                    SchemaFolderGetFieldInfoCompletedEventHandler schemaFolderGetFieldInfoCompletedEventHandler3 = ((SchemaFolderGetFieldInfoCompletedEventHandler)(System.Delegate.Remove(schemaFolderGetFieldInfoCompletedEventHandler2, value)));
                    schemaFolderGetFieldInfoCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.schemaFolderGetFieldInfoCompleted, schemaFolderGetFieldInfoCompletedEventHandler3, schemaFolderGetFieldInfoCompletedEventHandler2);
                }
                while ((schemaFolderGetFieldInfoCompletedEventHandler1 != schemaFolderGetFieldInfoCompletedEventHandler2));
            }
        }
        
        /// <summary>
        /// This uses the same lock-free subscription pattern, on its own field.
        /// </summary>
        public event SchemaFolderGetFieldOptionsCompletedEventHandler SchemaFolderGetFieldOptionsCompleted {
            add {
                SchemaFolderGetFieldOptionsCompletedEventHandler schemaFolderGetFieldOptionsCompletedEventHandler1 = this.schemaFolderGetFieldOptionsCompleted;
                SchemaFolderGetFieldOptionsCompletedEventHandler schemaFolderGetFieldOptionsCompletedEventHandler2;
                do {
                    schemaFolderGetFieldOptionsCompletedEventHandler2 = schemaFolderGetFieldOptionsCompletedEventHandler1;
                    SchemaFolderGetFieldOptionsCompletedEventHandler schemaFolderGetFieldOptionsCompletedEventHandler3 = ((SchemaFolderGetFieldOptionsCompletedEventHandler)(System.Delegate.Combine(schemaFolderGetFieldOptionsCompletedEventHandler2, value)));
                    schemaFolderGetFieldOptionsCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.schemaFolderGetFieldOptionsCompleted, schemaFolderGetFieldOptionsCompletedEventHandler3, schemaFolderGetFieldOptionsCompletedEventHandler2);
                }
                while ((schemaFolderGetFieldOptionsCompletedEventHandler1 != schemaFolderGetFieldOptionsCompletedEventHandler2));
            }
            remove {
                SchemaFolderGetFieldOptionsCompletedEventHandler schemaFolderGetFieldOptionsCompletedEventHandler1 = this.schemaFolderGetFieldOptionsCompleted;
                SchemaFolderGetFieldOptionsCompletedEventHandler schemaFolderGetFieldOptionsCompletedEventHandler2;
                do {
                    schemaFolderGetFieldOptionsCompletedEventHandler2 = schemaFolderGetFieldOptionsCompletedEventHandler1;
                    SchemaFolderGetFieldOptionsCompletedEventHandler schemaFolderGetFieldOptionsCompletedEventHandler3 = ((SchemaFolderGetFieldOptionsCompletedEventHandler)(System.Delegate.Remove(schemaFolderGetFieldOptionsCompletedEventHandler2, value)));
                    schemaFolderGetFieldOptionsCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.schemaFolderGetFieldOptionsCompleted, schemaFolderGetFieldOptionsCompletedEventHandler3, schemaFolderGetFieldOptionsCompletedEventHandler2);
                }
                while ((schemaFolderGetFieldOptionsCompletedEventHandler1 != schemaFolderGetFieldOptionsCompletedEventHandler2));
            }
        }
        
        /// <summary>
        /// This uses the same lock-free subscription pattern, on its own field.
        /// </summary>
        public event SchemaFolderCreateOrUpdateCompletedEventHandler SchemaFolderCreateOrUpdateCompleted {
            add {
                SchemaFolderCreateOrUpdateCompletedEventHandler schemaFolderCreateOrUpdateCompletedEventHandler1 = this.schemaFolderCreateOrUpdateCompleted;
                SchemaFolderCreateOrUpdateCompletedEventHandler schemaFolderCreateOrUpdateCompletedEventHandler2;
                do {
                    schemaFolderCreateOrUpdateCompletedEventHandler2 = schemaFolderCreateOrUpdateCompletedEventHandler1;
                    SchemaFolderCreateOrUpdateCompletedEventHandler schemaFolderCreateOrUpdateCompletedEventHandler3 = ((SchemaFolderCreateOrUpdateCompletedEventHandler)(System.Delegate.Combine(schemaFolderCreateOrUpdateCompletedEventHandler2, value)));
                    schemaFolderCreateOrUpdateCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.schemaFolderCreateOrUpdateCompleted, schemaFolderCreateOrUpdateCompletedEventHandler3, schemaFolderCreateOrUpdateCompletedEventHandler2);
                }
                while ((schemaFolderCreateOrUpdateCompletedEventHandler1 != schemaFolderCreateOrUpdateCompletedEventHandler2));
            }
            remove {
                SchemaFolderCreateOrUpdateCompletedEventHandler schemaFolderCreateOrUpdateCompletedEventHandler1 = this.schemaFolderCreateOrUpdateCompleted;
                SchemaFolderCreateOrUpdateCompletedEventHandler schemaFolderCreateOrUpdateCompletedEventHandler2;
                do {
                    schemaFolderCreateOrUpdateCompletedEventHandler2 = schemaFolderCreateOrUpdateCompletedEventHandler1;
                    SchemaFolderCreateOrUpdateCompletedEventHandler schemaFolderCreateOrUpdateCompletedEventHandler3 = ((SchemaFolderCreateOrUpdateCompletedEventHandler)(System.Delegate.Remove(schemaFolderCreateOrUpdateCompletedEventHandler2, value)));
                    schemaFolderCreateOrUpdateCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.schemaFolderCreateOrUpdateCompleted, schemaFolderCreateOrUpdateCompletedEventHandler3, schemaFolderCreateOrUpdateCompletedEventHandler2);
                }
                while ((schemaFolderCreateOrUpdateCompletedEventHandler1 != schemaFolderCreateOrUpdateCompletedEventHandler2));
            }
        }
        
        /// <summary>
        /// The configuration events use the same compare-and-swap add and remove, each on its own
        /// field.
        /// </summary>
        public event ConfigurationReadCompletedEventHandler ConfigurationReadCompleted {
            add {
                ConfigurationReadCompletedEventHandler configurationReadCompletedEventHandler1 = this.configurationReadCompleted;
                ConfigurationReadCompletedEventHandler configurationReadCompletedEventHandler2;
                do {
                    configurationReadCompletedEventHandler2 = configurationReadCompletedEventHandler1;
                    ConfigurationReadCompletedEventHandler configurationReadCompletedEventHandler3 = ((ConfigurationReadCompletedEventHandler)(System.Delegate.Combine(configurationReadCompletedEventHandler2, value)));
                    configurationReadCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.configurationReadCompleted, configurationReadCompletedEventHandler3, configurationReadCompletedEventHandler2);
                }
                while ((configurationReadCompletedEventHandler1 != configurationReadCompletedEventHandler2));
            }
            remove {
                ConfigurationReadCompletedEventHandler configurationReadCompletedEventHandler1 = this.configurationReadCompleted;
                ConfigurationReadCompletedEventHandler configurationReadCompletedEventHandler2;
                do {
                    configurationReadCompletedEventHandler2 = configurationReadCompletedEventHandler1;
                    ConfigurationReadCompletedEventHandler configurationReadCompletedEventHandler3 = ((ConfigurationReadCompletedEventHandler)(System.Delegate.Remove(configurationReadCompletedEventHandler2, value)));
                    configurationReadCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.configurationReadCompleted, configurationReadCompletedEventHandler3, configurationReadCompletedEventHandler2);
                }
                while ((configurationReadCompletedEventHandler1 != configurationReadCompletedEventHandler2));
            }
        }
        
        /// <summary>
        /// This uses the same lock-free subscription pattern, on its own field.
        /// </summary>
        public event ConfigurationSaveCompletedEventHandler ConfigurationSaveCompleted {
            add {
                ConfigurationSaveCompletedEventHandler configurationSaveCompletedEventHandler1 = this.configurationSaveCompleted;
                ConfigurationSaveCompletedEventHandler configurationSaveCompletedEventHandler2;
                do {
                    configurationSaveCompletedEventHandler2 = configurationSaveCompletedEventHandler1;
                    ConfigurationSaveCompletedEventHandler configurationSaveCompletedEventHandler3 = ((ConfigurationSaveCompletedEventHandler)(System.Delegate.Combine(configurationSaveCompletedEventHandler2, value)));
                    configurationSaveCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.configurationSaveCompleted, configurationSaveCompletedEventHandler3, configurationSaveCompletedEventHandler2);
                }
                while ((configurationSaveCompletedEventHandler1 != configurationSaveCompletedEventHandler2));
            }
            remove {
                ConfigurationSaveCompletedEventHandler configurationSaveCompletedEventHandler1 = this.configurationSaveCompleted;
                ConfigurationSaveCompletedEventHandler configurationSaveCompletedEventHandler2;
                do {
                    configurationSaveCompletedEventHandler2 = configurationSaveCompletedEventHandler1;
                    ConfigurationSaveCompletedEventHandler configurationSaveCompletedEventHandler3 = ((ConfigurationSaveCompletedEventHandler)(System.Delegate.Remove(configurationSaveCompletedEventHandler2, value)));
                    configurationSaveCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.configurationSaveCompleted, configurationSaveCompletedEventHandler3, configurationSaveCompletedEventHandler2);
                }
                while ((configurationSaveCompletedEventHandler1 != configurationSaveCompletedEventHandler2));
            }
        }
        
        /// <summary>
        /// This uses the same lock-free subscription pattern, on its own field.
        /// </summary>
        public event ConfigurationSettingGetCompletedEventHandler ConfigurationSettingGetCompleted {
            add {
                ConfigurationSettingGetCompletedEventHandler configurationSettingGetCompletedEventHandler1 = this.configurationSettingGetCompleted;
                ConfigurationSettingGetCompletedEventHandler configurationSettingGetCompletedEventHandler2;
                do {
                    configurationSettingGetCompletedEventHandler2 = configurationSettingGetCompletedEventHandler1;
                    ConfigurationSettingGetCompletedEventHandler configurationSettingGetCompletedEventHandler3 = ((ConfigurationSettingGetCompletedEventHandler)(System.Delegate.Combine(configurationSettingGetCompletedEventHandler2, value)));
                    configurationSettingGetCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.configurationSettingGetCompleted, configurationSettingGetCompletedEventHandler3, configurationSettingGetCompletedEventHandler2);
                }
                while ((configurationSettingGetCompletedEventHandler1 != configurationSettingGetCompletedEventHandler2));
            }
            remove {
                ConfigurationSettingGetCompletedEventHandler configurationSettingGetCompletedEventHandler1 = this.configurationSettingGetCompleted;
                ConfigurationSettingGetCompletedEventHandler configurationSettingGetCompletedEventHandler2;
                do {
                    configurationSettingGetCompletedEventHandler2 = configurationSettingGetCompletedEventHandler1;
                    ConfigurationSettingGetCompletedEventHandler configurationSettingGetCompletedEventHandler3 = ((ConfigurationSettingGetCompletedEventHandler)(System.Delegate.Remove(configurationSettingGetCompletedEventHandler2, value)));
                    configurationSettingGetCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.configurationSettingGetCompleted, configurationSettingGetCompletedEventHandler3, configurationSettingGetCompletedEventHandler2);
                }
                while ((configurationSettingGetCompletedEventHandler1 != configurationSettingGetCompletedEventHandler2));
            }
        }
        
        /// <summary>
        /// This uses the same lock-free subscription pattern, on its own field.
        /// </summary>
        public event ConfigurationSettingSetCompletedEventHandler ConfigurationSettingSetCompleted {
            add {
                ConfigurationSettingSetCompletedEventHandler configurationSettingSetCompletedEventHandler1 = this.configurationSettingSetCompleted;
                ConfigurationSettingSetCompletedEventHandler configurationSettingSetCompletedEventHandler2;
                do {
                    configurationSettingSetCompletedEventHandler2 = configurationSettingSetCompletedEventHandler1;
                    ConfigurationSettingSetCompletedEventHandler configurationSettingSetCompletedEventHandler3 = ((ConfigurationSettingSetCompletedEventHandler)(System.Delegate.Combine(configurationSettingSetCompletedEventHandler2, value)));
                    configurationSettingSetCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.configurationSettingSetCompleted, configurationSettingSetCompletedEventHandler3, configurationSettingSetCompletedEventHandler2);
                }
                while ((configurationSettingSetCompletedEventHandler1 != configurationSettingSetCompletedEventHandler2));
            }
            remove {
                ConfigurationSettingSetCompletedEventHandler configurationSettingSetCompletedEventHandler1 = this.configurationSettingSetCompleted;
                ConfigurationSettingSetCompletedEventHandler configurationSettingSetCompletedEventHandler2;
                do {
                    configurationSettingSetCompletedEventHandler2 = configurationSettingSetCompletedEventHandler1;
                    ConfigurationSettingSetCompletedEventHandler configurationSettingSetCompletedEventHandler3 = ((ConfigurationSettingSetCompletedEventHandler)(System.Delegate.Remove(configurationSettingSetCompletedEventHandler2, value)));
                    configurationSettingSetCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.configurationSettingSetCompleted, configurationSettingSetCompletedEventHandler3, configurationSettingSetCompletedEventHandler2);
                }
                while ((configurationSettingSetCompletedEventHandler1 != configurationSettingSetCompletedEventHandler2));
            }
        }
        
        /// <summary>
        /// The user events use the same compare-and-swap add and remove, each on its own field.
        /// </summary>
        public event UserCreateCompletedEventHandler UserCreateCompleted {
            add {
                UserCreateCompletedEventHandler userCreateCompletedEventHandler1 = this.userCreateCompleted;
                UserCreateCompletedEventHandler userCreateCompletedEventHandler2;
                do {
                    userCreateCompletedEventHandler2 = userCreateCompletedEventHandler1;
                    UserCreateCompletedEventHandler userCreateCompletedEventHandler3 = ((UserCreateCompletedEventHandler)(System.Delegate.Combine(userCreateCompletedEventHandler2, value)));
                    userCreateCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.userCreateCompleted, userCreateCompletedEventHandler3, userCreateCompletedEventHandler2);
                }
                while ((userCreateCompletedEventHandler1 != userCreateCompletedEventHandler2));
            }
            remove {
                UserCreateCompletedEventHandler userCreateCompletedEventHandler1 = this.userCreateCompleted;
                UserCreateCompletedEventHandler userCreateCompletedEventHandler2;
                do {
                    userCreateCompletedEventHandler2 = userCreateCompletedEventHandler1;
                    UserCreateCompletedEventHandler userCreateCompletedEventHandler3 = ((UserCreateCompletedEventHandler)(System.Delegate.Remove(userCreateCompletedEventHandler2, value)));
                    userCreateCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.userCreateCompleted, userCreateCompletedEventHandler3, userCreateCompletedEventHandler2);
                }
                while ((userCreateCompletedEventHandler1 != userCreateCompletedEventHandler2));
            }
        }
        
        /// <summary>
        /// This uses the same lock-free subscription pattern, on its own field.
        /// </summary>
        public event UserReadCompletedEventHandler UserReadCompleted {
            add {
                UserReadCompletedEventHandler userReadCompletedEventHandler1 = this.userReadCompleted;
                UserReadCompletedEventHandler userReadCompletedEventHandler2;
                do {
                    userReadCompletedEventHandler2 = userReadCompletedEventHandler1;
                    UserReadCompletedEventHandler userReadCompletedEventHandler3 = ((UserReadCompletedEventHandler)(System.Delegate.Combine(userReadCompletedEventHandler2, value)));
                    userReadCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.userReadCompleted, userReadCompletedEventHandler3, userReadCompletedEventHandler2);
                }
                while ((userReadCompletedEventHandler1 != userReadCompletedEventHandler2));
            }
            remove {
                UserReadCompletedEventHandler userReadCompletedEventHandler1 = this.userReadCompleted;
                UserReadCompletedEventHandler userReadCompletedEventHandler2;
                do {
                    userReadCompletedEventHandler2 = userReadCompletedEventHandler1;
                    UserReadCompletedEventHandler userReadCompletedEventHandler3 = ((UserReadCompletedEventHandler)(System.Delegate.Remove(userReadCompletedEventHandler2, value)));
                    userReadCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.userReadCompleted, userReadCompletedEventHandler3, userReadCompletedEventHandler2);
                }
                while ((userReadCompletedEventHandler1 != userReadCompletedEventHandler2));
            }
        }
        
        /// <summary>
        /// This uses the same lock-free subscription pattern, on its own field.
        /// </summary>
        public event UserUpdateCompletedEventHandler UserUpdateCompleted {
            add {
                UserUpdateCompletedEventHandler userUpdateCompletedEventHandler1 = this.userUpdateCompleted;
                UserUpdateCompletedEventHandler userUpdateCompletedEventHandler2;
                do {
                    userUpdateCompletedEventHandler2 = userUpdateCompletedEventHandler1;
                    UserUpdateCompletedEventHandler userUpdateCompletedEventHandler3 = ((UserUpdateCompletedEventHandler)(System.Delegate.Combine(userUpdateCompletedEventHandler2, value)));
                    userUpdateCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.userUpdateCompleted, userUpdateCompletedEventHandler3, userUpdateCompletedEventHandler2);
                }
                while ((userUpdateCompletedEventHandler1 != userUpdateCompletedEventHandler2));
            }
            remove {
                UserUpdateCompletedEventHandler userUpdateCompletedEventHandler1 = this.userUpdateCompleted;
                UserUpdateCompletedEventHandler userUpdateCompletedEventHandler2;
                do {
                    userUpdateCompletedEventHandler2 = userUpdateCompletedEventHandler1;
                    UserUpdateCompletedEventHandler userUpdateCompletedEventHandler3 = ((UserUpdateCompletedEventHandler)(System.Delegate.Remove(userUpdateCompletedEventHandler2, value)));
                    userUpdateCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.userUpdateCompleted, userUpdateCompletedEventHandler3, userUpdateCompletedEventHandler2);
                }
                while ((userUpdateCompletedEventHandler1 != userUpdateCompletedEventHandler2));
            }
        }
        
        /// <summary>
        /// This uses the same lock-free subscription pattern, on its own field.
        /// </summary>
        public event UserDeleteCompletedEventHandler UserDeleteCompleted {
            add {
                UserDeleteCompletedEventHandler userDeleteCompletedEventHandler1 = this.userDeleteCompleted;
                UserDeleteCompletedEventHandler userDeleteCompletedEventHandler2;
                do {
                    userDeleteCompletedEventHandler2 = userDeleteCompletedEventHandler1;
                    UserDeleteCompletedEventHandler userDeleteCompletedEventHandler3 = ((UserDeleteCompletedEventHandler)(System.Delegate.Combine(userDeleteCompletedEventHandler2, value)));
                    userDeleteCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.userDeleteCompleted, userDeleteCompletedEventHandler3, userDeleteCompletedEventHandler2);
                }
                while ((userDeleteCompletedEventHandler1 != userDeleteCompletedEventHandler2));
            }
            remove {
                UserDeleteCompletedEventHandler userDeleteCompletedEventHandler1 = this.userDeleteCompleted;
                UserDeleteCompletedEventHandler userDeleteCompletedEventHandler2;
                do {
                    userDeleteCompletedEventHandler2 = userDeleteCompletedEventHandler1;
                    UserDeleteCompletedEventHandler userDeleteCompletedEventHandler3 = ((UserDeleteCompletedEventHandler)(System.Delegate.Remove(userDeleteCompletedEventHandler2, value)));
                    userDeleteCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.userDeleteCompleted, userDeleteCompletedEventHandler3, userDeleteCompletedEventHandler2);
                }
                while ((userDeleteCompletedEventHandler1 != userDeleteCompletedEventHandler2));
            }
        }
        
        /// <summary>
        /// This uses the same lock-free subscription pattern, on its own field.
        /// </summary>
        public event UserGetFieldInfoCompletedEventHandler UserGetFieldInfoCompleted {
            add {
                UserGetFieldInfoCompletedEventHandler userGetFieldInfoCompletedEventHandler1 = this.userGetFieldInfoCompleted;
                UserGetFieldInfoCompletedEventHandler userGetFieldInfoCompletedEventHandler2;
                do {
                    userGetFieldInfoCompletedEventHandler2 = userGetFieldInfoCompletedEventHandler1;
                    UserGetFieldInfoCompletedEventHandler userGetFieldInfoCompletedEventHandler3 = ((UserGetFieldInfoCompletedEventHandler)(System.Delegate.Combine(userGetFieldInfoCompletedEventHandler2, value)));
                    userGetFieldInfoCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.userGetFieldInfoCompleted, userGetFieldInfoCompletedEventHandler3, userGetFieldInfoCompletedEventHandler2);
                }
                while ((userGetFieldInfoCompletedEventHandler1 != userGetFieldInfoCompletedEventHandler2));
            }
            remove {
                UserGetFieldInfoCompletedEventHandler userGetFieldInfoCompletedEventHandler1 = this.userGetFieldInfoCompleted;
                UserGetFieldInfoCompletedEventHandler userGetFieldInfoCompletedEventHandler2;
                do {
                    userGetFieldInfoCompletedEventHandler2 = userGetFieldInfoCompletedEventHandler1;
                    UserGetFieldInfoCompletedEventHandler userGetFieldInfoCompletedEventHandler3 = ((UserGetFieldInfoCompletedEventHandler)(System.Delegate.Remove(userGetFieldInfoCompletedEventHandler2, value)));
                    // The loop ends only when the swap succeeds. A removal that finds nothing to
                    // remove still ends after one pass.
                    userGetFieldInfoCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.userGetFieldInfoCompleted, userGetFieldInfoCompletedEventHandler3, userGetFieldInfoCompletedEventHandler2);
                }
                while ((userGetFieldInfoCompletedEventHandler1 != userGetFieldInfoCompletedEventHandler2));
            }
        }
    }
}
