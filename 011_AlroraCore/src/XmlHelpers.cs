using System.Xml;

namespace Alrora.Core
{
  /// <summary>
  /// XmlElement helper class
  /// </summary>
  public static class XmlHelpers
  {
    /// <summary>
    /// Extension method on XmlElement to return the full XPath based on constructed based on the name
    /// of the element and its position in the document.
    /// </summary>
    /// <param name="element">The element which XPath will be returned</param>
    /// <param name="mgr">In case of a document with namespaces the namespane manager object may be passed.</param>
    /// <param name="ignoreNamespaces">Used inside the GetXPath method to ignore the precensense of namespaces when they are found.</param>
    /// <returns>The XPath to the element.</returns>
    public static string GetXPath(this XmlElement element, XmlNamespaceManager mgr = null, bool ignoreNamespaces = false)
    {
      // Built from the element up: this step makes the element's own segment, and the parent's
      // path is added in front of it further down.
      string xpath;
      if (!ignoreNamespaces)
      {
        // The qualified name is used as written, prefix included, so any prefix must be resolvable
        // through mgr when the path is evaluated.
        xpath = "/" + element.Name;
      }
      else
      {
        // Position of the element among the same-named element siblings before it,
        // counted from 1. Non-element nodes such as text or comments are skipped.
        int i = 1;
        XmlNode previousSibling = element;
        while ((previousSibling = previousSibling.PreviousSibling) != null)
        {
          var sibling = previousSibling as XmlElement;
          if (sibling == null)
            continue;

          // Element siblings with a different local name are skipped, so every same-named
          // element before this one counts.
          if (sibling.LocalName != element.LocalName)
            continue;

          i++;
        }

        // A position is added only when the element is not the first of its name, so for the first
        // one the expression matches every same-named sibling.
        if (i > 1)
          xpath = string.IsNullOrWhiteSpace(element.Prefix) ? string.Format("/*[local-name()='{0}'][{1}]", element.LocalName, i) : string.Format("/*[namespace-uri()='{0}' and local-name()='{1}'][{2}]", element.NamespaceURI, element.LocalName, i);
        else
          xpath = string.IsNullOrWhiteSpace(element.Prefix) ? string.Format("/*[local-name()='{0}']", element.LocalName) : string.Format("/*[namespace-uri()='{0}' and local-name()='{1}']", element.NamespaceURI, element.LocalName);
      }

      var parentNode = element.ParentNode as XmlElement;
      if (parentNode != null)
      {
        // Unless namespaces are ignored, siblings are selected by qualified name relative to the parent. When more than one
        // matches, a 1-based index is added to this segment, for example "[3]" for the third.
        var siblings = ignoreNamespaces ? null : parentNode.SelectNodes(element.Name, mgr);
        if (siblings != null && siblings.Count > 1)
        {
          int position = 1;
          foreach (XmlElement sibling in siblings)
          {
            if (sibling == element)
              break;
            position++;
          }
          xpath += "[" + position + "]";
        }
        // Recursion ends at the document element, whose parent is the XmlDocument rather than an
        // XmlElement.
        xpath = parentNode.GetXPath(mgr, ignoreNamespaces) + xpath;
      }
      return xpath;
    }
  }
}
