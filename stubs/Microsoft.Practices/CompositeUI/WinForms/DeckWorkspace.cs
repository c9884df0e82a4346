// Stand-in for the composite UI framework (not served by any registry): a workspace control that shows its smart parts one at a time, filling it.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI.SmartParts;

namespace Microsoft.Practices.CompositeUI.WinForms
{
    public class DeckWorkspace : Control, IWorkspace
    {
        private readonly List<Control> _smartParts = new List<Control>();

        public object ActiveSmartPart { get; private set; }

        public ReadOnlyCollection<object> SmartParts => _smartParts.Cast<object>().ToList().AsReadOnly();

        public void Show(object smartPart) => Show(smartPart, null);

        // Adds the control (docked to fill) the first time, then brings it to the top of the deck.
        public void Show(object smartPart, ISmartPartInfo smartPartInfo)
        {
            var control = AsControl(smartPart);
            if (!_smartParts.Contains(control))
            {
                _smartParts.Add(control);
                control.Dock = DockStyle.Fill;
                control.Disposed += OnSmartPartDisposed;
                Controls.Add(control);
            }
            control.Show();
            control.BringToFront();
            ActiveSmartPart = control;
        }

        // Hides the smart part; the one shown before it comes back to the top.
        public void Hide(object smartPart)
        {
            var control = AsControl(smartPart);
            if (!_smartParts.Contains(control)) return;
            control.Hide();
            control.SendToBack();
            ActivateTop(control);
        }

        // Takes the smart part out of the workspace (it is not disposed).
        public void Close(object smartPart)
        {
            var control = AsControl(smartPart);
            if (!_smartParts.Remove(control)) return;
            control.Disposed -= OnSmartPartDisposed;
            Controls.Remove(control);
            ActivateTop(control);
        }

        private void ActivateTop(Control leaving)
        {
            var top = Controls.Cast<Control>().FirstOrDefault(c => c != leaving && c.Visible && _smartParts.Contains(c));
            ActiveSmartPart = top;
            if (top != null) top.BringToFront();
        }

        private void OnSmartPartDisposed(object sender, EventArgs e) => Close(sender);

        private static Control AsControl(object smartPart) =>
            smartPart as Control ?? throw new ArgumentException("A DeckWorkspace shows Windows Forms controls only.", nameof(smartPart));
    }
}
