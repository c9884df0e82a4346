using System;
using System.Configuration;
using System.Drawing;
using System.IO;

namespace FTM.Shared
{
    /// <summary>The program's user settings.</summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// Saves the settings. Each one is set to its value first: Mono writes a setting not set in
        /// this run as empty, losing its default.
        /// </summary>
        public override void Save()
        {
            foreach (SettingsProperty property in Properties)
            {
                _ = this[property.Name];
                SettingsPropertyValue value = PropertyValues[property.Name];
                value.PropertyValue = value.PropertyValue;
            }

            base.Save();
        }

        /// <summary>Saves the settings; false when they could not be written.</summary>
        public bool TrySave()
        {
            try
            {
                Save();
                return true;
            }
            catch (ConfigurationException)
            {
                return false;
            }
        }

        /// <summary>The tree file that is open, or was open when the program last closed.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string CurrentProject
        {
            get { return (string)this[nameof(CurrentProject)]; }
            set { this[nameof(CurrentProject)] = value; }
        }

        /// <summary>The tree file opened last in this session.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LastOpenedProject
        {
            get { return (string)this[nameof(LastOpenedProject)]; }
            set { this[nameof(LastOpenedProject)] = value; }
        }

        /// <summary>Where the check of the open tree against its online copy stands.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("Valid")]
        public SyncValidateState SyncValidateState
        {
            get { return (SyncValidateState)this[nameof(SyncValidateState)]; }
            set { this[nameof(SyncValidateState)] = value; }
        }

        /// <summary>The recently used tree files.</summary>
        [UserScopedSetting]
        public MRUList MRU
        {
            get
            {
                if (this[nameof(MRU)] == null)
                    this[nameof(MRU)] = new MRUList();
                return (MRUList)this[nameof(MRU)];
            }
            set { this[nameof(MRU)] = value; }
        }

        /// <summary>The extension of tree files, without its dot.</summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("ftm")]
        public string ProjectExtension => (string)this[nameof(ProjectExtension)];

        /// <summary>The folder new trees go to; "Family Trees" in the user's documents until one is chosen.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ProjectFolder
        {
            get
            {
                string folder = (string)this[nameof(ProjectFolder)];
                return string.IsNullOrEmpty(folder)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Family Trees")
                    : folder;
            }
            set { this[nameof(ProjectFolder)] = value; }
        }

