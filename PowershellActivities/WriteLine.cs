/*
 * Workflow step that passes its Text argument to the shared OutputContainer log, the same sink
 * PowershellActivity writes progress and results to.
 */
using System;
using System.Activities;

namespace PowershellActivities
{
    public sealed class WriteLine : CodeActivity
    {
        public InArgument<String> Text { get; set; }

        protected override void Execute(CodeActivityContext context)
        {
            string stringToPrint = context.GetValue(this.Text);
            OutputContainer.Instance.AppendOutput(stringToPrint);
        }
    }
}
