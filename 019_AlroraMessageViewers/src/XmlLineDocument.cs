/*
 * XmlDocument that records the source line and column of each element and attribute created while
 * Load reads from a reader exposing IXmlLineInfo. The reader is held only during Load, so nodes
 * made at any other time report no line information. Whitespace is preserved.
 */
using System.Xml;

namespace Alrora.MessageViewers
{
    public class PositionXmlDocument : System.Xml.XmlDocument {

    private IXmlLineInfo m_LineInfo;

    public PositionXmlDocument() {
	   PreserveWhitespace = true;
    }
    public override XmlElement CreateElement(string prefix, string localName, string namespaceURI) {
	   return new PositionXmlElement(prefix, localName, namespaceURI, this,this.m_LineInfo);
    }
    public override XmlAttribute CreateAttribute(string prefix, string localName, string namespaceURI) {
	   return new PositionXmlAttribute(prefix, localName, namespaceURI, this, this.m_LineInfo);
    }

    public override void Load(XmlReader reader) {
	   // A reader without IXmlLineInfo gives null here, and nodes are then built without
	   // positions.
	   this.m_LineInfo = reader as IXmlLineInfo;
	   try {
		  base.Load(reader);
	   }finally {
		  // Cleared even if loading fails, so later CreateElement calls never read a stale reader.
		  this.m_LineInfo = null;
	   }
    }

    }

    
    public class PositionXmlElement : XmlElement, IXmlLineInfo {

	   private readonly int lineNumber;
	   private readonly int linePosition;
	   private readonly bool hasLineInfo;

	   /// <summary>
	   /// Copies the reader's position at the moment the element is created; the values never
	   /// change afterwards.
	   /// </summary>
	   internal PositionXmlElement(string prefix, string localName, string namespaceURI, XmlDocument doc,IXmlLineInfo lineInfo) : base(prefix, localName, namespaceURI, doc)
	   {
		  if ( lineInfo != null ) {
			 this.lineNumber = lineInfo.LineNumber;
			 this.linePosition = lineInfo.LinePosition;
			 this.hasLineInfo = true;
		  }
	   }

	   public bool HasLineInfo() {
		  return hasLineInfo;
	   }

	   public int LineNumber {
		  get {
			 return lineNumber;
		  }
	   }

	   public int LinePosition {
		  get {
			 return linePosition;
		  }
	   }

    }

    public class PositionXmlAttribute : XmlAttribute, IXmlLineInfo {

	   private readonly int lineNumber;
	   private readonly int linePosition;
	   private readonly bool hasLineInfo;

	   /// <summary>
	   /// Same capture as PositionXmlElement, for attributes.
	   /// </summary>
	   internal PositionXmlAttribute(string prefix, string localName, string namespaceURI, XmlDocument doc, IXmlLineInfo lineInfo) : base(prefix, localName, namespaceURI, doc)
	   {
		  if ( lineInfo != null ) {
			 this.lineNumber = lineInfo.LineNumber;
			 this.linePosition = lineInfo.LinePosition;
			 this.hasLineInfo = true;
		  }
	   }

	   public bool HasLineInfo() {
		  return hasLineInfo;
	   }

	   public int LineNumber {
		  get {
			 return lineNumber;
		  }
	   }

	   public int LinePosition {
		  get {
			 return linePosition;
		  }
	   }

    }
}
