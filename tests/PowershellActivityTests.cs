/*
 * Tests the PowerShell activity, the WriteLine activity and the shared output container through
 * WorkflowInvoker. xUnit builds a new class instance for each test, so the constructor runs first
 * and Dispose runs last. Each test therefore starts with empty output and an open shared runspace,
 * and the runspace is closed afterwards. Assertions check both the PSObjects an activity returns
 * and the lines it appends to OutputContainer.Instance.OutputString.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management.Automation;
using PowershellActivities;
using Xunit;

// OutputContainer.Instance and the shared runspace are static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PowershellActivities.Tests
{
    public class PowershellActivityTests : IDisposable
    {
        public PowershellActivityTests()
        {
            // Clear before opening so that text from an earlier test cannot shift the line indexes
            // asserted below.
            OutputContainer.Instance.ClearOutput();
            RunspaceManager.OpenPowerShellRunspace();
        }

        public void Dispose()
        {
            RunspaceManager.ClosePowerShellRunspace();
        }

        private static string[] OutputLines()
        {
            // Tests pick lines by position, counting from the start or from the end with ^n.
            return OutputContainer.Instance.OutputString.Split(Environment.NewLine);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void StatementReturnsItsObjectsAndWritesTheOutput(bool showOutput)
        {
            var activity = new PowershellActivity { DisplayName = "Numbers", Statement = "1..2 | ForEach-Object { \"item $_\" }", ShowOutput = showOutput };

            var result = WorkflowInvoker.Invoke(activity);

            Assert.Equal(new[] { "item 1", "item 2" }, result.Select(o => o.ToString()));
            string[] lines = OutputLines();
            Assert.StartsWith("Starting Acitivty: Numbers ", lines[0]);
            Assert.Equal(showOutput, lines.Contains("item 1") && lines.Contains("item 2"));
            Assert.StartsWith("Completing Acitivty: Numbers ", lines[showOutput ? 3 : 1]);
            Assert.Equal("------------------------------------------", lines[showOutput ? 4 : 2]);
        }

        [Fact]
        public void SharedRunspaceKeepsStateAndIsolatedRunspaceDoesNotSeeIt()
        {
            WorkflowInvoker.Invoke(new PowershellActivity { Statement = "$x = 21" });

            // $x persists in the shared runspace from the previous invocation, so 21 * 2 gives 42,
            // while the isolated runspace has no $x and returns true.
            var shared = WorkflowInvoker.Invoke(new PowershellActivity { Statement = "$x * 2" });
            var isolated = WorkflowInvoker.Invoke(new PowershellActivity { Statement = "$x -eq $null", RequireIsolatedExecutionEnvironment = true });

            Assert.Equal(42, (int)shared.Single().BaseObject);
            Assert.True((bool)isolated.Single().BaseObject);
        }

        [Fact]
        public void ScriptFileRunsTheFileItNames()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ps1");
            // Output of "from file" shows the file's script ran, not the path text as a statement.
            File.WriteAllText(path, "$y = 'from'\n\"$y file\"");
            try
            {
                var result = WorkflowInvoker.Invoke(new PowershellActivity { ExecuteFileOrStatement = true, ScriptFilePath = path });

                Assert.Equal("from file", result.Single().ToString());
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ErrorGoesToTheOutputAndReachesTheCallerUnlessContinueOnError()
        {
            // Without ContinueOnError the exception reaches the caller, yet the error text is
            // still written and no completion line follows.
            Assert.Throws<CommandNotFoundException>(() => WorkflowInvoker.Invoke(new PowershellActivity { Statement = "Get-NoSuchThing" }));
            Assert.Contains("Get-NoSuchThing", OutputContainer.Instance.OutputString);
            Assert.DoesNotContain("Completing Acitivty", OutputContainer.Instance.OutputString);

            OutputContainer.Instance.ClearOutput();
            var result = WorkflowInvoker.Invoke(new PowershellActivity { Statement = "Get-NoSuchThing", ContinueOnError = true, ShowOutput = true });

            Assert.Null(result);
            Assert.Contains("CommandNotFoundException", OutputContainer.Instance.OutputString);
            // With ContinueOnError the activity returns null and still writes its completion line,
            // third from the end.
            Assert.StartsWith("Completing Acitivty: PowershellActivity ", OutputLines()[^3]);
        }

        [Fact]
        public void WriteLineAddsItsTextAsALine()
        {
            WorkflowInvoker.Invoke(new WriteLine { Text = "hello" });

            Assert.Equal("hello" + Environment.NewLine, OutputContainer.Instance.OutputString);
        }

        [Fact]
        public void AppendRaisesOutputStringChangedAndClearRaisesNothing()
        {
            var changed = new List<string>();
            OutputContainer.Instance.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            OutputContainer.Instance.AppendOutput("a");
            OutputContainer.Instance.ClearOutput();

            // A single entry proves that AppendOutput raised the event and ClearOutput raised
            // none.
            Assert.Equal(new[] { "OutputString" }, changed);
            Assert.Equal("", OutputContainer.Instance.OutputString);
        }
    }
}
