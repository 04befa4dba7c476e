/*
 * Extension methods that look only among an element's direct children, matching element nodes by
 * exact, case-sensitive local name, so namespace prefixes are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Microsoft.Web.DynamicData.Metadata {
    static class XmlHelper {
        public static XmlElement GetChildByName(this XmlElement element, string name) {
            XmlElement[] children = element.GetChildrenByName(name);
            if (children.Length == 1)
                return children[0];
            // Null if 0 elements, exception if more than 1
            if (children.Length == 0)
                return null;
            throw new InvalidOperationException("More than one child found");
        }

        public static XmlElement[] GetChildrenByName(this XmlElement element, string name) {
            var children = new List<XmlElement>();
            foreach (XmlNode node in element.ChildNodes) {
                // Text, comment and other non-element nodes are skipped, and grandchildren are
                // never visited because ChildNodes holds only direct children.
                if (node.NodeType == XmlNodeType.Element && node.LocalName.Equals(name, StringComparison.Ordinal))
                    children.Add((XmlElement)node);
            }
            return children.ToArray();
        }
    }
}
