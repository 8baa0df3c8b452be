/*
 * Keeps a glyph together with its saved state and rebuilds that state on demand. Restore reads
 * each SerializableInfo entry as a binary-serialized value and assigns it to the glyph property of
 * the same name. Then, if ComponentInfo is present, it parses that as a SOAP XML document into a
 * name-to-value dictionary for DevXGlyph.Load. GlyphDeserializationBinder decides which types the
 * binary data may produce. KeyValuePairForHRefs links SOAP href references to the elements that
 * carry the matching id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;

namespace Alnotor.Printing.Labels
{
	public class GlyphInfo
	{
		Glyph glyph;
		byte[] componentInfo;
		SerializableInfo[] serializableData;

		public GlyphInfo() { }

		public GlyphInfo(Glyph glyph)
		{
			this.glyph = glyph;
		}

		public Glyph Glyph
		{
			get { return glyph; }
			set { glyph = value; }
		}

        public byte[] ComponentInfo
        {
            get { return componentInfo; }
            set { componentInfo = value; }
        }
		/// <summary>
		/// A type counts if it implements ISerializable or carries SerializableAttribute itself;
		/// the attribute lookup ignores inheritance.
		/// </summary>
		bool IsSerializable(Type type)
		{
			if (typeof(ISerializable).IsAssignableFrom(type))
			{
				return true;
			}
			object[] attrs = type.GetCustomAttributes(typeof(SerializableAttribute), false);
			if (attrs != null && attrs.Length > 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// The copy shares the stored byte arrays and SerializableData. Its glyph, made with
		/// CloneBase, is then overwritten from the stored data by Restore, and finally takes the
		/// current text through Bind.
		/// </summary>
		public GlyphInfo Clone()
		{
			GlyphInfo result = new GlyphInfo()
			{
                ComponentInfo = this.ComponentInfo,
				SerializableData = this.SerializableData,
				glyph = this.glyph.CloneBase()
			};
			result.Restore();
			result.Glyph.Bind(this.Glyph);
			return result;
		}
		/// <summary>
		/// Readable, writable, non-indexed properties of a serializable object type qualify; Color
		/// properties qualify whatever the other checks say.
		/// </summary>
		protected virtual bool NeedSerialize(PropertyInfo property, Type objType)
		{
			bool canSerialize = property.CanWrite
				&& property.CanRead
				&& property.GetIndexParameters().Length == 0
			   && IsSerializable(objType);

			canSerialize |= property.PropertyType == typeof(System.Drawing.Color);

			return canSerialize;
		}

		public SerializableInfo[] SerializableData
		{
			get { return serializableData; }
			set { serializableData = value; }
		}
		/// <summary>
		/// One stream is reused for every value: it is rewound, the buffer is written over its
		/// start, and it is rewound again before deserializing.
		/// </summary>
		object LoadObject(IFormatter formatter, byte[] buffer, Stream stream)
		{
			stream.Position = 0;
			stream.Write(buffer, 0, buffer.Length);
			stream.Position = 0;
			return formatter.Deserialize(stream);
		}

		/// <summary>
		/// Properties the glyph type lacks are skipped, and any exception while reading or
		/// assigning one value is swallowed so that the others still load. ComponentInfo is applied
		/// last, so its values win over the binary ones, and it expects the glyph to be a
		/// DevXGlyph.
		/// </summary>
		public Glyph Restore()
		{
			BinaryFormatter formatter = new BinaryFormatter();
            formatter.Binder = new GlyphDeserializationBinder();
			using (MemoryStream strm = new MemoryStream())
			{
				Type glyphType = glyph.GetType();
				foreach (var t in this.serializableData)
				{
					var property = glyphType.GetProperty(t.Name);
					try
					{
						if (property != null)
						{
							object res = LoadObject(formatter, t.Data, strm);
							property.SetValue(glyph, res, null);
						}
					}
					catch (Exception)
					{
                    } 
				}
				if (componentInfo != null)
                {
                    var dg = glyph as DevXGlyph;

					var data = LoadComponentInfo(componentInfo);
                    dg.Load(data);
                }
			}
			return glyph;
		}
		/// <summary>
		/// When the SOAP-ENV:Body element is found, the loop's first pass reads one node past it
		/// and stops, leaving the reader on the first node of the body content.
		/// </summary>
		void FindObjectStorage(XmlReader reader)
		{
			reader.MoveToContent();
			reader.ReadToDescendant("SOAP-ENV:Body");
			do
			{
				if (reader.NodeType == XmlNodeType.Element)
				{
					if (reader.Name == "SOAP-ENV:Body")
					{
						reader.Read();
						break;
					}
					else if (!reader.Name.EndsWith(":ObjectStorage"))
					{
						reader.Skip();
					}
					else
					{
						break;
					}
				}
			} while (reader.Read());
		}
		/// <summary>
		/// Reads the current element's content recursively. Text content comes back as a string,
		/// and child elements become a dictionary keyed by element name, with the last value kept
		/// for duplicate names. An empty child element makes the whole call return null. Example:
		/// reading a in &lt;a&gt;&lt;b&gt;1&lt;/b&gt;&lt;c&gt;2&lt;/c&gt;&lt;/a&gt; gives {b: "1",
		/// c: "2"}.
		/// </summary>
		object ReadElement(XmlReader reader)
		{
			Dictionary<string, object> result = null;

			string text = null;
			while (reader.Read())
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						{
							if (reader.IsEmptyElement)
							{
								return null;
							}

							if (result == null)
							{
								result = new Dictionary<string, object>();
							}
							result[reader.Name] = ReadElement(reader);
						}
						break;

					case XmlNodeType.Text:
						{
							text = reader.Value;
						}
						break;

					case XmlNodeType.EndElement:
						{
							if (text != null)
							{
								return text;
							}
							return result;
						}
				}
			}
			return null;

		}
		/// <summary>
		/// Stores value in the entry for key, then follows that entry's Key to the next entry, so
		/// every link in a reference chain receives the value. The chain ends at a null or empty
		/// key. Returns false when key is empty or not present.
		/// </summary>
		bool SetValue(Dictionary<string, KeyValuePairForHRefs> hrefs, string key, object value)
		{
			if (String.IsNullOrEmpty(key))
			{
				return false;
			}
			if (hrefs.ContainsKey(key))
			{
				KeyValuePairForHRefs pair = hrefs[key];
				pair.Value = value;
				SetValue(hrefs, pair.Key, value);
				return true;
			}
			return false;
		}
		/// <summary>
		/// An element with an id has its content stored under "#id": it is passed along any waiting
		/// href chain, or recorded for later if none waits. An element with an id but no content
		/// that carries an href records that href as pointing to "#id". Elements without attributes
		/// or without an id are skipped.
		/// </summary>
		void CheckHRefs(Dictionary<string, KeyValuePairForHRefs> hrefs, XmlReader reader)
		{
			if (!reader.HasAttributes)
			{
				reader.Skip();
				return;
			}
			string id = reader.GetAttribute("id");
			if (String.IsNullOrEmpty(id))
			{
				reader.Skip();
				return;
			}
			var element = ReadElement(reader);
			string fulHref = "#" + id;
			if (element != null)
			{
				if (!SetValue(hrefs, fulHref, element))
				{
					hrefs[fulHref] = new KeyValuePairForHRefs(null, element);
				}
			}
			else if (reader.HasAttributes)
			{
				string href = reader.GetAttribute("href");
				if (!String.IsNullOrEmpty(href))
				{
					hrefs[href] = new KeyValuePairForHRefs(fulHref, null);
				}
			}
			reader.Skip();
		}
		/// <summary>
		/// Copies resolved values into result for plain keys (not starting with "#") that result
		/// already holds, replacing the null left by elements that only carried an href.
		/// </summary>
		void CheckResult(Dictionary<string, KeyValuePairForHRefs> hrefs, Dictionary<string, object> result)
		{
			foreach (string key in hrefs.Keys)
			{
				if (!key.StartsWith("#") && result.ContainsKey(key))
				{
					var value = hrefs[key].Value;
					if (value != null)
					{
						result[key] = value;
					}
				}
			}
		}
		/// <summary>
		/// Builds the dictionary for Load in two phases. At first, each element becomes an entry
		/// keyed by its name and holding its text or nested dictionary; values with an id are also
		/// kept under "#id". An end element seen by this loop switches to collecting referenced
		/// objects through CheckHRefs, and another ObjectStorage element clears refs and switches
		/// back. At the SOAP-ENV:Body end tag, pending references are resolved into the data.
		/// </summary>
		Dictionary<string, object> ReadObjectStorage(Stream stream)
		{
			Dictionary<string, object> result = new Dictionary<string, object>();
			using (var reader = XmlReader.Create(stream))
			{
				FindObjectStorage(reader);

				var data = new Dictionary<string, object>();
				Dictionary<string, KeyValuePairForHRefs> refs = new Dictionary<string, KeyValuePairForHRefs>();
				bool collectRefs = false;
				while (reader.Read())
				{
					switch (reader.NodeType)
					{
						case (XmlNodeType.Element):
							{
								if (reader.LocalName == "ReportStorage")
								{
									break;
								}
								if (collectRefs)
								{
									if (reader.LocalName == "ObjectStorage")
									{
										refs.Clear();
										collectRefs = false;
									}
									else
									{
										CheckHRefs(refs, reader);
									}
								}
								else
								{
									object value = null;
									var key = reader.Name;
									string href = null;
									string id = null;
									if (reader.HasAttributes)
									{
										href = reader.GetAttribute("href");
										id = reader.GetAttribute("id");
									}
									if (reader.IsEmptyElement)
									{
										value = null;
									}
									else
									{
										value = ReadElement(reader);
									}

									data[key] = value;
									if (!String.IsNullOrEmpty(href))
									{
										// If the target was already read with an id, its value is
										// used directly and no pending reference is registered.
										if (value == null && result.ContainsKey(href))
										{
											data[key] = result[href];
											break;
										}
										// refs maps the href to this key so CheckHRefs can forward
										// the target's value, and the placeholder under the key
										// lets CheckResult copy that value in.
										refs[href] = new KeyValuePairForHRefs(key, null);
										refs[key] = new KeyValuePairForHRefs(null, null);
									}
									if (value != null && !String.IsNullOrEmpty(id))
									{
										result["#" + id] = value;
									}
								}
							}
							break;

						case XmlNodeType.Text:
							{
								Console.Write(reader.Value);
							}
							break;

						case XmlNodeType.EndElement:
							{
								if (reader.Name == "SOAP-ENV:Body")
								{
									CheckResult(refs, data);
									return data;
								}
								collectRefs = true;
							}
							break;
					}
				}
				return data;
			}
		}

		Dictionary<string, object> LoadComponentInfo(byte[] info)
		{

			using (MemoryStream memoryStream = new MemoryStream(info))
			{
				return ReadObjectStorage(memoryStream);
			}
		}
	}
	/// <summary>
	/// One link in a reference chain: Key names the next entry to forward a value to, where null
	/// ends the chain, and Value holds the resolved object once it is known.
	/// </summary>
	public class KeyValuePairForHRefs
	{
		public string key;
		public KeyValuePairForHRefs(string key, object value)
		{
			this.key = key;
			Value = value;
		}
		public string Key
		{
			get { return key; }
		}
		public object Value { get; set; }
	}
    /// <summary>
    /// Maps type names found in the binary data to local types. Names from the "Special.Gui"
    /// assembly have "Special.Drawing" replaced by System.Drawing. One MeasureStringData name from
    /// the designer assembly maps to the local class. Names from Alnotor.Reporting are resolved in
    /// ZintBarcodeGlyph's assembly. A text-alignment name from another library maps to the local
    /// TextAlignment. Any other name is resolved normally and must pass IsPermittedType, or
    /// deserialization stops with a SerializationException.
    /// </summary>
    internal sealed class GlyphDeserializationBinder : SerializationBinder
    {
        System.Reflection.Assembly SystemDrawingRectangleAssembly = typeof(System.Drawing.Rectangle).Assembly;
        System.Reflection.Assembly Assembly = typeof(System.Drawing.Rectangle).Assembly;

        public override Type BindToType(string assemblyName, string typeName)
        {
            Type resultType = null;
            if (assemblyName.StartsWith("Special.Gui"))
            {
                if (typeName.StartsWith("Special.Drawing"))
                {
                    typeName = typeName.Replace("Special.Drawing", "System.Drawing");
                }
                resultType = SystemDrawingRectangleAssembly.GetType(typeName);
            }
            else if (assemblyName.StartsWith("Alnotor.LabelDesigner.Common"))// новое имя сборки Alnotor.Reporting
            {
                if (typeName == "Alnotor.GlyphDesigner.LabelDesign.MeasureStringData")
                {
                    resultType = typeof(MeasureStringData); 
                }
            }
            else if (assemblyName.StartsWith("Alnotor.Reporting"))
            {
                resultType = typeof(ZintBarcodeGlyph).Assembly.GetType(typeName);
            }
            else if (typeName == "DevExpress.XtraPrinting.TextAlignment")
            {
                resultType = typeof(TextAlignment);
            }
            else
            {
                resultType = Type.GetType(typeName + ", " + assemblyName, false);
                if (resultType == null || !IsPermittedType(resultType))
                {
                    throw new SerializationException("Type is not expected in label data: " + typeName);
                }
            }
            return resultType;
        }

        /// <summary>
        /// Array types are judged by their innermost element type, so int[][] passes because int is
        /// a value type. Also allowed are string and types from System.Drawing, from Glyph's
        /// assembly or from ZintBarcodeGlyph's assembly.
        /// </summary>
        bool IsPermittedType(Type type)
        {
            while (type.IsArray)
            {
                type = type.GetElementType();
            }
            return type == typeof(string)
                || type.IsValueType
                || type.Assembly == SystemDrawingRectangleAssembly
                || type.Assembly == typeof(Glyph).Assembly
                || type.Assembly == typeof(ZintBarcodeGlyph).Assembly;
        }
    }
}
