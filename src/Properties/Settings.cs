/*
 * Remembers the last company, user name and server label between runs as user-scoped settings.
 * Each value is read and written through the base indexer under its own property name, and each
 * defaults to empty.
 */
using System.Configuration;

namespace firmwareFlasher.Properties
{
    /// <summary>
    /// Configurações do usuário lembradas entre as execuções.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// One synchronized instance shared by the whole program.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string empresa
        {
            get { return (string)this[nameof(empresa)]; }
            set { this[nameof(empresa)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string username
        {
            get { return (string)this[nameof(username)]; }
            set { this[nameof(username)] = value; }
        }

        /// <summary>
        /// Holds a server label; the admin login reads it to pick its server.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ServidorNome
        {
            get { return (string)this[nameof(ServidorNome)]; }
            set { this[nameof(ServidorNome)] = value; }
        }
    }
}
