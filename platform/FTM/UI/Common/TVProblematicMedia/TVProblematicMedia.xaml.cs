using System.Windows;

namespace FTM.UI.Common.TVProblematicMedia
{
    public partial class TVProblematicMedia : Window
    {
        public TVProblematicMedia()
        {
            InitializeComponent();
        }
    }
}
