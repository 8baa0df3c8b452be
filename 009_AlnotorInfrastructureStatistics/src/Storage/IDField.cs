/*
 * Identifies a stored row by a field name and a value, with value-based equality and hashing so it
 * can serve as a dictionary key, as the in-memory table uses it.
 */
using System;

namespace Alnotor.Infrastructure.Statistics.Storage
{
    /// <summary>
    /// Иднтификатор записи в БД
    /// </summary>
    public class IDField
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public IDField() { }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="name">Имя идентификатора</param>
        public IDField(string name)
        {
            FieldName = name;
            // A null or empty name falls back to "ID" with Value 0.
            if (string.IsNullOrEmpty(FieldName))
            {
                FieldName = "ID";
                Value = 0;
            }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="fieldName">Имя идентификатора</param>
        /// <param name="value">Содержимое идентификатора</param>
        public IDField(string fieldName, object value)
        {
            FieldName = fieldName;
            Value = value;
            if (string.IsNullOrEmpty(FieldName))
            {
                FieldName = "ID";
            }
        }

        /// <summary>
        /// Имя идентификатора
        /// </summary>
        public string FieldName { get; private set; }

        /// <summary>
        /// Значение(содержимое) идентификатора
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// Equal when the names match exactly (case-sensitive) and the values are both null or
        /// Equals each other; otherwise it falls back to reference equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is IDField && ((IDField)obj).FieldName == FieldName)
            {
                if ((Value== null && ((IDField)obj).Value == null)
                    || (Value != null && Value.Equals(((IDField)obj).Value)))
                {
                    return true;
                }
            }
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // XOR of the name's and the value's hashes; a null value adds nothing, so IDFields
            // equal by value hash alike.
            int result = FieldName.GetHashCode();
            if (Value != null)
            {
                result = result ^ Value.GetHashCode();
            }
            return result;
        }

        public override string ToString()
        {
            // For example, the name Name with the value cpu prints as Name=cpu.
            return FieldName + "=" + (Value == null ? "null" : Value.ToString());
        }
    }
}
