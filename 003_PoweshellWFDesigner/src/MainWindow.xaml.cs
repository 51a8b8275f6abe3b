/*
 * Hosts a Windows Workflow Foundation designer in the window and keeps one designer instance in
 * wd, whose canvas and property grid are shown in the two bordered panes. Startup registers
 * designer metadata, adds generic activities to the toolbox and loads an empty Flowchart. Open
 * replaces wd with a new designer loaded from a file and swaps both panes. Save writes wd to a
 * file. Run flushes wd to XAML text and passes it to a modal dialog after clearing shared script
 * output.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xaml;
using System.Activities.Presentation;
using System.Activities.Presentation.Toolbox;
using System.Activities.Statements;
using System.Activities.Core.Presentation;
using System.Activities;
using System.Activities.Core.Presentation.Factories;
using Microsoft.Win32;

namespace PoweshellWFDesigner
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        WorkflowDesigner wd;
        public MainWindow()
        {
            InitializeComponent();
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // Must run before any designer is created so that built-in activities get their visual
            // designers.
            new DesignerMetadata().Register();           

            // Indexes follow the category order in the XAML, so 1 is Control Flow and 2 is
            // Flowchart.
            toolbox.Categories[1].Add(new ToolboxItemWrapper(typeof(ForEach<>), "ForEach<T>"));
            toolbox.Categories[1].Add(new ToolboxItemWrapper(typeof(Switch<>), "Switch<T>"));
            toolbox.Categories[1].Add(new ToolboxItemWrapper(typeof(ParallelForEach<>), "ParallelForEach<T>"));

            toolbox.Categories[2].Add(new ToolboxItemWrapper(typeof(FlowSwitch<>), "FlowSwitch<T>"));
                        
            wd = new WorkflowDesigner();
            wd.Load(new Flowchart());
            DesignerBorder.Child = wd.View;
            PropertyBorder.Child = wd.PropertyInspectorView;
        }

        private void MenuItem_Click_Open(object sender, RoutedEventArgs e)
        {
            OpenFileDialog d = new OpenFileDialog();
            d.Filter = "Workflow Definition (.pswf)|*.pswf";
            d.CheckFileExists = true;
            d.CheckPathExists = true;
            d.DefaultExt = "*.pswf";
            d.Title = "Select the workflow definition";

            // ShowDialog returns a nullable bool that is false on cancel, so a cancelled dialog
            // does nothing.
            if (d.ShowDialog().Value)
            {
                // Any path that contains .pswf passes, even if it does not end with it.
                if (d.FileName.Contains(".pswf"))
                {
                    try
                    {
                        // Every load uses a fresh designer, and both panes are rebound to its
                        // views; wd takes it only once it has loaded.
                        WorkflowDesigner loaded = new WorkflowDesigner();
                        loaded.Load(d.FileName);
                        wd = loaded;
                        DesignerBorder.Child = wd.View;
                        PropertyBorder.Child = wd.PropertyInspectorView;
                    }
                    catch
                    {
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
            SaveFileDialog d = new SaveFileDialog();
            d.DefaultExt = ".pswf";
            d.Filter  = "Workflow Definition (.pswf)|*.pswf";

            if (d.ShowDialog().Value)
            {
                wd.Save(d.FileName);
            }
        }

        private void MenuItem_Click_Run(object sender, RoutedEventArgs e)
        {
            // Flush commits pending canvas edits to Text, so the XAML that runs is current.
            wd.Flush();
            string xaml = wd.Text;
            PowershellActivities.OutputContainer.Instance.ClearOutput();
            RunDialog runDialog = new RunDialog();
            runDialog.XamlToRun = xaml;
            runDialog.ShowDialog();
        }
    }
}
