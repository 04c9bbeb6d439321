using System.Windows.Forms;

namespace System.Runtime.CompilerServices
{
    /// <summary>The C# compiler's module-initializer marker, which .NET Framework 4.8 does not ship.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace Program.Tests
{
    internal static class MonoWinForms
    {
        /// <summary>
        /// Under Mono, a data-service call made from a window's thread can wait for the WinForms
        /// synchronization context that the blocked test thread never runs. No window the tests open
        /// installs one, whatever order the tests run in.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void NoSynchronizationContext()
        {
            WindowsFormsSynchronizationContext.AutoInstall = false;
        }
    }
}
