// Stands in for the VSTO runtime's ribbon: the ribbon base class with its factory, and the tab,
// group and controls a ribbon designer builds. The host reads the controls and raises their Click.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using Microsoft.Office.Core;

namespace Microsoft.Office.Tools.Ribbon {
    public class RibbonUIEventArgs : EventArgs { }
    public delegate void RibbonUIEventHandler(object sender, RibbonUIEventArgs e);

    /// <summary>
    /// These arguments carry nothing in this stub, unlike VSTO's RibbonControlEventArgs, which
    /// gives the control that raised the event.
    /// </summary>
    public class RibbonControlEventArgs : EventArgs { }
    public delegate void RibbonControlEventHandler(object sender, RibbonControlEventArgs e);

    public enum RibbonControlIdType { Office }

    public class RibbonControlId {
        public RibbonControlIdType ControlIdType;
    }

    public class RibbonComponent {
        public string Name;
        public string Label;
        public bool Visible = true;
        public void SuspendLayout() { }
        public void ResumeLayout(bool performLayout) { }
        public void PerformLayout() { }
    }

    public class RibbonTab : RibbonComponent {
        public RibbonControlId ControlId = new RibbonControlId();
        public List<RibbonGroup> Groups = new List<RibbonGroup>();
    }

    public class RibbonGroup : RibbonComponent {
        public List<RibbonComponent> Items = new List<RibbonComponent>();
    }

    public class RibbonSeparator : RibbonComponent { }

    public class RibbonButton : RibbonComponent {
        public RibbonControlSize ControlSize;
        public Image Image;
        public bool ShowImage;
        public string ScreenTip, SuperTip, Description;
        public event RibbonControlEventHandler Click;

        /// <summary>What the host does when the user clicks the control.</summary>
        public virtual void PerformClick() {
            Click?.Invoke(this, new RibbonControlEventArgs());
        }
    }

    public class RibbonToggleButton : RibbonButton {
        public bool Checked;

        public override void PerformClick() {
            Checked = !Checked;
            base.PerformClick();
        }
    }

    public class RibbonMenu : RibbonComponent { }
    public class RibbonDropDownItem : RibbonComponent { }

    public class RibbonFactory {
        public RibbonTab CreateRibbonTab() => new RibbonTab();
        public RibbonGroup CreateRibbonGroup() => new RibbonGroup();
        public RibbonButton CreateRibbonButton() => new RibbonButton();
        public RibbonToggleButton CreateRibbonToggleButton() => new RibbonToggleButton();
        public RibbonSeparator CreateRibbonSeparator() => new RibbonSeparator();
        public RibbonMenu CreateRibbonMenu() => new RibbonMenu();
        public RibbonDropDownItem CreateRibbonDropDownItem() => new RibbonDropDownItem();
    }

    public class RibbonBase : Component {
        public RibbonFactory Factory { get; }
        public string Name, RibbonType;
        public List<RibbonTab> Tabs = new List<RibbonTab>();
        public event RibbonUIEventHandler Load;

        public RibbonBase(RibbonFactory factory) {
            Factory = factory;
        }

        /// <summary>Raised by the host once the ribbon is shown.</summary>
        public void OnLoad() {
            Load?.Invoke(this, new RibbonUIEventArgs());
        }
    }
}
