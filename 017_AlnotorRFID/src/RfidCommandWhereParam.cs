/*
 * A where condition pairs a field with an expected value, or with a Value binding. It renders as
 * 'field == value' and tests tags by equality.
 */
using System.Text;

namespace Alnotor.RFID
{
	public class RfidCommandWhereParam : RfidCommandParam
	{
		/// <summary>
		/// Shared placeholder field for conditions created by name, until LateBindName looks the
		/// name up in KnownRfidFields.
		/// </summary>
		private static CustomRfidField nullField = new CustomRfidField("null");

		public RfidCommandWhereParam(RfidField field, object value)
			: base(field)
		{
			this.Value = value;
		}

		internal RfidCommandWhereParam(string fieldName, object value)
			: base(nullField)
		{
			lateBoundName = fieldName;
			this.Value = value;
		}

		internal void LateBindName()
		{
			if (lateBoundName != null)
			{
				Field = KnownRfidFields.Get(lateBoundName);
			}
		}

		public object Value { get; set; }

		private string lateBoundName;

		private BindingCollection bindings = new BindingCollection();
		public BindingCollection Bindings { get { return bindings; } }

		/// <summary>
		/// Equality and hashing use Field, Value and the late-bound name; bindings are not
		/// compared.
		/// </summary>
		public override int GetHashCode()
		{
			return Field.GetHashCode() ^
				(Value == null ? 0 : Value.GetHashCode()) ^
				(lateBoundName == null ? 0 : lateBoundName.GetHashCode());
		}

		public override bool Equals(object obj)
		{
			var o = obj as RfidCommandWhereParam;
			if (o == null)
				return base.Equals(obj);

			return
				this.Field.Equals(o.Field) &&
				object.Equals(this.Value, o.Value) &&
				string.Equals(lateBoundName, o.lateBoundName);
		}

		public override string ToString()
		{
			var sb = new StringBuilder();
			sb.Append(this.Field.ToString());
			sb.Append(" == ");

			var valueBinding = Bindings["Value"];
			if (valueBinding != null)
			{
				sb.Append('{').Append(valueBinding.Expression).Append('}');
			}
			else
			{
				if (Value == null)
				{
					sb.Append("null");
				}
				else if (Value is string)
				{
					sb.Append('"').Append(Value).Append('"');
				}
				else
				{
					sb.Append(Value);
				}
			}

			return sb.ToString();
		}

		public bool IsTrue(RfidTag tag)
		{
			// Compares with object.Equals only, so types must match: a string read from a bank
			// never equals a numeric Value. Value bindings are not evaluated here.
			return object.Equals(this.Field.GetValue(tag), this.Value);
		}

		public bool IsFalse(RfidTag tag)
		{
			return !IsTrue(tag);
		}
	}
}
