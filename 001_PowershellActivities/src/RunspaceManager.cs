using System.Management.Automation.Runspaces;
using System.Activities;
using System.Management.Automation;
using System.Activities.Presentation;
using System.Windows.Controls;
using System.Dynamic;
using System.Windows.Markup;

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
