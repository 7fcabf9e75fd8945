// Stands in for the VBA extensibility library: a workbook's project of code modules. A module is
// plain text here; nothing runs VBA.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Vbe.Interop {
    public enum vbext_ComponentType { vbext_ct_StdModule = 1 }

    public class VBProject {
        public VBComponents VBComponents { get; } = new VBComponents();
    }

    public class VBComponents : IEnumerable {
        readonly List<VBComponent> components = new List<VBComponent>();

        public VBComponent Add(vbext_ComponentType ComponentType) {
            VBComponent component = new VBComponent { Name = "Module" + (components.Count + 1) };
            components.Add(component);
            return component;
        }

        public IEnumerator GetEnumerator() {
            return components.GetEnumerator();
        }
    }

    public class VBComponent {
        public string Name { get; set; }
        public CodeModule CodeModule { get; } = new CodeModule();
    }
}
