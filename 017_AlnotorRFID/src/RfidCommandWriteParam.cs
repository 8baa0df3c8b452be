/*
 * A write parameter holds a field, the value or Value binding to write, an optional conversion and
 * a lock setting. It prints as 'field = (conv)value'.
 */
using System;
using System.Text;

namespace Alnotor.RFID
{
	public class RfidCommandWriteParam : RfidCommandParam
	{
		public RfidCommandWriteParam(RfidField field, object value)
			: base(field)
		{
			this.Value = value;
			// New parameters start unlocked.
			this.Lock = LockPayload.None;
		}

		public object Value { get; set; }

		public CustomRfidFieldConvertion Convertion { get; set; }

		private BindingCollection bindings = new BindingCollection();
		public BindingCollection Bindings { get { return bindings; } }

		public override string ToString()
		{
			var sb = new StringBuilder();
			sb.Append(this.Field.ToString());
			sb.Append(" = ");
			if (Convertion != CustomRfidFieldConvertion.Default)
			{
				sb.Append('(').Append(Convertion.ToString().ToLower()).Append(')');
			}

			Binding.ValueToString(sb, this.Value, Bindings["Value"]);

			return sb.ToString();
		}

		public LockPayload Lock { get; set; }

		[Obsolete]
		public bool Permalocked
		{
			get
			{
				if (this.Lock == LockPayload.Permalock)
				{
					return true;
				}
				return false;
			}
			// Obsolete bridge to Lock: true sets Permalock, while false resets to None only when
			// Permalock was set, so other lock payloads survive.
			set
			{
				if (value)
				{
					this.Lock = LockPayload.Permalock;
				}
				else
				{
					if (this.Lock == LockPayload.Permalock)
					{
						this.Lock = LockPayload.None;
					}
				}
			}
		}

	}
}
