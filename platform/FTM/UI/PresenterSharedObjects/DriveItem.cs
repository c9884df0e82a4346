using System.IO;

namespace FTM.UI.PresenterSharedObjects
{
    /// <summary>A drive as a list shows it: its text (root and volume label) and its kind.</summary>
    public class DriveItem
    {
        public DriveItem(string text, DriveType driveType)
        {
            Text = text;
            DriveType = driveType;
        }

        public string Text { get; }

        public DriveType DriveType { get; }

        public override string ToString() => Text;
    }
}
