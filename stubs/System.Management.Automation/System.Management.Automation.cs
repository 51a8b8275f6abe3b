/*
 * Compile-only stand-in for Windows PowerShell's System.Management.Automation, used only by the
 * .NET Framework builds off Windows. Nothing built for .NET Framework runs on such a machine, so
 * every body throws PlatformNotSupportedException; on Windows the builds reference Windows
 * PowerShell itself, and the .NET 10 build the PowerShell SDK.
 */
using System.Collections.ObjectModel;

namespace System.Management.Automation
{
    public class PSObject
    {
    }
}

namespace System.Management.Automation.Runspaces
{
    public class Runspace : IDisposable
    {
        public void Open()
        {
            throw new PlatformNotSupportedException();
        }

        public void Close()
        {
            throw new PlatformNotSupportedException();
        }

        public Pipeline CreatePipeline(string command)
        {
            throw new PlatformNotSupportedException();
        }

        public void Dispose()
        {
            throw new PlatformNotSupportedException();
        }
    }

    public static class RunspaceFactory
    {
        public static Runspace CreateRunspace()
        {
            throw new PlatformNotSupportedException();
        }
    }

    public class Pipeline : IDisposable
    {
        public Collection<PSObject> Invoke()
        {
            throw new PlatformNotSupportedException();
        }

        public void Dispose()
        {
            throw new PlatformNotSupportedException();
        }
    }
}
