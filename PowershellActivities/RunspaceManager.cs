using System.Management.Automation.Runspaces;
using System.Activities;
using System.Management.Automation;
#if NETFRAMEWORK
using System.Activities.Presentation;
using System.Windows.Controls;
#endif
using System.Dynamic;
#if NETFRAMEWORK
using System.Windows.Markup;
#endif

namespace PowershellActivities
{
    public class RunspaceManager
    {
        static Runspace runspace;
        
        public static void OpenPowerShellRunspace()
        {
            runspace = RunspaceFactory.CreateRunspace();
            runspace.Open();
        }

        public static Runspace GetPowerShellRunspace()
        {
            return runspace;
        }

        public static void ClosePowerShellRunspace()
        {
            runspace.Close();
            runspace = null;
        }
    }
}
