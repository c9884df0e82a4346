using System;
using Microsoft.Win32;

namespace InstallerLib
{
    /// <summary>What the installer recorded about this installation.</summary>
    public static class RegistryManager
    {
        private const string ProductKey = @"SOFTWARE\FTM";

        /// <summary>
        /// Whether this is the starter edition, which lacks some features: the edition the installer
        /// recorded (value "Edition" of the product key) is "Starter", or no edition is recorded.
        /// </summary>
        public static bool IsStarterEdition
        {
            get
            {
                try
                {
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ProductKey))
                    {
                        string edition = key?.GetValue("Edition") as string;
                        return string.IsNullOrEmpty(edition) || edition.Equals("Starter", StringComparison.OrdinalIgnoreCase);
                    }
                }
                catch (Exception)
                {
                    return true;
                }
            }
        }
    }
}
