/*
 * Hosts a Workflow Foundation designer for flowchart workflows whose Visual Basic expressions can
 * use PowerShell types, and lets the user create, open, save and run them. The field wd holds the
 * one designer on screen. Startup, New and Open each build a fresh designer, load a Flowchart or a
 * file into it, attach an import of the PSObject namespace to the root activity, and put its view
 * and property inspector into the two borders. Save writes wd to a file, and Run flushes wd to
 * XAML text and hands that text to RunDialog for execution.
 */
namespace PoweshellWFDesigner {
    using System;
    using System.Activities.Statements;
    using System.Activities.Presentation;
    using System.Activities.Presentation.Toolbox;
    using System.Activities.Core.Presentation;
    using System.Windows;
    using System.Windows.Controls;
    using Microsoft.Win32;
    using System.Activities.Presentation.Services;
    
    
    /// <summary>
    /// MainWindow
    /// </summary>
    public partial class MainWindow : System.Windows.Window {
        
        /// <summary>
        /// The designer currently on screen; New and Open replace it with a new instance rather
        /// than resetting it, so Save and Run always act on whatever was loaded last.
        /// </summary>
        private System.Activities.Presentation.WorkflowDesigner wd;

        /// <summary>
        /// MainWindow Constructor
        /// </summary>
        public MainWindow() {
            InitializeComponent();
            // Loads the PowerShell automation assembly by its full name when the window is
            // constructed, so if it cannot be found the load throws here, before any workflow is
            // built.
            AppDomain.CurrentDomain.Load("System.Management.Automation, Version=1.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
        }
        #region Main Window Events

        protected override void OnInitialized(EventArgs e)
        {
            // The metadata registration below runs before the first WorkflowDesigner is created,
            // so the standard activity designers are in place when the flowchart loads.
            base.OnInitialized(e);
            //Register metadata - DO NOT COMMENT OUT
            DesignerMetadata dm = new DesignerMetadata();
            dm.Register();

            //Add a couple of custom activities to the toolbox
            toolbox.Categories[1].Add(new ToolboxItemWrapper(typeof(ForEach<>), "ForEach<T>"));
            // The categories are picked by position in the toolbox declared in XAML; these lines
            // throw if that toolbox has fewer than three categories. Each entry is an open generic
            // type shown under the given display name.
            toolbox.Categories[1].Add(new ToolboxItemWrapper(typeof(Switch<>), "Switch<T>"));
            toolbox.Categories[1].Add(new ToolboxItemWrapper(typeof(ParallelForEach<>), "ParallelForEach<T>"));
            toolbox.Categories[2].Add(new ToolboxItemWrapper(typeof(FlowSwitch<>), "FlowSwitch<T>"));

            //create a new workflow empty designer
            wd = new WorkflowDesigner();
            //Load a new Flowchart as default
            var new_workflow = CreateNewFlowChart();
            // Loads an in-memory Flowchart rather than a file, so the Visual Basic settings
            // attached in CreateNewFlowChart come with it.
            wd.Load(new_workflow);

            //add the workflow designer and property inspector to the main window
            DesignerBorder.Child = wd.View;
            // Assigning Child swaps out the previous designer's views, so only the current wd is
            // shown and edited.
            PropertyBorder.Child = wd.PropertyInspectorView;
        }
        
        /// <summary>
        /// Builds an empty Flowchart whose VisualBasicSettings import the namespace of PSObject
        /// from its assembly, so designer expressions can name PowerShell types without full
        /// qualification. MenuItem_Click_New repeats these steps inline, so a change here is needed
        /// there too.
        /// </summary>
        private static  Flowchart CreateNewFlowChart()
        {
            var new_workflow = new Flowchart();
            var vbset = new Microsoft.VisualBasic.Activities.VisualBasicSettings();
            vbset.ImportReferences.Add(new Microsoft.VisualBasic.Activities.VisualBasicImportReference() { Assembly = typeof(System.Management.Automation.PSObject).Assembly.FullName, Import = typeof(System.Management.Automation.PSObject).Namespace });
            Microsoft.VisualBasic.Activities.VisualBasic.SetSettings(new_workflow, vbset);
            return new_workflow;
        }

        /// <summary>
        /// The file is loaded into a separate designer, which is assigned to wd only after loading
        /// and the import settings succeed; if any step throws, the workflow already on screen
        /// stays in place.
        /// </summary>
        private void MenuItem_Click_Open(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Workflow Definition (.pswf)|*.pswf"; // Filter files by extension
            dlg.CheckFileExists = true;
            dlg.CheckPathExists = true;
            dlg.DefaultExt = "*.pswf";
            dlg.Title = "Select the workflow definition";
            if (dlg.ShowDialog() == true)
            {
                // This tests for the text anywhere in the path, so a name such as "flow.pswf.txt"
                // also passes.
                bool isValidWorkflowFile = dlg.FileName.Contains(".pswf");
                if (isValidWorkflowFile)
                {
                    try
                    {
                        var loaded = new WorkflowDesigner();
                        loaded.Load(dlg.FileName);
                        //add the visual basic import refernces

                        ModelService m = loaded.Context.Services.GetService<System.Activities.Presentation.Services.ModelService>();
                        // The root is read through the ModelService; the "as" cast yields null
                        // when the root object is not an Activity.
                        var root_wf = m.Root.GetCurrentValue() as System.Activities.Activity;
                        var vbset = new Microsoft.VisualBasic.Activities.VisualBasicSettings();
                        vbset.ImportReferences.Add(new Microsoft.VisualBasic.Activities.VisualBasicImportReference() { Assembly = typeof(System.Management.Automation.PSObject).Assembly.FullName, Import = typeof(System.Management.Automation.PSObject).Namespace });
                        Microsoft.VisualBasic.Activities.VisualBasic.SetSettings(root_wf, vbset);
                        wd = loaded;
                        //add the workflow designer and property inspector to the main window
                        DesignerBorder.Child = wd.View;
                        PropertyBorder.Child = wd.PropertyInspectorView;
                    }
                    catch
                    {
                        // Any exception from loading or from applying the settings gets the same
                        // message as a wrong extension.
                        MessageBox.Show("The selected file is not a valid workflow definition file");
                    }

                }
                else
                {
                    MessageBox.Show("The selected file is not a valid workflow definition file");
                }
            }
        }
        
        private void MenuItem_Click_Save(object sender, RoutedEventArgs e)
        {
            // Configure save file dialog box
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.DefaultExt = ".pswf"; // Default file extension
            dlg.Filter = "Workflow Definition (.pswf)|*.pswf"; // Filter files by extension

            // Show save file dialog box
            if (dlg.ShowDialog() == true)
            {
                // Serializes the workflow in the current designer to the chosen file; nothing
                // happens if the dialog is cancelled.
                wd.Save(dlg.FileName);
            }
        }
        
        private void MenuItem_Click_Run(object sender, RoutedEventArgs e)
        {
            // Flush writes pending designer edits into Text; without it the XAML handed to the run
            // dialog could miss recent changes.
            wd.Flush();
            string xamlToRun = wd.Text;
            // Empties the shared output before the dialog opens, so it starts blank even before
            // Start is pressed.
            PowershellActivities.OutputContainer.Instance.ClearOutput();
            RunDialog dialog = new RunDialog();
            dialog.XamlToRun = xamlToRun;
            // Modal: this handler returns only after the run dialog is closed.
            dialog.ShowDialog();
        }

        private void MenuItem_Click_New(object sender, RoutedEventArgs e)
        {
            // Discards the current workflow without asking to save it.
            wd = new WorkflowDesigner();
            //Load a new Flowchart as default
            var new_workflow = new Flowchart();
            var vbset = new Microsoft.VisualBasic.Activities.VisualBasicSettings();
            vbset.ImportReferences.Add(new Microsoft.VisualBasic.Activities.VisualBasicImportReference() { Assembly = typeof(System.Management.Automation.PSObject).Assembly.FullName, Import = typeof(System.Management.Automation.PSObject).Namespace });
            Microsoft.VisualBasic.Activities.VisualBasic.SetSettings(new_workflow, vbset);
            wd.Load(new_workflow);

            //add the workflow designer and property inspector to the main window
            DesignerBorder.Child = wd.View;
            PropertyBorder.Child = wd.PropertyInspectorView;
        }
        #endregion
    }
}
