/*
 * Maps barcode symbologies to generator types in a static table, creates generators from that
 * table and maps a generator back to its symbology.
 */
using System;
using System.Collections;

namespace Alnotor.Printing.Labels
{
	public class XRBarCodeGeneratorFactory
	{
		static Type defaultCodeType = typeof(XREAN13Generator);
		static Hashtable codesHT;		

		/// <summary>
		/// This is the live table, so entries that a caller adds or changes affect Create and
		/// GetSymbology.
		/// </summary>
		public static Hashtable CodeTable 
		{
			get { return codesHT; }
		}

		static XRBarCodeGeneratorFactory()
		{
			codesHT = new Hashtable();
			codesHT[XRBarCodeSymbology.Code128] = typeof(XRCode128Generator);
			codesHT[XRBarCodeSymbology.EAN13] = typeof(XREAN13Generator);
			codesHT[XRBarCodeSymbology.UPCA] = typeof(XRUPCAGenerator);
			codesHT[XRBarCodeSymbology.EAN8] = typeof(XREAN8Generator);
			codesHT[XRBarCodeSymbology.EAN128] = typeof(XREAN128Generator);
			codesHT[XRBarCodeSymbology.UPCSupp2] = typeof(XRUPCSupplemental2Generator);
			codesHT[XRBarCodeSymbology.UPCSupp5] = typeof(XRUPCSupplemental5Generator);
        }

		public static XRBarCodeGeneratorBase Create(XRBarCodeSymbology symbology)
		{
			// Any symbology not in the table gets an EAN13 generator. The type needs a public
			// parameterless constructor for Activator.
			Type codeType = codesHT[symbology] as Type;
			if(codeType == null) 
				codeType = defaultCodeType;
			return (XRBarCodeGeneratorBase)Activator.CreateInstance(codeType);
		}

		public static XRBarCodeSymbology GetSymbology(XRBarCodeGeneratorBase instance)
		{
			Type type = instance.GetType(); 
			// Linear scan over the table. A generator type that is not listed gives Codabar, which
			// has no entry of its own.
			foreach(XRBarCodeSymbology symbology in codesHT.Keys)
				if(codesHT[symbology].Equals(type))
					return symbology;
			return XRBarCodeSymbology.Codabar;
		}
	}
}
