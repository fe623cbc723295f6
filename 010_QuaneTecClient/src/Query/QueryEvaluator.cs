/*
 * Decides in memory whether one item matches a tree of query clauses. Evaluate picks a typed
 * evaluator by the clause's runtime type, and logical clauses call back into Evaluate for each
 * child. Each typed evaluator reads the field named by the clause's FCode from the item, checks
 * the operator and how many values the clause has, and throws QueryEvaluatorFieldQueryException
 * when the clause is malformed. Boolean, integer, long and numeric comparisons share
 * EvaluateSingleValueClause, and string and key comparisons share the string overloads. The only
 * state is the current user id, which is used to resolve uid key values.
 */
namespace QuaneTec.Client.Query {
	using System.Collections.Generic;
	using System.Linq;
	using System.Linq.Expressions;
	using Object;
	using System.Text.RegularExpressions;

	public class QueryEvaluator<T> where T : MxMultiValue {
		/// <summary>
		/// Passed to Evaluate on every uid key, both the item's and the clause's, so both sides are
		/// resolved for the same user before they are compared.
		/// </summary>
		protected string currentUserId;

		public QueryEvaluator(string currentUserId) {
			this.currentUserId = currentUserId;
		}

		/// <summary>
		/// The type checks run in this order and the first match wins, so a clause type that
		/// derives from a type listed earlier is handled by that earlier branch. A clause of any
		/// unlisted type yields false rather than throwing.
		/// </summary>
		public bool Evaluate(Clause c, T item) {
			if (c is MxStringClause) {
				return EvaluateStringClause((MxStringClause)c, item);
			}
			if (c is MxBooleanClause) {
				return EvaluateBooleanClause((MxBooleanClause)c, item);
			}
			if (c is MxUidKeyClause) {
				return EvaluateUidKeyClause((MxUidKeyClause)c, item);
			}
			if (c is MxInt32KeyClause) {
				return EvaluateMxInt32KeyClause((MxInt32KeyClause)c, item);
			}
			if (c is MxDateTimeClause) {
				return EvaluateMxDateTimeClause((MxDateTimeClause)c, item);
			}
			if (c is MxIntegerClause) {
				return EvaluateIntegerClause((MxIntegerClause)c, item);
			}
			if (c is MxLongClause) {
				return EvaluateLongClause((MxLongClause)c, item);
			}
			if (c is MxNumericClause) {
				return EvaluateNumericClause((MxNumericClause)c, item);
			}
			if (c is MxEntityKeyClause) {
				return EvaluateMxEntityKeyClause((MxEntityKeyClause)c, item);
			}
			if (c is LogicalClause) {
				return EvaluateLogicalClause((LogicalClause)c, item);
			}
			return false;
		}

		/// <summary>
		/// The field is read as MxKey and its Value is compared through the string overloads, so
		/// matching is a caseless string comparison. $EQ and $NE need exactly one value, $IN and
		/// $NIN need at least one, and any other operator throws.
		/// </summary>
		protected bool EvaluateMxInt32KeyClause(MxInt32KeyClause c, T item) {
			string v = item.Property<MxKey>(c.FCode).Value;
			switch (c.OP) {
				case "$EQ":
				case "$NE":
					if (c.Count == 0) {
						throw new QueryEvaluatorFieldQueryException(ErrorCode.NullInvalidFieldQuery, c);
					}
					if (c.Count > 1) {
						throw new QueryEvaluatorFieldQueryException(ErrorCode.InvalidValuesFieldQuery, c);
					}
					return EvaluateStringClause(c.OP, v, c.Items.First().Value);
				case "$IN":
				case "$NIN":
					if (c.Count == 0) {
						throw new QueryEvaluatorFieldQueryException(ErrorCode.NullInvalidFieldQuery, c);
					}
					break;
				default:
					throw new QueryEvaluatorFieldQueryException(ErrorCode.OperatorInvalidFieldQuery, c);
			}

			// Only $IN and $NIN reach this point, because every other case in the switch returns
			// or throws.
			return EvaluateStringClause(c.OP, v, c.Items.Select((x) => {
				return x.Value;
			}));
		}

