namespace BrivoRia.QuaneTec {
    public partial class Data : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public event FieldOptionsCreateCompletedEventHandler FieldOptionsCreateCompleted {
            // Each event keeps its own delegate field, so a handler for one operation never fires
            // for another. Pointing two events at the same field would make both events call every
            // handler subscribed to either one.
            add {
                // Combining delegates appends to the invocation list. Adding the same handler
                // twice makes it run twice per completion, and handlers run in the order they were
                // added. A null value leaves the list unchanged.
                this.dv += value;
            }
            remove {
                // Removal takes out the last matching occurrence only, so a handler added twice
                // needs two removals. Removing a handler that was never added, or a null value,
                // leaves the list unchanged. Removing the last handler sets the field to null, so
                // code raising the event has to check for null first.
                this.dv -= value;
            }
        }
        
        /// <remarks/>
        public event FieldOptionsReadCompletedEventHandler FieldOptionsReadCompleted {
            // Same accessor pattern as above. Each add must be matched by a remove on the same
            // event, or the handler, and whatever object it captures, stays reachable for as long
            // as this client lives.
            add {
                this.dw += value;
            }
            remove {
                this.dw -= value;
            }
        }
        
        /// <remarks/>
        public event FieldOptionsUpdateCompletedEventHandler FieldOptionsUpdateCompleted {
            add {
                this.dx += value;
            }
            remove {
                this.dx -= value;
            }
        }
        
        /// <remarks/>
        public event FieldOptionsDeleteCompletedEventHandler FieldOptionsDeleteCompleted {
            add {
                this.dy += value;
            }
            remove {
                this.dy -= value;
            }
        }
        
        /// <remarks/>
        public event AbEntryCreateCompletedEventHandler AbEntryCreateCompleted {
            // The address book entry events follow the field options set and also expose
            // GetFieldInfo and GetFieldOptions completions. Each accessor has to name its own
            // distinct field, like the others.
            add {
                this.dz += value;
            }
            remove {
                this.dz -= value;
            }
        }
        
        /// <remarks/>
        public event AbEntryReadCompletedEventHandler AbEntryReadCompleted {
            add {
                this.ea += value;
            }
            remove {
                this.ea -= value;
            }
        }
        
        /// <remarks/>
        public event AbEntryUpdateCompletedEventHandler AbEntryUpdateCompleted {
            add {
                this.eb += value;
            }
            remove {
                this.eb -= value;
            }
        }
        
        /// <remarks/>
        public event AbEntryDeleteCompletedEventHandler AbEntryDeleteCompleted {
            add {
                this.ec += value;
            }
            remove {
                this.ec -= value;
            }
        }
        
        /// <remarks/>
        public event AbEntryGetFieldInfoCompletedEventHandler AbEntryGetFieldInfoCompleted {
            add {
                this.ed += value;
            }
            remove {
                this.ed -= value;
            }
        }
        
        /// <remarks/>
        public event AbEntryGetFieldOptionsCompletedEventHandler AbEntryGetFieldOptionsCompleted {
            add {
                this.ee += value;
            }
            remove {
                this.ee -= value;
            }
        }
        
        /// <remarks/>
        public event AddressCreateCompletedEventHandler AddressCreateCompleted {
            add {
                this.ef += value;
            }
            remove {
                this.ef -= value;
            }
        }
        
        /// <remarks/>
        public event AddressReadCompletedEventHandler AddressReadCompleted {
            add {
                this.eg += value;
            }
            remove {
                this.eg -= value;
            }
        }
        
        /// <remarks/>
        public event AddressUpdateCompletedEventHandler AddressUpdateCompleted {
            add {
                this.eh += value;
            }
            remove {
                this.eh -= value;
            }
        }
        
        /// <remarks/>
        public event AddressDeleteCompletedEventHandler AddressDeleteCompleted {
            add {
                this.ei += value;
            }
            remove {
                this.ei -= value;
            }
        }
        
        /// <remarks/>
        public event AddressGetFieldInfoCompletedEventHandler AddressGetFieldInfoCompleted {
            add {
                this.ej += value;
            }
            remove {
                this.ej -= value;
            }
        }
        
        /// <remarks/>
        public event AddressGetFieldOptionsCompletedEventHandler AddressGetFieldOptionsCompleted {
            add {
                this.ek += value;
            }
            remove {
                this.ek -= value;
            }
        }
        
        /// <remarks/>
        public event NoteCreateCompletedEventHandler NoteCreateCompleted {
            // The note events add a Copy completion that the other entity groups lack. Its handler
            // type, like every other one here, is specific to its operation and cannot be
            // subscribed to a different event.
            add {
                this.em += value;
            }
            remove {
                this.em -= value;
            }
        }
        
        /// <remarks/>
        public event NoteReadCompletedEventHandler NoteReadCompleted {
            add {
                this.en += value;
            }
            remove {
                this.en -= value;
            }
        }
        
        /// <remarks/>
        public event NoteUpdateCompletedEventHandler NoteUpdateCompleted {
            add {
                this.eo += value;
            }
            remove {
                this.eo -= value;
            }
        }
        
        /// <remarks/>
        public event NoteDeleteCompletedEventHandler NoteDeleteCompleted {
            add {
                this.ep += value;
            }
            remove {
                this.ep -= value;
            }
        }
        
        /// <remarks/>
        public event NoteGetFieldInfoCompletedEventHandler NoteGetFieldInfoCompleted {
            add {
                this.eq += value;
            }
            remove {
                this.eq -= value;
            }
        }
        
        /// <remarks/>
        public event NoteGetFieldOptionsCompletedEventHandler NoteGetFieldOptionsCompleted {
            add {
                this.er += value;
            }
            remove {
                this.er -= value;
            }
        }
        
        /// <remarks/>
        public event NoteCopyCompletedEventHandler NoteCopyCompleted {
            add {
                this.es += value;
            }
            remove {
                this.es -= value;
            }
        }
        
        /// <remarks/>
        public event DocumentCreateCompletedEventHandler DocumentCreateCompleted {
            // The document events include a Download completion alongside the usual create, read,
            // update and delete. A subscriber to DocumentReadCompleted is not notified when a
            // download completes.
            add {
                this.et += value;
            }
            remove {
                this.et -= value;
            }
        }
        
        /// <remarks/>
        public event DocumentReadCompletedEventHandler DocumentReadCompleted {
            add {
                this.eu += value;
            }
            remove {
                this.eu -= value;
            }
        }
        
        /// <remarks/>
        public event DocumentDownloadCompletedEventHandler DocumentDownloadCompleted {
            add {
                this.ev += value;
            }
            remove {
                this.ev -= value;
            }
        }
        
        /// <remarks/>
        public event DocumentUpdateCompletedEventHandler DocumentUpdateCompleted {
            add {
                this.ew += value;
            }
            remove {
                this.ew -= value;
            }
        }
        
        /// <remarks/>
        public event DocumentDeleteCompletedEventHandler DocumentDeleteCompleted {
            add {
                this.ex += value;
            }
            remove {
                this.ex -= value;
            }
        }
    }
}
