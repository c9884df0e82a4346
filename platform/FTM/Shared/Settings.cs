using System.Configuration;

namespace FTM.Shared
{
    /// <summary>The program's user settings.</summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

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
    }
}