		/// <summary>
		/// Gathers every value the item holds for the field into v, then runs the operator against
		/// each one. A plain MxUidKey adds one resolved value. An enum with no value returns false
		/// at once. An enum that has a value but no items adds a single null, so a query for null
		/// can match it. Any other property, including a failed TryGetProperty that leaves item_v
		/// null, reaches the InvalidCastException.
		/// </summary>
		protected bool EvaluateUidKeyClause(MxUidKeyClause c, T item) {
			List<string> v = new List<string>();
			MxObject item_v;
			item.TryGetProperty<MxObject>(c.FCode, out item_v);
			if (item_v is MxUidKey) {
				v.Add(((MxUidKey) item_v).Evaluate(currentUserId));
			} else if (item_v is MxUidKeyEnum) {
				if (!((MxUidKeyEnum) item_v).HasValue) {
					return false;
				} else if (((MxUidKeyEnum) item_v).HasValue && ((MxUidKeyEnum) item_v).Items.Count == 0) {
					v.Add(null);
				} else {
					v.AddRange(((MxUidKeyEnum) item_v).Items.Select((x) => {
						return x.Evaluate(currentUserId);
					}));
				}
			} else {
				throw new System.InvalidCastException();
			}

			switch (c.OP) {
				case "$EQ":
				case "$NE":
					if (c.Count == 0) {
						throw new QueryEvaluatorFieldQueryException(ErrorCode.NullInvalidFieldQuery, c);
					}
					if (c.Count > 1) {
						throw new QueryEvaluatorFieldQueryException(ErrorCode.InvalidValuesFieldQuery, c);
					}
					// On enum fields, $EQ and $NE only accept a match without a value, which
					// limits them to testing for an empty list.
					if (item_v is MxUidKeyEnum && c.Items.First().HasValue) {
						throw new QueryEvaluatorFieldQueryException(ErrorCode.InvalidValuesFieldQuery, c);
					}
					var result = false;
					// Returns true as soon as any item value satisfies the operator. With $NE this
					// means any value that differs is enough. For example, v = [a, b] with match a
					// gives false for a and then true for b.
					foreach (var vv in v) {
						result = EvaluateStringClause(c.OP, vv, c.Items.First().Evaluate(currentUserId));
						if (result) {
							return result;
						}
					}
					return result;
				case "$IN":
				case "$NIN":
					if (c.Count == 0) {
						throw new QueryEvaluatorFieldQueryException(ErrorCode.NullInvalidFieldQuery, c);
					}
					break;
				default:
					throw new QueryEvaluatorFieldQueryException(ErrorCode.OperatorInvalidFieldQuery, c);
			}

			// The any-of rule also applies to $IN and $NIN. $NIN is true when at least one of the
			// item's values is missing from the clause list.
			var outerResult = false;
			foreach (var vv in v) {
				outerResult = EvaluateStringClause(c.OP, vv, c.Items.Select((x) => {
					return x.Evaluate(currentUserId);
				}));
				if (outerResult) {
					return outerResult;
				}
			}
			return outerResult;
		}

		/// <summary>
		/// Only $EQ and $NE are accepted, and the operator is checked before the item. A null item
		/// or a missing property gives false for both operators, so $NE is not simply the inverse
		/// of $EQ in those cases. A clause with no items is compared as if its value were null.
		/// </summary>
		protected bool EvaluateMxDateTimeClause(MxDateTimeClause c, T item) {
			switch (c.OP) {
				case "$EQ":
				case "$NE":
					break;
				default:
					throw new QueryEvaluatorFieldQueryException(ErrorCode.OperatorInvalidFieldQuery, c);
			}

			if (item == null) {
				return false;
			}

			MxDateTime itemValue;
			if (!item.TryGetProperty<MxDateTime>(c.FCode, out itemValue)) {
				return false;
			}

			if (c.OP == "$EQ") {
				return EvaluateDateTimeEqual(itemValue, c.Count > 0 ? c.Items.FirstOrDefault() : null);
			}
			if (c.OP == "$NE") {
				return !EvaluateDateTimeEqual(itemValue, c.Count > 0 ? c.Items.FirstOrDefault() : null);
			}
			return false;
		}

