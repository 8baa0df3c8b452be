using System.Xml;
using System.Xml.Serialization;

namespace Alnotor.Printing.Labels
{
	/// <summary>
	/// XmlSerializer for label layouts: reads the root element through DesignPageInfoReader.
	/// </summary>
	public class DesignPageInfoSerializer : XmlSerializer
	{
		protected override XmlSerializationReader CreateReader()
		{
			return new DesignPageInfoReader();
		}

		protected override object Deserialize(XmlSerializationReader reader)
		{
			return ((DesignPageInfoReader)reader).Read33_DesignPageInfo();
		}

		public override bool CanDeserialize(XmlReader xmlReader)
		{
			return xmlReader.IsStartElement("Alnotor", "Alnotor.GlyphDesigner");
		}
	}
}
