/*
 * Stores per-user options through ApplicationSettingsBase, each property reading and writing the
 * base indexer under its own name and casting the stored object back to its type. Callers share
 * the single synchronized instance exposed by Default, and any unsaved value falls back to its
 * DefaultSettingValue string.
 */
using System.Configuration;

namespace GeoTagRemover.Properties
{
    /// <summary>
    /// User settings of the program
    /// </summary>
    sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the new instance so one shared store can be used from several
        /// threads; the cast back to Settings lets callers reach the typed properties.
        /// </summary>
        static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool FirstRun
        {
            // The indexer key must match the property name, because the base class looks the
            // setting up by that name.
            get { return (bool)this["FirstRun"]; }
            set { this["FirstRun"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ImagesFolder
        {
            get { return (string)this["ImagesFolder"]; }
            set { this["ImagesFolder"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string BackupFolder
        {
            get { return (string)this["BackupFolder"]; }
            set { this["BackupFolder"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool IncludeSubFolders
        {
            get { return (bool)this["IncludeSubFolders"]; }
            set { this["IncludeSubFolders"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool TestRun
        {
            get { return (bool)this["TestRun"]; }
            set { this["TestRun"] = value; }
        }

        // 0 My Pictures, 1 Desktop, 2 specified folder
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int FolderOption
        {
            // The cast unboxes, so the stored value must be an int.
            get { return (int)this["FolderOption"]; }
            set { this["FolderOption"] = value; }
        }
    }
}
