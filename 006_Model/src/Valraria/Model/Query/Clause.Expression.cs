/*
 * Translates query clauses into LINQ expression trees over an object type T, then compiles them
 * into predicates. GetPredicate asks GetFilter for a tree. GetFilter picks a Create method by the
 * clause's runtime type, and logical clauses call back into GetFilter for each child. Every leaf
 * lambda is built over one shared parameter, and PredicateBuilder joins lambdas by invoking the
 * right-hand one with the left-hand one's parameter. A clause that cannot be translated yields
 * null and is left out of its parent instead of failing the whole filter. TaskClause and
 * FolderClause keep a typed schema next to the base value clause.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using Valraria.Data.Schema;
using Valraria.Model.Schema;

namespace Valraria.Model.Query
{
    #region Task

    /// <summary>
    /// Value clause over task objects that keeps its TaskSchema; the base receives only the
    /// schema's Code.
    /// </summary>
    public class TaskClause : ValueClause<ITaskObject>
    {
        #region Construction

        #region Properties

        public TaskSchema Schema { get; protected set; }

        public override MxFieldSchema GetSchema() { return Schema; }

        #endregion

        /// <summary>
        /// Each constructor reads sch.Code before assigning Schema, so a null schema throws
        /// NullReferenceException before the clause exists. The overloads differ only in the values
        /// passed to the base: none, one, a lower and upper bound, or a sequence.
        /// </summary>
        public TaskClause(string op, TaskSchema sch) 
            : base(op, sch.Code)
        {
            Schema = sch;
        }
        public TaskClause(string op, TaskSchema sch, ITaskObject obj)
            : base(op, sch.Code, obj)
        {
            Schema = sch;
        }
        public TaskClause(string op, TaskSchema sch, ITaskObject lb, ITaskObject ub)
            : base(op, sch.Code, lb, ub)
        {
            Schema = sch;
        }
        public TaskClause(string op, TaskSchema sch, IEnumerable<ITaskObject> items)
            : base(op, sch.Code, items)
        {
            Schema = sch;
        }

        #endregion

        /// <summary>
        /// Prints the operator and schema code only; the clause's values are not included.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} Schema = \"{1}\"", OP, Schema.Code.ToString());
        }
    }

    #endregion

    #region Folder

    /// <summary>
    /// Same shape as TaskClause, for folder objects, holding a FolderSchema.
    /// </summary>
    public class FolderClause : ValueClause<IFolderObject>
    {
        #region Construction

        #region Properties

        public FolderSchema Schema { get; protected set; }

        public override MxFieldSchema GetSchema() { return Schema; }

        #endregion

        public FolderClause(string op, FolderSchema sch)
            : base(op, sch.Code)
        {
            Schema = sch;
        }
        public FolderClause(string op, FolderSchema sch, IFolderObject obj)
            : base(op, sch.Code, obj)
        {
            Schema = sch;
        }
        public FolderClause(string op, FolderSchema sch, IFolderObject lb, IFolderObject ub)
            : base(op, sch.Code, lb, ub)
        {
            Schema = sch;
        }
        public FolderClause(string op, FolderSchema sch, IEnumerable<IFolderObject> items)
            : base(op, sch.Code, items)
        {
            Schema = sch;
        }

        #endregion

        public override string ToString()
        {
            return string.Format("{0} Schema = \"{1}\"", OP, Schema.Code.ToString());
        }
    }

    #endregion

    #region ExpressionFilter

    public partial class ExpressionFilter<T> where T : class
    {        
        #region Expression Filtering

        /// <summary>
        /// Single parameter named x that every leaf lambda of this filter uses, so all the bodies
        /// it builds refer to the same parameter object.
        /// </summary>
        protected ParameterExpression parameterExpression;

        public ExpressionFilter()
        {
            parameterExpression = Expression.Parameter(typeof(T), "x");
        }

        /// <summary>
        /// Compiles the tree from GetFilter into a delegate. It returns null when neither the
        /// clause nor any part of it could be translated, so callers must read null as no filter.
        /// </summary>
        public Func<T, bool> GetPredicate(Clause ops)
        {
            if (GetFilter(ops) is Expression<Func<T, bool>> filter)
            {
                return filter.Compile();
            }
            return null;
        }

        /// <summary>
        /// The tests run in order and the first matching type wins, so a clause that passes more
        /// than one test goes to the earlier branch. Clause types not listed here, such as
        /// IntegerClause, NumericClause or TaskClause, give null in this base version; derived
        /// filters can override it.
        /// </summary>
        protected virtual Expression<Func<T, bool>> GetFilter(Clause ops)
        {   
            Expression<Func<T, bool>> current = null;

            if (ops is LogicalClause logic)
            {
                current = CreateLogicalExpression((LogicalClause)ops);
            }
            else if (ops is StringClause)
            {
                current = CreateStringExpression((StringClause)ops);
            }
            else if (ops is MxInt32KeyClause)
            {
                current = CreateIdKeyExpression((MxInt32KeyClause)ops);
            }
            else if (ops is MxKeyClause)
            {
                current = CreateMxKeyExpression((MxKeyClause)ops);
            }
            else if (ops is FolderClause)
            {
                current = CreateFolderExpression((FolderClause)ops);
            }

            return current;
        }

        /// <summary>
        /// And starts from a constant true and Or from a constant false, so the seed does not
        /// change the chain's result. sFlag stays true until some child yields a tree. If no child
        /// does, null is returned instead of the bare seed, which for And would otherwise match
        /// everything. Example: Or(a, b) where b cannot be translated gives false OR a.
        /// </summary>
        protected Expression<Func<T, bool>> CreateLogicalExpression(LogicalClause ops)
        {
            Expression<Func<T, bool>> current = null;
            bool sFlag = true;

            if (ops.OP == Conjunction.And)
            {
                current = PredicateBuilder.True<T>();
                foreach (var item in ops.Clauses)
                {
                    var e = GetFilter(item);
                    if (e != null)
                    {
                        sFlag = false;
                        current = current.And(e);
                    }
                }
            }
            else if (ops.OP == Conjunction.Or)
            {
                current = PredicateBuilder.False<T>();

                foreach (var item in ops.Clauses)
                {
                    var e = GetFilter(item);
                    if (e != null)
                    {
                        sFlag = false;
                        current = current.Or(e);
                    }
                }
            }
            else
            {
                // Any operator other than And or Or is not translated.
                return null;
            }
            if (sFlag) { return null; }
            return current;
        }

        /// <summary>
        /// Builds x.As&lt;IStringValue&gt;(fieldId).Value == clause value, where fieldId is the
        /// schema code's ID. GetMethod looks up the public method As by name alone, so T needs
        /// exactly one such method or the lookup fails. Expression.Equal also needs Value and
        /// ops.Value to have compatible types, which is checked when the tree is built.
        /// </summary>
        protected virtual Expression<Func<T, bool>> CreateStringExpression(StringClause ops)
        {
            var fid = ops.Schema.Code.ID;

            // Get the string value interface method call
            MethodInfo asStringValueMI = typeof(T)
                .GetMethod("As")
                .MakeGenericMethod(new Type[] { typeof(IStringValue) });

            ConstantExpression id = Expression.Constant(fid);

            MethodCallExpression asStringValueMCE = Expression.Call(parameterExpression, asStringValueMI, id);

            MemberExpression prop = Expression.PropertyOrField(asStringValueMCE, "Value");

            ConstantExpression val = Expression.Constant(ops.Value);
            return Expression.Lambda<Func<T, bool>>
                (Expression.Equal(prop, val), parameterExpression);
        }

        /// <summary>
        /// Compares only the lower item, so any upper bound or further items on the clause are
        /// ignored. Only "=" and "&lt;&gt;" are handled; any other operator returns null and the
        /// clause is skipped by its parent.
        /// </summary>
        protected virtual Expression<Func<T, bool>> CreateIdKeyExpression(MxInt32KeyClause ops)
        {
            // Reads x.Key.Value; T must expose a Key member whose type has a Value member, or
            // PropertyOrField throws while the tree is built.
            MemberExpression prop = Expression.PropertyOrField(Expression.PropertyOrField(parameterExpression, "Key"), "Value");

            ConstantExpression val = Expression.Constant(ops.LowerItem.Value);
            if (ops.OP == "<>")
            {
                return Expression.Lambda<Func<T, bool>>
                    (Expression.NotEqual(prop, val), parameterExpression);
            }
            if (ops.OP != "=")
            {
                return null;
            }
            return Expression.Lambda<Func<T, bool>>
                (Expression.Equal(prop, val), parameterExpression);
        }

        protected Expression<Func<T, bool>> CreateMxKeyExpression(MxKeyClause ops)
        {
            // "=" compares the key with LowerItem only; further items are not consulted.
            if (ops.OP == "=")
            {
                MemberExpression prop
                    = Expression.PropertyOrField(Expression.PropertyOrField(parameterExpression, "Key"), "Value");

                ConstantExpression val = Expression.Constant(ops.LowerItem.Value);
                return Expression.Lambda<Func<T, bool>>
                    (Expression.Equal(prop, val), parameterExpression);
            }
            else
            {
                // "<>" is built as an AND of inequalities over all items, so it matches when the key
                // differs from every listed value; with no items it stays true.
                if (ops.OP == "<>")
                {
                    var e1 = PredicateBuilder.True<T>();

                    foreach (var item in ops.Items)
                    {
                        MemberExpression prop
                            = Expression.PropertyOrField(Expression.PropertyOrField(parameterExpression, "Key"), "Value");

                        ConstantExpression val = Expression.Constant(item.Value);

                        var ex = Expression.NotEqual(prop, val);
                        e1 = e1.And(Expression.Lambda<Func<T, bool>>(ex, parameterExpression));
                    }
                    return e1;
                }
            }
            // Operators other than "=" and "<>" give null, so the clause is skipped by its parent.
            return null;
        }

        /// <summary>
        /// A folder condition has no member to compare on a plain object, so here it yields null and
        /// is skipped like any untranslated clause; filters over objects that carry folders (such as
        /// UdfFolderFilter) override it.
        /// </summary>
        protected virtual Expression<Func<T, bool>> CreateFolderExpression(FolderClause ops)
        {
            return null;
        }

        #endregion

    }

    #endregion

    #region PredicateBuilder

    /// <summary>
    ///   Typically used to dynamically build up conditional lambda expressions in Linq.
    /// </summary>
    public static class PredicateBuilder
    {
        /// <summary>
        /// Constant seeds for chaining: True for And, False for Or. Each call makes its own
        /// parameter, and the combined lambda keeps that parameter.
        /// </summary>
        public static Expression<Func<T, bool>> True<T>() { ParameterExpression pe = Expression.Parameter(typeof(T), "x"); return Expression.Lambda<Func<T, bool>>(Expression.Constant(true, typeof(bool)), new ParameterExpression[] { pe }); }
        public static Expression<Func<T, bool>> False<T>() { ParameterExpression pe = Expression.Parameter(typeof(T), "x"); return Expression.Lambda<Func<T, bool>>(Expression.Constant(false, typeof(bool)), new ParameterExpression[] { pe }); }

        /// <summary>
        /// The two lambdas have separate parameter objects, so expr2's body cannot simply sit
        /// beside expr1's body. Invoke instead applies expr2 to expr1's parameter. OrElse
        /// short-circuits, so expr2 runs only when expr1 is false.
        /// </summary>
        public static Expression<Func<T, bool>> Or<T>(this Expression<Func<T, bool>> expr1,
                                                            Expression<Func<T, bool>> expr2)
        {

            var invokedExpr = Expression.Invoke(expr2, expr1.Parameters.Cast<Expression>());

            return Expression.Lambda<Func<T, bool>>
                  (Expression.OrElse(expr1.Body, invokedExpr), expr1.Parameters);
        }

        /// <summary>
        /// Same as Or but with AndAlso, so expr2 runs only when expr1 is true; the result keeps
        /// expr1's parameter.
        /// </summary>
        public static Expression<Func<T, bool>> And<T>(this Expression<Func<T, bool>> expr1,
                                                            Expression<Func<T, bool>> expr2)
        {
            var invokedExpr = Expression.Invoke(expr2, expr1.Parameters.Cast<Expression>());
            return Expression.Lambda<Func<T, bool>>
                  (Expression.AndAlso(expr1.Body, invokedExpr), expr1.Parameters);
        }
    }
    #endregion
}