		/// <summary>
		/// Two sides without values count as equal. A side with a value never equals a side without
		/// one.
		/// </summary>
		protected bool EvaluateDateTimeEqual(MxDateTime value, MxDateTime match) {
			if (value.HasValue) {
				if (match != null && match.HasValue) {
					return value.Value == match.Value;
				} else {
					return false;
				}
			} else {
				return match == null || !match.HasValue;
			}
		}

		/// <summary>
		/// The item's value is read from the property named "key", not from FCode. $TREE passes the
		/// operator check but has no branch below, so it reaches the final false. As with date
		/// times, a null item or a missing key gives false even for $NE and $NIN.
		/// </summary>
		protected bool EvaluateMxEntityKeyClause(MxEntityKeyClause c, T item) {
			switch (c.OP) {
				case "$EQ":
				case "$NE":
				case "$IN":
				case "$NIN":
				case "$TREE":
					break;
				default:
					throw new QueryEvaluatorFieldQueryException(ErrorCode.OperatorInvalidFieldQuery, c);
			}
			
			if (item == null) {
				return false;
			}

			MxEntityKey itemValue;
			if (!item.TryGetProperty<MxEntityKey>("key", out itemValue)) {
				return false;
			}

			if (c.OP == "$EQ") {
				return EvaluateEntityKeyEqual(itemValue, c.Count > 0 ? c.Items.FirstOrDefault() : null);
			}
			if (c.OP == "$NE") {
				return !EvaluateEntityKeyEqual(itemValue, c.Count > 0 ? c.Items.FirstOrDefault() : null);
			}
			if (c.OP == "$IN") {
				return EvaluateEntityKeyIn(itemValue, c.Count > 0 ? c.Items : null);
			}
			if (c.OP == "$NIN") {
				return !EvaluateEntityKeyIn(itemValue, c.Count > 0 ? c.Items : null);
			}
			return false;
		}

		/// <summary>
		/// All three parts must match: EntityType, Number, and Id compared without regard to case.
		/// The checks stop at the first difference.
		/// </summary>
		protected bool EvaluateEntityKeyEqual(MxEntityKey value, MxEntityKey match) {
			if (value.HasValue) {
				if (match != null && match.HasValue) {
					if (value.EntityType != match.EntityType) {
						return false;
					}
					if (value.Number != match.Number) {
						return false;
					}
					if (!MX.CaselessSysEqual(value.Id, match.Id)) {
						return false;
					}
					return true;
				} else {
					return false;
				}
			} else {
				return match == null || !match.HasValue;
			}
		}

		/// <summary>
		/// A null list means the clause had no items. In that case $IN is true only for a key
		/// without a value, and $NIN only for a key with one.
		/// </summary>
		protected bool EvaluateEntityKeyIn(MxEntityKey value, IEnumerable<MxEntityKey> match) {
			if (match != null) {
				return match.Any((key) => {
					return EvaluateEntityKeyEqual(value, key);
				});
			}
			else {
				return !value.HasValue;
			}
		}

		/// <summary>
		/// The field is read before the value count is checked, so a clause with zero or several
		/// values still reads the property before it throws.
		/// </summary>
		protected bool EvaluateBooleanClause(MxBooleanClause c, T item) {
			switch (c.OP) {
				case "$EQ":
				case "$NE":
					var valueHasValue = true;
					var valueValue = false;
					if (item.Property<MxBoolean>(c.FCode).HasValue) {
						valueValue = item.Property<MxBoolean>(c.FCode).Value;
					} else {
						valueHasValue = false;
					}

					if (c.Count == 0) {
						throw new QueryEvaluatorFieldQueryException(ErrorCode.NullInvalidFieldQuery, c);
					}

					if (c.Count > 1) {
						throw new QueryEvaluatorFieldQueryException(ErrorCode.InvalidValuesFieldQuery, c);
					}

					var matchHasValue = true;
					var matchValue = false;
					if (c.Items.First().HasValue) {
						matchValue = c.Items.First().Value;
					} else {
						matchHasValue = false;
					}
					
					var errorCode = ErrorCode.Unknown;
					// errorCode stays Unknown for an ordinary mismatch. Any other code marks a
					// malformed clause and is thrown. For $EQ and $NE the helper never sets a
					// code.
					if (!EvaluateSingleValueClause(c.OP, valueValue, matchValue, valueHasValue, matchHasValue, ref errorCode)) {
						if (errorCode != ErrorCode.Unknown) {
							throw new QueryEvaluatorFieldQueryException(errorCode, c);
						}
						return false;
					}
					return true;
				default:
					throw new QueryEvaluatorFieldQueryException(ErrorCode.OperatorInvalidFieldQuery, c);
			}
		}

