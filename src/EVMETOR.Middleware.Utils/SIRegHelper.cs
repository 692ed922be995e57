/*
 * Reads a registry value by its full path, root key included, and falls back to a given default.
 */
using Microsoft.Win32;

namespace EVMETOR.Middleware.Utils
{
    public static class SIRegHelper
    {
        /// <summary>
        /// 读取注册表值，keyName为含根键的完整路径，键或值不存在时返回defaultValue
        /// </summary>
        public static string GetRegistryKey(string keyName, string valueName, string defaultValue)
        {
            // Registry.GetValue returns the default when only the value is missing, but null when
            // the key is missing; the ?? handles that second case.
            return (Registry.GetValue(keyName, valueName, defaultValue) ?? defaultValue).ToString();
        }
    }
}
