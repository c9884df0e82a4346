/*
 * Shows the tree's portrait and the one merged in side by side, each above a radio button, and
 * reports the user's pick. The starting pick comes from the merge flag, and each later pick raises
 * MergePictureModified with ResultImage. ResultImage is a fresh copy of both media and crop
 * rectangles that carries KeepTarget or KeepUsing.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using FTM.Shared;
using MyFamily.Shared.Interfaces;

namespace FTM.Research.Views
{
    /// <summary>A person's portrait of a merge: the tree's and the one merged in, one to keep.</summary>
    public class FileMergePictureCtrl : UserControl
    {
        private readonly MergeCroppingImage _image;
        private readonly RadioButton _using = new RadioButton { Text = "Desktop picture", Location = new Point(12, 112), Width = 150 };
        private readonly RadioButton _target = new RadioButton { Text = "Online picture", Location = new Point(180, 112), Width = 150 };

        public FileMergePictureCtrl(MergeCroppingImage image, Image defaultImage)
        {
            _image = image;
            Size = new Size(400, 140);
            Controls.Add(new PictureBox { Location = new Point(12, 4), Size = new Size(100, 100), SizeMode = PictureBoxSizeMode.Zoom, Image = Picture(image.HostMedia) ?? defaultImage });
            Controls.Add(new PictureBox { Location = new Point(180, 4), Size = new Size(100, 100), SizeMode = PictureBoxSizeMode.Zoom, Image = Picture(image.ImportMedia) ?? defaultImage });
            (MergeFact.GetMergeAction(image.Flag) == MergeFlag.KeepTarget ? _target : _using).Checked = true;
            // The starting pick was checked before these handlers exist, so building the control
            // raises no event.
            foreach (var radio in new[] { _using, _target })
            {
                radio.CheckedChanged += (sender, e) =>
                {
                    // Switching unchecks one radio and checks the other, which raises
                    // CheckedChanged on both; only the checked one reports, so each pick gives one
                    // event.
                    if (((RadioButton)sender).Checked)
                        MergePictureModified?.Invoke(this, new EventArgs<IMergeImage>(ResultImage));
                };
                Controls.Add(radio);
            }
        }

        public event System.EventHandler<EventArgs<IMergeImage>> MergePictureModified;

        /// <summary>The portraits with the user's choice.</summary>
        public IMergeImage ResultImage => new MergeCroppingImage
        {
            HostMedia = _image.HostMedia, HostCropRect = _image.HostCropRect, ImportMedia = _image.ImportMedia, ImportCropRect = _image.ImportCropRect,
            Flag = _target.Checked ? MergeFlag.KeepTarget : MergeFlag.KeepUsing
        };

        /// <summary>
        /// Uses the stored thumbnail first, then the file on disk if it exists; a null result (no
        /// media, or no file) makes the constructor show the default image.
        /// </summary>
        private static Image Picture(IMedia media)
        {
            return media?.Thumbnail ?? (media != null && File.Exists(media.Filename) ? Image.FromFile(media.Filename) : null);
        }
    }
}
