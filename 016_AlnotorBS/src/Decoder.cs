/*
 * Holds one barcode encoding's settings: an identifier, a display name and a Symbol.API object,
 * whose properties EditDecoderForm edits. ToString returns the name for list display.
 */
namespace Alnotor.BS
{
	/// <summary>
	/// Настройки конкретной кодировки штрихкода
	/// </summary>
	public class Decoder
	{
		private string id;
		private string name;
		private Symbol.API api;
		
		public string Id
		{
			get
			{
				return id;
			}
			set
			{
				id = value;
			}
		}

		public string Name
		{
			get { return name; }
			set
			{
				name = value;
			}
		}

		public Symbol.API API
		{
			get
			{
				return api;
			}
			set
			{
				api = value;
			}
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