		/// <summary>
		/// The comparison operators take one value and go through EvaluateSingleValueClause. $RANGE
		/// and $NRANGE take two bounds and test an inclusive range. $IN and $NIN test each listed
		/// value with $EQ semantics.
		/// </summary>
		protected bool EvaluateLongClause(MxLongClause c, T item) {
			switch (c.OP) {
				case "$EQ":
				case "$NE":
				case "$LT":
				case "$LE":
				case "$GT":
				case "$GE":
					var valueHasValue = true;
					var valueValue = 0L;
					if (item.Property<MxLong>(c.FCode).HasValue) {
						valueValue = item.Property<MxLong>(c.FCode).Value;
					} else {
						valueHasValue = false;
					}

					if (c.Count == 0) {
						throw new QueryEvaluatorFieldQueryException(ErrorCode.NullInvalidFieldQuery, c);
					}

					if (c.Count > 1) {
						throw new QueryEvaluatorFieldQueryException(ErrorCode.InvalidValuesFieldQuery, c);
					}

					var matchValue = 0L;
					var matchHasValue = true;
					if (c.Items.First().HasValue) {
						matchValue = c.Items.First().Value;
					} else {
						matchHasValue = false;
					}
					
					var errorCode = ErrorCode.Unknown;
					if (!EvaluateSingleValueClause(c.OP, valueValue, matchValue, valueHasValue, matchHasValue, ref errorCode)) {
						if (errorCode != ErrorCode.Unknown) {
							throw new QueryEvaluatorFieldQueryException(errorCode, c);
						}
						return false;
					}
					return true;
				case "$RANGE":
				case "$NRANGE":
					if (c.Items.Count != 2) {
						throw new QueryEvaluatorFieldQueryException(ErrorCode.InvalidValuesFieldQuery, c);
					}

					// Both bounds must have values, and the first item is the lower bound. For
					// example, with bounds [10, 20], a value of 20 is in the range, so $RANGE
					// gives true and $NRANGE gives false. A value of 21 gives the opposite. A
					// field without a value gives false for both operators.
					if (!c.Items.First().HasValue || !c.Items.Skip(1).First().HasValue) {
						throw new QueryEvaluatorFieldQueryException(ErrorCode.NullInvalidFieldQuery, c);
					}

					if (!item.Property<MxLong>(c.FCode).HasValue) {
						return false;
					}
					var itemValue = item.Property<MxLong>(c.FCode).Value;
					if (c.Items.First().Value <= itemValue && c.Items.Skip(1).First().Value >= itemValue) {
						// The switch has already matched the operator exactly, so this check only
						// tells $RANGE apart from $NRANGE.
						if (MX.CaselessSysEqual(c.OP, "$RANGE")) {
							return true;
						}
						return false;
					} else {
						if (MX.CaselessSysEqual(c.OP, "$RANGE")) {
							return false;
						}
						return true;
					}
				case "$IN":
				case "$NIN":
					var inValueHasValue = true;
					var inValueValue = 0L;
					if (item.Property<MxLong>(c.FCode).HasValue) {
						inValueValue = item.Property<MxLong>(c.FCode).Value;
					} else {
						inValueHasValue = false;
					}

					if (c.Count == 0) {
						throw new QueryEvaluatorFieldQueryException(ErrorCode.NullInvalidFieldQuery, c);
					}

					// The loop does not stop early. A listed value without a value matches a field
					// without one, because $EQ treats two missing values as equal. The $EQ call
					// never sets an error code, so the throw inside the loop is never reached.
					var orResult = false;
					foreach (var orItem in c.Items) {
						var inMatchValue = 0L;
						var inMatchHasValue = true;
						if (orItem.HasValue) {
							inMatchValue = orItem.Value;
						} else {
							inMatchHasValue = false;
						}

						var inErrorCode = ErrorCode.Unknown;
						if (!EvaluateSingleValueClause("$EQ", inValueValue, inMatchValue, inValueHasValue, inMatchHasValue, ref inErrorCode)) {
							if (inErrorCode != ErrorCode.Unknown) {
								throw new QueryEvaluatorFieldQueryException(inErrorCode, c);
							}
						} else {
							orResult = true;
						}
					}

					if (c.OP == "$IN") {
						return orResult;
					}
					return !orResult;
				default:
					throw new QueryEvaluatorFieldQueryException(ErrorCode.OperatorInvalidFieldQuery, c);
			}
		}

