/*
 * Exposes the completion events of a SOAP client proxy for field options, address-book entries,
 * addresses, notes and documents, and stores each event's subscribers in its own private delegate
 * field instead of a compiler-generated one. Every accessor only combines a handler into that
 * field or removes one from it, so all subscription state lives in those fields. Code that reads a
 * field sees exactly the handlers attached through the matching event. The events share no state
 * with one another, and handlers may be attached or detached in any order.
 */
namespace BrivoRia.QuaneTec {
    public partial class Data : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public event FieldOptionsCreateCompletedEventHandler FieldOptionsCreateCompleted {
            // The += on a delegate field calls Delegate.Combine and writes the new multicast
            // delegate back, so the invocation list keeps subscription order; attaching handler A
            // and then B means A runs before B.
            add {
                this.fieldOptionsCreateCompleted += value;
            }
            // The -= calls Delegate.Remove, which drops only the last matching occurrence: with A,
            // B, A attached, removing A leaves A, B. A handler that was never attached leaves the
            // field unchanged.
            remove {
                this.fieldOptionsCreateCompleted -= value;
            }
        }
        
        /// <remarks/>
        public event FieldOptionsReadCompletedEventHandler FieldOptionsReadCompleted {
            // Attaching the same handler twice adds it twice, so it runs twice per raise until it
            // is removed twice.
            add {
                this.fieldOptionsReadCompleted += value;
            }
            // Removing the only remaining handler sets the field back to null rather than to an
            // empty delegate, so readers of the field must allow for null.
            remove {
                this.fieldOptionsReadCompleted -= value;
            }
        }
        
        /// <remarks/>
        public event FieldOptionsUpdateCompletedEventHandler FieldOptionsUpdateCompleted {
            // Passing null here leaves the field as it was, because Delegate.Combine returns the
            // other operand when one side is null.
            add {
                this.fieldOptionsUpdateCompleted += value;
            }
            remove {
                this.fieldOptionsUpdateCompleted -= value;
            }
        }
        
        /// <remarks/>
        public event FieldOptionsDeleteCompletedEventHandler FieldOptionsDeleteCompleted {
            // Each event writes only its own field, so a subscriber to the delete event is not
            // invoked through the create, read or update fields.
            add {
                this.fieldOptionsDeleteCompleted += value;
            }
            remove {
                this.fieldOptionsDeleteCompleted -= value;
            }
        }
        
        /// <remarks/>
        public event AbEntryCreateCompletedEventHandler AbEntryCreateCompleted {
            // The address-book entry events repeat the same combine-and-store pattern, one field
            // per operation.
            add {
                this.abEntryCreateCompleted += value;
            }
            remove {
                this.abEntryCreateCompleted -= value;
            }
        }
        
        /// <remarks/>
        public event AbEntryReadCompletedEventHandler AbEntryReadCompleted {
            add {
                this.abEntryReadCompleted += value;
            }
            // Removal compares delegates by target and method, so a new delegate built from the
            // same instance method still matches and detaches the earlier subscription.
            remove {
                this.abEntryReadCompleted -= value;
            }
        }
        
        /// <remarks/>
        public event AbEntryUpdateCompletedEventHandler AbEntryUpdateCompleted {
            add {
                this.abEntryUpdateCompleted += value;
            }
            remove {
                this.abEntryUpdateCompleted -= value;
            }
        }
        
        /// <remarks/>
        public event AbEntryDeleteCompletedEventHandler AbEntryDeleteCompleted {
            add {
                this.abEntryDeleteCompleted += value;
            }
            remove {
                this.abEntryDeleteCompleted -= value;
            }
        }
        
        /// <remarks/>
        public event AbEntryGetFieldInfoCompletedEventHandler AbEntryGetFieldInfoCompleted {
            // The field-info and field-options events keep separate fields, so a handler attached
            // to both is stored twice, once in each field.
            add {
                this.abEntryGetFieldInfoCompleted += value;
            }
            remove {
                this.abEntryGetFieldInfoCompleted -= value;
            }
        }
        
        /// <remarks/>
        public event AbEntryGetFieldOptionsCompletedEventHandler AbEntryGetFieldOptionsCompleted {
            add {
                this.abEntryGetFieldOptionsCompleted += value;
            }
            remove {
                this.abEntryGetFieldOptionsCompleted -= value;
            }
        }
        
        /// <remarks/>
        public event AddressCreateCompletedEventHandler AddressCreateCompleted {
            // The address events follow the same one-field-per-operation rule as the entry events
            // above.
            add {
                this.addressCreateCompleted += value;
            }
            remove {
                this.addressCreateCompleted -= value;
            }
        }
        
        /// <remarks/>
        public event AddressReadCompletedEventHandler AddressReadCompleted {
            add {
                this.addressReadCompleted += value;
            }
            remove {
                this.addressReadCompleted -= value;
            }
        }
        
