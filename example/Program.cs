/*
 * Does the host's part, as the designer's Run dialog does: opens the shared runspace, runs a
 * WriteLine that names the steps and one PowershellActivity per command-line argument (the file it
 * names, where it names one, else the statement it holds), prints the shared output and closes the
 * runspace.
 */
using System;
using System.Activities;
using System.IO;
using PowershellActivities;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            RunspaceManager.OpenPowerShellRunspace();
            WorkflowInvoker.Invoke(new WriteLine { Text = "Steps: " + string.Join(", ", args) });
            foreach (string arg in args)
            {
                PowershellActivity activity = new PowershellActivity { ShowOutput = true, ContinueOnError = true };
                if (File.Exists(arg))
                {
                    activity.ExecuteFileOrStatement = true;
                    activity.ScriptFilePath = arg;
                }
                else
                {
                    activity.Statement = arg;
                }
                WorkflowInvoker.Invoke(activity);
            }
            Console.Write(OutputContainer.Instance.OutputString);
            RunspaceManager.ClosePowerShellRunspace();
        }
    }
}