		/// <summary>
		/// Same structure and rules as the long evaluator, working on int values read from
		/// MxInteger.
		/// </summary>
		protected bool EvaluateIntegerClause(MxIntegerClause c, T item) {
			switch (c.OP) {
				case "$EQ":
				case "$NE":
				case "$LT":
				case "$LE":
				case "$GT":
				case "$GE":
					var valueHasValue = true;
					var valueValue = 0;
					if (item.Property<MxInteger>(c.FCode).HasValue) {
						valueValue = item.Property<MxInteger>(c.FCode).Value;
					} else {
						valueHasValue = false;
					}

					if (c.Count == 0) {
						throw new QueryEvaluatorFieldQueryException(ErrorCode.NullInvalidFieldQuery, c);
					}

					if (c.Count > 1) {
						throw new QueryEvaluatorFieldQueryException(ErrorCode.InvalidValuesFieldQuery, c);
					}

					var matchValue = 0;
					var matchHasValue = true;
					if (c.Items.First().HasValue) {
						matchValue = c.Items.First().Value;
					} else {
						matchHasValue = false;
					}
					
					var errorCode = ErrorCode.Unknown;
					if (!EvaluateSingleValueClause(c.OP, valueValue, matchValue, valueHasValue, matchHasValue, ref errorCode)) {
						if (errorCode != ErrorCode.Unknown) {
							throw new QueryEvaluatorFieldQueryException(errorCode, c);
						}
						return false;
					}
					return true;
				case "$RANGE":
				case "$NRANGE":
					if (c.Items.Count != 2) {
						throw new QueryEvaluatorFieldQueryException(ErrorCode.InvalidValuesFieldQuery, c);
					}

					if (!c.Items.First().HasValue || !c.Items.Skip(1).First().HasValue) {
						throw new QueryEvaluatorFieldQueryException(ErrorCode.NullInvalidFieldQuery, c);
					}

					if (!item.Property<MxInteger>(c.FCode).HasValue) {
						return false;
					}
					var itemValue = item.Property<MxInteger>(c.FCode).Value;
					// Inclusive on both ends. If the lower bound is greater than the upper one, no
					// value is inside, so $RANGE is always false and $NRANGE always true.
					if (c.Items.First().Value <= itemValue && c.Items.Skip(1).First().Value >= itemValue) {
						if (MX.CaselessSysEqual(c.OP, "$RANGE")) {
							return true;
						}
						return false;
					} else {
						if (MX.CaselessSysEqual(c.OP, "$RANGE")) {
							return false;
						}
						return true;
					}
				case "$IN":
				case "$NIN":
					var inValueHasValue = true;
					var inValueValue = 0;
					if (item.Property<MxInteger>(c.FCode).HasValue) {
						inValueValue = item.Property<MxInteger>(c.FCode).Value;
					} else {
						inValueHasValue = false;
					}

					if (c.Count == 0) {
						throw new QueryEvaluatorFieldQueryException(ErrorCode.NullInvalidFieldQuery, c);
					}

					var orResult = false;
					foreach (var orItem in c.Items) {
						var inMatchValue = 0;
						var inMatchHasValue = true;
						if (orItem.HasValue) {
							inMatchValue = orItem.Value;
						} else {
							inMatchHasValue = false;
						}

						var inErrorCode = ErrorCode.Unknown;
						if (!EvaluateSingleValueClause("$EQ", inValueValue, inMatchValue, inValueHasValue, inMatchHasValue, ref inErrorCode)) {
							if (inErrorCode != ErrorCode.Unknown) {
								throw new QueryEvaluatorFieldQueryException(inErrorCode, c);
							}
						} else {
							orResult = true;
						}
					}

					if (c.OP == "$IN") {
						return orResult;
					}
					return !orResult;
				default:
					throw new QueryEvaluatorFieldQueryException(ErrorCode.OperatorInvalidFieldQuery, c);
			}
		}

