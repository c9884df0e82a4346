using System.ComponentModel;
using System.Windows.Forms;

namespace FTM.UI.PlanModule
{
    /// <summary>
    /// A whole-number counter for the dashboard options. Text outside MinimumValue..MaximumValue
    /// or not a number is replaced by DefaultValue.
    /// </summary>
    [ToolboxItem(false)]
    public class DashboardOptionsCounter : NumericUpDown
    {
        public int DefaultValue { get; set; }
        public int MinimumValue { get; set; }
        public int MaximumValue { get; set; }

        protected override void ValidateEditText()
        {
            int value;
            if (!int.TryParse(Text, out value) || value < MinimumValue || value > MaximumValue)
                Text = DefaultValue.ToString();
            base.ValidateEditText();
        }
    }
}