        /// <remarks/>
        public event AddressUpdateCompletedEventHandler AddressUpdateCompleted {
            add {
                this.addressUpdateCompleted += value;
            }
            remove {
                this.addressUpdateCompleted -= value;
            }
        }
        
        /// <remarks/>
        public event AddressDeleteCompletedEventHandler AddressDeleteCompleted {
            add {
                this.addressDeleteCompleted += value;
            }
            remove {
                // Detaching from a field that holds null leaves it null without error, because
                // Delegate.Remove returns null when its source is null.
                this.addressDeleteCompleted -= value;
            }
        }
        
        /// <remarks/>
        public event AddressGetFieldInfoCompletedEventHandler AddressGetFieldInfoCompleted {
            add {
                this.addressGetFieldInfoCompleted += value;
            }
            remove {
                this.addressGetFieldInfoCompleted -= value;
            }
        }
        
        /// <remarks/>
        public event AddressGetFieldOptionsCompletedEventHandler AddressGetFieldOptionsCompleted {
            add {
                this.addressGetFieldOptionsCompleted += value;
            }
            remove {
                this.addressGetFieldOptionsCompleted -= value;
            }
        }
        
        /// <remarks/>
        public event NoteCreateCompletedEventHandler NoteCreateCompleted {
            // The note events add a copy operation beside create, read, update, delete and the two
            // field queries, and each of them has its own field.
            add {
                this.noteCreateCompleted += value;
            }
            remove {
                this.noteCreateCompleted -= value;
            }
        }
        
        /// <remarks/>
        public event NoteReadCompletedEventHandler NoteReadCompleted {
            add {
                this.noteReadCompleted += value;
            }
            remove {
                this.noteReadCompleted -= value;
            }
        }
        
        /// <remarks/>
        public event NoteUpdateCompletedEventHandler NoteUpdateCompleted {
            add {
                this.noteUpdateCompleted += value;
            }
            remove {
                this.noteUpdateCompleted -= value;
            }
        }
        
        /// <remarks/>
        public event NoteDeleteCompletedEventHandler NoteDeleteCompleted {
            add {
                this.noteDeleteCompleted += value;
            }
            remove {
                this.noteDeleteCompleted -= value;
            }
        }
        
        /// <remarks/>
        public event NoteGetFieldInfoCompletedEventHandler NoteGetFieldInfoCompleted {
            add {
                this.noteGetFieldInfoCompleted += value;
            }
            remove {
                this.noteGetFieldInfoCompleted -= value;
            }
        }
        
        /// <remarks/>
        public event NoteGetFieldOptionsCompletedEventHandler NoteGetFieldOptionsCompleted {
            add {
                this.noteGetFieldOptionsCompleted += value;
            }
            remove {
                this.noteGetFieldOptionsCompleted -= value;
            }
        }
        
        /// <remarks/>
        public event NoteCopyCompletedEventHandler NoteCopyCompleted {
            // The copy event's handlers live only in its own field and are not shared with the
            // create event.
            add {
                this.noteCopyCompleted += value;
            }
            remove {
                this.noteCopyCompleted -= value;
            }
        }
        
        /// <remarks/>
        public event DocumentCreateCompletedEventHandler DocumentCreateCompleted {
            // The document events add a download operation and have no field-info or field-options
            // events, unlike the groups above.
            add {
                this.documentCreateCompleted += value;
            }
            remove {
                this.documentCreateCompleted -= value;
            }
        }
        
        /// <remarks/>
        public event DocumentReadCompletedEventHandler DocumentReadCompleted {
            add {
                this.documentReadCompleted += value;
            }
            remove {
                this.documentReadCompleted -= value;
            }
        }
        
        /// <remarks/>
        public event DocumentDownloadCompletedEventHandler DocumentDownloadCompleted {
            // Download subscribers are held apart from read subscribers, so detaching from one
            // leaves the other's handlers in place.
            add {
                this.documentDownloadCompleted += value;
            }
            remove {
                this.documentDownloadCompleted -= value;
            }
        }
        
        /// <remarks/>
        public event DocumentUpdateCompletedEventHandler DocumentUpdateCompleted {
            add {
                this.documentUpdateCompleted += value;
            }
            remove {
                this.documentUpdateCompleted -= value;
            }
        }
        
        /// <remarks/>
        public event DocumentDeleteCompletedEventHandler DocumentDeleteCompleted {
            // The last event repeats the pattern. Adding a new event means declaring its own
            // delegate field and pointing both accessors at that field, or its handlers will be
            // stored under another event.
            add {
                this.documentDeleteCompleted += value;
            }
            remove {
                this.documentDeleteCompleted -= value;
            }
        }
    }
}
