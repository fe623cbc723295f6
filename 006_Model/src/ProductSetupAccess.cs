using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Collections.Generic;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Access.Sql;
using Valraria.Model.Query;
using Valraria.Model.Security;

		#region ProductSetupAccess
    /// <summary>
		/// Basic access to a ProductSetup object
		/// </summary>
    /// <inheritdoc cref="ProductSetupAccessBase"/> 
    internal class ProductSetupAccess : ProductSetupAccessBase, IProductSetupAccess {
		/// <summary>
		/// The security context used for the access checks
		/// </summary>
		protected ISecContext securityContext;

		public ProductSetupAccess (IAccessContext c, Action<IProductSetupAccess> d = null)
		  :base (c) {
			securityContext = null;
		}

		/// <summary>
    /// This gets the product Setup object in this instance
    /// </summary>
    /// <param name="o">The idenified ProductSetup object</param>
		/// <param name="key">The key of this ProductSetup</param>
    /// <param name="scope">The scope of this ProductSetup</param>
    /// <returns>true if successfully read or false</returns>
    /// <include file='xml_comments.xml' path='|comments|docs/docs[@for="IAccess.Read(MxIdentifiedObject)"]/*' />
    public Boolean Read (IProductSetupObject o, ProductSetupKey key, IScope scope) {
      using (SqlCommand cmd = Connection.CreateCommand ()) {
				StringBuilder buf = new StringBuilder (1024);

				ProductDefinitionAccess bld = new ProductDefinitionAccess (Context, cmd, StringTableLoader.GetString (196168));
        bld.OnBeforeBuild (true);

        columns = bld.BuildMultiValueProperties (o.Schema, scope);

        string eClause = bld.ToSql (new MxHybridEntityKeyClause(StringTableLoader.GetString(18245), o.Schema[StringTableLoader.GetString(16533)] as KeySchema, (MxHybridEntityKey) o.Key));

				bld.AppendSelect (buf);

				bld.AppendTableHeader (buf);

				bld.AppendBlock2 (buf, eClause);
				cmd.CommandText = buf.ToString ();
				using (SqlDataReader r = cmd.ExecuteReader ()) {
					// Only the first matching row is used. An empty result makes the method return
					// false.
					if (r.HasRows && r.Read ()) {
						PopulateObject (p => r[p], scope, (ProductSetupObject) o);
						return true;
					}
				}
			}
      return false;
    }

		/// <summary>
		/// This creates the Product Setup object in this instance
		/// </summary>
		/// <param name="o">The identified Product Setup object</param>
    /// <param name="scope">The scope of this Product Setup</param>
		/// <returns>true if successfully create or false</returns>
		/// <include file='xml_comments.xml' path='|comments|docs/docs[@for="IAccess.Create(MxIdentifiedObject)"]/*' />
    public Boolean Create (IProductSetupObject o, IScope scope) {
      if (o == null) {
        throw new ObjectNotFoundException(StringTableLoader.GetString(56759), ErrorCode.InvalidParameter);
      }

      object[] oParms = new object[19];
      ProductSetupSecHandler mh = new ProductSetupSecHandler (securityContext);
      // The security context is null until SetSecurity is called, and the handler is built with
      // whatever context is stored at this point.
      if (!mh.CanCreate ()) {
        throw new MxAccessDeniedException (ErrorCode.CreateAccessDenied, o.Schema);
      }

      Int32 newId;

      // The lock is named after this type's full name, so Create, Update and Delete of this class
      // share one lock. It is taken before the transaction begins and released after the
      // transaction is disposed.
      using (var wis = new AccessBase.ProcessLock (Connection, GetType ().FullName)) {
      using (SqlTransaction tran = Connection.BeginTransaction ()) {
        using (SqlCommand cmd = new SqlCommand("", Connection, tran)) {
					List<SecureRecordBase.DataColumn> outpCols = new List<SecureRecordBase.DataColumn> ();

					StringBuilder buf = new StringBuilder (1024);

					ProductDefinitionAccess bld = new ProductDefinitionAccess (Context, cmd, StringTableLoader.GetString (196168));
          bld.OnBeforeBuild (true);

					columns = bld.BuildMultiValueProperties (o.Schema, scope);

          // Audit values are written before the object's own values are bound. A column that maps
          // to one of these positions is then overwritten by the object's value.
          SetAuditFields (tran, null, oParms);

          BindColumnValues (o, scope, oParms);

					outpCols.Add(bld.FindOrAddField(StringTableLoader.GetString(46830)));

          // Each of these columns is added to the output list only when the object does not
          // contain the property tested in the if statement.
          if (!o.Contains(StringTableLoader.GetString(135060))) {
            outpCols.Add(bld.FindOrAddField(StringTableLoader.GetString(135060)));
          }

					if (!o.Contains(StringTableLoader.GetString(196046))) {
						outpCols.Add (bld.FindOrAddField (StringTableLoader.GetString (196046)));
					}

          if (!o.Contains(StringTableLoader.GetString(17713))) {
            outpCols.Add(bld.FindOrAddField(StringTableLoader.GetString(46192)));
					}

          if (!o.Contains(StringTableLoader.GetString(54502))) {
            outpCols.Add(bld.FindOrAddField(StringTableLoader.GetString(46725)));
          }

					bld.AppendColumnsAndValues (buf, oParms, outpCols);
					cmd.CommandText = buf.ToString ();

					// ExecuteScalar returns only the first column of the first row. A null result
					// converts to 0, and a DBNull result makes Convert.ToInt32 throw
					// InvalidCastException.
					newId = Convert.ToInt32 (cmd.ExecuteScalar ());
        }
        // Commit is reached only when the insert did not throw. Otherwise disposing the
        // transaction rolls back the audit record and the row together.
        tran.Commit ();
      }
      }

      /// this updates the object key with the newly added values
      o.Key.Assign (newId, SecureRecordBase.DataColumn.ToStringValue (oParms[1], null), SecureRecordBase.DataColumn.ToInt32Value (oParms[2], default (Int32?)));

      return true;
    }

		/// <summary>
		/// This updates the ProductSetup object in the database
		/// </summary>
		/// <param name="o">The identified ProductSetup object</param>
    /// <param name="scope">The scope of this ProductSetup</param>
    /// <returns>true if successfully updated or false</returns>
    /// <include file='xml_comments.xml' path='|comments|docs/docs[@for="IAccess.Update(MxIdentifiedObject)"]/*' />
    public Boolean Update (IProductSetupObject o, IScope scope) {
      if (o == null) {
        throw new ObjectNotFoundException (StringTableLoader.GetString(56759), ErrorCode.InvalidParameter);
      }

      if (!o.Key.HasValue) {
        throw new InvalidKeyException(o.Schema, (String) null);
      }

      ProductSetupSecHandler mh = new ProductSetupSecHandler (securityContext);
      if (!mh.CanUpdate ()) {
        throw new MxAccessDeniedException (ErrorCode.UpdateAccessDenied, o.Schema);
      }

      object[] oParms = FetchRowValues (o.Schema, o.Key);

      using (var wis = new AccessBase.ProcessLock (Connection, GetType ().FullName)) {
      using (SqlTransaction tran = Connection.BeginTransaction ()) {
        using (SqlCommand cmd = new SqlCommand("", Connection, tran)) {
					StringBuilder buf = new StringBuilder (1024);


					ProductDefinitionAccess bld = new ProductDefinitionAccess (Context, cmd, StringTableLoader.GetString (196168)) {
            SearchMode = false
					};
          bld.OnBeforeBuild (true);

          // The stored row is cloned so that oParms keeps the values as read.
          // TryAppendChangedColumns compares the two arrays and writes only the positions that
          // differ.
          object[] uvs = (object[]) oParms.Clone ();

					foreach (String r in scope.GetScope()) {
            var schemaField = o.Schema[r]; 
            // Every property name in the scope must exist in the schema. A single unknown name
            // aborts the whole update before anything is written.
            if (schemaField == null) throw new InvalidOperationException(StringTableLoader.GetString(9074));

            SecureRecordBase.ColumnBinding d = bld.ResolveFieldType (
							schemaField,
              scope.GetPropertyScope (r));

            // A property whose field type resolves to null is skipped and keeps its stored value.
            d?.WriteFrom ((p, vq) => uvs[p] = vq, o[d.ID]);
					}

        string eClause = bld.ToSql (new MxHybridEntityKeyClause(StringTableLoader.GetString(18245), (KeySchema) o.Schema[StringTableLoader.GetString(16533)], (MxHybridEntityKey) o.Key));

					// When nothing differs, no statement is executed. The transaction is still
					// committed and the method still returns true.
					if (bld.TryAppendChangedColumns (buf, uvs, oParms, null)) {
						bld.AppendTableHeader (buf);

						bld.AppendBlock2 (buf, eClause);
						cmd.CommandText = buf.ToString ();

						cmd.ExecuteNonQuery ();
					}
        }
        tran.Commit ();
      }
      }

      return true;
    }

		/// <summary>
		/// This delete the ProductSetup object in the database
    /// <para>
    /// Note that it requires the user to have the needed rights to 
    /// delete the object.
    /// </para>
		/// </summary>
		/// <param name="o">The identified ProductSetup object</param>
    /// <include file='xml_comments.xml' path='|comments|docs/docs[@for="IAccess.Delete(MxIdentifiedObject)"]/*' />
    public void Delete (IProductSetupObject o) {
        ProductSetupSecHandler mh = new ProductSetupSecHandler (securityContext);
        // The permission check runs before the lock is taken and before the database is touched. A
        // denied caller never opens a transaction.
        if (!mh.CanDelete()) {
            throw new MxAccessDeniedException (ErrorCode.DeleteAccessDenied, o.Schema);
        }

        using (var wis = new AccessBase.ProcessLock (Connection, GetType ().FullName)) {
        using (var tran = Connection.BeginTransaction ()) {
          // Delete is carried out by a stored procedure. The key's Id and Number are its two
          // inputs, and its return value reports the outcome.
          using (var cmd = new SqlCommand (StringTableLoader.GetString(195732), Connection, tran) {
            CommandType = CommandType.StoredProcedure
          }) {
            // The Id parameter has a declared size of 24. SqlClient sends at most that many
            // characters of a longer string.
            cmd.Parameters.Add (new SqlParameter (StringTableLoader.GetString(195759), SqlDbType.NVarChar, 24) {
              Direction = ParameterDirection.Input,
              Value = o.Key.Id
            });

            cmd.Parameters.Add (new SqlParameter (StringTableLoader.GetString(195774), SqlDbType.Int) {
              Direction = ParameterDirection.Input,
              Value = o.Key.Number
            });

            cmd.Parameters.Add (new SqlParameter (StringTableLoader.GetString(42789), SqlDbType.Int) {
              Direction = ParameterDirection.ReturnValue
            });

            cmd.ExecuteNonQuery ();

            // Any nonzero return code from the procedure is reported as access denied. Because the
            // exception is thrown before Commit, disposing the transaction rolls back whatever the
            // procedure did.
            if ((int) cmd.Parameters[StringTableLoader.GetString(42789)].Value != 0) {
              throw new MxAccessDeniedException (ErrorCode.DeleteAccessDenied, o.Schema);
            }
            tran.Commit ();
          }
        }
        }
    }

    /// <summary>
    /// This reads the stored row of the ProductSetup
    /// </summary>
    /// <param name="c">The product setup schema</param>
    /// <param name="d">The key of the entity</param>
    /// <returns>An array of values in column order.</returns>
    public object[] FetchRowValues (ProductSetupSchema c, ProductSetupKey d) {
      object[] q = null;
      using (SqlCommand m = Connection.CreateCommand ()) {
        StringBuilder b = new StringBuilder (1024);

        ProductDefinitionAccess cb = new ProductDefinitionAccess (Context, m, StringTableLoader.GetString (196168));
        cb.OnBeforeBuild (true);
        cb.AppendSelect (b);
        cb.AppendTableHeader (b);
        cb.AppendBlock2 (b, cb.ToSql (new MxHybridEntityKeyClause(StringTableLoader.GetString(18245), (KeySchema) c[StringTableLoader.GetString(16879)], (MxHybridEntityKey) d)));
        m.CommandText = b.ToString ();
        using (SqlDataReader np = m.ExecuteReader ()) {
          if (np.HasRows && np.Read ()) {
            // The array is sized to the reader's field count and filled in select order. When no
            // row matches, the method returns null.
            q = new object[np.FieldCount];
            np.GetValues (q);
          }
        }
      }
      return q;
    }

		/// <summary>
		/// This sets the security context of this ProductSetup
    /// It is stored for the later access checks.
		/// </summary>
		/// <param name="sctx"></param>
		public void SetSecurity (ISecContext sctx) {
			securityContext = sctx;
		}

  }
    #endregion
		#region ProductSetupSearcher

		/// <summary>
		/// Implements a searcher for ProductSetup objects
		/// </summary>
    /// <inheritdoc cref="AccessBase"/> 
    /// <inheritdoc cref="ProductSetupSearcher"/> 
    internal class ProductSetupSearcher : AccessBase, IProductSetupSearcher, IEnumerable<IProductSetupObject> {
    private ErrorCode mStatus;
		/// <summary>
		/// The data reader of this instance
		/// </summary>
		protected SqlDataReader reader;

		/// <summary>
		/// The columns
		/// </summary>
		protected List<SecureRecordBase.ColumnBinding> columns;

		protected ProductSetupSchema schema;

    protected IScope scope;
    /// <summary>
    /// Reports the last error encounted. If no error. It retuns Ok.
    /// </summary>
    public ErrorCode LastErrorCode { get => mStatus; protected set => mStatus = value; }

    /// <param name="c">Session connection</param>
    /// <param name="act">Any addition setup of this searcher</param>
    public ProductSetupSearcher (IAccessContext c, Action<IProductSetupSearcher> act = null)
		  :base (c) {
      // Until Read succeeds, LastErrorCode reports Unknown2.
      LastErrorCode = ErrorCode.Unknown2;
      act?.Invoke (this);
		}


    public Boolean Read (Clause q, ProductSetupSchema schema, IScope scope) {
      // The status is -1 while the query runs. If the query throws, the status stays at -1 instead
      // of reverting to Ok.
      LastErrorCode = (ErrorCode) (-1);

      using (SqlCommand c = Connection.CreateCommand ()) {
        String eClause;
        StringBuilder buf = new StringBuilder (1024);
        ProductDefinitionAccess bld = new ProductDefinitionAccess (Context, c, StringTableLoader.GetString (196168));
        bld.SearchMode = true;
        columns = bld.BuildMultiValueProperties (schema, scope);
        eClause = bld.ToSql (q);
        bld.AppendSelect (buf);
        bld.AppendTableHeader (buf);
        bld.AppendBlock2 (buf, eClause);
        c.CommandText = buf.ToString ();
        // The reader stays open after the command is disposed and is owned by this searcher.
        // Dispose closes it.
        reader = c.ExecuteReader ();

      }

      this.schema = schema;
      this.scope = scope;
      LastErrorCode = ErrorCode.Ok;
      // A true result only means that rows exist. The rows themselves are materialized lazily by
      // the enumerator.
      return reader.HasRows;
    }


    /// <summary>
		///   The searcher does not use a security context
		/// </summary>
		/// <param name="ctx">The security context</param>
		public void SetSecurity (ISecContext ctx) {
			// The searcher performs no permission checks, so the context it is given is ignored.
			;
		}


		/// <summary>
		/// Iterates over the resultset
		/// </summary>
		/// <returns></returns>
		public IEnumerator<IProductSetupObject> GetEnumerator () {

      // The reader moves forward only. The results can be enumerated once, and a second
      // enumeration yields nothing.
      while (reader.Read ()) {
        var o = schema.CreateObject<ProductSetupObject> ();
        foreach (SecureRecordBase.ColumnBinding c in columns) {
          // Values are copied column by column through the bindings built in Read, so the bindings
          // and the reader must come from the same query.
          c.ReadInto (GetReaderValue, o[c.ID]);
        }
        
        yield return o;
			}

		}           

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
          return GetEnumerator();
        }

		/// <summary>
		/// closes the the underlying reader
		/// </summary>
		protected override void Dispose (bool disposing) {
			if (disposing) {
				if (reader != null) {
          reader.Dispose ();
        }
      }
      base.Dispose (disposing);
		}

    private object GetReaderValue (Int32 c) {
      return reader[c];

    }
  }

    #endregion
		#region ProductSetupAccessBase

		/// <summary>
		/// Basic access to a ProductSetup object
		/// </summary>
    /// <inheritdoc cref="AccessBase"/> 
    internal class ProductSetupAccessBase : AccessBase {

    protected ProductSetupSchema schema;

    protected IScope scope;

    protected List<SecureRecordBase.ColumnBinding> columns;

		public ProductSetupAccessBase (IAccessContext c)
		  :base (c) {
      schema = ModelHelpers.GetSchema <ProductSetupSchema> (c);
    }


		/// <summary>
		/// This reads the values in a record and returns an Object 
		/// </summary>
		public ProductSetupObject CreateObjectFromRecord (IDataRecord c, Int32 d = 0) {
      Func<Int32, object> f = p => c[p];
      var o = schema.CreateObject <ProductSetupObject> ();

      // When no scope is set, the object is returned with only the defaults from CreateObject, and
      // the record is not read.
      if (scope != null) {
        PopulateObject (f, scope, o);
      }

      return o;
    }

    /// <summary>
    /// Reads the column values into the object
    /// </summary>
    public void PopulateObject (Func<Int32, object> c, IScope d, ProductSetupObject e) {
      foreach (SecureRecordBase.ColumnBinding t in columns) {
        t.ReadInto (c, e[t.ID]);
      }
    }

    /// <summary>
    /// Writes the values of the object into the column array
    /// </summary>
    public void BindColumnValues (IProductSetupObject c, IScope d, object[] e) {
      foreach (SecureRecordBase.ColumnBinding t in columns) {
        // Each binding writes into the array at its own ordinals. Positions that no binding covers
        // keep their previous values.
        t.WriteFrom ((p, vq) => e[p] = vq, c.Property<IValue>(t.ID));
      }
    }

    /// <summary>
    /// Adds the needed columns
    /// </summary>
    /// <param name="c"></param>
    /// <param name="d"></param>
    /// <param name="e"></param>
    protected void SetAuditFields (SqlTransaction c, SqlClauseBuilder d, object[] e) {

      // These slots line up with the key assignment after the insert. Slot 1 holds the new
      // identifier and slot 2 is zero, and both are read back into the object's key.
      e[1] =  GetTableName (c);
      e[2] = 0;

      e[10] = 0;
      e[11] = Context.CurrentUserId;
      e[12] = 0;
      e[13] = Context.CurrentUserId;
      e[14] = Context.CurrentUserId;
      e[16] = Context.CurrentUserId;
    }

		/// <summary>
		/// Obtains the value for the identifier column of a new record
		/// </summary>
		protected string GetTableName (SqlTransaction c) {
      return AccessBase.SaveFileRecord (c, FileNumber.PRODUCT_DEFINITION_FILE, StringTableLoader.GetString(195657), StringTableLoader.GetString(195668));
		}

  }
  
    #endregion
		#region DbValueConverter

    /// <summary>
    /// Converts between database values and CLR values
    /// </summary>
    internal class DbValueConverter {
    /// <summary>
    /// Checks whether a value is null
    /// </summary>
    /// <param name="c">The value being checked</param>
    public static bool IsDbNull (Object c) {
    return SecureRecordBase.IsNullValue (c); 
    }

    /// <summary>
    /// Converts an object to a string. May throw an InvalidCastException
    /// </summary>
    /// <param name="c">The value being converted</param>
    /// <returns>c converted to a string</returns>
    public static string ToStringValue (Object c) {
      return Convert.ToString (c);
    }

    /// <summary>
    /// Converts an object to a string without trailing spaces. May throw an InvalidCastException
    /// </summary>
    /// <param name="c">The value being converted</param>
    /// <returns>c converted to a string</returns>
    public static string ToTrimmedString (Object c) {
      // Convert.ToString returns an empty string for null, so null input yields an empty string.
      // Only trailing spaces are removed, not tabs or other whitespace.
      return Convert.ToString (c).TrimEnd (' ');
    }

    public static Object ToDbValue (string c) {
    // A null string is stored as DBNull, while an empty string stays empty.
    return (c != null)? (Object) c: DBNull.Value;
    }

    /// <summary>
    /// Converts an object to a double. May throw an InvalidCastException
    /// </summary>
    /// <param name="c">The value being converted</param>
    /// <returns>c converted to a double</returns>
    public static Double ToDoubleValue (Object c) {
      return Convert.ToDouble (c);
    }

    public static double? ToNullableDouble (Object c, double? d = null) {
      // Anything other than DBNull is unboxed directly to double. A boxed decimal or int throws
      // InvalidCastException, and null throws NullReferenceException.
      return !DBNull.Value.Equals (c) ? (double?) (double)c : d;
    }

		public static Object FromNullableDouble (double? c) {
      // A null value is written as DBNull, and any other value is boxed as a plain double.
      return (c.HasValue)? (Object) c.Value: DBNull.Value;
    }
  }
    #endregion
		#region ProductSetupSqlBuilder

		/// <summary>
    /// Produce the SQL WHERE clause for product setup
    /// </summary>
    internal class ProductSetupSqlBuilder : FieldSchemaTable {
      public Int32 TypeId { get; protected set; }

      public ProductSetupSqlBuilder (IAccessContext c, Int32 d, SqlCommand e, string f = "U")
        : base (c, e, StringTableLoader.GetString(36342)) {
        TypeId = d;
      }

      protected override string FormatValue (MxFieldSchema c) {
        // The codes are tested in order and the first match wins. Codes that match none of them
        // fall back to the base formatting.
        return c.Code.Any (StringTableLoader.GetString(17705)) ? StringTableLoader.GetString(33485) : (c.Code.Any (StringTableLoader.GetString(29687)) ? StringTableLoader.GetString(107402) :
          (c.Code.Any (StringTableLoader.GetString(17713)) ? StringTableLoader.GetString(33707) :
          (c.Code.Any (StringTableLoader.GetString(29677)) ? StringTableLoader.GetString(181049) : base.FormatValue (c))));
      }

      /// <summary>
      /// Builds the WHERE clause from the type, the fixed condition and the given clause
      /// </summary>
      public override string ToSqlWithOption (Clause c, ReadOption d) {
        List<string> parts = new List<string> ();
        // A TypeId of zero or below adds no type filter, so rows of every type are matched.
        if (TypeId > 0) {
          parts.Add (string.Format (StringTableLoader.GetString(195603), ClauseContext.AliasOrName, TypeId));
        }
        // This condition is always part of the WHERE clause, even when no clause is given.
        parts.Add (string.Format (StringTableLoader.GetString(195624), ClauseContext.AliasOrName));
        if (c != null) {
          parts.Add (ToSql (c));
        }
        // Only non-empty parts are joined, so a null clause does not leave a dangling separator.
        return SqlClauseBuilder.JoinNonEmpty (StringTableLoader.GetString(34658), parts);
      }

      protected override void AppendFieldClause (StringBuilder c, FieldClause d) {
        base.AppendFieldClause (c, d);
      }

      internal override string BuildSortExpression (MxFieldSchema c, ReadOption.FieldSortOrder fopt) {
        return base.BuildSortExpression (c, fopt);
      }

      internal override SecureRecordBase.ColumnBinding ResolveFieldType (MxFieldSchema c, IScope d) {
        // The key field and the field with the string-enumeration code get their own bindings.
        // Every other field uses the base resolution.
        return c.Code.Equals (StringTableLoader.GetString(16879)) ? CreateKeyColumn (c as KeySchema, d) :
          ( (c.Code.Equals (StringTableLoader.GetString(29677)) ? CreateStringColumn (c as StringSchema, d) :
          (SecureRecordBase.ColumnBinding) base.ResolveFieldType (c, d)));
      }

      internal SecureRecordBase.ColumnBinding CreateKeyColumn (KeySchema c, IScope d) {
        return CreateKeyNode (c, GetOrAddField (StringTableLoader.GetString(98920), true), null);
      }

      internal SecureRecordBase.ColumnBinding CreateStringColumn (StringSchema c, IScope d) {
        // A string-enumeration field is read from two columns, a number and a name, which together
        // produce its sort value.
        return new SortValueColumn (c.Code.ID, GetOrAddField (StringTableLoader.GetString(181049), true), GetOrAddField (StringTableLoader.GetString(18395), true));
      }

      /// <summary>
      /// Reads the sort value of a string enumeration from two columns
      /// </summary>
      public class SortValueColumn : SqlClauseBuilder.StringAccessor {
      public SecureRecordBase.DataColumn ColName { get; protected set; }

      public SortValueColumn (String c, SecureRecordBase.DataColumn d, SecureRecordBase.DataColumn e)
          : base (c) {
          Column = d;
          ColName = e;

      }

      public override void ReadInto (Func<Int32, object> c, IValue z) {
          (z as IStringValue).Value = StringEnumSchema2.GetSortValue (SecureRecordBase.DataColumn.ToInt32Value (c (Column.Ordinal), 0), SecureRecordBase.DataColumn.ToStringValue (c (ColName.Ordinal), String.Empty));
      }

      public override void Remap (SqlClauseBuilder c, SecureRecordBase.NamedSource d, Func<string, string> e) {
          // Both columns are remapped together so that they keep referring to the same source
          // after the remap.
          Column = c.ResolveFieldReference (d, Column, e);
          ColName = c.ResolveFieldReference (d, ColName, e);
      }
    }
  }
    #endregion
