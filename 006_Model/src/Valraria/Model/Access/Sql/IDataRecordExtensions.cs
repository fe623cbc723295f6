using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Valraria.Model.Access.Sql
{
    /// <summary>
    /// IDataRecord接口的扩展方法.
    /// </summary>
    public static class IDataRecordExtensions
    {
        /// <summary>
        /// 获取该列的值.如果发生GetValue()错误将引发异常.
        /// </summary>
        /// <typeparam name="T">返回值类型</typeparam>
        /// <param name="rec">实例值</param>
        /// <param name="idx">索引</param>
        /// <returns></returns>
        /// <exception cref="System.InvalidCastException">转换类型错误。</exception>
        public static T GetValue<T>(this IDataRecord rec, int idx)
        {
            try
            {
                // The value is unboxed, not converted; a column of a different CLR type, or
                // DBNull, throws InvalidCastException.
                return (T)rec.GetValue(idx);
            }
            catch (System.Exception)
            {
                // Rethrowing with throw keeps the original stack trace; the catch adds no
                // handling.
                throw;
            }
        }

        /// <summary>
        /// 获取该列的值.如果发生GetValue()错误将引发异常.
        /// </summary>
        /// <typeparam name="T">返回值类型</typeparam>
        /// <param name="rec">实例值</param>
        /// <param name="idx">索引</param>
        /// <param name="cast">转换方法. 参数param为原始值,不能为空</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentException">以上方法 - 调用rec的GetValue(idx)方法时引发。</exception>
        ///  <exception cref="System.InvalidCastException">
        ///  以上方法 - 调用rec的GetValue(idx)方法时引发。<br/>
        ///  调用cast(theValue)时引发。
        ///  </exception>
        public static T GetValue<T>(this IDataRecord rec, int idx, System.Func<object, T> cast)
        {
            try
            {
                // The cast delegate receives DBNull.Value for a null column, so it must handle
                // that itself.
                return cast(rec.GetValue(idx));
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 获取该列的值.如果发生GetValue()错误将引发异常.
        /// </summary>
        /// <typeparam name="T">返回值类型</typeparam>
        /// <param name="rec">实例值</param>
        /// <param name="idx">索引</param>
        /// <param name="defaultValue">当为DBNull时的默认值</param>
        /// <returns></returns>
        public static T GetValueOrDefault<T>(this IDataRecord rec, int idx, T defaultValue = default(T))
        {
            T val;
            // A DBNull is checked first, so a null column returns defaultValue and is never cast;
            // for example, with defaultValue 0 a null int column yields 0.
            if(!rec.IsDBNull(idx))
            {
                try
                {
                    // Only the exact stored type unboxes; for example, a bigint column read as int
                    // throws InvalidCastException.
                    val = (T)rec.GetValue(idx);
                }
                catch (System.Exception)
                {
                    throw;
                }
            }
            else
            {
                return defaultValue;
            }

            return val;
        }

        /// <summary>
        /// 获取该列的值.如果发生GetValue()错误将引发异常.
        /// </summary>
        /// <typeparam name="T">返回值类型</typeparam>
        /// <param name="rec">实例值</param>
        /// <param name="idx">索引</param>
        /// <param name="cast">转换方法. 参数param为原始值,不能为空</param>
        /// <param name="defaultValue">当为DBNull时的默认值</param>
        /// <returns></returns>
        ///  <exception cref="System.ArgumentException">以上方法 - 调用rec的GetValue(idx)方法时引发。</exception>
        ///  <exception cref="System.InvalidCastException">
        ///  以上方法 - 调用rec的GetValue(idx)方法时引发。<br/>
        ///  调用cast(theValue)时引发。
        ///  </exception>
        public static T GetValueOrDefault<T>(this IDataRecord rec, int idx, System.Func<object,T> cast, T defaultValue = default(T))
        {
            T val;
            // Null columns skip the delegate entirely, so cast only ever sees non-null values
            // here.
            if (!rec.IsDBNull(idx))
            {
                try
                {
                    // Exceptions thrown by cast propagate unchanged to the caller.
                    val = cast(rec.GetValue(idx));
                }
                catch (System.Exception)
                {
                    throw;
                }
            }
            else
            {
                return defaultValue;
            }

            return val;
        }
    }
}