		/// <summary>
		/// Evaluates a generic field clause with null value check if appropriate
		/// </summary>
		/// <returns><c>true</c>, if the clause matches, <c>false</c> otherwise.</returns>
		/// <param name="op">The operation being performed.</param>
		/// <param name="value">The value of the field.</param>
		/// <param name="match">The value to query against.</param>
		/// <param name="valueHasValue"><c>true</c> if the field has a value, <c>false</c> otherwise.</param>
		/// <param name="matchHasValue"><c>true</c> if the queried value is set, <c>false</c> otherwise.</param>
		/// <param name="errorCode">The error code, if any.</param>
		protected bool EvaluateSingleValueClause(string op, dynamic value, dynamic match, bool valueHasValue, bool matchHasValue, ref ErrorCode errorCode) {
			// When both sides have values, the dynamic == lets the runtime types decide (bool,
			// int, long or double). When either side is missing, $EQ is true only if both are
			// missing. For example, a missing field against a missing match gives true.
			if (MX.CaselessSysEqual(op, "$EQ")) {
				if (valueHasValue & matchHasValue) {
					return value == match;
				}
				return valueHasValue == matchHasValue;
			}
			// The exact inverse of $EQ: two missing values are not unequal, and a missing value
			// against a present one is unequal.
			if (MX.CaselessSysEqual(op, "$NE")) {
				if (valueHasValue & matchHasValue) {
					return value != match;
				}
				return valueHasValue != matchHasValue;
			}
			// For ordering operators, a match without a value makes the clause malformed and sets
			// NullInvalidFieldQuery. A field without a value simply does not match, with no error.
			// For example, $LT with field 5 and match 7 gives true, while a missing field against
			// match 7 gives false.
			if (matchHasValue) {
				if (valueHasValue) {
					if (MX.CaselessSysEqual(op, "$LT")) {
						return value < match;
					}
					if (MX.CaselessSysEqual(op, "$LE")) {
						return value <= match;
					}
					if (MX.CaselessSysEqual(op, "$GT")) {
						return value > match;
					}
					if (MX.CaselessSysEqual(op, "$GE")) {
						return value >= match;
					}
					// Only reached when both sides have values but the operator is none of the six
					// handled above.
					errorCode = ErrorCode.OperatorInvalidFieldQuery;
					return false;
				}
				return false;
			}
			errorCode = ErrorCode.NullInvalidFieldQuery;
			return false;
		}

		/// <summary>
		/// $EQ and $NE only test for emptiness: the single match must have no value. $EQ is then
		/// true when the enum has no value, and $NE when it has one. $IN and $NIN check whether any
		/// enum item's "key" equals any clause value, using == rather than the caseless helper used
		/// elsewhere for strings.
		/// </summary>
		protected bool EvaluateStringEnumClause(MxStringClause c, T item) {
			bool enumResult;
			switch (c.OP) {
				case "$EQ":
				case "$NE":
					if (c.Items[0].HasValue) {
						throw new QueryEvaluatorFieldQueryException(ErrorCode.InvalidValuesFieldQuery, c);
					}
					break;
				case "$IN":
				case "$NIN":
					enumResult = false;
					if (item.Property<MxStringEnum>(c.FCode).HasValue) {
						foreach (var cFCodeStringItem in c.Items) {
							if (item.Property<MxStringEnum>(c.FCode).Items.Any(x => x.HasPropertyValue("key") && x.Property<MxStringItemKey>("key").Value == cFCodeStringItem.Value)) {
								enumResult = true;
							}
						}
					}

					if (MX.CaselessSysEqual(c.OP, "$IN")) {
						return enumResult;
					} else {
						return !enumResult;
					}
				default:
					throw new QueryEvaluatorFieldQueryException(ErrorCode.OperatorInvalidFieldQuery, c);
			}

			if (MX.CaselessSysEqual(c.OP, "$EQ")) {
				return !item.Property<MxStringEnum>(c.FCode).HasValue;
			} else {
				return item.Property<MxStringEnum>(c.FCode).HasValue;
			}
		}
		
