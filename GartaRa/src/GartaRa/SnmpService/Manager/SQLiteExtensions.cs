/*
 * Reads a named column from a SQLite row, returning the type's default for DBNull and converting
 * numeric storage values to the requested value, nullable or enum type.
 */
using Microsoft.Data.Sqlite;
using System;
using System.Data.Common;

namespace GartaRa.SnmpService.Manager
{
    internal static class SQLiteExtensions
    {
        /// <summary>
        ///     Gets a value or default if missing or DBNull.
        /// </summary>
        public static T Get<T>(this SqliteDataReader rdr, string name)
        {
            if (rdr.GetOrdinal(name) < 0)
                throw new Exception("Cannot find column " + name + " in results");

            object value = rdr[name];

            if (value == DBNull.Value)
                return default(T);

            // Nullable types convert to their underlying type, other value types convert directly,
            // and reference types such as string are only cast; a long 3 read as int? becomes
            // ChangeType(3L, typeof(int)), which gives 3.
            Type type = typeof(T);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                var underlyingType = type.GetGenericArguments()[0];
                return (T)ConvertStructType(value, underlyingType);
            }
            else
            {
                if (type.IsValueType)
                    return (T)ConvertStructType(value, typeof(T));
                else
                {
                    return (T)value;
                }
            }
        }

        private static object ConvertStructType(object value, Type targetType)
        {
            // Enums need Enum.ToObject because Convert.ChangeType cannot produce an enum type.
            if (targetType.IsEnum)
            {
                return Enum.ToObject(targetType, value);
            }

            return Convert.ChangeType(value, targetType);
        }
    }

}