        /// <summary>The last tree reopens when the program starts; off for one launch only.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool OpenDocumentAtLaunch
        {
            get { return (bool)this[nameof(OpenDocumentAtLaunch)]; }
            set { this[nameof(OpenDocumentAtLaunch)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Window")]
        public Color WindowColor
        {
            get { return (Color)this[nameof(WindowColor)]; }
            set { this[nameof(WindowColor)] = value; }
        }

        /// <summary>The remembered user name and password of the online account; empty when none is remembered.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string AncUN
        {
            get { return (string)this[nameof(AncUN)]; }
            set { this[nameof(AncUN)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string AncPD
        {
            get { return (string)this[nameof(AncPD)]; }
            set { this[nameof(AncPD)] = value; }
        }

        /// <summary>The export shows the card about protecting the tree file until the user turns it off.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ShowFileProtectionCard
        {
            get { return (bool)this[nameof(ShowFileProtectionCard)]; }
            set { this[nameof(ShowFileProtectionCard)] = value; }
        }

        /// <summary>Importing into the open tree first offers a backup until the user turns it off.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ShowBackupWarningDialog
        {
            get { return (bool)this[nameof(ShowBackupWarningDialog)]; }
            set { this[nameof(ShowBackupWarningDialog)] = value; }
        }

        /// <summary>Whether the cloud backup is offered.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool TreeVaultEnabled
        {
            get { return (bool)this[nameof(TreeVaultEnabled)]; }
            set { this[nameof(TreeVaultEnabled)] = value; }
        }

        /// <summary>Whether the cloud backup panel keeps quiet when the original of the open tree's backup is missing.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool DoNotAlertAboutMissingTVLinkedTree
        {
            get { return (bool)this[nameof(DoNotAlertAboutMissingTVLinkedTree)]; }
            set { this[nameof(DoNotAlertAboutMissingTVLinkedTree)] = value; }
        }

        /// <summary>Whether portraits taller than wide are cropped to fill their frame.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool CropImages
        {
            get { return (bool)this[nameof(CropImages)]; }
            set { this[nameof(CropImages)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool LargeFonts
        {
            get { return (bool)this[nameof(LargeFonts)]; }
            set { this[nameof(LargeFonts)] = value; }
        }

        /// <summary>The folder the last export went to; empty until one is made.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string DefaultExportLocation
        {
            get { return (string)this[nameof(DefaultExportLocation)]; }
            set { this[nameof(DefaultExportLocation)] = value; }
        }

        // Whether people's names are shown with their also-known-as name, title or married name.
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool NameOptionsUseAKA
        {
            get { return (bool)this[nameof(NameOptionsUseAKA)]; }
            set { this[nameof(NameOptionsUseAKA)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool NameOptionsUseTitle
        {
            get { return (bool)this[nameof(NameOptionsUseTitle)]; }
            set { this[nameof(NameOptionsUseTitle)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool NameOptionsUseMarriedName
        {
            get { return (bool)this[nameof(NameOptionsUseMarriedName)]; }
            set { this[nameof(NameOptionsUseMarriedName)] = value; }
        }

        // The display colours of the program's panels.
        [UserScopedSetting]
        [DefaultSettingValue("Control")]
        public Color BackgroundPanel
        {
            get { return (Color)this[nameof(BackgroundPanel)]; }
            set { this[nameof(BackgroundPanel)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Control")]
        public Color ControlColor
        {
            get { return (Color)this[nameof(ControlColor)]; }
            set { this[nameof(ControlColor)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("ControlLight")]
        public Color ControlLightColor
        {
            get { return (Color)this[nameof(ControlLightColor)]; }
            set { this[nameof(ControlLightColor)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("ControlDark")]
        public Color ControlDarkColor
        {
            get { return (Color)this[nameof(ControlDarkColor)]; }
            set { this[nameof(ControlDarkColor)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("ControlDarkDark")]
        public Color ControlDarkDarkColor
        {
            get { return (Color)this[nameof(ControlDarkDarkColor)]; }
            set { this[nameof(ControlDarkDarkColor)] = value; }
        }

        /// <summary>The face of a button that finishes a task (save the new tree).</summary>
        [UserScopedSetting]
        [DefaultSettingValue("255, 200, 120")]
        public Color ButtonOrangeLightDark
        {
            get { return (Color)this[nameof(ButtonOrangeLightDark)]; }
            set { this[nameof(ButtonOrangeLightDark)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("ControlText")]
        public Color ControlTextColor
        {
            get { return (Color)this[nameof(ControlTextColor)]; }
            set { this[nameof(ControlTextColor)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("DimGray")]
        public Color ControlTextSoft
        {
            get { return (Color)this[nameof(ControlTextSoft)]; }
            set { this[nameof(ControlTextSoft)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Firebrick")]
        public Color ControlTextAlert
        {
            get { return (Color)this[nameof(ControlTextAlert)]; }
            set { this[nameof(ControlTextAlert)] = value; }
        }

        /// <summary>The open tree's last check against its online copy found them matching.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool SyncIsValid
        {
            get { return (bool)this[nameof(SyncIsValid)]; }
            set { this[nameof(SyncIsValid)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("GrayText")]
        public Color GrayTextColor
        {
            get { return (Color)this[nameof(GrayTextColor)]; }
            set { this[nameof(GrayTextColor)] = value; }
        }

        /// <summary>Facts show their own media (switched on once a tree with such media is imported).</summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool DisplayFactMedia
        {
            get { return (bool)this[nameof(DisplayFactMedia)]; }
            set { this[nameof(DisplayFactMedia)] = value; }
        }

        /// <summary>What the program says when the online tree service cannot be used.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("Tree sync is not available right now. Try again later.")]
        public string SyncNotAvailableMessage
        {
            get { return (string)this[nameof(SyncNotAvailableMessage)]; }
            set { this[nameof(SyncNotAvailableMessage)] = value; }
        }

        /// <summary>A tree downloaded from the online service syncs with it automatically (the download dialog's choice).</summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool SyncAuto
        {
            get { return (bool)this[nameof(SyncAuto)]; }
            set { this[nameof(SyncAuto)] = value; }
        }

        /// <summary>The change log of a sync is shown before its changes are made.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool SyncShowChangeLog
        {
            get { return (bool)this[nameof(SyncShowChangeLog)]; }
            set { this[nameof(SyncShowChangeLog)] = value; }
        }

        /// <summary>The change log of a sync continues by itself after a minute.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool SyncTimerSwitch
        {
            get { return (bool)this[nameof(SyncTimerSwitch)]; }
            set { this[nameof(SyncTimerSwitch)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool UseSystemColors
        {
            get { return (bool)this[nameof(UseSystemColors)]; }
            set { this[nameof(UseSystemColors)] = value; }
        }
    }
}
