/*
 * Builds one audit entry for a document key out of a run of audit log records. The key comes from
 * the XML of the first record. ReadRecord fills the header from the first record, checks that each
 * later record has the same operation and key, and adds field values to Changes through
 * ReadChildNodes. NextIndex then filters Changes. ApplyCreated, ApplyModified and both Populate
 * overloads write the key, or an object built around it, into target data.
 */
using System;
using System.Xml;
using System.Linq;
using System.Text;

namespace Valraria.Model
{
	internal class AuditLogDocumentKey : DocumentKey
	{
		public AuditLogDocumentKey(AuditLogEntry entry)
		{
			// Original data is used before new data. If both are null, node stays null and the
			// constructor throws.
			XmlNode node = entry.OriginalData == null?
				entry.NewData == null? null: entry.NewData.ChildNodes[0]:
				entry.OriginalData.ChildNodes[0];

			if (node == null)
				throw new AuditLogException(ErrorCode.MalformedKeyAuditLog);

			// The selected node's text must be numeric, or Convert.ToInt32 throws FormatException.
			node = node.SelectSingleNode(StringTableLoader.GetString(35864));
			if (node == null)
				throw new AuditLogException(ErrorCode.MalformedKeyAuditLog);

			Assign(Convert.ToInt32(node.InnerText));
		}
	}

	internal class DocumentKeyAuditEntry : AuditEntry
	{
		private DocumentKey documentKey;

		public DocumentKey Key
		{
			get { return documentKey; }
			protected set { documentKey = value; }
		}

		public DocumentKeyAuditEntry(IAccessContext context, AuditLogDocumentKey key)
			: base(context)
		{
			Key = key;
		}

		/// <summary>
		/// Returns false only for a record that arrives after Created is set and whose DataSource
		/// differs from the string 34589. Every other record, including the first, is read into
		/// this entry, and true is returned.
		/// </summary>
		public override bool ShouldIgnoreRecord(AuditLogEntry entry)
		{
			if (Created != null && entry.DataSource != StringTableLoader.GetString(34589))
			{
				return false;
			}
			ReadRecord(entry);
			return true;
		}

		public override void ReadRecord(AuditLogEntry entry)
		{
			// A null Created marks the first record, which sets every header field. OperationType
			// is copied from the record only when its DataSource matches string 34589; otherwise a
			// fixed string is used.
			if (Created == null)
			{
				Created = entry.CreatedAt;
				Creator = entry.Creator;
				Application = entry.Application;
				OperationId = entry.OperationId;
				OperationTag = entry.OperationTag;
				OperationType = entry.DataSource == StringTableLoader.GetString(34589)
					? entry.OperationType
					: StringTableLoader.GetString(59998);
				Source = StringTableLoader.GetString(26858);
				EntityType = entry.EntityType;
				KeyId = entry.KeyId;
				KeyNumber = entry.KeyNumber;
			}
			else
			{
				// Later records must share the first record's operation and key, or reading stops
				// with an exception.
				if (OperationId != entry.OperationId)
					throw new AuditLogException(ErrorCode.OperationIdProcessAuditLog);

				if (KeyId != entry.KeyId||
					KeyNumber != entry.KeyNumber||
					EntityType != entry.EntityType)
				{
					throw new AuditLogException(ErrorCode.DataKeyProcessAuditLog);
				}

				if (entry.DataSource == StringTableLoader.GetString(34589))
				{
					// Only the two values that ApplyModified and Populate(Mutable) test for can
					// replace the operation type.
					if (entry.OperationType == StringTableLoader.GetString(36342)
						|| entry.OperationType == StringTableLoader.GetString(24716))
					{
						OperationType = entry.OperationType;
					}
				}
			}

			// New data is read first and always counts as latest. Original data counts as latest
			// only when the record has no new data.
			if (entry.NewData != null)
				ReadChildNodes(entry.NewData.ChildNodes[0], true, true);

			if (entry.OriginalData != null)
				ReadChildNodes(entry.OriginalData.ChildNodes[0],
					false, entry.NewData == null);
		}

		public override int NextIndex(ref int count)
		{
			// count gets the size before filtering, and the return value is the size after. For
			// example, 5 changes with 2 removed gives count 5 and a result of 3.
			count = Changes.Count;
			ApplySecAccess2Lvl(ref Changes, StringTableLoader.GetString(29978), StringTableLoader.GetString(34494),
				StringTableLoader.GetString(32933), AccessContext);
			// The predicate returns false for three names, which sets them apart from every other
			// name in this call.
			RemoveUnchanged(ref Changes, (name, value) =>
				name != StringTableLoader.GetString(34304)
				&& name != StringTableLoader.GetString(36249)
				&& name != StringTableLoader.GetString(36259));
			return Changes.Count;
		}

