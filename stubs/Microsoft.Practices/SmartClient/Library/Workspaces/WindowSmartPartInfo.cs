// Stand-in for the composite UI framework (not served by any registry): how a WindowWorkspace shows a smart part (modal, window buttons, other Form properties by key).
using System.Collections.Generic;
using Microsoft.Practices.CompositeUI.SmartParts;

namespace Microsoft.Practices.SmartClient.Library.Workspaces
{
    public class WindowSmartPartInfo : SmartPartInfo
    {
        public bool Modal { get; set; }
        public bool MinimizeBox { get; set; } = true;
        public bool MaximizeBox { get; set; } = true;
        public bool ControlBox { get; set; } = true;

        // Form property values by property name, e.g. Keys["AcceptButton"] = okButton.
        public Dictionary<string, object> Keys { get; } = new Dictionary<string, object>();
    }
}
