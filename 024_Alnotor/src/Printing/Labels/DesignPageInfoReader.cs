/*
 * Turns the label designer's XML into a DesignPageInfo object graph by driving an XmlReader
 * through the XmlSerializationReader base class. Public ReadNN methods check the top element's
 * name against the designer namespace, then hand its body to a private reader for that type. Most
 * private readers create the object, walk its child elements in any order and store each known
 * member once, tracking this in a paramsRead array; anything else goes to UnknownNode. The
 * abstract glyph types are resolved from xsi:type in Read6_Glyph, Read8_DevXGlyph and
 * Read15_ShapeGlyph. InitIDs must fill the interned name fields before any read, because the name
 * matches rely on them. The static Deserialize helpers wrap a stream, a string or a file, run
 * DesignPageInfoSerializer and then call RestoreDesignPage on the result.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Xml;
using System.Drawing;


namespace Alnotor.Printing.Labels {
    
    
#pragma warning disable 1591
    /// <summary>
    /// Reads through the XmlReader that the base class exposes as Reader. Between calls it keeps
    /// only two pieces of state: the interned names set in InitIDs and the border-side table, which
    /// is built on first use. Each ReadNN call leaves Reader on the node after the element it
    /// consumed.
    /// </summary>
    public class DesignPageInfoReader : System.Xml.Serialization.XmlSerializationReader {
        
        /// <summary>
        /// Backing store for BorderSideValues. It stays null until the property is first read, then
        /// holds the name-to-value table that Read28_BorderSide passes to ToEnum.
        /// </summary>
        private System.Collections.Hashtable _BorderSideValues;
        
        /// <summary>
        /// Each idNN_ field holds a name interned through Reader.NameTable in InitIDs. Until
        /// InitIDs runs they are null, and a null field matches no element, so every read below
        /// assumes InitIDs has already run against the same reader.
        /// </summary>
        private string id71_GridSize;
        
        private string id60_SelectedPrinter;
        
        private string id13_Glyph;
        
        private string id1_DataBinding;
        
        private string id21_SerializableInfo;
        
        private string id67_PageOrigin;
        
        private string id20_RectangleGlyph;
        
        private string id42_SerializableData;
        
        private string id50_WordWrapEntirely;
        
        private string id76_ObjectId;
        
        private string id3_ArrayOfDataBinding;
        
        private string id27_Size;
        
        private string id56_Direction;
        
        private string id47_Multiline;
        
        private string id57_PaperName;
        
        private string id12_EllipseGlyph;
        
        private string id75_Bottom;
        
        /// <summary>
        /// Namespace URI that the readers compare alongside each local name. An element that
        /// matches by local name but carries no namespace, or a different one, is reported through
        /// UnknownNode instead of being read.
        /// </summary>
        private string id2_Item;
        
        private string id26_Location;
        
        private string id78_Format;
        
        private string id70_Margins;
        
        private string id77_PropertyName;
        
        private string id5_DevXBarCodeGlyph;
        
        private string id53_BorderWidth;
        
        private string id11_BorderSide;
        
        private string id54_BrushColor;
        
        private string id46_Text;
        
        private string id10_TextAlignment;
        
        private string id19_PaperSizeInfo;
        
        private string id65_RawKind;
        
        private string id74_Top;
        
        private string id40_ComponentName;
        
        private string id33_QRCodeSize;
        
        private string id35_X;
        
        private string id36_Y;
        
        private string id73_Right;
        
        private string id8_DevXLabelGlyph;
        
        private string id6_DevXGlyph;
        
        private string id44_Name;
        
        private string id39_Point;
        
        private string id30_RotationAngle;
        
        private string id24_TransformationPanelInfo;
        
        private string id15_LineGlyph;
        
        private string id17_PrintingPage;
        
        private string id49_MaxSizeFont;
        
        private string id63_UserPaperSizes;
        
        private string id58_PaperWidth;
        
        private string id66_Panels;
        
        private string id32_TextToEncode;
        
        private string id37_Width;
        
        private string id22_ShapeGlyph;
        
        private string id43_Data;
        
        private string id34_Rectangle;
        
        private string id45_WordWrap;
        
        private string id14_GlyphInfo;
        
        private string id59_PaperHeight;
        
        private string id18_PrintingPageInfo;
        
        private string id25_ZintBarcodeGlyph;
        
        private string id29_BindingName;
        
        private string id68_PageScale;
        
        private string id62_PaperSize;
        
        private string id55_Color;
        
        private string id16_LineDirection;
        
        private string id72_Left;
        
        private string id51_NotMultiLine;
        
        private string id23_HatchStyle;
        
        private string id9_FitText;
        
        private string id48_MinSizeFont;
        
        private string id28_Bounds;
        
        private string id38_Height;
        
        private string id41_ComponentInfo;
        
        private string id61_Landscape;
        
        private string id52_BorderColor;
        
        private string id69_BindingCollection;

        private string id7_DevXImageGlyph;

        private string id64_UserPapers;
        
        /// <summary>
        /// Holds the local name "Alnotor", set in InitIDs. The root element and any xsi:type on it
        /// must use that name in the designer namespace.
        /// </summary>
        private string id4_DesignPageInfo;

        private string id79_IsReceiptLbl;

        private string id80_RepetitivePartGlyph;

        private string id81_IsOnePart;

        private string id82_ChildNames;

        private string id83_string;

        private string id84_VariableName;

        private string id85_SourcePath;

        /// <summary>
        /// Interned from the same text as id40_ComponentName, so both fields end up referring to
        /// one name-table instance. Either field matches a ComponentName element.
        /// </summary>
        private string id31_ComponentName;

        /// <summary>
        /// Entry point for a document whose top element is a single DataBinding. MoveToContent
        /// first steps over the XML declaration, whitespace, comments and processing instructions,
        /// so the test sees the first real node. An element with the wrong local name or namespace
        /// throws at once. A non-element node, such as end of input, is reported instead and null
        /// is returned.
        /// </summary>
        public DataBinding Read31_DataBinding() {
            DataBinding o = null;
            Reader.MoveToContent();
            if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                if (((Reader.LocalName != id1_DataBinding) 
                            || (Reader.NamespaceURI != id2_Item))) {
                    throw CreateUnknownNodeException();
                }
                // Both flags are true here. An element marked xsi:nil comes back as null, and any
                // xsi:type present must name DataBinding in the designer namespace or
                // Read2_DataBinding throws.
                o = Read2_DataBinding(true, true);
            }
            else {
                // Reached when the content node is not an element. o stays null, so callers of
                // this entry point must handle a null result.
                UnknownNode(null, ":DataBinding");
            }
            return o;
        }
        
        /// <summary>
        /// Reads a top-level ArrayOfDataBinding into a new DataBindingCollection, adding one entry
        /// per DataBinding child in document order. The result is null only when the top node is
        /// not an element.
        /// </summary>
        public DataBindingCollection Read32_ArrayOfDataBinding() {
            DataBindingCollection o = null;
            Reader.MoveToContent();
            if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                if (((Reader.LocalName != id3_ArrayOfDataBinding) 
                            || (Reader.NamespaceURI != id2_Item))) {
                    throw CreateUnknownNodeException();
                }
                // ReadNull consumes an element marked xsi:nil="true". The else branch still
                // returns an empty collection, so a nil array and <ArrayOfDataBinding/> give the
                // same empty result rather than null.
                if ((ReadNull() == false)) {
                    if ((o == null)) {
                        o = new DataBindingCollection();
                    }
                    DataBindingCollection a0 = ((DataBindingCollection)(o));
                    // A self-closing element has no separate end tag. It is skipped whole rather
                    // than opened with ReadStartElement and closed with ReadEndElement, since both
                    // expect a start and an end tag.
                    if ((Reader.IsEmptyElement == true)) {
                        Reader.Skip();
                    }
                    else {
                        Reader.ReadStartElement();
                        Reader.MoveToContent();
                        // ai0 and ci0 are the counters for CheckReaderCount. It watches the base
                        // class's ReaderCount across iterations and throws if the loop keeps
                        // running without the reader advancing, so a body that fails to consume a
                        // node cannot loop forever.
                        int ai0 = 0;
                        int ci0 = ReaderCount;
                        while ((Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None)) {
                            if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                                if (((Reader.LocalName == id1_DataBinding) 
                                            && (Reader.NamespaceURI == id2_Item))) {
                                    if ((a0 == null)) {
                                        Reader.Skip();
                                    }
                                    else {
                                        // Each DataBinding child is read with nil allowed, so
                                        // <DataBinding xsi:nil="true"/> adds a null entry instead
                                        // of being dropped. Two children give a collection of two
                                        // in document order.
                                        a0.Add(Read2_DataBinding(true, true));
                                    }
                                }
                                else {
                                    // A sibling with any other name is passed to UnknownNode,
                                    // which raises the serializer's unknown-node event and skips
                                    // that node. Reading then continues with the next child.
                                    UnknownNode(null, ":DataBinding");
                                }
                            }
                            else {
                                // Text, CDATA and other non-element content between the children
                                // take the same reporting path. MoveToContent has already stepped
                                // over whitespace and comments.
                                UnknownNode(null, ":DataBinding");
                            }
                            Reader.MoveToContent();
                            CheckReaderCount(ref ai0, ref ci0);
                        }
                        // Consumes the closing tag, so the caller is left on whatever follows the
                        // array.
                        ReadEndElement();
                    }
                }
                else {
                    if ((o == null)) {
                        o = new DataBindingCollection();
                    }
                }
            }
            else {
                UnknownNode(null, ":ArrayOfDataBinding");
            }
            return o;
        }
        
        /// <summary>
        /// Main entry for a design page. The top element's local name must equal
        /// id4_DesignPageInfo, which InitIDs sets to "Alnotor", and it must be in the designer
        /// namespace. The body is read by Read26_DesignPageInfo.
        /// </summary>
        public DesignPageInfo Read33_DesignPageInfo() {
            DesignPageInfo o = null;
            Reader.MoveToContent();
            if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                if (((Reader.LocalName != id4_DesignPageInfo) 
                            || (Reader.NamespaceURI != id2_Item))) {
                    throw CreateUnknownNodeException();
                }
                o = Read26_DesignPageInfo(true, true);
            }
            else {
                UnknownNode(null, ":DesignPageInfo");
            }
            return o;
        }
        
        /// <summary>
        /// Same shape as the other object entry points: match the name and namespace or throw, then
        /// let Read9_DevXBarCodeGlyph read the body with the nil and xsi:type checks enabled.
        /// </summary>
        public DevXBarCodeGlyph Read34_DevXBarCodeGlyph() {
            DevXBarCodeGlyph o = null;
            Reader.MoveToContent();
            if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                if (((Reader.LocalName != id5_DevXBarCodeGlyph) 
                            || (Reader.NamespaceURI != id2_Item))) {
                    throw CreateUnknownNodeException();
                }
                o = Read9_DevXBarCodeGlyph(true, true);
            }
            else {
                UnknownNode(null, ":DevXBarCodeGlyph");
            }
            return o;
        }
        
        /// <summary>
        /// DevXGlyph has no reader of its own. Read8_DevXGlyph returns a DevXImageGlyph,
        /// DevXLabelGlyph or DevXBarCodeGlyph chosen by the element's xsi:type, and null for a nil
        /// element. It throws when xsi:type is missing or names DevXGlyph itself.
        /// </summary>
        public DevXGlyph Read35_DevXGlyph() {
            DevXGlyph o = null;
            Reader.MoveToContent();
            if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                if (((Reader.LocalName != id6_DevXGlyph) 
                            || (Reader.NamespaceURI != id2_Item))) {
                    throw CreateUnknownNodeException();
                }
                o = Read8_DevXGlyph(true, true);
            }
            else {
                UnknownNode(null, ":DevXGlyph");
            }
            return o;
        }
        
        /// <summary>
        /// Reads a top-level DevXImageGlyph through Read12_DevXImageGlyph. The only element name
        /// accepted is DevXImageGlyph in the designer namespace.
        /// </summary>
        public DevXImageGlyph Read36_DevXImageGlyph() {
            DevXImageGlyph o = null;
            Reader.MoveToContent();
            if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                if (((Reader.LocalName != id7_DevXImageGlyph) 
                            || (Reader.NamespaceURI != id2_Item))) {
                    throw CreateUnknownNodeException();
                }
                o = Read12_DevXImageGlyph(true, true);
            }
            else {
                UnknownNode(null, ":DevXImageGlyph");
            }
            return o;
        }
        
        /// <summary>
        /// Top-level DevXLabelGlyph entry. Read11_DevXLabelGlyph handles the label's text, wrapping
        /// and font-fit fields.
        /// </summary>
        public DevXLabelGlyph Read37_DevXLabelGlyph() {
            DevXLabelGlyph o = null;
            Reader.MoveToContent();
            if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                if (((Reader.LocalName != id8_DevXLabelGlyph) 
                            || (Reader.NamespaceURI != id2_Item))) {
                    throw CreateUnknownNodeException();
                }
                o = Read11_DevXLabelGlyph(true, true);
            }
            else {
                UnknownNode(null, ":DevXLabelGlyph");
            }
            return o;
        }
        
        /// <summary>
        /// Enum entry points start from a default member, here NotFit, which is returned only when
        /// the top node is not an element. For an element, ReadElementString takes its text and
        /// Read10_FitText maps it, throwing on any name it does not list.
        /// </summary>
        public FitText Read38_FitText() {
            FitText o = FitText.NotFit;
            Reader.MoveToContent();
            if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                if (((Reader.LocalName != id9_FitText) 
                            || (Reader.NamespaceURI != id2_Item))) {
                    throw CreateUnknownNodeException();
                }
                o = Read10_FitText(Reader.ReadElementString());
            }
            else {
                UnknownNode(null, ":FitText");
            }
            return o;
        }
        
        public TextAlignment Read39_TextAlignment() {
            // BottomCenter is only the fallback for a non-element top node. Element text such as
            // "TopLeft" is mapped by Read27_TextAlignment, which throws on names it does not know.
            TextAlignment o = TextAlignment.BottomCenter;
            Reader.MoveToContent();
            if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                if (((Reader.LocalName != id10_TextAlignment) 
                            || (Reader.NamespaceURI != id2_Item))) {
                    throw CreateUnknownNodeException();
                }
                o = Read27_TextAlignment(Reader.ReadElementString());
            }
            else {
                UnknownNode(null, ":TextAlignment");
            }
            return o;
        }
        
        /// <summary>
        /// BorderSide is read as a set of flags. None is the fallback, and element text goes
        /// through Read28_BorderSide, which combines several names separated by whitespace: "Left
        /// Right" gives 1 | 4 = 5.
        /// </summary>
        public BorderSide Read40_BorderSide() {
            BorderSide o = BorderSide.None;
            Reader.MoveToContent();
            if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                if (((Reader.LocalName != id11_BorderSide) 
                            || (Reader.NamespaceURI != id2_Item))) {
                    throw CreateUnknownNodeException();
                }
                o = Read28_BorderSide(Reader.ReadElementString());
            }
            else {
                UnknownNode(null, ":BorderSide");
            }
            return o;
        }
        
        /// <summary>
        /// Top-level EllipseGlyph entry. Read17_EllipseGlyph reads the body, using the shape fields
        /// it shares with rectangles and lines.
        /// </summary>
        public EllipseGlyph Read41_EllipseGlyph() {
            EllipseGlyph o = null;
            Reader.MoveToContent();
            if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                if (((Reader.LocalName != id12_EllipseGlyph) 
                            || (Reader.NamespaceURI != id2_Item))) {
                    throw CreateUnknownNodeException();
                }
                o = Read17_EllipseGlyph(true, true);
            }
            else {
                UnknownNode(null, ":EllipseGlyph");
            }
            return o;
        }
        
        /// <summary>
        /// Generic glyph entry. The element must be named Glyph, and its xsi:type decides which
        /// concrete reader Read6_Glyph calls. Without an xsi:type naming a concrete glyph the call
        /// throws, because Glyph itself is abstract.
        /// </summary>
        public Glyph Read42_Glyph() {
            Glyph o = null;
            Reader.MoveToContent();
            if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                if (((Reader.LocalName != id13_Glyph) 
                            || (Reader.NamespaceURI != id2_Item))) {
                    throw CreateUnknownNodeException();
                }
                o = Read6_Glyph(true, true);
            }
            else {
                UnknownNode(null, ":Glyph");
            }
            return o;
        }
        
        /// <summary>
        /// Reads a top-level GlyphInfo, the wrapper that pairs one glyph with its serialized
        /// component data.
        /// </summary>
        public GlyphInfo Read43_GlyphInfo() {
            GlyphInfo o = null;
            Reader.MoveToContent();
            if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                if (((Reader.LocalName != id14_GlyphInfo) 
                            || (Reader.NamespaceURI != id2_Item))) {
                    throw CreateUnknownNodeException();
                }
                o = Read21_GlyphInfo(true, true);
            }
            else {
                UnknownNode(null, ":GlyphInfo");
            }
            return o;
        }
        
        /// <summary>
        /// Declared to return object, but the value is either a LineGlyph from Read19_LineGlyph or
        /// null, for a nil element or a non-element top node. Callers need a cast.
        /// </summary>
        public object Read44_LineGlyph() {
            LineGlyph o = null;
            Reader.MoveToContent();
            if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                if (((Reader.LocalName != id15_LineGlyph) 
                            || (Reader.NamespaceURI != id2_Item))) {
                    throw CreateUnknownNodeException();
                }
                o = Read19_LineGlyph(true, true);
            }
            else {
                UnknownNode(null, ":LineGlyph");
            }
            return o;
        }
        
        /// <summary>
        /// Horizontal is returned only when the top node is not an element. Element text is mapped
        /// by Read18_LineDirection, which accepts six direction names.
        /// </summary>
        public LineDirection Read45_LineDirection() {
            LineDirection o = LineDirection.Horizontal;
            Reader.MoveToContent();
            if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                if (((Reader.LocalName != id16_LineDirection) 
                            || (Reader.NamespaceURI != id2_Item))) {
                    throw CreateUnknownNodeException();
                }
                o = Read18_LineDirection(Reader.ReadElementString());
            }
            else {
                UnknownNode(null, ":LineDirection");
            }
            return o;
        }
        
        /// <summary>
        /// Top-level PrintingPage entry. Read30_PrintingPage fills in the printer name and the user
        /// paper collection.
        /// </summary>
        public PrintingPage Read46_PrintingPage() {
            PrintingPage o = null;
            Reader.MoveToContent();
            if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                if (((Reader.LocalName != id17_PrintingPage) 
                            || (Reader.NamespaceURI != id2_Item))) {
                    throw CreateUnknownNodeException();
                }
                o = Read30_PrintingPage(true, true);
            }
            else {
                UnknownNode(null, ":PrintingPage");
            }
            return o;
        }
        
        /// <summary>
        /// Top-level PrintingPageInfo entry, read by Read24_PrintingPageInfo, which adds landscape,
        /// paper size and the user paper sizes list.
        /// </summary>
        public PrintingPageInfo Read47_PrintingPageInfo() {
            PrintingPageInfo o = null;
            Reader.MoveToContent();
            if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                if (((Reader.LocalName != id18_PrintingPageInfo) 
                            || (Reader.NamespaceURI != id2_Item))) {
                    throw CreateUnknownNodeException();
                }
                o = Read24_PrintingPageInfo(true, true);
            }
            else {
                UnknownNode(null, ":PrintingPageInfo");
            }
            return o;
        }
        
        /// <summary>
        /// Top-level PaperSizeInfo entry: a paper name with an integer width and height, read by
        /// Read23_PaperSizeInfo.
        /// </summary>
        public PaperSizeInfo Read48_PaperSizeInfo() {
            PaperSizeInfo o = null;
            Reader.MoveToContent();
            if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                if (((Reader.LocalName != id19_PaperSizeInfo) 
                            || (Reader.NamespaceURI != id2_Item))) {
                    throw CreateUnknownNodeException();
                }
                o = Read23_PaperSizeInfo(true, true);
            }
            else {
                UnknownNode(null, ":PaperSizeInfo");
            }
            return o;
        }
        
        /// <summary>
        /// Top-level RectangleGlyph entry, read by Read16_RectangleGlyph with the border, brush and
        /// hatch fields.
        /// </summary>
        public RectangleGlyph Read49_RectangleGlyph() {
            RectangleGlyph o = null;
            Reader.MoveToContent();
            if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                if (((Reader.LocalName != id20_RectangleGlyph) 
                            || (Reader.NamespaceURI != id2_Item))) {
                    throw CreateUnknownNodeException();
                }
                o = Read16_RectangleGlyph(true, true);
            }
            else {
                UnknownNode(null, ":RectangleGlyph");
            }
            return o;
        }
        
        /// <summary>
        /// Top-level SerializableInfo entry: a name plus base64 data, read by
        /// Read7_SerializableInfo.
        /// </summary>
        public SerializableInfo Read50_SerializableInfo() {
            SerializableInfo o = null;
            Reader.MoveToContent();
            if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                if (((Reader.LocalName != id21_SerializableInfo) 
                            || (Reader.NamespaceURI != id2_Item))) {
                    throw CreateUnknownNodeException();
                }
                o = Read7_SerializableInfo(true, true);
            }
            else {
                UnknownNode(null, ":SerializableInfo");
            }
            return o;
        }
        
        /// <summary>
        /// ShapeGlyph is abstract like Glyph. Read15_ShapeGlyph picks LineGlyph, EllipseGlyph or
        /// RectangleGlyph from xsi:type and throws when none of them is named.
        /// </summary>
        public ShapeGlyph Read51_ShapeGlyph() {
            ShapeGlyph o = null;
            Reader.MoveToContent();
            if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                if (((Reader.LocalName != id22_ShapeGlyph) 
                            || (Reader.NamespaceURI != id2_Item))) {
                    throw CreateUnknownNodeException();
                }
                o = Read15_ShapeGlyph(true, true);
            }
            else {
                UnknownNode(null, ":ShapeGlyph");
            }
            return o;
        }
        
        /// <summary>
        /// Horizontal is the fallback for a non-element top node. The element's text must be one of
        /// the names listed in Read14_HatchStyle.
        /// </summary>
        public HatchStyle Read52_HatchStyle() {
            HatchStyle o = HatchStyle.Horizontal;
            Reader.MoveToContent();
            if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                if (((Reader.LocalName != id23_HatchStyle) 
                            || (Reader.NamespaceURI != id2_Item))) {
                    throw CreateUnknownNodeException();
                }
                o = Read14_HatchStyle(Reader.ReadElementString());
            }
            else {
                UnknownNode(null, ":HatchStyle");
            }
            return o;
        }
        
        /// <summary>
        /// Top-level TransformationPanelInfo entry: the per-panel record carrying bounds, rotation
        /// and the panel's GlyphInfo.
        /// </summary>
        public TransformationPanelInfo Read53_TransformationPanelInfo() {
            TransformationPanelInfo o = null;
            Reader.MoveToContent();
            if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                if (((Reader.LocalName != id24_TransformationPanelInfo) 
                            || (Reader.NamespaceURI != id2_Item))) {
                    throw CreateUnknownNodeException();
                }
                o = Read22_TransformationPanelInfo(true, true);
            }
            else {
                UnknownNode(null, ":TransformationPanelInfo");
            }
            return o;
        }
        
        /// <summary>
        /// Top-level ZintBarcodeGlyph entry. Read20_ZintBarcodeGlyph adds the text to encode and
        /// the QR code size to the common glyph fields.
        /// </summary>
        public ZintBarcodeGlyph Read54_ZintBarcodeGlyph() {
            ZintBarcodeGlyph o = null;
            Reader.MoveToContent();
            if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                if (((Reader.LocalName != id25_ZintBarcodeGlyph) 
                            || (Reader.NamespaceURI != id2_Item))) {
                    throw CreateUnknownNodeException();
                }
                o = Read20_ZintBarcodeGlyph(true, true);
            }
            else {
                UnknownNode(null, ":ZintBarcodeGlyph");
            }
            return o;
        }

        /// <summary>
        /// Entry for a top-level RepetitivePartGlyph. Like Read44_LineGlyph it returns object, so
        /// the caller casts. Here the name and namespace are compared as string values;
        /// Read31_RepetitivePartGlyph compares them by reference.
        /// </summary>
        public object Read51_RepetitivePartGlyph()
        {
            RepetitivePartGlyph o = null;
            Reader.MoveToContent();
            if ((Reader.NodeType == System.Xml.XmlNodeType.Element))
            {
                if (((Reader.LocalName != id80_RepetitivePartGlyph) 
                            || (Reader.NamespaceURI != id2_Item)))
                {
                    throw CreateUnknownNodeException();
                }
                o = Read31_RepetitivePartGlyph(true, true);
            }
            else {
                UnknownNode(null, ":RepetitivePartGlyph");
            }
            return o;
        }

        /// <summary>
        /// Reads a TextGlyph, which differs from the other glyph readers in two ways. Its xsi:type
        /// test compares only the type name, against the literal "TextGlyph". Its children are
        /// matched by local name alone, with literals for Children and TextAlign. paramsRead has 30
        /// slots, indexed by each name's position in the UnknownNode list: Bounds is slot 1,
        /// Location slot 4 and TextAlign slot 28, the 29th name. Only the slots for the seven
        /// members actually stored are ever set.
        /// </summary>
        private TextGlyph Read20_TextGlyph(bool isNullable, bool checkType) {
            // With checkType false, as when Read6_Glyph dispatches here after matching xsi:type,
            // the type is not looked up again.
            System.Xml.XmlQualifiedName xsiType = (checkType ? GetXsiType() : null);
            bool isNull = false;
            // ReadNull checks xsi:nil and, when it is set, consumes the whole element. That is why
            // the method can return null straight after the type test without touching the reader
            // again.
            if (isNullable) isNull = ReadNull();
            if (checkType && xsiType != null && xsiType.Name != "TextGlyph") throw CreateUnknownTypeException(xsiType);
            {
                TextGlyph o;
                if (isNull) return null;
                o = new TextGlyph();
                bool[] paramsRead = new bool[30];
                // Every attribute other than an xmlns declaration goes to UnknownNode; TextGlyph
                // maps none of its members to attributes.
                while (Reader.MoveToNextAttribute()) {
                    if (!IsXmlnsAttribute(Reader.Name)) {
                        UnknownNode((object)o);
                    }
                }
                // Returns from the attribute list to the element node, so that IsEmptyElement and
                // ReadStartElement act on the element itself.
                Reader.MoveToElement();
                // A self-closing <TextGlyph/> produces a glyph that holds only its constructor
                // defaults.
                if (Reader.IsEmptyElement) { Reader.Skip(); return o; }
                Reader.ReadStartElement();
                Reader.MoveToContent();
                int whileIterations0 = 0;
                int readerCount0 = ReaderCount;
                while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                    if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                        // Children is accepted but not stored. Unless ReadNull consumes it as nil,
                        // its whole subtree is skipped, so glyphs nested inside a TextGlyph are
                        // dropped on reading.
                        if (Reader.LocalName == "Children") {
                            if(!ReadNull()) Reader.Skip();
                        }
                        else if (!paramsRead[1] && Reader.LocalName == id28_Bounds) {
                            // Each guarded branch fires at most once. After Bounds sets slot 1, a
                            // second Bounds element fails the test and falls through to
                            // UnknownNode, so the first occurrence wins.
                            o.Bounds = Read5_Rectangle(true);
                            paramsRead[1] = true;
                        }
                        else if (!paramsRead[4] && Reader.LocalName == id26_Location) {
                            // Location is a nested element with X and Y children. Its slot 4 is
                            // independent of Bounds, so both are assigned when both are present.
                            o.Location = Read3_Point(true);
                            paramsRead[4] = true;
                        }
                        else if (!paramsRead[7] && Reader.LocalName == id30_RotationAngle) {
                            // XmlConvert.ToSingle uses XML Schema float syntax whatever the
                            // current culture: "12.5" and "INF" parse, while "12,5" throws
                            // FormatException.
                            o.RotationAngle = System.Xml.XmlConvert.ToSingle(Reader.ReadElementString());
                            paramsRead[7] = true;
                        }
                        else if (!paramsRead[8] && Reader.LocalName == id27_Size) {
                            // Size is read as Width and Height children; a missing child leaves
                            // that dimension at 0 in the value assigned.
                            o.Size = Read4_Size(true);
                            paramsRead[8] = true;
                        }
                        else if (!paramsRead[25] && Reader.LocalName == id46_Text) {
                            // Text is the element's text content; <Text/> gives an empty string,
                            // not null.
                            o.Text = Reader.ReadElementString();
                            paramsRead[25] = true;
                        }
                        else if (!paramsRead[28] && Reader.LocalName == "TextAlign") {
                            // Enum.Parse is case-sensitive here because ignoreCase is false:
                            // "MiddleCenter" parses but "middlecenter" throws ArgumentException. A
                            // numeric string is also accepted as the underlying value.
                            o.TextAlign = ((System.Drawing.ContentAlignment)(System.Enum.Parse(typeof(System.Drawing.ContentAlignment), Reader.ReadElementString(), false)));
                            paramsRead[28] = true;
                        }
                        else if (!paramsRead[29] && Reader.LocalName == id47_Multiline) {
                            // XmlConvert.ToBoolean accepts "true", "false", "1" and "0" after
                            // trimming whitespace. "True" or "yes" throws FormatException.
                            o.Multiline = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                            paramsRead[29] = true;
                        }
                        else {
                            // The name list is used only in the unknown-node report. It names more
                            // members than this method stores, so elements such as Width, Visible
                            // or BackColor are reported and skipped, not applied.
                            UnknownNode((object)o, "Alnotor.GlyphDesigner:Children, Alnotor.GlyphDesigner:Bounds, Alnotor.GlyphDesigner:VirtualBounds, Alnotor.GlyphDesigner:CenterPoint, Alnotor.GlyphDesigner:Location, Alnotor.GlyphDesigner:VirtualLocation, Drawing:RotationCenter, Alnotor.GlyphDesigner:RotationAngle, Alnotor.GlyphDesigner:Size, Alnotor.GlyphDesigner:Width, Alnotor.GlyphDesigner:Height, Alnotor.GlyphDesigner:Left, Alnotor.GlyphDesigner:Right, Alnotor.GlyphDesigner:Top, Alnotor.GlyphDesigner:Bottom, Alnotor.GlyphDesigner:Dock, Alnotor.GlyphDesigner:Anchor, Alnotor.GlyphDesigner:Visible, Alnotor.GlyphDesigner:Enabled, Alnotor.GlyphDesigner:BackColor, Alnotor.GlyphDesigner:ForeColor, Alnotor.GlyphDesigner:MouseTransparent, Alnotor.GlyphDesigner:AllowDragDrop, Alnotor.GlyphDesigner:Focused, Alnotor.GlyphDesigner:KeyTransparent, Alnotor.GlyphDesigner:Text, Alnotor.GlyphDesigner:SizeMode, Alnotor.GlyphDesigner:GlowColor, Alnotor.GlyphDesigner:TextAlign, Alnotor.GlyphDesigner:Multiline");
                        }
                    }
                    else {
                        UnknownNode((object)o, "Alnotor.GlyphDesigner:Children, Alnotor.GlyphDesigner:Bounds, Alnotor.GlyphDesigner:VirtualBounds, Alnotor.GlyphDesigner:CenterPoint, Alnotor.GlyphDesigner:Location, Alnotor.GlyphDesigner:VirtualLocation, Drawing:RotationCenter, Alnotor.GlyphDesigner:RotationAngle, Alnotor.GlyphDesigner:Size, Alnotor.GlyphDesigner:Width, Alnotor.GlyphDesigner:Height, Alnotor.GlyphDesigner:Left, Alnotor.GlyphDesigner:Right, Alnotor.GlyphDesigner:Top, Alnotor.GlyphDesigner:Bottom, Alnotor.GlyphDesigner:Dock, Alnotor.GlyphDesigner:Anchor, Alnotor.GlyphDesigner:Visible, Alnotor.GlyphDesigner:Enabled, Alnotor.GlyphDesigner:BackColor, Alnotor.GlyphDesigner:ForeColor, Alnotor.GlyphDesigner:MouseTransparent, Alnotor.GlyphDesigner:AllowDragDrop, Alnotor.GlyphDesigner:Focused, Alnotor.GlyphDesigner:KeyTransparent, Alnotor.GlyphDesigner:Text, Alnotor.GlyphDesigner:SizeMode, Alnotor.GlyphDesigner:GlowColor, Alnotor.GlyphDesigner:TextAlign, Alnotor.GlyphDesigner:Multiline");
                    }
                    Reader.MoveToContent();
                    // Guards this loop against failing to advance. The counters are local to this
                    // element, so nested readers keep their own.
                    CheckReaderCount(ref whileIterations0, ref readerCount0);
                }
                ReadEndElement();
                return o;
            }
        }
        
        /// <summary>
        /// Builds a ZintBarcodeGlyph from up to eight child elements in any order. paramsRead[i]
        /// marks the i-th name in the UnknownNode list as taken, so with two Location children the
        /// first is stored and the second is reported as unknown. Members whose elements are absent
        /// keep the values set by the ZintBarcodeGlyph constructor.
        /// </summary>
        private ZintBarcodeGlyph Read20_ZintBarcodeGlyph(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = (checkType ? GetXsiType() : null);
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            // An xsi:type, when present, must be ZintBarcodeGlyph in the designer namespace; an
            // element without one is accepted as this type. Callers that already dispatched on
            // xsi:type pass checkType false and skip this test.
            if ((checkType && !((xsiType == null) || ((xsiType.Name == id25_ZintBarcodeGlyph) && (xsiType.Namespace == id2_Item))))) throw CreateUnknownTypeException(xsiType);
            // A nil element returns before any object is created, so the caller receives null
            // rather than an empty glyph.
            if (isNull) return null;
            ZintBarcodeGlyph o = new ZintBarcodeGlyph();
            bool[] paramsRead = new bool[8];
            while (Reader.MoveToNextAttribute()) if (!IsXmlnsAttribute(Reader.Name)) UnknownNode((object)o);
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {Reader.Skip(); return o;}
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations0 = 0;
            int readerCount0 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    // Location and Size are nested elements with X/Y or Width/Height children,
                    // read by Read3_Point and Read4_Size, not attributes.
                    if (!paramsRead[0] && Reader.LocalName == id26_Location && Reader.NamespaceURI == id2_Item) {
                        o.Location = Read3_Point(true);
                        paramsRead[0] = true;
                    }
                    else if (!paramsRead[1] && Reader.LocalName == id27_Size && Reader.NamespaceURI == id2_Item) {
                        // Size takes the next slot after Location; the slot numbers follow the
                        // order of the names in the UnknownNode list, not the order of the
                        // elements in the XML.
                        o.Size = Read4_Size(true);
                        paramsRead[1] = true;
                    }
                    else if (!paramsRead[2] && Reader.LocalName == id28_Bounds && Reader.NamespaceURI == id2_Item) {
                        // Bounds, Location and Size are each assigned through their property
                        // setters as their elements are met, in document order. Any interaction
                        // between overlapping values is left to ZintBarcodeGlyph's setters.
                        o.Bounds = Read5_Rectangle(true);
                        paramsRead[2] = true;
                    }
                    else if (!paramsRead[3] && Reader.LocalName == id29_BindingName && Reader.NamespaceURI == id2_Item) {
                        // ReadElementString returns the element's text. <BindingName/> yields an
                        // empty string, not null, and an element that contains child elements
                        // throws XmlException.
                        o.BindingName = Reader.ReadElementString();
                        paramsRead[3] = true;
                    }
                    else if (!paramsRead[4] && Reader.LocalName == id30_RotationAngle && Reader.NamespaceURI == id2_Item) {
                        // RotationAngle is an XML Schema float, e.g. "90" or "-45.5", parsed the
                        // same way whatever the culture.
                        o.RotationAngle = System.Xml.XmlConvert.ToSingle(Reader.ReadElementString());
                        paramsRead[4] = true;
                    }
                    else if (!paramsRead[5] && Reader.LocalName == id31_ComponentName && Reader.NamespaceURI == id2_Item) {
                        // ComponentName is matched through id31_ComponentName, which holds the
                        // same interned string that TransformationPanelInfo matches through
                        // id40_ComponentName.
                        o.ComponentName = Reader.ReadElementString();
                        paramsRead[5] = true;
                    }
                    else if (!paramsRead[6] && Reader.LocalName == id32_TextToEncode && Reader.NamespaceURI == id2_Item) {
                        // TextToEncode is stored exactly as the element's text, including any
                        // surrounding whitespace that ReadElementString returns.
                        o.TextToEncode = Reader.ReadElementString();
                        paramsRead[6] = true;
                    }
                    else if (!paramsRead[7] && Reader.LocalName == id33_QRCodeSize && Reader.NamespaceURI == id2_Item) {
                        // QRCodeSize must be an integer in Int32 range: "5" gives 5, while "5.0"
                        // throws FormatException and "3000000000" throws OverflowException.
                        o.QRCodeSize = System.Xml.XmlConvert.ToInt32(Reader.ReadElementString());
                        paramsRead[7] = true;
                    }
                    else {
                        // Unmatched elements end up here and are skipped, including a repeated
                        // member whose slot is already set.
                        UnknownNode((object)o, ":Location, :Size, :Bounds, :BindingName, :RotationAngle, :ComponentName, :TextToEncode, :QRCodeSize");
                    }
                }
                else {
                    UnknownNode((object)o, ":Location, :Size, :Bounds, :BindingName, :RotationAngle, :ComponentName, :TextToEncode, :QRCodeSize");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Reads a RepetitivePartGlyph: the common glyph fields plus IsOnePart, ChildNames,
        /// VariableName and SourcePath. Its name tests cast both sides to object and compare
        /// references. That matches only because Reader returns LocalName and NamespaceURI atomized
        /// in the name table InitIDs filled; a field holding an equal but separately created string
        /// would never match.
        /// </summary>
        private RepetitivePartGlyph Read31_RepetitivePartGlyph(bool isNullable, bool checkType)
        {
            System.Xml.XmlQualifiedName xsiType = (checkType ? GetXsiType() : null);
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            // The xsi:type parts are compared by reference as well, relying on the same name-table
            // atomization as the element names.
            if ((checkType && !((xsiType == null) || ((((object) xsiType.Name == (object) id80_RepetitivePartGlyph)) && (((object) xsiType.Namespace == (object) id2_Item)))))) throw CreateUnknownTypeException(xsiType);
            if (isNull) return null;
            RepetitivePartGlyph o = new RepetitivePartGlyph();
            // Eleven slots match the eleven names in the UnknownNode list. Slot 7 (ChildNames) and
            // slot 8 (Childs) are never set, and no branch reads a Childs element.
            bool[] paramsRead = new bool[11];
            while (Reader.MoveToNextAttribute()) if (!IsXmlnsAttribute(Reader.Name)) UnknownNode((object) o);
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {Reader.Skip(); return o;}
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations0 = 0;
            int readerCount0 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!paramsRead[0] && ((object) Reader.LocalName == (object) id26_Location) && ((object) Reader.NamespaceURI == (object) id2_Item)) {
                        o.Location = Read3_Point(true);
                        paramsRead[0] = true;
                    }
                    else if (!paramsRead[1] && ((object) Reader.LocalName == (object) id27_Size) && ((object) Reader.NamespaceURI == (object) id2_Item)) {
                        o.Size = Read4_Size(true);
                        paramsRead[1] = true;
                    }
                    else if (!paramsRead[2] && ((object) Reader.LocalName == (object) id28_Bounds) && ((object) Reader.NamespaceURI == (object) id2_Item)) {
                        o.Bounds = Read5_Rectangle(true);
                        paramsRead[2] = true;
                    }
                    else if (!paramsRead[3] && ((object) Reader.LocalName == (object) id29_BindingName) && ((object) Reader.NamespaceURI == (object) id2_Item)) {
                        o.BindingName = Reader.ReadElementString();
                        paramsRead[3] = true;
                    }
                    else if (!paramsRead[4] && ((object) Reader.LocalName == (object) id30_RotationAngle) && ((object) Reader.NamespaceURI == (object) id2_Item)) {
                        // RotationAngle uses XML Schema float syntax, so the value is the same on
                        // any machine locale.
                        o.RotationAngle = System.Xml.XmlConvert.ToSingle(Reader.ReadElementString());
                        paramsRead[4] = true;
                    }
                    else if (!paramsRead[5] && ((object) Reader.LocalName == (object) id31_ComponentName) && ((object) Reader.NamespaceURI == (object) id2_Item)) {
                        o.ComponentName = Reader.ReadElementString();
                        paramsRead[5] = true;
                    }
                    else if (!paramsRead[6] && ((object) Reader.LocalName == (object) id81_IsOnePart) && ((object) Reader.NamespaceURI == (object) id2_Item)) {
                        // IsOnePart follows the XmlConvert.ToBoolean rules: "true"/"1" or
                        // "false"/"0".
                        o.IsOnePart = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[6] = true;
                    }
                    else if (((object) Reader.LocalName == (object) id82_ChildNames) && ((object) Reader.NamespaceURI == (object) id2_Item))
                    {
                        // A nil ChildNames element is consumed by ReadNull and leaves o.ChildNames
                        // as the constructor set it.
                        if (!ReadNull()) {
                            // a_8_0 starts null and EnsureArrayIndex allocates or enlarges it
                            // before each store. ca_8_0 counts the items actually stored, and
                            // ShrinkArray trims the array to that count at the end.
                            string[] a_8_0 = null;
                            int ca_8_0 = 0;
                            // <ChildNames/> goes straight to ShrinkArray with a null array and a
                            // count of 0. Because isNullable is false, that produces an empty
                            // string array rather than null.
                            if ((Reader.IsEmptyElement == true)) {
                                Reader.Skip();
                            }
                            else {
                                Reader.ReadStartElement();
                                Reader.MoveToContent();
                                int ai_8_0 = 0;
                                int ci_8_0 = ReaderCount;
                                while ((Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None))
                                {
                                    if ((Reader.NodeType == System.Xml.XmlNodeType.Element))
                                    {
                                        if (((object) Reader.LocalName == (object) id83_string) && ((object) Reader.NamespaceURI == (object) id2_Item))
                                        {
                                            // <string xsi:nil="true"/> stores a null entry so
                                            // later names keep their positions; <string/> stores
                                            // an empty string.
                                            if (ReadNull())
                                            {
                                                a_8_0 = (string[])EnsureArrayIndex(a_8_0, ca_8_0, typeof(string));
                                                a_8_0[ca_8_0++] = null;
                                            }
                                            else
                                            {
                                                a_8_0 = (string[])EnsureArrayIndex(a_8_0, ca_8_0, typeof(string));
                                                a_8_0[ca_8_0++] = Reader.ReadElementString();
                                            }
                                        }
                                        else
                                        {
                                            // Only elements named string in the designer namespace
                                            // count as items; anything else inside ChildNames is
                                            // reported and skipped.
                                            UnknownNode(null, ":string");
                                        }
                                    }
                                    else
                                    {
                                        UnknownNode(null, ":string");
                                    }
                                    Reader.MoveToContent();
                                    CheckReaderCount(ref ai_8_0, ref ci_8_0);
                                }
                                ReadEndElement();
                            }
                            // ShrinkArray returns an array exactly ca_8_0 long, so three string
                            // items always give o.ChildNames.Length == 3, whatever capacity
                            // EnsureArrayIndex had reached.
                            o.ChildNames = ((string[]) (ShrinkArray(a_8_0, ca_8_0, typeof(string), false)));
                        }
                    }
                    else if (!paramsRead[9] && ((object) Reader.LocalName == (object) id84_VariableName) && ((object) Reader.NamespaceURI == (object) id2_Item)) {
                        // VariableName is plain text, and slot 9 keeps the first occurrence.
                        o.VariableName = Reader.ReadElementString();
                        paramsRead[9] = true;
                    }
                    else if (!paramsRead[10] && ((object) Reader.LocalName == (object) id85_SourcePath) && ((object) Reader.NamespaceURI == (object) id2_Item)) {
                        // SourcePath is stored as text with no path checks; slot 10 rejects
                        // repeats.
                        o.SourcePath = Reader.ReadElementString();
                        paramsRead[10] = true;
                    }
                    else {
                        UnknownNode((object) o, ":Location, :Size, :Bounds, :BindingName, :RotationAngle, :ComponentName, :IsOnePart, :ChildNames, :Childs, :VariableName, :SourcePath");
                    }
                }
                else {
                    UnknownNode((object) o, ":Location, :Size, :Bounds, :BindingName, :RotationAngle, :ComponentName, :IsOnePart, :ChildNames, :Childs, :VariableName, :SourcePath");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Reads a System.Drawing.Rectangle struct. It starts from Rectangle.Empty and applies the
        /// children in document order, so overlapping members combine: Location sets X and Y, Size
        /// sets Width and Height, and separate X, Y, Width or Height elements overwrite whatever
        /// came earlier. For example, Location (1,2) then X 5 gives X 5, Y 2, while X 5 then
        /// Location (1,2) gives X 1, Y 2. Rectangle is a value type, so there is no nil case.
        /// </summary>
        private System.Drawing.Rectangle Read5_Rectangle(bool checkType)
        {
            System.Xml.XmlQualifiedName xsiType = (checkType ? GetXsiType() : null);
            if ((checkType && !((xsiType == null) || ((((string)xsiType.Name == (string)id34_Rectangle)) 
                            && (((string)xsiType.Namespace == (string)id2_Item))))))
            {
                throw CreateUnknownTypeException(xsiType);
            }
            System.Drawing.Rectangle o;
            // MissingMethodException or SecurityException raised while obtaining the start value
            // is turned into the serializer's inaccessible-constructor or constructor-security
            // exception, naming the type. Read4_Size, Read3_Point and Read13_Color wrap their
            // start values the same way.
            try {
                o = System.Drawing.Rectangle.Empty;
            }
            catch (MissingMethodException) {
                throw CreateInaccessibleConstructorException("global::System.Drawing.Rectangle");
            }
            catch (System.Security.SecurityException) {
                throw CreateCtorHasSecurityException("global::System.Drawing.Rectangle");
            }
            bool[] paramsRead = new bool[6];
            while (Reader.MoveToNextAttribute())
            {
                if (!IsXmlnsAttribute(Reader.Name))
                {
                    // Rectangle is a struct, so the object passed to UnknownNode is a boxed copy;
                    // an unknown-attribute handler cannot change o through it.
                    UnknownNode(((object)(o)));
                }
            }
            Reader.MoveToElement();
            if ((Reader.IsEmptyElement == true))
            {
                Reader.Skip();
                // <Bounds/> gives Rectangle.Empty, with X, Y, Width and Height all 0.
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations0 = 0;
            int readerCount0 = ReaderCount;
            while ((Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None))
            {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element))
                {
                    if ((!paramsRead[0] && ((Reader.LocalName == id26_Location) && (Reader.NamespaceURI == id2_Item))))
                    {
                        // The paramsRead slots stop a name from repeating but do not stop overlaps
                        // between names. Location replaces both X and Y, so a later X element
                        // still overrides its X part.
                        o.Location = Read3_Point(true);
                        paramsRead[0] = true;
                    }
                    else if ((!paramsRead[1] && ((Reader.LocalName == id27_Size) && (Reader.NamespaceURI == id2_Item))))
                    {
                        o.Size = Read4_Size(true);
                        paramsRead[1] = true;
                    }
                    else if ((!paramsRead[2] && ((Reader.LocalName == id35_X) && (Reader.NamespaceURI == id2_Item))))
                    {
                        o.X = System.Xml.XmlConvert.ToInt32(Reader.ReadElementString());
                        paramsRead[2] = true;
                    }
                    else if ((!paramsRead[3] && ((Reader.LocalName == id36_Y) 
                                && (Reader.NamespaceURI == id2_Item))))
                    {
                        o.Y = System.Xml.XmlConvert.ToInt32(Reader.ReadElementString());
                        paramsRead[3] = true;
                    }
                    else if ((!paramsRead[4] && ((Reader.LocalName == id37_Width) 
                                && (Reader.NamespaceURI == id2_Item))))
                    {
                        // Width and Height accept any Int32, including negative values;
                        // XmlConvert.ToInt32 applies no other range.
                        o.Width = System.Xml.XmlConvert.ToInt32(Reader.ReadElementString());
                        paramsRead[4] = true;
                    }
                    else if ((!paramsRead[5] && ((Reader.LocalName == id38_Height) 
                                && (Reader.NamespaceURI == id2_Item))))
                    {
                        o.Height = System.Xml.XmlConvert.ToInt32(Reader.ReadElementString());
                        paramsRead[5] = true;
                    }
                    else
                    {
                        UnknownNode(((object)(o)), ":Location, :Size, :X, :Y, :Width, :Height");
                    }
                }
                else
                {
                    UnknownNode(((object)(o)), ":Location, :Size, :X, :Y, :Width, :Height");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a System.Drawing.Size from Width and Height children, each optional. A missing one
        /// keeps 0 from Size.Empty, so &lt;Size&gt;&lt;Width&gt;10&lt;/Width&gt;&lt;/Size&gt; gives
        /// 10 x 0. An xsi:type, if present, must be Size in the designer namespace.
        /// </summary>
        private System.Drawing.Size Read4_Size(bool checkType) {
            System.Xml.XmlQualifiedName xsiType = (checkType ? GetXsiType() : null);
            if ((checkType && !((xsiType == null) || ((xsiType.Name == id27_Size) 
                            && (xsiType.Namespace == id2_Item))))) {
                throw CreateUnknownTypeException(xsiType);
            }
            System.Drawing.Size o;
            try {
                o = System.Drawing.Size.Empty;
            }
            catch (System.MissingMethodException) {
                throw CreateInaccessibleConstructorException("global::System.Drawing.Size");
            }
            catch (System.Security.SecurityException) {
                throw CreateCtorHasSecurityException("global::System.Drawing.Size");
            }
            bool[] paramsRead = new bool[2];
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)));
                }
            }
            Reader.MoveToElement();
            if ((Reader.IsEmptyElement == true)) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations0 = 0;
            int readerCount0 = ReaderCount;
            while ((Reader.NodeType != System.Xml.XmlNodeType.EndElement 
                        && Reader.NodeType != System.Xml.XmlNodeType.None)) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    // Width is tested first and Height in the nested else; the order of the
                    // children in the XML does not matter.
                    if ((!paramsRead[0] && ((Reader.LocalName == id37_Width) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.Width = System.Xml.XmlConvert.ToInt32(Reader.ReadElementString());
                        paramsRead[0] = true;
                    }
                    else {
                        if ((!paramsRead[1] && ((Reader.LocalName == id38_Height) 
                                    && (Reader.NamespaceURI == id2_Item)))) {
                            o.Height = System.Xml.XmlConvert.ToInt32(Reader.ReadElementString());
                            paramsRead[1] = true;
                        }
                        else {
                            UnknownNode(((object)(o)), ":Width, :Height");
                        }
                    }
                }
                else {
                    UnknownNode(((object)(o)), ":Width, :Height");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a System.Drawing.Point from optional X and Y children:
        /// &lt;Location&gt;&lt;Y&gt;7&lt;/Y&gt;&lt;/Location&gt; gives (0, 7). Its xsi:type check
        /// expects Point, even though the elements it reads are named Location, PageOrigin and so
        /// on.
        /// </summary>
        private System.Drawing.Point Read3_Point(bool checkType) {
            System.Xml.XmlQualifiedName xsiType = (checkType ? GetXsiType() : null);
            if ((checkType && !((xsiType == null) || ((xsiType.Name == id39_Point) 
                            && (xsiType.Namespace == id2_Item))))) {
                throw CreateUnknownTypeException(xsiType);
            }
            System.Drawing.Point o;
            try {
                o = System.Drawing.Point.Empty;
            }
            catch (System.MissingMethodException) {
                throw CreateInaccessibleConstructorException("global::System.Drawing.Point");
            }
            catch (System.Security.SecurityException) {
                throw CreateCtorHasSecurityException("global::System.Drawing.Point");
            }
            bool[] paramsRead = new bool[2];
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)));
                }
            }
            Reader.MoveToElement();
            if ((Reader.IsEmptyElement == true)) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations0 = 0;
            int readerCount0 = ReaderCount;
            while ((Reader.NodeType != System.Xml.XmlNodeType.EndElement 
                        && Reader.NodeType != System.Xml.XmlNodeType.None)) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((!paramsRead[0] && ((Reader.LocalName == id35_X) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        // A repeated X is rejected by slot 0 and reported, so <X>1</X><X>2</X>
                        // gives X 1.
                        o.X = System.Xml.XmlConvert.ToInt32(Reader.ReadElementString());
                        paramsRead[0] = true;
                    }
                    else {
                        if ((!paramsRead[1] && ((Reader.LocalName == id36_Y) 
                                    && (Reader.NamespaceURI == id2_Item)))) {
                            o.Y = System.Xml.XmlConvert.ToInt32(Reader.ReadElementString());
                            paramsRead[1] = true;
                        }
                        else {
                            UnknownNode(((object)(o)), ":X, :Y");
                        }
                    }
                }
                else {
                    UnknownNode(((object)(o)), ":X, :Y");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Reads one panel of the page: Bounds, RotationAngle, the GlyphInfo holding the panel's
        /// glyph, and ComponentName. Members that are absent keep the constructor's values. The
        /// ComponentName match uses id40_ComponentName, which holds the same interned name as the
        /// glyph readers' id31_ComponentName.
        /// </summary>
        private TransformationPanelInfo Read22_TransformationPanelInfo(bool isNullable, bool checkType)
        {
            System.Xml.XmlQualifiedName xsiType = (checkType ? GetXsiType() : null);
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if ((checkType && !((xsiType == null) || (((string)xsiType.Name == (string)id24_TransformationPanelInfo)
                            && ((string)xsiType.Namespace == (string)id2_Item))))) {
                throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            TransformationPanelInfo o = new TransformationPanelInfo();
            bool[] paramsRead = new bool[4];
            while (Reader.MoveToNextAttribute())
                if (!IsXmlnsAttribute(Reader.Name)) UnknownNode((object)o);
            Reader.MoveToElement(); if (Reader.IsEmptyElement) {Reader.Skip(); return o;}
            Reader.ReadStartElement(); Reader.MoveToContent();
            int whileIterations0 = 0; int readerCount0 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!paramsRead[0] && ((Reader.LocalName == id28_Bounds)
                            && (Reader.NamespaceURI == id2_Item)))
                    {
                        // Bounds is the panel's rectangle, with the same combining rules as
                        // Read5_Rectangle when Location, Size and X/Y/Width/Height are mixed.
                        o.Bounds = Read5_Rectangle(true);
                        paramsRead[0] = true;
                    }
                    else if (!paramsRead[1] && ((Reader.LocalName == id30_RotationAngle)
                        && (Reader.NamespaceURI == id2_Item)))
                    {
                        // The panel's RotationAngle is read separately from any RotationAngle
                        // inside its glyph; both are kept.
                        o.RotationAngle = System.Xml.XmlConvert.ToSingle(Reader.ReadElementString());
                        paramsRead[1] = true;
                    }
                    else if (!paramsRead[2] && ((Reader.LocalName == id14_GlyphInfo)
                            && (Reader.NamespaceURI == id2_Item)))
                    {
                        // GlyphInfo is read with isNullable false, so xsi:nil on it is not checked
                        // and the element is read as an ordinary GlyphInfo body.
                        o.GlyphInfo = Read21_GlyphInfo(false, true);
                        paramsRead[2] = true;
                    }
                    else if (!paramsRead[3] && ((Reader.LocalName == id40_ComponentName)
                            && (Reader.NamespaceURI == id2_Item)))
                    {
                        o.ComponentName = Reader.ReadElementString();
                        paramsRead[3] = true;
                    }
                    else
                    {
                        UnknownNode((object)o, ":Bounds, :RotationAngle, :GlyphInfo, :ComponentName");
                    }
                }
                else
                {
                    UnknownNode((object)o, ":Bounds, :RotationAngle, :GlyphInfo, :ComponentName");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Pairs a glyph with opaque bytes. Glyph is read through Read6_Glyph, so its xsi:type
        /// chooses the concrete class. ComponentInfo is base64 text decoded into a byte array, and
        /// SerializableData is a list of SerializableInfo items turned into an array.
        /// </summary>
        private GlyphInfo Read21_GlyphInfo(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = (checkType ? GetXsiType() : null);
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if ((checkType && !((xsiType == null) 
                            || ((xsiType.Name == id14_GlyphInfo) 
                            && (xsiType.Namespace == id2_Item))))) {
                throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            GlyphInfo o = new GlyphInfo();
            bool[] paramsRead = new bool[3];
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)));
                }
            }
            Reader.MoveToElement();
            if ((Reader.IsEmptyElement == true)) {Reader.Skip(); return o;}
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations0 = 0;
            int readerCount0 = ReaderCount;
            while ((Reader.NodeType != System.Xml.XmlNodeType.EndElement 
                        && Reader.NodeType != System.Xml.XmlNodeType.None)) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((!paramsRead[0] && ((Reader.LocalName == id13_Glyph) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        // The glyph is read through Read6_Glyph with nil disabled. Without an
                        // xsi:type naming a concrete class, or with xsi:type Glyph, it throws the
                        // abstract-type exception, so each saved glyph must carry its concrete
                        // type.
                        o.Glyph = Read6_Glyph(false, true);
                        paramsRead[0] = true;
                    }
                    else if ((!paramsRead[1] && ((Reader.LocalName == id41_ComponentInfo) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        // ComponentInfo is base64 text decoded to a byte array. The bytes are
                        // stored as read; nothing here interprets them.
                        o.ComponentInfo = ToByteArrayBase64(false);
                        paramsRead[1] = true;
                        // The base64 read can leave the reader on ComponentInfo's own end tag.
                        // Stepping past it stops the loop from taking that tag as the parent's end
                        // and finishing early.
                        if ((Reader.NodeType == System.Xml.XmlNodeType.EndElement)) {
                            if ((Reader.LocalName == id41_ComponentInfo)) {
                                Reader.Read();
                            }
                        }
                    }
                    else if (((Reader.LocalName == id42_SerializableData) 
                                && (Reader.NamespaceURI == id2_Item))) {
                        // SerializableData has no paramsRead guard, so each occurrence builds a
                        // fresh list and a later one replaces the earlier array.
                        if (!ReadNull()) {
                            // Unlike the other lists, the items collect in a
                            // List<SerializableInfo> and are converted with ToArray.
                            // <SerializableData/> therefore stores an empty array, while a nil
                            // element leaves the member untouched.
                            System.Collections.Generic.List<SerializableInfo> a_2_0 = new System.Collections.Generic.List<SerializableInfo>();
                            if ((Reader.IsEmptyElement == true)) {
                                Reader.Skip();
                            }
                            else {
                                Reader.ReadStartElement();
                                Reader.MoveToContent();
                                int whileIterations1 = 0;
                                int readerCount1 = ReaderCount;
                                while ((Reader.NodeType != System.Xml.XmlNodeType.EndElement 
                                            && Reader.NodeType != System.Xml.XmlNodeType.None)) {
                                    if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                                        if (((Reader.LocalName == id21_SerializableInfo) 
                                                    && (Reader.NamespaceURI == id2_Item))) {
                                            // Items are read with nil allowed, so a nil
                                            // SerializableInfo adds a null entry to the array.
                                            a_2_0.Add(Read7_SerializableInfo(true, true));
                                        }
                                        else {
                                            UnknownNode(null, ":SerializableInfo");
                                        }
                                    }
                                    else {
                                        UnknownNode(null, ":SerializableInfo");
                                    }
                                    Reader.MoveToContent();
                                    CheckReaderCount(ref whileIterations1, ref readerCount1);
                                }
                                ReadEndElement();
                            }
                            // The array is assigned only after the whole list has been read, so an
                            // exception partway through leaves o.SerializableData as it was.
                            o.SerializableData = ((SerializableInfo[])(a_2_0.ToArray()));
                        }
                    }
                    else {
                        UnknownNode(((object)(o)), ":Glyph, :ComponentInfo, :SerializableData");
                    }
                }
                else {
                    UnknownNode(((object)(o)), ":Glyph, :ComponentInfo, :SerializableData");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a SerializableInfo: Data is decoded from base64 into bytes and Name is plain text.
        /// Either may be absent, in which case it keeps its constructor value.
        /// </summary>
        private SerializableInfo Read7_SerializableInfo(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = (checkType ? GetXsiType() : null);
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if ((checkType && !((xsiType == null) 
                            || ((xsiType.Name == id21_SerializableInfo) 
                            && (xsiType.Namespace == id2_Item))))) {
                throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            SerializableInfo o = new SerializableInfo();
            bool[] paramsRead = new bool[2];
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)));
                }
            }
            Reader.MoveToElement();
            if ((Reader.IsEmptyElement == true)) {Reader.Skip(); return o;}
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations0 = 0;
            int readerCount0 = ReaderCount;
            while ((Reader.NodeType != System.Xml.XmlNodeType.EndElement 
                        && Reader.NodeType != System.Xml.XmlNodeType.None)) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((!paramsRead[0] && ((Reader.LocalName == id43_Data) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.Data = ToByteArrayBase64(false);
                        paramsRead[0] = true;
                        // Same end-tag step as for ComponentInfo: if the base64 read stopped on
                        // </Data>, that tag is consumed here before the loop continues.
                        if ((Reader.NodeType == System.Xml.XmlNodeType.EndElement)) {
                            if ((Reader.LocalName == id43_Data)) {
                                Reader.Read();
                            }
                        }
                    }
                    else if ((!paramsRead[1] && ((Reader.LocalName == id44_Name) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        // Name is matched through id44_Name and stored as plain text; a second
                        // Name element is reported, not applied.
                        o.Name = Reader.ReadElementString();
                        paramsRead[1] = true;
                    }
                    else {
                        UnknownNode(((object)(o)), ":Data, :Name");
                    }
                }
                else {
                    UnknownNode(((object)(o)), ":Data, :Name");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Chooses a concrete glyph reader from the element's xsi:type; the element name itself was
        /// matched by the caller. Eleven type names are recognised, covering the concrete glyphs
        /// and the ShapeGlyph and DevXGlyph groups. Each must be in the designer namespace.
        /// </summary>
        private Glyph Read6_Glyph(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = (checkType ? GetXsiType() : null);
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            // The dispatch block runs only when an xsi:type is present and is not Glyph. Each
            // branch passes checkType false, so the chosen reader does not reject the type it was
            // chosen for, and passes isNullable through.
            if ((checkType && !((xsiType == null) || ((xsiType.Name == id13_Glyph) 
                            && (xsiType.Namespace == id2_Item))))) {
                // The tests run in this order. xsi:type="LineGlyph" reaches Read19_LineGlyph.
                // "ShapeGlyph" or "DevXGlyph" reach their own dispatchers with checkType false,
                // and those then throw the abstract-type exception because no further type test
                // runs there.
                if (((xsiType.Name == id25_ZintBarcodeGlyph) && (xsiType.Namespace == id2_Item))) {
                    return Read20_ZintBarcodeGlyph(isNullable, false);
                }
                else if (((xsiType.Name == id22_ShapeGlyph) && (xsiType.Namespace == id2_Item))) {
                    return Read15_ShapeGlyph(isNullable, false);
                }
                else if (((xsiType.Name == id15_LineGlyph) && (xsiType.Namespace == id2_Item))) {
                    return Read19_LineGlyph(isNullable, false);
                }
                else if (((xsiType.Name == id12_EllipseGlyph) && (xsiType.Namespace == id2_Item))) {
                    return Read17_EllipseGlyph(isNullable, false);
                }
                else if (((xsiType.Name == id20_RectangleGlyph) && (xsiType.Namespace == id2_Item))) {
                    return Read16_RectangleGlyph(isNullable, false);
                }
                else if (((xsiType.Name == id6_DevXGlyph) && (xsiType.Namespace == id2_Item))) {
                    return Read8_DevXGlyph(isNullable, false);
                }
                else if ((xsiType.Name == id7_DevXImageGlyph) && (xsiType.Namespace == id2_Item)) {
                    return Read12_DevXImageGlyph(isNullable, false);
                }
                else if ((xsiType.Name == id8_DevXLabelGlyph) && (xsiType.Namespace == id2_Item)) {
                    return Read11_DevXLabelGlyph(isNullable, false);
                }
                else if (xsiType.Name == "TextGlyph" && xsiType.Namespace == id2_Item)
                {
                    // TextGlyph is matched against a literal rather than an interned field; the
                    // comparison is by string value, so it still matches.
                    return Read20_TextGlyph(isNullable, false);
                }
                else if (xsiType.Name == id5_DevXBarCodeGlyph && xsiType.Namespace == id2_Item)
                {
                    return Read9_DevXBarCodeGlyph(isNullable, false);
                }
                else if (xsiType.Name == id80_RepetitivePartGlyph && xsiType.Namespace == id2_Item)
                {
                    return Read31_RepetitivePartGlyph(isNullable, false);
                }
                // Any other xsi:type throws the unknown-type exception, including a glyph type
                // name given in a different namespace.
                throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            // Reached with no xsi:type, or with xsi:type Glyph. Glyph itself is abstract, so only
            // a nil element is acceptable, and it gives null.
            throw CreateAbstractTypeException("Glyph", "");
        }
        
        /// <summary>
        /// Reads a DevXBarCodeGlyph from the six common members that the image, shape and Zint
        /// readers also read: Location, Size, Bounds, BindingName, RotationAngle and ComponentName.
        /// Any other element is reported as unknown, including one that looks specific to barcodes.
        /// </summary>
        private DevXBarCodeGlyph Read9_DevXBarCodeGlyph(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = (checkType ? GetXsiType() : null);
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if ((checkType && !((xsiType == null) 
                            || ((xsiType.Name == id5_DevXBarCodeGlyph) 
                            && (xsiType.Namespace == id2_Item))))) {
                throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            DevXBarCodeGlyph o = new DevXBarCodeGlyph();
            bool[] paramsRead = new bool[6];
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)));
                }
            }
            Reader.MoveToElement();
            if ((Reader.IsEmptyElement == true)) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations0 = 0;
            int readerCount0 = ReaderCount;
            while ((Reader.NodeType != System.Xml.XmlNodeType.EndElement 
                        && Reader.NodeType != System.Xml.XmlNodeType.None)) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((!paramsRead[0] && ((Reader.LocalName == id26_Location) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.Location = Read3_Point(true);
                        paramsRead[0] = true;
                    }
                    else if ((!paramsRead[1] && ((Reader.LocalName == id27_Size) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        // Size goes into slot 1 and Bounds into slot 2; each stops only its own
                        // name from repeating.
                        o.Size = Read4_Size(true);
                        paramsRead[1] = true;
                    }
                    else if ((!paramsRead[2] && ((Reader.LocalName == id28_Bounds) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.Bounds = Read5_Rectangle(true);
                        paramsRead[2] = true;
                    }
                    else if ((!paramsRead[3] && ((Reader.LocalName == id29_BindingName) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.BindingName = Reader.ReadElementString();
                        paramsRead[3] = true;
                    }
                    else if ((!paramsRead[4] && ((Reader.LocalName == id30_RotationAngle) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.RotationAngle = System.Xml.XmlConvert.ToSingle(Reader.ReadElementString());
                        paramsRead[4] = true;
                    }
                    else if ((!paramsRead[5] && ((Reader.LocalName == id31_ComponentName) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.ComponentName = Reader.ReadElementString();
                        paramsRead[5] = true;
                    }
                    else {
                        // The name list matches the six branches above, and each element that
                        // fails them is skipped.
                        UnknownNode(((object)(o)), ":Location, :Size, :Bounds, :BindingName, :RotationAngle, :ComponentName");
                    }
                }
                else {
                    UnknownNode(((object)(o)), ":Location, :Size, :Bounds, :BindingName, :RotationAngle, :ComponentName");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a DevXLabelGlyph: the six common glyph members, then text layout settings. Slots 6
        /// to 13 follow the order WordWrap, Text, Multiline, FitText, MinSizeFont, MaxSizeFont,
        /// WordWrapEntirely, NotMultiLine, matching the UnknownNode list.
        /// </summary>
        private DevXLabelGlyph Read11_DevXLabelGlyph(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = (checkType ? GetXsiType() : null);
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if ((checkType && !((xsiType == null) 
                            || ((xsiType.Name == id8_DevXLabelGlyph) 
                            && (xsiType.Namespace == id2_Item))))) {
                throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            DevXLabelGlyph o = new DevXLabelGlyph();
            bool[] paramsRead = new bool[14];
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)));
                }
            }
            Reader.MoveToElement();
            if ((Reader.IsEmptyElement == true)) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations0 = 0;
            int readerCount0 = ReaderCount;
            while ((Reader.NodeType != System.Xml.XmlNodeType.EndElement 
                        && Reader.NodeType != System.Xml.XmlNodeType.None)) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((!paramsRead[0] && ((Reader.LocalName == id26_Location) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.Location = Read3_Point(true);
                        paramsRead[0] = true;
                    }
                    else if ((!paramsRead[1] && ((Reader.LocalName == id27_Size) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.Size = Read4_Size(true);
                        paramsRead[1] = true;
                    }
                    else if ((!paramsRead[2] && ((Reader.LocalName == id28_Bounds) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.Bounds = Read5_Rectangle(true);
                        paramsRead[2] = true;
                    }
                    else if ((!paramsRead[3] && ((Reader.LocalName == id29_BindingName) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.BindingName = Reader.ReadElementString();
                        paramsRead[3] = true;
                    }
                    else if ((!paramsRead[4] && ((Reader.LocalName == id30_RotationAngle) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.RotationAngle = System.Xml.XmlConvert.ToSingle(Reader.ReadElementString());
                        paramsRead[4] = true;
                    }
                    else if ((!paramsRead[5] && ((Reader.LocalName == id31_ComponentName) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.ComponentName = Reader.ReadElementString();
                        paramsRead[5] = true;
                    }
                    else if ((!paramsRead[6] && ((Reader.LocalName == id45_WordWrap) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        // WordWrap, Multiline, WordWrapEntirely and NotMultiLine are each read on
                        // their own; this reader does not check that they agree with one another.
                        o.WordWrap = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[6] = true;
                    }
                    else if ((!paramsRead[7] && ((Reader.LocalName == id46_Text) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        // <Text/> gives an empty string; text with leading or trailing whitespace
                        // is stored as ReadElementString returns it.
                        o.Text = Reader.ReadElementString();
                        paramsRead[7] = true;
                    }
                    else if ((!paramsRead[8] && ((Reader.LocalName == id47_Multiline) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.Multiline = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[8] = true;
                    }
                    else if ((!paramsRead[9] && ((Reader.LocalName == id9_FitText) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        // FitText text must be exactly NotFit, OnlyDecrease or
                        // IncreaseAndDecrease; anything else throws from Read10_FitText.
                        o.FitText = Read10_FitText(Reader.ReadElementString());
                        paramsRead[9] = true;
                    }
                    else if ((!paramsRead[10] && ((Reader.LocalName == id48_MinSizeFont) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        // MinSizeFont and MaxSizeFont are parsed as separate Int32 values; nothing
                        // here compares them.
                        o.MinSizeFont = System.Xml.XmlConvert.ToInt32(Reader.ReadElementString());
                        paramsRead[10] = true;
                    }
                    else if ((!paramsRead[11] && ((Reader.LocalName == id49_MaxSizeFont) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.MaxSizeFont = System.Xml.XmlConvert.ToInt32(Reader.ReadElementString());
                        paramsRead[11] = true;
                    }
                    else if ((!paramsRead[12] && ((Reader.LocalName == id50_WordWrapEntirely) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.WordWrapEntirely = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[12] = true;
                    }
                    else if ((!paramsRead[13] && ((Reader.LocalName == id51_NotMultiLine) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.NotMultiLine = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[13] = true;
                    }
                    else {
                        UnknownNode(((object)(o)), ":Location, :Size, :Bounds, :BindingName, :RotationAngle, :ComponentName, :WordWrap, :Text, :Multiline, :FitText, :MinSizeFont, :MaxSizeFont, :WordWrapEntirely, :NotMultiLine");
                    }
                }
                else {
                    UnknownNode(((object)(o)), ":Location, :Size, :Bounds, :BindingName, :RotationAngle, :ComponentName, :WordWrap, :Text, :Multiline, :FitText, :MinSizeFont, :MaxSizeFont, :WordWrapEntirely, :NotMultiLine");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Maps member names exactly and case-sensitively. Unlike Enum.Parse it rejects numbers, so
        /// both "0" and "notfit" throw the unknown-constant exception.
        /// </summary>
        private FitText Read10_FitText(string s) {
            switch (s) {
                case "NotFit":
                    return FitText.NotFit;
                case "OnlyDecrease":
                    return FitText.OnlyDecrease;
                case "IncreaseAndDecrease":
                    return FitText.IncreaseAndDecrease;
                default:
                    throw CreateUnknownConstantException(s, typeof(FitText));
            }
        }
        
        /// <summary>
        /// Reads a DevXImageGlyph using the same six common members as the barcode reader. No image
        /// content is read here, so any image-related element is reported and skipped.
        /// </summary>
        private DevXImageGlyph Read12_DevXImageGlyph(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = (checkType ? GetXsiType() : null);
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if ((checkType && !((xsiType == null) 
                            || ((xsiType.Name == id7_DevXImageGlyph) 
                            && (xsiType.Namespace == id2_Item))))) {
                throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            DevXImageGlyph o = new DevXImageGlyph();
            bool[] paramsRead = new bool[6];
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)));
                }
            }
            Reader.MoveToElement();
            if ((Reader.IsEmptyElement == true)) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations0 = 0;
            int readerCount0 = ReaderCount;
            while ((Reader.NodeType != System.Xml.XmlNodeType.EndElement 
                        && Reader.NodeType != System.Xml.XmlNodeType.None)) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((!paramsRead[0] && ((Reader.LocalName == id26_Location) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.Location = Read3_Point(true);
                        paramsRead[0] = true;
                    }
                    else if ((!paramsRead[1] && ((Reader.LocalName == id27_Size) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.Size = Read4_Size(true);
                        paramsRead[1] = true;
                    }
                    else if ((!paramsRead[2] && ((Reader.LocalName == id28_Bounds) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.Bounds = Read5_Rectangle(true);
                        paramsRead[2] = true;
                    }
                    else if ((!paramsRead[3] && ((Reader.LocalName == id29_BindingName) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.BindingName = Reader.ReadElementString();
                        paramsRead[3] = true;
                    }
                    else if ((!paramsRead[4] && ((Reader.LocalName == id30_RotationAngle) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.RotationAngle = System.Xml.XmlConvert.ToSingle(Reader.ReadElementString());
                        paramsRead[4] = true;
                    }
                    else if ((!paramsRead[5] && ((Reader.LocalName == id31_ComponentName) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.ComponentName = Reader.ReadElementString();
                        paramsRead[5] = true;
                    }
                    else {
                        UnknownNode(((object)(o)), ":Location, :Size, :Bounds, :BindingName, :RotationAngle, :ComponentName");
                    }
                }
                else {
                    UnknownNode(((object)(o)), ":Location, :Size, :Bounds, :BindingName, :RotationAngle, :ComponentName");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Dispatcher for the abstract DevXGlyph. An xsi:type of DevXImageGlyph, DevXLabelGlyph or
        /// DevXBarCodeGlyph selects the concrete reader, called with checkType false. A missing
        /// xsi:type, or DevXGlyph itself, ends in the abstract-type exception unless the element is
        /// nil.
        /// </summary>
        private DevXGlyph Read8_DevXGlyph(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = (checkType ? GetXsiType() : null);
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if ((checkType && !((xsiType == null) || ((xsiType.Name == id6_DevXGlyph) 
                            && (xsiType.Namespace == id2_Item))))) {
                if (((xsiType.Name == id7_DevXImageGlyph) 
                            && (xsiType.Namespace == id2_Item))) {
                    return Read12_DevXImageGlyph(isNullable, false);
                }
                else if (((xsiType.Name == id8_DevXLabelGlyph) 
                            && (xsiType.Namespace == id2_Item))) {
                    return Read11_DevXLabelGlyph(isNullable, false);
                }
                else if (((xsiType.Name == id5_DevXBarCodeGlyph) 
                            && (xsiType.Namespace == id2_Item))) {
                    return Read9_DevXBarCodeGlyph(isNullable, false);
                }
                // Any other xsi:type throws here, even a glyph type such as TextGlyph that
                // Read6_Glyph would accept.
                throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            throw CreateAbstractTypeException("DevXGlyph", "");
        }
        
        /// <summary>
        /// Reads a RectangleGlyph: the six common members plus BorderColor, BorderWidth, BrushColor
        /// and HatchStyle in slots 6 to 9. The EllipseGlyph and LineGlyph readers repeat this
        /// layout, and LineGlyph adds Direction.
        /// </summary>
        private RectangleGlyph Read16_RectangleGlyph(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = (checkType ? GetXsiType() : null);
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if ((checkType && !((xsiType == null) || ((xsiType.Name == id20_RectangleGlyph) 
                            && (xsiType.Namespace == id2_Item))))) {
                throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            RectangleGlyph o = new RectangleGlyph();
            bool[] paramsRead = new bool[10];
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)));
                }
            }
            Reader.MoveToElement();
            if ((Reader.IsEmptyElement == true)) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations0 = 0;
            int readerCount0 = ReaderCount;
            while ((Reader.NodeType != System.Xml.XmlNodeType.EndElement 
                        && Reader.NodeType != System.Xml.XmlNodeType.None)) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((!paramsRead[0] && ((Reader.LocalName == id26_Location) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.Location = Read3_Point(true);
                        paramsRead[0] = true;
                    }
                    else if ((!paramsRead[1] && ((Reader.LocalName == id27_Size) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.Size = Read4_Size(true);
                        paramsRead[1] = true;
                    }
                    else if ((!paramsRead[2] && ((Reader.LocalName == id28_Bounds) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.Bounds = Read5_Rectangle(true);
                        paramsRead[2] = true;
                    }
                    else if ((!paramsRead[3] && ((Reader.LocalName == id29_BindingName) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.BindingName = Reader.ReadElementString();
                        paramsRead[3] = true;
                    }
                    else if ((!paramsRead[4] && ((Reader.LocalName == id30_RotationAngle) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.RotationAngle = System.Xml.XmlConvert.ToSingle(Reader.ReadElementString());
                        paramsRead[4] = true;
                    }
                    else if ((!paramsRead[5] && ((Reader.LocalName == id31_ComponentName) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.ComponentName = Reader.ReadElementString();
                        paramsRead[5] = true;
                    }
                    else if ((!paramsRead[6] && ((Reader.LocalName == id52_BorderColor) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        // Read13_Color consumes the BorderColor element but returns
                        // Color.Transparent whatever it contains, so a colour read this way is
                        // always Transparent.
                        o.BorderColor = Read13_Color(true);
                        paramsRead[6] = true;
                    }
                    else if ((!paramsRead[7] && ((Reader.LocalName == id53_BorderWidth) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        // BorderWidth is an XML Schema float such as "1.5"; a negative value is
                        // stored as read.
                        o.BorderWidth = System.Xml.XmlConvert.ToSingle(Reader.ReadElementString());
                        paramsRead[7] = true;
                    }
                    else if ((!paramsRead[8] && ((Reader.LocalName == id54_BrushColor) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        // BrushColor goes through Read13_Color as well, so it also comes back as
                        // Color.Transparent.
                        o.BrushColor = Read13_Color(true);
                        paramsRead[8] = true;
                    }
                    else if ((!paramsRead[9] && ((Reader.LocalName == id23_HatchStyle) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        // HatchStyle text goes through the explicit name switch in
                        // Read14_HatchStyle, so numeric values are not accepted.
                        o.HatchStyle = Read14_HatchStyle(Reader.ReadElementString());
                        paramsRead[9] = true;
                    }
                    else {
                        UnknownNode(((object)(o)), ":Location, :Size, :Bounds, :BindingName, :RotationAngle, :ComponentName, :BorderColor, :BorderWidth, :BrushColor, :HatchStyle");
                    }
                }
                else {
                    UnknownNode(((object)(o)), ":Location, :Size, :Bounds, :BindingName, :RotationAngle, :ComponentName, :BorderColor, :BorderWidth, :BrushColor, :HatchStyle");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Maps each HatchStyle member name to its value with an exact, case-sensitive match.
        /// Unknown text throws the unknown-constant exception, naming the enum type.
        /// </summary>
        private HatchStyle Read14_HatchStyle(string s) {
            switch (s) {
                case "Horizontal":
                    return HatchStyle.Horizontal;
                case "Vertical":
                    return HatchStyle.Vertical;
                case "ForwardDiagonal":
                    return HatchStyle.ForwardDiagonal;
                case "BackwardDiagonal":
                    return HatchStyle.BackwardDiagonal;
                case "Cross":
                    return HatchStyle.Cross;
                case "DiagonalCross":
                    return HatchStyle.DiagonalCross;
                case "Percent05":
                    return HatchStyle.Percent05;
                case "Percent10":
                    return HatchStyle.Percent10;
                case "Percent20":
                    return HatchStyle.Percent20;
                case "Percent25":
                    return HatchStyle.Percent25;
                case "Percent30":
                    return HatchStyle.Percent30;
                case "Percent40":
                    return HatchStyle.Percent40;
                case "Percent50":
                    return HatchStyle.Percent50;
                case "Percent60":
                    return HatchStyle.Percent60;
                case "Percent70":
                    return HatchStyle.Percent70;
                case "Percent75":
                    return HatchStyle.Percent75;
                case "Percent80":
                    return HatchStyle.Percent80;
                case "Percent90":
                    return HatchStyle.Percent90;
                case "LightDownwardDiagonal":
                    return HatchStyle.LightDownwardDiagonal;
                case "LightUpwardDiagonal":
                    return HatchStyle.LightUpwardDiagonal;
                case "DarkDownwardDiagonal":
                    return HatchStyle.DarkDownwardDiagonal;
                case "DarkUpwardDiagonal":
                    return HatchStyle.DarkUpwardDiagonal;
                case "WideDownwardDiagonal":
                    return HatchStyle.WideDownwardDiagonal;
                case "WideUpwardDiagonal":
                    return HatchStyle.WideUpwardDiagonal;
                case "LightVertical":
                    return HatchStyle.LightVertical;
                case "LightHorizontal":
                    return HatchStyle.LightHorizontal;
                case "NarrowVertical":
                    return HatchStyle.NarrowVertical;
                case "NarrowHorizontal":
                    return HatchStyle.NarrowHorizontal;
                case "DarkVertical":
                    return HatchStyle.DarkVertical;
                case "DarkHorizontal":
                    return HatchStyle.DarkHorizontal;
                case "DashedDownwardDiagonal":
                    return HatchStyle.DashedDownwardDiagonal;
                case "DashedUpwardDiagonal":
                    return HatchStyle.DashedUpwardDiagonal;
                case "DashedHorizontal":
                    return HatchStyle.DashedHorizontal;
                case "DashedVertical":
                    return HatchStyle.DashedVertical;
                case "SmallConfetti":
                    return HatchStyle.SmallConfetti;
                case "LargeConfetti":
                    return HatchStyle.LargeConfetti;
                case "ZigZag":
                    return HatchStyle.ZigZag;
                case "Wave":
                    return HatchStyle.Wave;
                case "DiagonalBrick":
                    return HatchStyle.DiagonalBrick;
                case "HorizontalBrick":
                    return HatchStyle.HorizontalBrick;
                case "Weave":
                    return HatchStyle.Weave;
                case "Plaid":
                    return HatchStyle.Plaid;
                case "Divot":
                    return HatchStyle.Divot;
                case "DottedGrid":
                    return HatchStyle.DottedGrid;
                case "DottedDiamond":
                    return HatchStyle.DottedDiamond;
                case "Shingle":
                    return HatchStyle.Shingle;
                case "Trellis":
                    return HatchStyle.Trellis;
                case "Sphere":
                    return HatchStyle.Sphere;
                case "SmallGrid":
                    return HatchStyle.SmallGrid;
                case "SmallCheckerBoard":
                    return HatchStyle.SmallCheckerBoard;
                case "LargeCheckerBoard":
                    return HatchStyle.LargeCheckerBoard;
                case "OutlinedDiamond":
                    return HatchStyle.OutlinedDiamond;
                case "SolidDiamond":
                    return HatchStyle.SolidDiamond;
#pragma warning disable 618
                // Warning 618, use of a member marked Obsolete, is switched off around LargeGrid,
                // Min and Max, so these names still parse into those members.
                case "LargeGrid":
                    return HatchStyle.LargeGrid;
                case "Min":
                    return HatchStyle.Min;
                case "Max":
                    return HatchStyle.Max;
#pragma warning restore 618
                case "None":
                    return HatchStyle.None;
                default:
                    throw CreateUnknownConstantException(s, typeof (HatchStyle));
            }
        }
        
        /// <summary>
        /// Reads a System.Drawing.Color element but maps no member. The start value
        /// Color.Transparent is returned, and every attribute and child node inside goes to
        /// UnknownNode with an empty list of expected names. A value written as
        /// &lt;BorderColor&gt;&lt;R&gt;255&lt;/R&gt;&lt;/BorderColor&gt; therefore still comes back
        /// Transparent.
        /// </summary>
        private System.Drawing.Color Read13_Color(bool checkType) {
            System.Xml.XmlQualifiedName xsiType = (checkType ? GetXsiType() : null);
            if ((checkType && !((xsiType == null) || ((xsiType.Name == id55_Color) 
                            && (xsiType.Namespace == id2_Item))))) {
                throw CreateUnknownTypeException(xsiType);
            }
            System.Drawing.Color o;
            try {
                o = System.Drawing.Color.Transparent;
            }
            catch (System.MissingMethodException) {
                throw CreateInaccessibleConstructorException("global::System.Drawing.Color");
            }
            catch (System.Security.SecurityException) {
                throw CreateCtorHasSecurityException("global::System.Drawing.Color");
            }
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)));
                }
            }
            Reader.MoveToElement();
            // <BorderColor/> is skipped whole and also gives Color.Transparent.
            if ((Reader.IsEmptyElement == true)) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations0 = 0;
            int readerCount0 = ReaderCount;
            while ((Reader.NodeType != System.Xml.XmlNodeType.EndElement 
                        && Reader.NodeType != System.Xml.XmlNodeType.None)) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    // Both branches report the node, since no child name is expected; the empty
                    // string is the list of expected names passed to the report.
                    UnknownNode(((object)(o)), "");
                }
                else {
                    UnknownNode(((object)(o)), "");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads an EllipseGlyph with the same ten members and slot layout as
        /// Read16_RectangleGlyph.
        /// </summary>
        private EllipseGlyph Read17_EllipseGlyph(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = (checkType ? GetXsiType() : null);
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if ((checkType && !((xsiType == null) || ((xsiType.Name == id12_EllipseGlyph) 
                            && (xsiType.Namespace == id2_Item))))) {
                throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            EllipseGlyph o = new EllipseGlyph();
            bool[] paramsRead = new bool[10];
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)));
                }
            }
            Reader.MoveToElement();
            if ((Reader.IsEmptyElement == true)) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations0 = 0;
            int readerCount0 = ReaderCount;
            while ((Reader.NodeType != System.Xml.XmlNodeType.EndElement 
                        && Reader.NodeType != System.Xml.XmlNodeType.None)) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((!paramsRead[0] && ((Reader.LocalName == id26_Location) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.Location = Read3_Point(true);
                        paramsRead[0] = true;
                    }
                    else if ((!paramsRead[1] && ((Reader.LocalName == id27_Size) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.Size = Read4_Size(true);
                        paramsRead[1] = true;
                    }
                    else if ((!paramsRead[2] && ((Reader.LocalName == id28_Bounds) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.Bounds = Read5_Rectangle(true);
                        paramsRead[2] = true;
                    }
                    else if ((!paramsRead[3] && ((Reader.LocalName == id29_BindingName) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.BindingName = Reader.ReadElementString();
                        paramsRead[3] = true;
                    }
                    else if ((!paramsRead[4] && ((Reader.LocalName == id30_RotationAngle) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.RotationAngle = System.Xml.XmlConvert.ToSingle(Reader.ReadElementString());
                        paramsRead[4] = true;
                    }
                    else if ((!paramsRead[5] && ((Reader.LocalName == id31_ComponentName) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.ComponentName = Reader.ReadElementString();
                        paramsRead[5] = true;
                    }
                    else if ((!paramsRead[6] && ((Reader.LocalName == id52_BorderColor) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        // As with rectangles, Read13_Color returns Color.Transparent for
                        // BorderColor whatever the element holds.
                        o.BorderColor = Read13_Color(true);
                        paramsRead[6] = true;
                    }
                    else if ((!paramsRead[7] && ((Reader.LocalName == id53_BorderWidth) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.BorderWidth = System.Xml.XmlConvert.ToSingle(Reader.ReadElementString());
                        paramsRead[7] = true;
                    }
                    else if ((!paramsRead[8] && ((Reader.LocalName == id54_BrushColor) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.BrushColor = Read13_Color(true);
                        paramsRead[8] = true;
                    }
                    else if ((!paramsRead[9] && ((Reader.LocalName == id23_HatchStyle) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        // HatchStyle uses the same name switch as for rectangles; text like
                        // "percent50" fails because the match is case-sensitive.
                        o.HatchStyle = Read14_HatchStyle(Reader.ReadElementString());
                        paramsRead[9] = true;
                    }
                    else {
                        UnknownNode(((object)(o)), ":Location, :Size, :Bounds, :BindingName, :RotationAngle, :ComponentName, :BorderColor, :BorderWidth, :BrushColor, :HatchStyle");
                    }
                }
                else {
                    UnknownNode(((object)(o)), ":Location, :Size, :Bounds, :BindingName, :RotationAngle, :ComponentName, :BorderColor, :BorderWidth, :BrushColor, :HatchStyle");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a LineGlyph: the rectangle layout in slots 0 to 9 plus Direction in slot 10.
        /// </summary>
        private LineGlyph Read19_LineGlyph(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = (checkType ? GetXsiType() : null);
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if ((checkType && !((xsiType == null) || ((xsiType.Name == id15_LineGlyph) 
                            && (xsiType.Namespace == id2_Item))))) {
                throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            LineGlyph o = new LineGlyph();
            bool[] paramsRead = new bool[11];
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)));
                }
            }
            Reader.MoveToElement();
            if ((Reader.IsEmptyElement == true)) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations0 = 0;
            int readerCount0 = ReaderCount;
            while ((Reader.NodeType != System.Xml.XmlNodeType.EndElement 
                        && Reader.NodeType != System.Xml.XmlNodeType.None)) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((!paramsRead[0] && ((Reader.LocalName == id26_Location) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.Location = Read3_Point(true);
                        paramsRead[0] = true;
                    }
                    else if ((!paramsRead[1] && ((Reader.LocalName == id27_Size) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.Size = Read4_Size(true);
                        paramsRead[1] = true;
                    }
                    else if ((!paramsRead[2] && ((Reader.LocalName == id28_Bounds) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.Bounds = Read5_Rectangle(true);
                        paramsRead[2] = true;
                    }
                    else if ((!paramsRead[3] && ((Reader.LocalName == id29_BindingName) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.BindingName = Reader.ReadElementString();
                        paramsRead[3] = true;
                    }
                    else if ((!paramsRead[4] && ((Reader.LocalName == id30_RotationAngle) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.RotationAngle = System.Xml.XmlConvert.ToSingle(Reader.ReadElementString());
                        paramsRead[4] = true;
                    }
                    else if ((!paramsRead[5] && ((Reader.LocalName == id31_ComponentName) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.ComponentName = Reader.ReadElementString();
                        paramsRead[5] = true;
                    }
                    else if ((!paramsRead[6] && ((Reader.LocalName == id52_BorderColor) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        // BorderColor and BrushColor are read exactly as for rectangles, so both
                        // come back as Color.Transparent.
                        o.BorderColor = Read13_Color(true);
                        paramsRead[6] = true;
                    }
                    else if ((!paramsRead[7] && ((Reader.LocalName == id53_BorderWidth) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.BorderWidth = System.Xml.XmlConvert.ToSingle(Reader.ReadElementString());
                        paramsRead[7] = true;
                    }
                    else if ((!paramsRead[8] && ((Reader.LocalName == id54_BrushColor) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.BrushColor = Read13_Color(true);
                        paramsRead[8] = true;
                    }
                    else if ((!paramsRead[9] && ((Reader.LocalName == id23_HatchStyle) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.HatchStyle = Read14_HatchStyle(Reader.ReadElementString());
                        paramsRead[9] = true;
                    }
                    else if ((!paramsRead[10] && ((Reader.LocalName == id56_Direction) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        // Direction text must be one of the six LineDirection names listed in
                        // Read18_LineDirection.
                        o.Direction = Read18_LineDirection(Reader.ReadElementString());
                        paramsRead[10] = true;
                    }
                    else {
                        UnknownNode(((object)(o)), ":Location, :Size, :Bounds, :BindingName, :RotationAngle, :ComponentName, :BorderColor, :BorderWidth, :BrushColor, :HatchStyle, :Direction");
                    }
                }
                else {
                    UnknownNode(((object)(o)), ":Location, :Size, :Bounds, :BindingName, :RotationAngle, :ComponentName, :BorderColor, :BorderWidth, :BrushColor, :HatchStyle, :Direction");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Maps the six direction names case-sensitively; anything else, including a number, throws
        /// the unknown-constant exception.
        /// </summary>
        private LineDirection Read18_LineDirection(string s) {
            switch (s) {
                case "Horizontal":
                    return LineDirection.Horizontal;
                case "Vertical":
                    return LineDirection.Vertical;
                case "BottomLeftToTopRight":
                    return LineDirection.BottomLeftToTopRight;
                case "TopLeftToBottomRight":
                    return LineDirection.TopLeftToBottomRight;
                case "TopRightToBottomLeft":
                    return LineDirection.TopRightToBottomLeft;
                case "BottomRightToTopLeft":
                    return LineDirection.BottomRightToTopLeft;
                default:
                    throw CreateUnknownConstantException(s, typeof (LineDirection));
            }
        }
        
        /// <summary>
        /// Dispatcher for the abstract ShapeGlyph. It accepts only LineGlyph, EllipseGlyph or
        /// RectangleGlyph as xsi:type and calls their readers with checkType false.
        /// </summary>
        private ShapeGlyph Read15_ShapeGlyph(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = (checkType ? GetXsiType() : null);
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if ((checkType && !((xsiType == null) || ((xsiType.Name == id22_ShapeGlyph) 
                            && (xsiType.Namespace == id2_Item))))) {
                if (((xsiType.Name == id15_LineGlyph) 
                            && (xsiType.Namespace == id2_Item))) {
                    return Read19_LineGlyph(isNullable, false);
                }
                else if (((xsiType.Name == id12_EllipseGlyph) 
                            && (xsiType.Namespace == id2_Item))) {
                    return Read17_EllipseGlyph(isNullable, false);
                }
                else if (((xsiType.Name == id20_RectangleGlyph) 
                            && (xsiType.Namespace == id2_Item))) {
                    return Read16_RectangleGlyph(isNullable, false);
                }
                // An xsi:type outside the three shapes throws. ShapeGlyph itself, or no xsi:type
                // at all, falls through to the abstract-type exception below unless the element is
                // nil.
                throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            throw CreateAbstractTypeException("ShapeGlyph", "");
        }
        
        /// <summary>
        /// Reads a PaperSizeInfo: PaperName as text, PaperWidth and PaperHeight as Int32 values,
        /// with no conversion or range check.
        /// </summary>
        private PaperSizeInfo Read23_PaperSizeInfo(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = (checkType ? GetXsiType() : null);
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if ((checkType && !((xsiType == null) 
                            || ((xsiType.Name == id19_PaperSizeInfo) 
                            && (xsiType.Namespace == id2_Item))))) {
                throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            PaperSizeInfo o = new PaperSizeInfo();
            bool[] paramsRead = new bool[3];
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)));
                }
            }
            Reader.MoveToElement();
            if ((Reader.IsEmptyElement == true)) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations0 = 0;
            int readerCount0 = ReaderCount;
            while ((Reader.NodeType != System.Xml.XmlNodeType.EndElement 
                        && Reader.NodeType != System.Xml.XmlNodeType.None)) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((!paramsRead[0] && ((Reader.LocalName == id57_PaperName) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.PaperName = Reader.ReadElementString();
                        paramsRead[0] = true;
                    }
                    else if ((!paramsRead[1] && ((Reader.LocalName == id58_PaperWidth) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        // PaperWidth must be an integer; "210.5" throws FormatException from
                        // XmlConvert.ToInt32.
                        o.PaperWidth = System.Xml.XmlConvert.ToInt32(Reader.ReadElementString());
                        paramsRead[1] = true;
                    }
                    else if ((!paramsRead[2] && ((Reader.LocalName == id59_PaperHeight) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.PaperHeight = System.Xml.XmlConvert.ToInt32(Reader.ReadElementString());
                        paramsRead[2] = true;
                    }
                    else {
                        UnknownNode(((object)(o)), ":PaperName, :PaperWidth, :PaperHeight");
                    }
                }
                else {
                    UnknownNode(((object)(o)), ":PaperName, :PaperWidth, :PaperHeight");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a PrintingPageInfo: SelectedPrinter, Landscape, one PaperSize and a UserPaperSizes
        /// list. PaperSize reuses the PaperSizeInfo reader under a different element name, with nil
        /// not checked.
        /// </summary>
        private PrintingPageInfo Read24_PrintingPageInfo(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = (checkType ? GetXsiType() : null);
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if ((checkType && !((xsiType == null) 
                            || ((xsiType.Name == id18_PrintingPageInfo) 
                            && (xsiType.Namespace == id2_Item))))) {
                throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            PrintingPageInfo o = new PrintingPageInfo();
            bool[] paramsRead = new bool[4];
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)));
                }
            }
            Reader.MoveToElement();
            if ((Reader.IsEmptyElement == true)) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations0 = 0;
            int readerCount0 = ReaderCount;
            while ((Reader.NodeType != System.Xml.XmlNodeType.EndElement 
                        && Reader.NodeType != System.Xml.XmlNodeType.None)) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((!paramsRead[0] && ((Reader.LocalName == id60_SelectedPrinter) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        // SelectedPrinter is stored as text; nothing here checks that such a
                        // printer exists.
                        o.SelectedPrinter = Reader.ReadElementString();
                        paramsRead[0] = true;
                    }
                    else if ((!paramsRead[1] && ((Reader.LocalName == id61_Landscape) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        // Landscape follows XmlConvert.ToBoolean, so "1" counts as true.
                        o.Landscape = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[1] = true;
                    }
                    else if ((!paramsRead[2] && ((Reader.LocalName == id62_PaperSize) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.PaperSize = Read23_PaperSizeInfo(false, true);
                        paramsRead[2] = true;
                    }
                    else if (((Reader.LocalName == id63_UserPaperSizes) 
                                && (Reader.NamespaceURI == id2_Item)))
                    {
                        // UserPaperSizes has no paramsRead guard, so a second UserPaperSizes
                        // element replaces the array from the first; a nil one leaves the member
                        // unchanged.
                        if (!ReadNull()) {
                            // a_3_0 is grown by hand. It is created with 4 slots for the first
                            // item and doubled whenever it is full, so the 5th item grows it to 8
                            // and the 9th to 16.
                            PaperSizeInfo[] a_3_0 = null;
                            int ca_3_0 = 0;
                            if ((Reader.IsEmptyElement == true)) {
                                Reader.Skip();
                            }
                            else {
                                Reader.ReadStartElement();
                                Reader.MoveToContent();
                                int whileIterations1 = 0;
                                int readerCount1 = ReaderCount;
                                while ((Reader.NodeType != System.Xml.XmlNodeType.EndElement 
                                            && Reader.NodeType != System.Xml.XmlNodeType.None)) {
                                    if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                                        if (((Reader.LocalName == id19_PaperSizeInfo) 
                                                    && (Reader.NamespaceURI == id2_Item))) {
                                            if ((((System.Array)(a_3_0)) == null)) {
                                                a_3_0 = ((PaperSizeInfo[])(new PaperSizeInfo[4]));
                                            }
                                            else {
                                                if ((((System.Array)(a_3_0)).Length == ca_3_0)) {
                                                    // Copies the ca_3_0 items already stored into a new
                                                    // array twice as long, then switches to it.
                                                    PaperSizeInfo[] a0 = ((PaperSizeInfo[])(new PaperSizeInfo[((int)((((uint)(ca_3_0)) * 2)))]));
                                                    System.Array.Copy(((System.Array)(a_3_0)), 0, ((System.Array)(a0)), 0, ca_3_0);
                                                    a_3_0 = a0;
                                                }
                                            }
                                            // Each PaperSizeInfo item is read with nil allowed, so
                                            // a nil item stores null.
                                            a_3_0[ca_3_0++] = Read23_PaperSizeInfo(true, true);
                                        }
                                        else {
                                            UnknownNode(null, ":PaperSizeInfo");
                                        }
                                    }
                                    else {
                                        UnknownNode(null, ":PaperSizeInfo");
                                    }
                                    Reader.MoveToContent();
                                    CheckReaderCount(ref whileIterations1, ref readerCount1);
                                }
                                ReadEndElement();
                            }
                            // ShrinkArray trims the buffer to ca_3_0 items. With no items,
                            // including <UserPaperSizes/>, isNullable false makes it return an
                            // empty array rather than null.
                            o.UserPaperSizes = ((PaperSizeInfo[])(ShrinkArray(((System.Array)(a_3_0)), ca_3_0, typeof(PaperSizeInfo), false)));
                        }
                    }
                    else {
                        UnknownNode(((object)(o)), ":SelectedPrinter, :Landscape, :PaperSize, :UserPaperSizes");
                    }
                }
                else {
                    UnknownNode(((object)(o)), ":SelectedPrinter, :Landscape, :PaperSize, :UserPaperSizes");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Reads a PrintingPage. Its UserPapers member is a PrinterSettings.PaperSizeCollection
        /// taken from the new object and filled in place rather than assigned, and SelectedPrinter
        /// is plain text. UserPapers is not guarded, so repeated UserPapers elements keep adding to
        /// the same collection.
        /// </summary>
        private PrintingPage Read30_PrintingPage(bool isNullable, bool checkType)
        {
            System.Xml.XmlQualifiedName xsiType = (checkType ? GetXsiType() : null);
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if ((checkType && !((xsiType == null) || ((((object)xsiType.Name == (object)id17_PrintingPage))
                            && (((object)xsiType.Namespace == (object)id2_Item)))))) 
                throw CreateUnknownTypeException(xsiType);
            
            if (isNull) return null;
            PrintingPage o = new PrintingPage();
            var temp = o.UserPapers;
            bool[] paramsRead = new bool[2];
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)));
                }
            }
            Reader.MoveToElement();
            if ((Reader.IsEmptyElement == true))
            {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations0 = 0;
            int readerCount0 = ReaderCount;
            while ((Reader.NodeType != System.Xml.XmlNodeType.EndElement 
                        && Reader.NodeType != System.Xml.XmlNodeType.None))
            {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element))
                {
                    if (((Reader.LocalName == id64_UserPapers) 
                                && (Reader.NamespaceURI == id2_Item)))
                    {
                        if ((ReadNull() == false))
                        {
                            // Items go into the collection the object already holds. When the
                            // getter returns null, or the element is empty, the whole element is
                            // skipped and nothing is added.
                            System.Drawing.Printing.PrinterSettings.PaperSizeCollection a_0_0 = ((System.Drawing.Printing.PrinterSettings.PaperSizeCollection)(o.UserPapers));
                            if (((a_0_0 == null) 
                                        || Reader.IsEmptyElement))
                            {
                                Reader.Skip();
                            }
                            else
                            {
                                Reader.ReadStartElement();
                                Reader.MoveToContent();
                                int whileIterations1 = 0;
                                int readerCount1 = ReaderCount;
                                while ((Reader.NodeType != System.Xml.XmlNodeType.EndElement 
                                            && Reader.NodeType != System.Xml.XmlNodeType.None))
                                {
                                    if ((Reader.NodeType == System.Xml.XmlNodeType.Element))
                                    {
                                        if (((Reader.LocalName == id62_PaperSize) 
                                                    && (Reader.NamespaceURI == id2_Item)))
                                        {
                                            if ((a_0_0 == null))
                                            {
                                                Reader.Skip();
                                            }
                                            else
                                            {
                                                // Each PaperSize child is read with nil allowed; a
                                                // nil child passes null to PaperSizeCollection.Add.
                                                a_0_0.Add(Read29_PaperSize(true, true));
                                            }
                                        }
                                        else
                                        {
                                            UnknownNode(null, ":PaperSize");
                                        }
                                    }
                                    else
                                    {
                                        UnknownNode(null, ":PaperSize");
                                    }
                                    Reader.MoveToContent();
                                    CheckReaderCount(ref whileIterations1, ref readerCount1);
                                }
                                ReadEndElement();
                            }
                        }
                    }
                    else if ((!paramsRead[1] && ((Reader.LocalName == id60_SelectedPrinter)
                            && (Reader.NamespaceURI == id2_Item))))
                    {
                        // SelectedPrinter uses slot 1; a second SelectedPrinter element is
                        // reported and the first value kept.
                        o.SelectedPrinter = Reader.ReadElementString();
                        paramsRead[1] = true;
                    }
                    else
                    {
                        UnknownNode((object)o, ":UserPapers, :SelectedPrinter");
                    }
                }
                else
                {
                    UnknownNode((object)o, ":UserPapers, :SelectedPrinter");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Reads a System.Drawing.Printing.PaperSize made with its parameterless constructor.
        /// Height, PaperName, RawKind and Width are set as their elements appear, and missing ones
        /// keep the constructor's values.
        /// </summary>
        private System.Drawing.Printing.PaperSize Read29_PaperSize(bool isNullable, bool checkType)
        {
            System.Xml.XmlQualifiedName xsiType = (checkType ? GetXsiType() : null);
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if ((checkType && !((xsiType == null) || ((((object)xsiType.Name == (object)id62_PaperSize))
                            && (((object)xsiType.Namespace == (object)id2_Item)))))) 
                throw CreateUnknownTypeException(xsiType);
            
            if (isNull) return null;
            System.Drawing.Printing.PaperSize o;
            o = new System.Drawing.Printing.PaperSize();
            bool[] paramsRead = new bool[4];
            while (Reader.MoveToNextAttribute())
            {
                if (!IsXmlnsAttribute(Reader.Name))
                {
                    UnknownNode(((object)(o)));
                }
            }
            Reader.MoveToElement();
            if ((Reader.IsEmptyElement == true))
            {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations0 = 0;
            int readerCount0 = ReaderCount;
            while ((Reader.NodeType != System.Xml.XmlNodeType.EndElement 
                        && Reader.NodeType != System.Xml.XmlNodeType.None))
            {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element))
                {
                    if ((!paramsRead[0] && ((Reader.LocalName == id38_Height) 
                                && (Reader.NamespaceURI == id2_Item))))
                    {
                        // Height and Width are plain Int32 values passed to the PaperSize setters
                        // as read.
                        o.Height = System.Xml.XmlConvert.ToInt32(Reader.ReadElementString());
                        paramsRead[0] = true;
                    }
                    else if ((!paramsRead[1] && ((Reader.LocalName == id57_PaperName) 
                                && (Reader.NamespaceURI == id2_Item))))
                    {
                        o.PaperName = Reader.ReadElementString();
                        paramsRead[1] = true;
                    }
                    else if ((!paramsRead[2] && ((Reader.LocalName == id65_RawKind) 
                                && (Reader.NamespaceURI == id2_Item))))
                    {
                        // RawKind is the raw integer paper kind, passed to the setter unchanged.
                        o.RawKind = System.Xml.XmlConvert.ToInt32(Reader.ReadElementString());
                        paramsRead[2] = true;
                    }
                    else if ((!paramsRead[3] && ((Reader.LocalName == id37_Width) 
                                && (Reader.NamespaceURI == id2_Item))))
                    {
                        o.Width = System.Xml.XmlConvert.ToInt32(Reader.ReadElementString());
                        paramsRead[3] = true;
                    }
                    else
                    {
                        UnknownNode(((object)(o)), ":Height, :PaperName, :RawKind, :Width");
                    }
                }
                else
                {
                    UnknownNode(((object)(o)), ":Height, :PaperName, :RawKind, :Width");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Name-to-value table for BorderSide, built on first access and reused after that. The
        /// values are powers of two so names combine as flags; All is 15, the OR of Left 1, Top 2,
        /// Right 4 and Bottom 8. The values are boxed as long, the type ToEnum works with.
        /// </summary>
        internal System.Collections.Hashtable BorderSideValues {
            get {
                if ((this._BorderSideValues == null)) {
                    this._BorderSideValues = new System.Collections.Hashtable();
                    _BorderSideValues.Add("None", ((long)(0)));
                    _BorderSideValues.Add("Left", ((long)(1)));
                    _BorderSideValues.Add("Top", ((long)(2)));
                    _BorderSideValues.Add("Right", ((long)(4)));
                    _BorderSideValues.Add("Bottom", ((long)(8)));
                    _BorderSideValues.Add("All", ((long)(15)));
                }
                return this._BorderSideValues;
            }
        }
        
        /// <summary>
        /// ToEnum splits the text on whitespace and ORs the values of the listed names, so "Top
        /// Bottom" gives 2 | 8 = 10. A name missing from the table throws, and the type-name string
        /// is used in that message.
        /// </summary>
        private BorderSide Read28_BorderSide(string s) {
            return ((BorderSide)(System.Xml.Serialization.XmlSerializationReader.ToEnum(s, this.BorderSideValues, "global::Alnotor.Printing.Labels.BorderSide")));
        }
        
        /// <summary>
        /// Maps the twelve TextAlignment names exactly and case-sensitively: nine positional ones
        /// plus three Justify variants. Any other text throws.
        /// </summary>
        private TextAlignment Read27_TextAlignment(string s) {
            switch (s) {
                case "TopLeft":
                    return TextAlignment.TopLeft;
                case "TopCenter":
                    return TextAlignment.TopCenter;
                case "TopRight":
                    return TextAlignment.TopRight;
                case "MiddleLeft":
                    return TextAlignment.MiddleLeft;
                case "MiddleCenter":
                    return TextAlignment.MiddleCenter;
                case "MiddleRight":
                    return TextAlignment.MiddleRight;
                case "BottomLeft":
                    return TextAlignment.BottomLeft;
                case "BottomCenter":
                    return TextAlignment.BottomCenter;
                case "BottomRight":
                    return TextAlignment.BottomRight;
                case "TopJustify":
                    return TextAlignment.TopJustify;
                case "MiddleJustify":
                    return TextAlignment.MiddleJustify;
                case "BottomJustify":
                    return TextAlignment.BottomJustify;
                default:
                    throw CreateUnknownConstantException(s, typeof (TextAlignment));
            }
        }
        
        /// <summary>
        /// Reads the page body: Panels, PageOrigin, PageScale, PrintingPageInfo, BindingCollection,
        /// Margins, GridSize and IsReceiptLbl. Slots 1 to 3 and 5 to 7 stop the single-valued
        /// members from repeating, while Panels and BindingCollection are read every time they
        /// occur. Members that are absent keep the DesignPageInfo constructor's values.
        /// </summary>
        private DesignPageInfo Read26_DesignPageInfo(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = (checkType ? GetXsiType() : null);
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if ((checkType && !((xsiType == null) || ((xsiType.Name == id4_DesignPageInfo) 
                            && (xsiType.Namespace == id2_Item))))) {
                throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            DesignPageInfo o = new DesignPageInfo();
            DataBindingCollection e_7_0 = ((DataBindingCollection)(o.BindingCollection));
            bool[] paramsRead = new bool[8];
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)));
                }
            }
            Reader.MoveToElement();
            if ((Reader.IsEmptyElement == true)) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations0 = 0;
            int readerCount0 = ReaderCount;
            while ((Reader.NodeType != System.Xml.XmlNodeType.EndElement 
                        && Reader.NodeType != System.Xml.XmlNodeType.None)) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    // Each Panels element builds a fresh array that replaces o.Panels. A nil
                    // Panels element is consumed and leaves o.Panels as constructed.
                    if (((Reader.LocalName == id66_Panels) 
                                && (Reader.NamespaceURI == id2_Item))) {
                        if ((ReadNull() == false)) {
                            TransformationPanelInfo[] a_0_0 = null;
                            int ca_0_0 = 0;
                            if ((Reader.IsEmptyElement == true)) {
                                Reader.Skip();
                            }
                            else {
                                Reader.ReadStartElement();
                                Reader.MoveToContent();
                                int whileIterations1 = 0;
                                int readerCount1 = ReaderCount;
                                while ((Reader.NodeType != System.Xml.XmlNodeType.EndElement 
                                            && Reader.NodeType != System.Xml.XmlNodeType.None)) {
                                    if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                                        if (((Reader.LocalName == id24_TransformationPanelInfo) 
                                                    && (Reader.NamespaceURI == id2_Item))) {
                                            // The array starts with 4 slots on the first panel and
                                            // is enlarged through EnsureArrayIndex only when every
                                            // slot is taken.
                                            if ((a_0_0 == null)) {
                                                a_0_0 = new TransformationPanelInfo[4];
                                            }
                                            else {
                                                if ((a_0_0.Length == ca_0_0)) {
                                                    a_0_0 = (TransformationPanelInfo[])EnsureArrayIndex(a_0_0, ca_0_0, typeof(TransformationPanelInfo));
                                                }
                                            }
                                            // Panels are read with nil allowed, so a nil
                                            // TransformationPanelInfo stores null in the array.
                                            a_0_0[ca_0_0++] = Read22_TransformationPanelInfo(true, true);
                                        }
                                        else {
                                            UnknownNode(null, ":TransformationPanelInfo");
                                        }
                                    }
                                    else {
                                        UnknownNode(null, ":TransformationPanelInfo");
                                    }
                                    Reader.MoveToContent();
                                    CheckReaderCount(ref whileIterations1, ref readerCount1);
                                }
                                ReadEndElement();
                            }
                            // Trims the array to ca_0_0 items; an empty <Panels/> yields an empty
                            // array because isNullable is false.
                            o.Panels = ((TransformationPanelInfo[])(ShrinkArray(((System.Array)(a_0_0)), ca_0_0, typeof(TransformationPanelInfo), false)));
                        }
                    }
                    else if ((!paramsRead[1] && ((Reader.LocalName == id67_PageOrigin) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        // PageOrigin is a Point with optional X and Y children; an empty element
                        // gives (0, 0).
                        o.PageOrigin = Read3_Point(true);
                        paramsRead[1] = true;
                    }
                    else if ((!paramsRead[2] && ((Reader.LocalName == id68_PageScale) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        // PageScale is parsed as an XML Schema float, independent of culture, so
                        // "1.25" works on any locale.
                        o.PageScale = System.Xml.XmlConvert.ToSingle(Reader.ReadElementString());
                        paramsRead[2] = true;
                    }
                    else if ((!paramsRead[3] && ((Reader.LocalName == id18_PrintingPageInfo) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        // Read with nil disabled, so a matching element always yields a
                        // PrintingPageInfo object or an exception.
                        o.PrintingPageInfo = Read24_PrintingPageInfo(false, true);
                        paramsRead[3] = true;
                    }
                    else if (((Reader.LocalName == id69_BindingCollection) 
                                && (Reader.NamespaceURI == id2_Item))) {
                        // Bindings are added to the collection the constructor created, not
                        // assigned, so two BindingCollection elements accumulate their DataBinding
                        // children in order. If the getter returns null or the element is empty,
                        // it is skipped.
                        if ((ReadNull() == false)) {
                            DataBindingCollection e_4_0 = ((DataBindingCollection)(o.BindingCollection));
                            if (((e_4_0 == null) 
                                        || Reader.IsEmptyElement)) {
                                Reader.Skip();
                            }
                            else {
                                Reader.ReadStartElement();
                                Reader.MoveToContent();
                                int whileIterations2 = 0;
                                int readerCount2 = ReaderCount;
                                while ((Reader.NodeType != System.Xml.XmlNodeType.EndElement 
                                            && Reader.NodeType != System.Xml.XmlNodeType.None)) {
                                    if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                                        if (((Reader.LocalName == id1_DataBinding) 
                                                    && (Reader.NamespaceURI == id2_Item))) {
                                            if ((e_4_0 == null)) {
                                                Reader.Skip();
                                            }
                                            else {
                                                e_4_0.Add(Read2_DataBinding(true, true));
                                            }
                                        }
                                        else {
                                            UnknownNode(null, ":DataBinding");
                                        }
                                    }
                                    else {
                                        UnknownNode(null, ":DataBinding");
                                    }
                                    Reader.MoveToContent();
                                    CheckReaderCount(ref whileIterations2, ref readerCount2);
                                }
                                ReadEndElement();
                            }
                        }
                    }
                    else if ((!paramsRead[5] && ((Reader.LocalName == id70_Margins) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        // Margins comes from Read25_Margins with nil disabled; sides that are
                        // missing keep that reader's default of 100.
                        o.Margins = Read25_Margins(false, true);
                        paramsRead[5] = true;
                    }
                    else if ((!paramsRead[6] && ((Reader.LocalName == id71_GridSize) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        // GridSize reuses the Size reader, so a missing Width or Height becomes 0.
                        o.GridSize = Read4_Size(true);
                        paramsRead[6] = true;
                    }
                    else if ((!paramsRead[7] && ((Reader.LocalName == id79_IsReceiptLbl) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        // IsReceiptLbl follows XmlConvert.ToBoolean: "true" or "1", "false" or
                        // "0".
                        o.IsReceiptLbl = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[7] = true;
                    }
                    else {
                        UnknownNode(((object)(o)), ":Panels, :PageOrigin, :PageScale, :PrintingPageInfo, :BindingCollection, :Margins, :GridSize");
                    }
                }
                else {
                    UnknownNode(((object)(o)), ":Panels, :PageOrigin, :PageScale, :PrintingPageInfo, :BindingCollection, :Margins, :GridSize");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads System.Drawing.Printing.Margins, starting from the parameterless constructor,
        /// which sets every side to 100 hundredths of an inch. Only the sides present are changed,
        /// so &lt;Margins&gt;&lt;Left&gt;0&lt;/Left&gt;&lt;/Margins&gt; gives Left 0 with Right,
        /// Top and Bottom at 100. The Margins setters throw ArgumentException for negative values.
        /// </summary>
        private System.Drawing.Printing.Margins Read25_Margins(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = (checkType ? GetXsiType() : null);
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if ((checkType && !((xsiType == null) || ((xsiType.Name == id70_Margins) 
                            && (xsiType.Namespace == id2_Item))))) {
                throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            System.Drawing.Printing.Margins o = new System.Drawing.Printing.Margins();
            bool[] paramsRead = new bool[4];
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)));
                }
            }
            Reader.MoveToElement();
            if ((Reader.IsEmptyElement == true)) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations0 = 0;
            int readerCount0 = ReaderCount;
            while ((Reader.NodeType != System.Xml.XmlNodeType.EndElement 
                        && Reader.NodeType != System.Xml.XmlNodeType.None)) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((!paramsRead[0] && ((Reader.LocalName == id72_Left) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        // Each side uses its own slot, so a repeated Left is reported and the
                        // first value kept.
                        o.Left = System.Xml.XmlConvert.ToInt32(Reader.ReadElementString());
                        paramsRead[0] = true;
                    }
                    else if ((!paramsRead[1] && ((Reader.LocalName == id73_Right) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.Right = System.Xml.XmlConvert.ToInt32(Reader.ReadElementString());
                        paramsRead[1] = true;
                    }
                    else if ((!paramsRead[2] && ((Reader.LocalName == id74_Top) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.Top = System.Xml.XmlConvert.ToInt32(Reader.ReadElementString());
                        paramsRead[2] = true;
                    }
                    else if ((!paramsRead[3] && ((Reader.LocalName == id75_Bottom) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.Bottom = System.Xml.XmlConvert.ToInt32(Reader.ReadElementString());
                        paramsRead[3] = true;
                    }
                    else {
                        UnknownNode(((object)(o)), ":Left, :Right, :Top, :Bottom");
                    }
                }
                else {
                    UnknownNode(((object)(o)), ":Left, :Right, :Top, :Bottom");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a DataBinding as four text members, BindingName, ObjectId, PropertyName and
        /// Format, each taken at most once. Empty elements give empty strings.
        /// </summary>
        private DataBinding Read2_DataBinding(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = (checkType ? GetXsiType() : null);
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if ((checkType && !((xsiType == null) || ((xsiType.Name == id1_DataBinding) 
                            && (xsiType.Namespace == id2_Item))))) {
                throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            DataBinding o = new DataBinding();
            bool[] paramsRead = new bool[4];
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)));
                }
            }
            Reader.MoveToElement();
            if ((Reader.IsEmptyElement == true)) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations0 = 0;
            int readerCount0 = ReaderCount;
            while ((Reader.NodeType != System.Xml.XmlNodeType.EndElement 
                        && Reader.NodeType != System.Xml.XmlNodeType.None)) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((!paramsRead[0] && ((Reader.LocalName == id29_BindingName) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        // BindingName is matched through the same interned name the glyph readers
                        // use for their BindingName members.
                        o.BindingName = Reader.ReadElementString();
                        paramsRead[0] = true;
                    }
                    else if ((!paramsRead[1] && ((Reader.LocalName == id76_ObjectId) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.ObjectId = Reader.ReadElementString();
                        paramsRead[1] = true;
                    }
                    else if ((!paramsRead[2] && ((Reader.LocalName == id77_PropertyName) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.PropertyName = Reader.ReadElementString();
                        paramsRead[2] = true;
                    }
                    else if ((!paramsRead[3] && ((Reader.LocalName == id78_Format) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        // Format is stored as raw text; nothing here checks whether it is a valid
                        // format string.
                        o.Format = Reader.ReadElementString();
                        paramsRead[3] = true;
                    }
                    else {
                        UnknownNode(((object)(o)), ":BindingName, :ObjectId, :PropertyName, :Format");
                    }
                }
                else {
                    UnknownNode(((object)(o)), ":BindingName, :ObjectId, :PropertyName, :Format");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Registers no callbacks; every type is read by the direct method calls above.
        /// </summary>
        protected override void InitCallbacks() {
        }
        
        /// <summary>
        /// Called by the base class before reading. Each name is added to Reader.NameTable and the
        /// returned instance kept, so LocalName values from this reader are the same string
        /// objects. The reference comparisons in Read31_RepetitivePartGlyph, Read30_PrintingPage
        /// and Read29_PaperSize depend on that.
        /// </summary>
        protected override void InitIDs() {
            id71_GridSize = Reader.NameTable.Add("GridSize");
            id60_SelectedPrinter = Reader.NameTable.Add("SelectedPrinter");
            id13_Glyph = Reader.NameTable.Add("Glyph");
            id1_DataBinding = Reader.NameTable.Add("DataBinding");
            id21_SerializableInfo = Reader.NameTable.Add("SerializableInfo");
            id67_PageOrigin = Reader.NameTable.Add("PageOrigin");
            id20_RectangleGlyph = Reader.NameTable.Add("RectangleGlyph");
            id42_SerializableData = Reader.NameTable.Add("SerializableData");
            id50_WordWrapEntirely = Reader.NameTable.Add("WordWrapEntirely");
            id76_ObjectId = Reader.NameTable.Add("ObjectId");
            id3_ArrayOfDataBinding = Reader.NameTable.Add("ArrayOfDataBinding");
            id27_Size = Reader.NameTable.Add("Size");
            id56_Direction = Reader.NameTable.Add("Direction");
            id47_Multiline = Reader.NameTable.Add("Multiline");
            id57_PaperName = Reader.NameTable.Add("PaperName");
            id12_EllipseGlyph = Reader.NameTable.Add("EllipseGlyph");
            id75_Bottom = Reader.NameTable.Add("Bottom");
            // The designer namespace URI that element and xsi:type names must carry; the same text
            // prefixes most names in Read20_TextGlyph's unknown-node list.
            id2_Item = Reader.NameTable.Add("Alnotor.GlyphDesigner");
            id26_Location = Reader.NameTable.Add("Location");
            id78_Format = Reader.NameTable.Add("Format");
            id70_Margins = Reader.NameTable.Add("Margins");
            id77_PropertyName = Reader.NameTable.Add("PropertyName");
            id5_DevXBarCodeGlyph = Reader.NameTable.Add("DevXBarCodeGlyph");
            id53_BorderWidth = Reader.NameTable.Add("BorderWidth");
            id11_BorderSide = Reader.NameTable.Add("BorderSide");
            id54_BrushColor = Reader.NameTable.Add("BrushColor");
            id46_Text = Reader.NameTable.Add("Text");
            id10_TextAlignment = Reader.NameTable.Add("TextAlignment");
            id19_PaperSizeInfo = Reader.NameTable.Add("PaperSizeInfo");
            id65_RawKind = Reader.NameTable.Add("RawKind");
            id74_Top = Reader.NameTable.Add("Top");
            id40_ComponentName = Reader.NameTable.Add("ComponentName");
            id33_QRCodeSize = Reader.NameTable.Add("QRCodeSize");
            id35_X = Reader.NameTable.Add("X");
            id36_Y = Reader.NameTable.Add("Y");
            id73_Right = Reader.NameTable.Add("Right");
            id8_DevXLabelGlyph = Reader.NameTable.Add("DevXLabelGlyph");
            id6_DevXGlyph = Reader.NameTable.Add("DevXGlyph");
            id44_Name = Reader.NameTable.Add("Name");
            id39_Point = Reader.NameTable.Add("Point");
            id30_RotationAngle = Reader.NameTable.Add("RotationAngle");
            id24_TransformationPanelInfo = Reader.NameTable.Add("TransformationPanelInfo");
            id15_LineGlyph = Reader.NameTable.Add("LineGlyph");
            id17_PrintingPage = Reader.NameTable.Add("PrintingPage");
            id49_MaxSizeFont = Reader.NameTable.Add("MaxSizeFont");
            id63_UserPaperSizes = Reader.NameTable.Add("UserPaperSizes");
            id58_PaperWidth = Reader.NameTable.Add("PaperWidth");
            id66_Panels = Reader.NameTable.Add("Panels");
            id32_TextToEncode = Reader.NameTable.Add("TextToEncode");
            id37_Width = Reader.NameTable.Add("Width");
            id22_ShapeGlyph = Reader.NameTable.Add("ShapeGlyph");
            id43_Data = Reader.NameTable.Add("Data");
            id34_Rectangle = Reader.NameTable.Add("Rectangle");
            id45_WordWrap = Reader.NameTable.Add("WordWrap");
            id14_GlyphInfo = Reader.NameTable.Add("GlyphInfo");
            id59_PaperHeight = Reader.NameTable.Add("PaperHeight");
            id18_PrintingPageInfo = Reader.NameTable.Add("PrintingPageInfo");
            id25_ZintBarcodeGlyph = Reader.NameTable.Add("ZintBarcodeGlyph");
            id29_BindingName = Reader.NameTable.Add("BindingName");
            id68_PageScale = Reader.NameTable.Add("PageScale");
            id62_PaperSize = Reader.NameTable.Add("PaperSize");
            id55_Color = Reader.NameTable.Add("Color");
            id16_LineDirection = Reader.NameTable.Add("LineDirection");
            id72_Left = Reader.NameTable.Add("Left");
            id51_NotMultiLine = Reader.NameTable.Add("NotMultiLine");
            id23_HatchStyle = Reader.NameTable.Add("HatchStyle");
            id9_FitText = Reader.NameTable.Add("FitText");
            id48_MinSizeFont = Reader.NameTable.Add("MinSizeFont");
            id28_Bounds = Reader.NameTable.Add("Bounds");
            id38_Height = Reader.NameTable.Add("Height");
            id41_ComponentInfo = Reader.NameTable.Add("ComponentInfo");
            id61_Landscape = Reader.NameTable.Add("Landscape");
            id52_BorderColor = Reader.NameTable.Add("BorderColor");
            id69_BindingCollection = Reader.NameTable.Add("BindingCollection");
            id7_DevXImageGlyph = Reader.NameTable.Add("DevXImageGlyph");
            id64_UserPapers = Reader.NameTable.Add("UserPapers");
            // The root element's expected local name is "Alnotor", stored in the field named
            // id4_DesignPageInfo.
            id4_DesignPageInfo = Reader.NameTable.Add("Alnotor");
            // Adding "ComponentName" a second time returns the instance already in the table, so
            // id31_ComponentName and id40_ComponentName refer to the same string.
            id31_ComponentName = Reader.NameTable.Add("ComponentName");
            id79_IsReceiptLbl = Reader.NameTable.Add("IsReceiptLbl");
            id80_RepetitivePartGlyph = Reader.NameTable.Add("RepetitivePartGlyph");
            id81_IsOnePart = Reader.NameTable.Add("IsOnePart");
            id82_ChildNames = Reader.NameTable.Add("ChildNames");
            id83_string = Reader.NameTable.Add("string");
            id84_VariableName = Reader.NameTable.Add("VariableName");
            id85_SourcePath = Reader.NameTable.Add("SourcePath");
        }

        /// <summary>
        /// Reads a design page from a stream, then lets the result rebuild its page state through
        /// RestoreDesignPage. Reading stops at the XmlReader, so the stream itself is left for the
        /// caller to close.
        /// </summary>
        public static DesignPageInfo Deserialize(System.IO.Stream stream)
        {
            DesignPageInfoSerializer serializer = new DesignPageInfoSerializer();
            DesignPageInfo result = null;
            // The StreamReader decodes as UTF-8 unless a byte order mark names another encoding.
            // Because the XmlReader reads from a TextReader, an encoding named in the XML
            // declaration is ignored. XmlReader.Create leaves a TextReader open by default, so the
            // caller's stream is not closed here.
            using (XmlReader reader = XmlReader.Create(new System.IO.StreamReader(stream, System.Text.Encoding.UTF8)))
            {
                result = (DesignPageInfo)serializer.Deserialize(reader);
            }
            // RestoreDesignPage runs only after the reader has been disposed and the object fully
            // read; a failure during reading throws before it is reached.
            result.RestoreDesignPage();
            return result;
        }

        /// <summary>
        /// Same as the stream overload, but parses XML already held in a string, so no byte
        /// decoding step applies.
        /// </summary>
        public static DesignPageInfo Deserialize(string xmlString)
        {
            DesignPageInfoSerializer serializer = new DesignPageInfoSerializer();
            DesignPageInfo result = null;
            using (XmlReader reader = XmlReader.Create(new System.IO.StringReader(xmlString)))
            {
                result = (DesignPageInfo)serializer.Deserialize(reader);
            }
            result.RestoreDesignPage();
            return result;
        }

        /// <summary>
        /// Opens the file read-only for the duration of the read and closes it when Deserialize
        /// returns or throws. File.OpenRead throws FileNotFoundException for a missing file.
        /// </summary>
        public static DesignPageInfo DeserializeFile(string fileName)
        {
            using (System.IO.FileStream stream = System.IO.File.OpenRead(fileName))
                return Deserialize(stream);
        }
    }
}
#pragma warning restore 1591
