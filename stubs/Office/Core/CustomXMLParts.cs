// Stands in for Office.Core's custom XML parts of a workbook: a list of XML texts kept with the
// workbook, added, enumerated and deleted by the add-in.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Office.Core {
    public class CustomXMLParts : IEnumerable {
        internal readonly List<CustomXMLPart> parts = new List<CustomXMLPart>();

        public CustomXMLPart Add(string XML = "", object SchemaCollection = null) {
            CustomXMLPart part = new CustomXMLPart(this, XML);
            parts.Add(part);
            return part;
        }

        public IEnumerator GetEnumerator() {
            return parts.GetEnumerator();
        }
    }

    public class CustomXMLPart {
        readonly CustomXMLParts owner;

        internal CustomXMLPart(CustomXMLParts owner, string xml) {
            this.owner = owner;
            XML = xml;
        }

        public string XML { get; }

        public void Delete() {
            owner.parts.Remove(this);
        }
    }
}