		public void ReadChildNodes(XmlNode node, bool isNewValue, bool isLatest)
		{
			// Each tag is matched against a fixed set of names, and unmatched tags are skipped.
			// Each pair of security-access tags carries the same field, once as an integer and
			// once as text.
			foreach (XmlNode child in node.ChildNodes)
			{
				string tag = child.Name;

				if (tag == StringTableLoader.GetString(53088))
				{
					// This loader takes the latest flag as 1 or 0, while the other loaders take a
					// bool.
					LoadSecAccessField(ref Changes, StringTableLoader.GetString(34494), Convert.ToInt32(child.InnerText),
						null, isNewValue, isLatest? 1: 0);
				}
				else if (tag == StringTableLoader.GetString(36174))
				{
					LoadSecAccessField(ref Changes, StringTableLoader.GetString(34494), null,
						child.InnerText, isNewValue, isLatest? 1: 0);
				}
				else if (tag == StringTableLoader.GetString(34389))
				{
					// An element with no content is skipped, so Convert.ToInt32 is never run on
					// empty text.
					if (child.FirstChild == null)
						continue;

					LoadSecAccessField(ref Changes, StringTableLoader.GetString(32933), Convert.ToInt32(child.InnerText),
						null, isNewValue, isLatest? 1: 0);
				}
				else if (tag == StringTableLoader.GetString(34398))
				{
					if (child.FirstChild == null)
						continue;

					LoadSecAccessField(ref Changes, StringTableLoader.GetString(32933), null,
						child.InnerText, isNewValue, isLatest? 1: 0);
				}
				else if (tag == StringTableLoader.GetString(34478))
				{
					LoadDateTimeField(ref Changes, StringTableLoader.GetString(53437), child.InnerText,
						isNewValue, isLatest);
				}
				else if (tag == StringTableLoader.GetString(33485))
				{
					LoadUidKey(ref Changes, StringTableLoader.GetString(17705), child.InnerText,
						isNewValue, isLatest);
				}
				else if (tag == StringTableLoader.GetString(47823))
				{
					LoadIntegerField(ref Changes, StringTableLoader.GetString(16571), child.InnerText,
						isNewValue, isLatest, null);
				}
				else if (tag == StringTableLoader.GetString(18395))
				{
					LoadStringField(ref Changes, StringTableLoader.GetString(17891), child.InnerText,
						isNewValue, isLatest);
				}
				else if (tag == StringTableLoader.GetString(32064))
				{
					LoadStringField(ref Changes, StringTableLoader.GetString(32064), child.InnerText,
						isNewValue, isLatest);
				}
				else if (tag == StringTableLoader.GetString(47824))
				{
					LoadIntegerField(ref Changes, StringTableLoader.GetString(53339), child.InnerText,
						isNewValue, isLatest, null);
				}
			}
		}

		public override void ApplyCreated(Mutable data, IScope scope)
		{
			// A creation only sets the anchor to the key and clears any attached object.
			data.Anchor = Key;
			data.Object = null;
		}

		public override void Populate(IObject data, MxObjectSchema schema, IScope scope)
		{
			data.GetKey().TryParse(Key);

			// When the scope includes this property, its anchor gets a key built from EntityType,
			// KeyId and KeyNumber.
			if (scope.Contains(StringTableLoader.GetString(29348)))
			{
				((IMultiValue)data).Property<Mutable>(StringTableLoader.GetString(29348)).
					Anchor = MxEntityKeyBase.GetKeyFromClientId((Valraria.Model.EntityType)EntityType, KeyId,
						KeyNumber);

				((IMultiValue)data).Property<Mutable>(StringTableLoader.GetString(29348)).Object = null;
			}

			ApplyScope(OperationType == StringTableLoader.GetString(36342),
				schema, scope, data);
		}

		public override void ApplyModified(Mutable data, IScope scope)
		{
			// Nothing is applied for the operation type that Populate passes as true to
			// ApplyScope.
			if (OperationType == StringTableLoader.GetString(36342))
				return;

			MutableTarget target;
			if (!data.Schema.TryGetTarget(StringTableLoader.GetString(26843), out target))
				return;

			scope = scope.GetPropertyScope(target.Name);
			// A scope limited to the named property only needs the anchor. Any other scope gets a
			// new document object carrying the key.
			if (Scope.HasLessOrAll(scope, new[] { StringTableLoader.GetString(16879) }))
			{
				data.SetAnchor(Key);
				return;
			}

			DocumentSchema targetSchema = ((DocumentMutableTarget)target).Schema;
			IDocumentObject targetData = targetSchema.CreateObject<IDocumentObject>();
			targetData.Key.Assign(Key);

			ApplyScope(false, targetSchema, scope, targetData);

			data.SetObject(targetData);
		}

		public override void Populate(Mutable data, IScope scope)
		{
			// Skips the other of the two special operation types; otherwise this mirrors
			// ApplyModified, except that it passes true to ApplyScope.
			if (OperationType == StringTableLoader.GetString(24716))
				return;

			MutableTarget target;
			if (!data.Schema.TryGetTarget(StringTableLoader.GetString(26843), out target))
				return;

			scope = scope.GetPropertyScope(target.Name);
			if (Scope.HasLessOrAll(scope, new[] { StringTableLoader.GetString(16879) }))
			{
				data.SetAnchor(Key);
				return;
			}

			DocumentSchema targetSchema = ((DocumentMutableTarget)target).Schema;
			IDocumentObject targetData = targetSchema.CreateObject<IDocumentObject>();
			targetData.Key.Assign(Key);

			ApplyScope(true, targetSchema, scope, targetData);

			data.SetObject(targetData);
		}
	}
}