		/// <summary>
		/// Fields stored as MxStringEnum are sent to the enum evaluator. Otherwise the field is
		/// read as MxString. $EQ, $NE, $LIKE and $NLIKE need exactly one value, taken from c.Value,
		/// and $IN and $NIN need at least one.
		/// </summary>
		protected bool EvaluateStringClause(MxStringClause c, T item) {
			if (item.Property(c.FCode) is MxStringEnum) {
				return EvaluateStringEnumClause(c, item);
			}
			
			var value = item.Property<MxString>(c.FCode).Value;
			switch (c.OP) {
				case "$EQ":
				case "$NE":
				case "$LIKE":
				case "$NLIKE":
					if (c.Count == 0) {
						throw new QueryEvaluatorFieldQueryException(ErrorCode.NullInvalidFieldQuery, c);
					}
					if (c.Count > 1) {
						throw new QueryEvaluatorFieldQueryException(ErrorCode.InvalidValuesFieldQuery, c);
					}
					return EvaluateStringClause(c.OP, value, c.Value);
				case "$IN":
				case "$NIN":
					if (c.Count == 0) {
						throw new QueryEvaluatorFieldQueryException(ErrorCode.NullInvalidFieldQuery, c);
					}
					break;
				default:
					throw new QueryEvaluatorFieldQueryException(ErrorCode.OperatorInvalidFieldQuery, c);
			}
			
			return EvaluateStringClause(c.OP, value, c.Items.Select((x) => {
				return x.Value;
			}));
		}

		/// <summary>
		/// Operators are matched without regard to case. $EQ and $NE compare caselessly, and any
		/// operator other than these four returns false.
		/// </summary>
		protected bool EvaluateStringClause(string op, string value, string match) {
			if (MX.CaselessSysEqual(op, "$EQ")) {
				return MX.CaselessSysEqual(value, match);
			}

			if (MX.CaselessSysEqual(op, "$NE")) {
				return !MX.CaselessSysEqual(value, match);
			}

			if (MX.CaselessSysEqual(op, "$LIKE")) {
				return EvaluateStringLike(value, match);
			}

			if (MX.CaselessSysEqual(op, "$NLIKE")) {
				return !EvaluateStringLike(value, match);
			}

			return false;
		}

