/*
 * Reads one value from a key under HKEY_LOCAL_MACHINE and returns it as text.
 */
using Microsoft.Win32;

namespace EVMETOR.Core.Utils
{
    public static class RegistryStorage
    {
        /// <summary>
        /// 读取HKEY_LOCAL_MACHINE下的注册表值，不存在时返回null
        /// </summary>
        public static string OpenAfterStart(string subKey, string valueName)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(subKey))
            {
                // A missing key gives a null key, and a missing value gives a null value, so both
                // cases end as null. Non-string values come back through ToString.
                return key?.GetValue(valueName)?.ToString();
            }
        }
    }
}
