// Stand-in for the Windows service control manager, compiled in only when not building on
// Windows, where Mono's ServiceController.GetServices() throws NotImplementedException.
// As on Windows, a service is registered when its key stands under
// HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\services.
using System.Linq;
using Microsoft.Win32;

namespace System.ServiceProcess
{
    public class ServiceController
    {
        public string ServiceName { get; private set; }

        public static ServiceController[] GetServices()
        {
            using (RegistryKey services = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\services"))
            {
                return services == null ? new ServiceController[0]
                    : services.GetSubKeyNames().Select(name => new ServiceController { ServiceName = name }).ToArray();
            }
        }
    }
}
