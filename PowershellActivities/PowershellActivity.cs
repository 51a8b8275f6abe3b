using System;
using System.Activities;
using System.Management.Automation;
using System.Collections.ObjectModel;
using System.ComponentModel;
#if NETFRAMEWORK
using System.Drawing;
using System.Activities.Presentation;
using System.Windows.Markup;
using System.Windows.Controls;
#endif
using System.IO;
using System.Management.Automation.Runspaces;


namespace PowershellActivities
{
#if NETFRAMEWORK
    [ToolboxBitmap(typeof(PowershellActivity), "ps32.png")]
    [Designer(typeof (PSPresenter))]
#endif
    public sealed class PowershellActivity : CodeActivity<Collection<PSObject>>
    {
        [DisplayName("Script File")]
        public InArgument<string> ScriptFilePath { get; set; }

        [DisplayName("Continue On Error")]
        public bool ContinueOnError
        {
           get;
           set;
        }

        [DisplayName("Show Output")]
        public bool ShowOutput
        {
            get;
            set;
        }

        [DisplayName("Execute in Isolated Environment")]
        public bool RequireIsolatedExecutionEnvironment
        {
            get;
            set;
        }
        
        [DisplayName("Is Script File")]
        public bool ExecuteFileOrStatement{
            get;
            set;
        }

        [DisplayName("Statement")]
        public InArgument<string> Statement { get; set; }

        protected override Collection<PSObject> Execute(CodeActivityContext context)
        {
            
            OutputContainer.Instance.AppendOutput("Starting Acitivty: " + this.DisplayName + " " + DateTime.Now);
            try{
                string scriptFileOrStatement = Statement.Get(context);
        
                if (this.ExecuteFileOrStatement)
                    scriptFileOrStatement = File.ReadAllText(this.ScriptFilePath.Get(context));
        
                if (this.RequireIsolatedExecutionEnvironment)
                {
                    using (Runspace runspace = RunspaceFactory.CreateRunspace())
                    {
                        runspace.Open();
                        using(Pipeline pipeline = runspace.CreatePipeline(scriptFileOrStatement))
                        {
                            context.SetValue(this.Result, pipeline.Invoke());
                        }
                    }
                }
                else
                {
                    using (Pipeline pipeline = RunspaceManager.GetPowerShellRunspace().CreatePipeline(scriptFileOrStatement))
                    {
                        context.SetValue(this.Result, pipeline.Invoke());
                    }
                }
            }  
            catch(Exception ex)
            {
                OutputContainer.Instance.AppendOutput(ex.ToString());
                if (!ContinueOnError) throw;
            }
            if (this.ShowOutput)
            {
                if (context.GetValue(this.Result) != null)
                {
                    foreach (PSObject outputResult in context.GetValue(this.Result))
                    {
                        OutputContainer.Instance.AppendOutput(outputResult.ToString());
                    }
                }
            }
            OutputContainer.Instance.AppendOutput("Completing Acitivty: " + this.DisplayName + " " + DateTime.Now);
            OutputContainer.Instance.AppendOutput("------------------------------------------");
            return context.GetValue(this.Result);
        }
    }
}
