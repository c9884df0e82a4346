// Stand-in for the composite UI framework (not served by any registry): a workspace that shows each smart part in its own window, modal when its WindowSmartPartInfo says so.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.SmartClient.Library.Workspaces;

namespace Microsoft.Practices.CompositeUI.WinForms
{
    public class WindowWorkspace : IWorkspace
    {
        private readonly IWin32Window _owner;
        private readonly Dictionary<object, Form> _windows = new Dictionary<object, Form>();

        public WindowWorkspace() : this(null) { }

        // The owner is the parent of the windows (modal dialogs center on it).
        public WindowWorkspace(IWin32Window owner)
        {
            _owner = owner;
        }

        public void Show(object smartPart) => Show(smartPart, null);

        // A Form is shown as it is; a Control is put in a new Form sized to it. Modal windows
        // return when closed; a hosting Form is then disposed, the smart part itself is not.
        public void Show(object smartPart, ISmartPartInfo smartPartInfo)
        {
            if (smartPartInfo == null && smartPart is ISmartPartInfoProvider provider)
                smartPartInfo = provider.GetSmartPartInfo(typeof(WindowSmartPartInfo));
            var info = smartPartInfo as WindowSmartPartInfo;

            if (_windows.TryGetValue(smartPart, out var open))
            {
                open.Activate();
                return;
            }
            var form = smartPart as Form ?? Host(smartPart as Control ?? throw new ArgumentException("A WindowWorkspace shows Windows Forms controls only.", nameof(smartPart)), info);
            if (!string.IsNullOrEmpty(smartPartInfo?.Title)) form.Text = smartPartInfo.Title;
            if (info != null)
            {
                form.MinimizeBox = info.MinimizeBox;
                form.MaximizeBox = info.MaximizeBox;
                form.ControlBox = info.ControlBox;
                foreach (var pair in info.Keys) Apply(form, pair.Key, pair.Value);
            }

            _windows.Add(smartPart, form);
            if (info != null && info.Modal)
            {
                try { form.ShowDialog(_owner); }
                finally { Release(smartPart, form); }
            }
            else
            {
                form.FormClosed += (s, e) => Release(smartPart, form);
                form.Show(_owner);
            }
        }

        public void Close(object smartPart)
        {
            if (_windows.TryGetValue(smartPart, out var form)) form.Close();
        }

        private static Form Host(Control control, WindowSmartPartInfo info)
        {
            var form = new Form { StartPosition = FormStartPosition.CenterParent, ShowInTaskbar = false };
            if (info != null)
                foreach (var pair in info.Keys.Where(k => k.Key == "FormBorderStyle")) Apply(form, pair.Key, pair.Value);
            form.ClientSize = control.Size;
            control.Dock = DockStyle.Fill;
            form.Controls.Add(control);
            return form;
        }

        private void Release(object smartPart, Form form)
        {
            if (!_windows.Remove(smartPart) || ReferenceEquals(smartPart, form)) return;
            form.Controls.Remove((Control)smartPart);
            form.Dispose();
        }

        // A key names a Form property (case aside), or else the type of the only property its value fits
        // (e.g. "FormStartPosition" sets StartPosition).
        private static void Apply(Form form, string key, object value)
        {
            var properties = typeof(Form).GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanWrite).ToList();
            var property = properties.FirstOrDefault(p => string.Equals(p.Name, key, StringComparison.OrdinalIgnoreCase));
            if (property == null && value != null)
            {
                var byType = properties.Where(p => p.PropertyType == value.GetType()).ToList();
                if (byType.Count == 1) property = byType[0];
            }
            if (property == null || (value != null && !property.PropertyType.IsInstanceOfType(value)))
            {
                Trace.TraceWarning($"WindowWorkspace: the window key '{key}' matches no property of Form.");
                return;
            }
            property.SetValue(form, value, null);
        }
    }
}
