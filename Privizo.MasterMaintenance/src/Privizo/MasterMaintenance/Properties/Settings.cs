/*
 * User-scoped application settings, read and written through one shared Default instance. Each
 * property maps to the settings entry whose key is the property's name.
 */
using System.Configuration;

namespace Privizo.MasterMaintenance.Properties
{
    /// <summary>
    /// ユーザー設定（app.config の userSettings）
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that access from several threads is serialized. All
        /// callers share this one object.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// 保存したログインユーザーID
        /// </summary>
        [UserScopedSetting]
        public string LoginUserId
        {
            // The indexer key must match the setting's name in configuration, so it is taken from
            // the property name. A value set here is persisted only after Save is called on the
            // settings object.
            get => (string)this[nameof(LoginUserId)];
            set => this[nameof(LoginUserId)] = value;
        }
    }
}