		/// <summary>
		/// A null pattern matches only a null string, and a null string matches no other pattern.
		/// Regex metacharacters in the lowercased pattern are escaped, then '_' becomes any single
		/// character and '%' becomes any run of characters. The pattern is anchored at both ends,
		/// and Singleline lets these wildcards match newlines. Lowercasing both sides makes the
		/// match case-insensitive. For example, "a_c%" becomes \Aa.c.*\z, which matches "ABCdef".
		/// </summary>
		protected bool EvaluateStringLike(string toSearch, string toFind) {
			if (toFind == null) {
				return toSearch == null;
			}
			if (toSearch == null) {
				return false;
			}

			var escape = new Regex(@"\.|\$|\^|\{|\[|\(|\||\)|\*|\+|\?|\\");
			var pattern = "\\A" + escape.Replace(toFind.ToLower(), (ch) => @"\" + ch) +"\\z";
			return new Regex(pattern.Replace('_', '.').Replace("%", @".*"), RegexOptions.Singleline).IsMatch(toSearch.ToLower());
		}

		/// <summary>
		/// $IN is true when any listed value equals the field caselessly, and $NIN when none does.
		/// Other operators return false.
		/// </summary>
		protected bool EvaluateStringClause(string op, string value, IEnumerable<string> match) {
			if (MX.CaselessSysEqual(op, "$IN")) {
				return match.Any((x) => {
					return MX.CaselessSysEqual(x, value);
				});
			}
			if (MX.CaselessSysEqual(op, "$NIN")) {
				return !match.Any((x) => {
					return MX.CaselessSysEqual(x, value);
				});
			}
			return false;
		}

		/// <summary>
		/// Same structure and rules as the long evaluator, working on double values read from
		/// MxNumeric. The dynamic comparisons are therefore double comparisons.
		/// </summary>
		protected bool EvaluateNumericClause(MxNumericClause c, T item) {
			switch (c.OP) {
				case "$EQ":
				case "$NE":
				case "$LT":
				case "$LE":
				case "$GT":
				case "$GE":
					var valueHasValue = true;
					var valueValue = 0.0;
					if (item.Property<MxNumeric>(c.FCode).HasValue) {
						valueValue = item.Property<MxNumeric>(c.FCode).Value;
					} else {
						valueHasValue = false;
					}

					if (c.Count == 0) {
						throw new QueryEvaluatorFieldQueryException(ErrorCode.NullInvalidFieldQuery, c);
					}

					if (c.Count > 1) {
						throw new QueryEvaluatorFieldQueryException(ErrorCode.InvalidValuesFieldQuery, c);
					}

					var matchValue = 0.0;
					var matchHasValue = true;
					if (c.Items.First().HasValue) {
						matchValue = c.Items.First().Value;
					} else {
						matchHasValue = false;
					}
					
					var errorCode = ErrorCode.Unknown;
					if (!EvaluateSingleValueClause(c.OP, valueValue, matchValue, valueHasValue, matchHasValue, ref errorCode)) {
						if (errorCode != ErrorCode.Unknown) {
							throw new QueryEvaluatorFieldQueryException(errorCode, c);
						}
						return false;
					}
					return true;
				case "$RANGE":
				case "$NRANGE":
					if (c.Items.Count != 2) {
						throw new QueryEvaluatorFieldQueryException(ErrorCode.InvalidValuesFieldQuery, c);
					}

					if (!c.Items.First().HasValue || !c.Items.Skip(1).First().HasValue) {
						throw new QueryEvaluatorFieldQueryException(ErrorCode.NullInvalidFieldQuery, c);
					}

					if (!item.Property<MxNumeric>(c.FCode).HasValue) {
						return false;
					}
					var itemValue = item.Property<MxNumeric>(c.FCode).Value;
					if (c.Items.First().Value <= itemValue && c.Items.Skip(1).First().Value >= itemValue) {
						if (MX.CaselessSysEqual(c.OP, "$RANGE")) {
							return true;
						}
						return false;
					} else {
						if (MX.CaselessSysEqual(c.OP, "$RANGE")) {
							return false;
						}
						return true;
					}
				case "$IN":
				case "$NIN":
					var inValueHasValue = true;
					var inValueValue = 0.0;
					if (item.Property<MxNumeric>(c.FCode).HasValue) {
						inValueValue = item.Property<MxNumeric>(c.FCode).Value;
					} else {
						inValueHasValue = false;
					}

					if (c.Count == 0) {
						throw new QueryEvaluatorFieldQueryException(ErrorCode.NullInvalidFieldQuery, c);
					}

					var orResult = false;
					foreach (var orItem in c.Items) {
						var inMatchValue = 0.0;
						var inMatchHasValue = true;
						if (orItem.HasValue) {
							inMatchValue = orItem.Value;
						} else {
							inMatchHasValue = false;
						}

						var inErrorCode = ErrorCode.Unknown;
						if (!EvaluateSingleValueClause("$EQ", inValueValue, inMatchValue, inValueHasValue, inMatchHasValue, ref inErrorCode)) {
							if (inErrorCode != ErrorCode.Unknown) {
								throw new QueryEvaluatorFieldQueryException(inErrorCode, c);
							}
						} else {
							orResult = true;
						}
					}

					if (c.OP == "$IN") {
						return orResult;
					}
					return !orResult;
				default:
					throw new QueryEvaluatorFieldQueryException(ErrorCode.OperatorInvalidFieldQuery, c);
			}
		}

		/// <summary>
		/// $AND stops at the first child that fails and is true for an empty child list. $OR stops
		/// at the first child that matches and is false for an empty list. Nested logical clauses
		/// recurse through Evaluate, and any other operator throws the fieldless exception.
		/// </summary>
		protected bool EvaluateLogicalClause(LogicalClause c, T item) {
			if (MX.CaselessSysEqual(c.OP, "$AND")) {
				foreach (var cClause in c.Clauses) {
					if (!Evaluate(cClause, item)) {
						return false;
					}
				}
				return true;
			}

			if (MX.CaselessSysEqual(c.OP, "$OR")) {
				foreach (var cClause in c.Clauses) {
					if (Evaluate(cClause, item)) {
						return true;
					}
				}
				return false;
			}

			throw new QueryEvaluatorFieldlessQueryException(ErrorCode.OperatorInvalidFieldlessQuery, c.OP);
		}
	}
}
