using System.Runtime.Serialization;
using QuaneTec.Client;

namespace QuaneTec.Client.QuaneTec.ServiceReference {
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
	[System.Runtime.Serialization.DataContractAttribute(Name="ImportResults", Namespace="http://schemas.datacontract.org/2004/07/QuaneTec")]
	public class ImportResults: object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {

		private int BypassedField;

		private int ErrorsField;

		private int InsertedField;

		private string LogField;

		private int UpdatedField;

		[System.NonSerializedAttribute()]
		private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		[System.ComponentModel.BrowsableAttribute(false)]
		public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
			get {
				return this.extensionDataField;
			}
			set {
				this.extensionDataField = value;
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
		public int Bypassed {
			get {
				return this.BypassedField;
			}
			set {
				if ((this.BypassedField.Equals(value) != true)) {
					this.BypassedField = value;
					this.RaisePropertyChanged("Bypassed");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
		public int Errors {
			get {
				return this.ErrorsField;
			}
			set {
				if ((this.ErrorsField.Equals(value) != true)) {
					this.ErrorsField = value;
					this.RaisePropertyChanged("Errors");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
		public int Inserted {
			get {
				return this.InsertedField;
			}
			set {
				if ((this.InsertedField.Equals(value) != true)) {
					this.InsertedField = value;
					this.RaisePropertyChanged("Inserted");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
		public string Log {
			get {
				return this.LogField;
			}
			set {
				if ((object.ReferenceEquals(this.LogField, value) != true)) {
					this.LogField = value;
					this.RaisePropertyChanged("Log");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
		public int Updated {
			get {
				return this.UpdatedField;
			}
			set {
				if ((this.UpdatedField.Equals(value) != true)) {
					this.UpdatedField = value;
					this.RaisePropertyChanged("Updated");
				}
			}
		}

		protected void RaisePropertyChanged(string propertyName) {
			System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			if ((propertyChanged != null)) {
				propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
