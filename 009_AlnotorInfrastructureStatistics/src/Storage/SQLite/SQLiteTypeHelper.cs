/*
 * Converts between SQLite column type names and .NET types in both directions, falling back to
 * TEXT and string for anything not listed.
 */
using System;

namespace Alnotor.Infrastructure.Statistics.Storage.SQLite
{
    /// <summary>
    /// Класс-помощник для типов SQLite
    /// </summary>
    public static class SQLiteTypeHelper
    {
        /// <summary>
        /// Получить тип .Net
        /// </summary>
        /// <param name="type">Тип SQLite</param>
        /// <returns>Тип .Net</returns>
        public static Type GetRealType(string type)
        {
            if (type != null)
            {
                // Upper-casing makes the match case-insensitive; a null name matches nothing and
                // maps to string.
                type = type.ToUpper();
            }
            // INT and INTEGER are told apart: INT maps to int and INTEGER to long.
            if (type == "INT")
            {
                return typeof(int);
            }
            else if (type == "INTEGER")
            {
                return typeof(long);
            }
            else if (type == "REAL")
            {
                return typeof(double);
            }
            else if (type == "DECIMAL" || type == "DECIMAL(10, 5)")
            {
                return typeof(decimal);
            }
            else if (type == "DATETIME")
            {
                return typeof(DateTime);
            }
            else if (type == "BLOB")
            {
                return typeof(byte[]);
            }
            else
            {
                return typeof(string);
            }
        }

        /// <summary>
        /// Полчить тип SQLite
        /// </summary>
        /// <param name="type">Тип .Net</param>
        /// <returns>Тип SQLite</returns>
        public static string GetSQLiteType(Type type)
        {
            // A round trip does not always restore the type: bool and byte come back as int, short
            // as long, float as double and char as string.
            if (type == typeof(bool))
            {
                return "INT";
            }
            else if (type == typeof(DateTime))
            {
                return "DATETIME";
            }
            else if (type == typeof(char))
            {
                return "TEXT";
            }
            else if (type == typeof(string))
            {
                return "TEXT";
            }
            else if (type == typeof(byte))
            {
                return "INT";
            }
            else if (type == typeof(short))
            {
                return "INTEGER";
            }
            else if (type == typeof(int))
            {
                return "INT";
            }
            else if (type == typeof(long))
            {
                return "INTEGER";
            }
            else if (type == typeof(float))
            {
                return "REAL";
            }
            else if (type == typeof(double))
            {
                return "REAL";
            }
            else if (type == typeof(decimal))
            {
                // Matches a spelling GetRealType checks, so decimal survives a round trip.
                return "DECIMAL(10, 5)";
            }
            else if (type.IsArray && type.GetElementType() == typeof(byte))
            {
                return "BLOB";
            }
            else
            {
                return "TEXT";
            }
        }
    }
}
