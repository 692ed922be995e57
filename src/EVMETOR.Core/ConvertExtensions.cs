/*
 * Turns text into a runtime type through that type's TypeDescriptor converter, parsed with the
 * invariant culture. On failure it either rethrows or falls back to a default value.
 */
using System;
using System.ComponentModel;

namespace EVMETOR.Core
{
    public static class ConvertExtensions
    {
        /// <summary>
        /// 将字符串转换为指定类型，转换失败时throwOnError为false则返回该类型的默认值
        /// </summary>
        public static object TryConvert(this string value, Type type, bool throwOnError)
        {
            try
            {
                return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(value);
            }
            catch
            {
                if (throwOnError)
                {
                    throw;
                }
                // A bare catch also covers a type that has no usable converter. For example, int
                // gives 0, bool gives false and string gives null.
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
        }
    }
}
