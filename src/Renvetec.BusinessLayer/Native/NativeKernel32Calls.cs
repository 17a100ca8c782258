/*
 * Exposes the Windows SetDllDirectory function from kernel32.dll through P/Invoke, with
 * SetLastError so a failure code can be read back through Marshal.GetLastWin32Error.
 */
using System.Runtime.InteropServices;

namespace Renvetec.BusinessLayer.Native
{
    public class NativeKernel32Calls
    {
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool SetDllDirectory(string lpPathName);
	}
}
