/*
 * A WinForms user control that summarises an open project: the root and current person (photo or
 * placeholder, name, lifespan), the people and marriage counts, file size and dates, and the last
 * backup date. A presenter is injected through the Presenter property and gets this control as its
 * View. It then pushes data in through the IPlanProjectSummaryPanel methods and receives the
 * user's clicks. Most handlers call _presenter without a null check, so the presenter must be
 * assigned before the user can interact. Colours come from Settings.Default, both at construction
 * and after preference changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;

using MyFamily.Shared.Interfaces;
using FTM.Shared;
using FTM.Shared.Controls;
using FTM.Shared.Controls.ImageProcessing;
using FTM.Shared.Controls.WPFConverters;
using FTM.UI.Common;

using IFormattableEx = MyFamily.Shared.Interfaces.IFormattableEx;

using FTM.UI.Common.ProgramSettingsInfoChanged;


namespace FTM.UI.PlanModule {
	[SmartPart]
	[ToolboxItem(false)]
  public partial class PlanProjectSummaryPanel : UserControl, IPlanProjectSummaryPanel {
		#region Data Members

		/// <summary>
		/// Shown instead of a date when the file cannot be read, or when the backup date equals
		/// DateTime.MinValue.
		/// </summary>
		private const string UnknownDateTimeText = "????????";
		PlanProjectSummaryPanelPresenter _presenter;
		#endregion

		#region Constructors
		public PlanProjectSummaryPanel() {
			InitializeComponent();

			pictPeople.Image = GlobalResources.people_sm;
			pictMarriages.Image = GlobalResources.marriage_sm;
			pictFileSize.Image = GlobalResources.publish_saveChartReport;

			SetDisplayColors();
		}
		#endregion

		#region IPlanProjectSummaryPanel Members
		/// <summary>
		/// Only recolours when the UIControlColor flag is set in the bitmask, but button enablement
		/// is re-evaluated on every change.
		/// </summary>
		void IPlanProjectSummaryPanel.PreferencesChanged(SettingsChanged info) {
			if ((info & SettingsChanged.UIControlColor) != 0) {
				SetDisplayColors();
			}

			UpdateUIComponentsState();
		}

		private void SetDisplayColors() {
			panelSummary.BackColor = Settings.Default.ControlColor;
			panelSummary.BorderColor = Settings.Default.GrayTextColor;

			label1.BackColor = Settings.Default.GrayTextColor;
			lable1.BackColor = Settings.Default.GrayTextColor;

			panelSummary.CaptionForeColor = Settings.Default.ControlTextColor;
			panelSummary.CaptionGradientBegin = Settings.Default.ControlDarkColor;
			panelSummary.CaptionGradientEnd = Settings.Default.ControlDarkDarkColor;

			pictRootPerson.BackColor = Color.White;
			pictCurrentPerson.BackColor = Color.White;
		}

		/// <summary>
		/// Does nothing until a presenter is assigned. After that, both buttons are disabled while
		/// the presenter reports read-only and enabled otherwise.
		/// </summary>
		public void UpdateUIComponentsState() {
			if (_presenter != null) {
				if (_presenter.IsReadOnly()) {
					btnIndex.Enabled = false;
					moreStatisticsButton.Enabled = false;
				}
				else {
					btnIndex.Enabled = true;
					moreStatisticsButton.Enabled = true;
				}
			}
		}

		/// <summary>
		/// Any exception from the base call is swallowed so that button state is still refreshed
		/// afterwards.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e) {
			try {
				base.OnVisibleChanged(e);
			}
			catch {
			}
			UpdateUIComponentsState();
		}

		[CreateNew]
		public PlanProjectSummaryPanelPresenter Presenter {
			get { return _presenter; }
			// Assigning null throws on the next line, because View is set on the new value. The
			// back-reference lets the presenter drive the interface methods below.
			set {
				_presenter = value;
				_presenter.View = this;
			}
		}

		void IPlanProjectSummaryPanel.DisplayFtmFilename(string ftmFilename) {
		}

		void IPlanProjectSummaryPanel.DisplayFirstPerson(IPerson person) {
			DisplayPerson(person, pictRootPerson, valueRootPerson, valueRootPersonLifespan);
		}

		void IPlanProjectSummaryPanel.DisplayCurrentPerson(IPerson person) {
			DisplayPerson(person, pictCurrentPerson, valueCurrentPerson, valueCurrentPersonLifespan);
		}

		/// <summary>
		/// Shared by both person slots. A null person clears the picture and both labels.
		/// </summary>
		private void DisplayPerson(IPerson person, PictureBox pictureBox, Label textBoxPerson, Label textBoxLifespan) {
			if (person == null) {
				pictureBox.Image = null;
				textBoxPerson.Text = string.Empty;
				textBoxLifespan.Text = string.Empty;
				return;
			}

			// A preferred crop on the person switches the image utility to its manual crop and
			// later selects CenterImage sizing.
			bool customCrop = (person.PreferredMediaFileCrop != null);

			Image image = ImageUtils.AutoOrManualCropImage(person.Photo?.Thumbnail, pictureBox.Size, customCrop);
			// When no image comes back, a sex-based placeholder is used and zoomed to fit the box.
			if (image == null) {
				switch (person.Sex) {
					case Sex.Male:
						image = GlobalResources.male_blue;
						break;
					case Sex.Female:
						image = GlobalResources.female_pink;
						break;
					default:
						image = GlobalResources.silhouette_unknown;
						break;
				}

				pictureBox.SizeMode = PictureBoxSizeMode.Zoom;
			}
			else {
				if (customCrop) {
					pictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
				}
				else {
					// Without a custom crop, taller-than-wide images use Normal sizing only when
					// the CropImages setting is on. Every other case is centred.
					pictureBox.SizeMode = (Settings.Default.CropImages && image.Height > image.Width)
					  ? PictureBoxSizeMode.Normal : PictureBoxSizeMode.CenterImage;
				}
			}
			pictureBox.Image = image;

			// The formatter receives the label's font and width so the name can be compressed to
			// fit the label.
			textBoxPerson.Text = ((IFormattableEx)person.Name).ToString(new CompressedPersonNameFormatInfo(textBoxPerson.Font, textBoxPerson.Width));
			textBoxLifespan.Text = ((IFormattableEx)person).ToString("ls");
		}

		void IPlanProjectSummaryPanel.DisplayFileInfo(FileInfo fi) {
			try {
				// Integer division truncates. For example, 1,536,000 bytes shows as 1,500 KB, and
				// any file under 1024 bytes shows 0 KB.
				valueFileSize.Text = string.Format(@"{0:N0} KB", fi.Length / 1024);
				valueCreationDate.Text = GlobalDateTimeFormatConverter.ConvertToString(fi.CreationTime, null);
				valueLastSaved.Text = GlobalDateTimeFormatConverter.ConvertToString(fi.LastWriteTime, null);
			}
			catch (IOException) {
				valueFileSize.Text = string.Format(@"-1 KB");
				valueCreationDate.Text = UnknownDateTimeText;
				valueLastSaved.Text = UnknownDateTimeText;
			}
		}

		void IPlanProjectSummaryPanel.DisplayBackupDate(DateTime? date) {
			// A null date gives blank text, DateTime.MinValue gives the unknown placeholder, and
			// any other value is formatted.
			valueLastBackup.Text = !date.HasValue ? "" : (date == DateTime.MinValue) ? UnknownDateTimeText : GlobalDateTimeFormatConverter.ConvertToString(date.Value, null);
		}

		public delegate void LoadFileStatisticsCallback();

		/// <summary>
		/// May be called off the UI thread. In that case the display is queued asynchronously onto
		/// the UI thread and this call returns at once.
		/// </summary>
		void IPlanProjectSummaryPanel.LoadFileStatistics() {
			if (this.InvokeRequired) {
				BeginInvoke(new LoadFileStatisticsCallback(DisplayFileStatistics));
				return;
			}

			DisplayFileStatistics();
		}

		private void DisplayFileStatistics() {
			// A count of -1 means it has not been computed yet, and the loading text is shown.
			// Otherwise N0 adds culture grouping, so 12345 shows as 12,345 in en-US.
			valuePeopleCount.Text = (_presenter.PersonCount != -1 ? _presenter.PersonCount.ToString(@"N0") : GlobalStrings.Loading);
			valueMarriageCount.Text = (_presenter.MarriageCount != -1 ? _presenter.MarriageCount.ToString(@"N0") : GlobalStrings.Loading);
		}
		#endregion

		#region UI Methods
		private void btnIndex_Click(object sender, EventArgs e) {
			_presenter.SetHomePerson();
		}

		private void person_MouseEnter(object sender, EventArgs e) {
			Label label = sender as Label;
			if (label == null)
				return;

			label.ForeColor = Settings.Default.ControlDarkDarkColor;
			// A new Font is built on every hover. Underline is OR-ed in here and masked out on
			// leave, so other style bits survive.
			label.Font = new Font(label.Font.FontFamily, label.Font.Size, label.Font.Style | FontStyle.Underline);
		}

		private void person_MouseLeave(object sender, EventArgs e) {
			Label label = sender as Label;
			if (label == null)
				return;

			label.ForeColor = SystemColors.ControlText;
			label.Font = new Font(label.Font.FontFamily, label.Font.Size, label.Font.Style & ~FontStyle.Underline);
		}

		private void valueRootPerson_Click(object sender, EventArgs e) {
			_presenter.GotoHomePerson();
		}

		private void valueCurrentPerson_Click(object sender, EventArgs e) {
			_presenter.GotoCurrentPerson();
		}

		private void btnIndex_MouseEnter(object sender, EventArgs e) {
			btnIndex.FlatStyle = FlatStyle.Standard;
			btnIndex.FlatAppearance.BorderSize = 1;
			btnIndex.TextAlign = ContentAlignment.MiddleLeft;
			// While hovered the button looks raised and a colon in its text becomes an ellipsis.
			// MouseLeave reverses both changes.
			btnIndex.Text = btnIndex.Text.Replace(":", "...");
		}

		private void btnIndex_MouseLeave(object sender, EventArgs e) {
			btnIndex.FlatStyle = FlatStyle.Flat;
			btnIndex.FlatAppearance.BorderSize = 0;
			btnIndex.TextAlign = ContentAlignment.MiddleLeft;
			btnIndex.Text = btnIndex.Text.Replace("...", ":");
		}
		#endregion

		/// <summary>
		/// Activation and deactivation are forwarded straight to the presenter.
		/// </summary>
		public void Activating() {
			_presenter.Activating();
		}

		public void Deactivating() {
			_presenter.Deactivating();
		}

		private void moreStatisticsButton_Click(object sender, EventArgs e) {
			_presenter.LaunchFileStatisticsDialog();
		}
	}
}
