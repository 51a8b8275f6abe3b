/*
 * Runs a workflow given as XAML text and shows what it produces. The caller sets XamlToRun before
 * pressing Start; Start opens a PowerShell runspace through RunspaceManager, turns the XAML into
 * an Activity and invokes it asynchronously, and the completion handler closes the runspace and
 * reports success or failure. OutputText is bound to the shared OutputContainer instance, which
 * this dialog appends errors to. The log button saves the current output text to a file.
 */
namespace PoweshellWFDesigner {
    using System;
    using System.Activities;
    using System.IO;
    using System.Xaml;
    using System.Xml;
    using Microsoft.Win32;
    using System.Windows;
    using System.Windows.Controls;
    
    
    /// <summary>
    /// RunDialog
    /// </summary>
    public partial class RunDialog : System.Windows.Window {

        /// <summary>
        /// RunDialog Constructor
        /// </summary>
        public RunDialog() {
            InitializeComponent();
            // Binding to the shared instance means text appended to it from anywhere shows in this
            // dialog.
            OutputText.DataContext = PowershellActivities.OutputContainer.Instance;
        }
        
        string _xamltorun;
        /// <summary>
        /// Must be set before Start; a null value makes the StringReader constructor throw, which
        /// the catch in buttonStart_Click writes to the output.
        /// </summary>
        public string XamlToRun
        {
            get { return _xamltorun; }
            set { _xamltorun = value; }
        }
        
        
        private void buttonStart_Click(object sender, RoutedEventArgs e)
        {
            // All three buttons, Cancel included, stay disabled while a run is in progress, so the
            // dialog cannot start a second run or be closed with the runspace open; the catch
            // below or the completion handler re-enables them.
            SetButtonState(false);
            PowershellActivities.OutputContainer.Instance.ClearOutput();
    
            try
            {
                //Create a runspace that can be used by the workflow
                PowershellActivities.RunspaceManager.OpenPowerShellRunspace();
    
                //Load the workflow from xaml
                StringReader stringReader = new StringReader(XamlToRun);
                XmlReader xmlReader = XmlReader.Create(stringReader);
                // The cast throws when the XAML root is not an Activity, and that exception goes
                // to the catch like any parse error.
                Activity activity = (Activity)XamlServices.Load(xmlReader);
                
                //Execute the workflow
                WorkflowInvoker invoker = new WorkflowInvoker(activity);
    
                invoker.InvokeCompleted += new EventHandler<InvokeCompletedEventArgs>(invoker_InvokeCompleted);
                // Returns at once; the runspace stays open until invoker_InvokeCompleted closes
                // it.
                invoker.InvokeAsync();
            }
            catch (Exception exception)
            {
                SetButtonState(true);
    
                //Something bad happened, close the runspace
                PowershellActivities.RunspaceManager.ClosePowerShellRunspace();
                // The full exception text, stack included, goes to the bound output so it shows in
                // the dialog.
                PowershellActivities.OutputContainer.Instance.AppendOutput(exception.ToString());
            }
        }

        void invoker_InvokeCompleted(object sender, InvokeCompletedEventArgs e)
        {
            SetButtonState(true);

            //close the runspace as we are done using it
            PowershellActivities.RunspaceManager.ClosePowerShellRunspace();
            // The runspace is closed before this check, so it is released on both success and
            // failure.
            if (e.Error != null)
            {
                PowershellActivities.OutputContainer.Instance.AppendOutput(e.Error.ToString());
                MessageBox.Show("Execution Failed");
                return;
            }
            //Indicate we are done executing
            MessageBox.Show("Exeuction Completed");

        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void SetButtonState(bool enabled)
        {
            buttonStart.IsEnabled = enabled;
            buttonCancel.IsEnabled = enabled;
            buttonLog.IsEnabled = enabled;
        }

        /// <summary>
        /// Saves the current output text to a log file: it creates the file if missing and appends
        /// if it exists. A blank line follows each write, so repeated saves to one file stay
        /// separated.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Configure save file dialog box
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.DefaultExt = ".log"; // Default file extension
            dlg.Filter = "Log (.log)|*.log"; // Filter files by extension

            // Show save file dialog box
            if (dlg.ShowDialog() == true)
            {
                StreamWriter txtFile;
              
                if (File.Exists(dlg.FileName) == false)
                {
                    txtFile = new StreamWriter(dlg.FileName);
                }
                else
                {
                    txtFile = File.AppendText(dlg.FileName);
                }
              
                txtFile.WriteLine(this.OutputText.Text);
                txtFile.WriteLine();
              
                txtFile.Close();
            }
        }
    }
}
