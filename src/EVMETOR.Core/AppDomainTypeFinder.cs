/*
 * Finds classes that can be assigned to a given type by scanning every assembly already loaded
 * into the current application domain. It can skip abstract classes, and it still returns the
 * loadable types of assemblies that only partly load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace EVMETOR.Core
{
    public interface ITypeFinder
    {
        IEnumerable<Type> FindClassesOfType<T>(bool onlyConcreteClasses);
    }

    /// <summary>
    /// 在当前程序域已加载的程序集中查找类型
    /// </summary>
    public class AppDomainTypeFinder : ITypeFinder
    {
        public IEnumerable<Type> FindClassesOfType<T>(bool onlyConcreteClasses)
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => GetTypes(a))
                .Where(t => t.IsClass && typeof(T).IsAssignableFrom(t) && !(onlyConcreteClasses && t.IsAbstract))
                .ToList();
        }

        private static IEnumerable<Type> GetTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                // 部分类型无法加载时只取能加载的类型
                return ex.Types.Where(t => t != null);
            }
        }
    }
}
