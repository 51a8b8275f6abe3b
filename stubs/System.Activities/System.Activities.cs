/*
 * Stand-in for the Windows Workflow Foundation runtime (System.Activities), which no registry here
 * serves for .NET 10. It holds only the members that the activity library, its example and its
 * tests call, and runs one code activity at a time: before Execute it binds each argument property
 * left null to an empty argument, as WF does, and keeps the argument values in the run's context,
 * not in the activity. An exception thrown by Execute reaches the caller of Invoke unchanged.
 */
using System.Collections.Generic;

namespace System.Activities
{
    public abstract class Activity
    {
        private string displayName;

        public string DisplayName
        {
            get { return this.displayName ?? this.GetType().Name; }
            set { this.displayName = value; }
        }

        internal abstract void Run(CodeActivityContext context);
    }

    public abstract class Activity<TResult> : Activity
    {
        public OutArgument<TResult> Result { get; set; }
    }

    public abstract class CodeActivity : Activity
    {
        protected abstract void Execute(CodeActivityContext context);

        internal override void Run(CodeActivityContext context)
        {
            this.Execute(context);
        }
    }

    public abstract class CodeActivity<TResult> : Activity<TResult>
    {
        protected abstract TResult Execute(CodeActivityContext context);

        internal override void Run(CodeActivityContext context)
        {
            context.SetValue(this.Result, this.Execute(context));
        }
    }

    public abstract class Argument
    {
        internal object Value;
    }

    public sealed class InArgument<T> : Argument
    {
        public InArgument()
        {
        }

        public InArgument(T value)
        {
            this.Value = value;
        }

        public static implicit operator InArgument<T>(T value)
        {
            return new InArgument<T>(value);
        }

        public T Get(CodeActivityContext context)
        {
            return context.GetValue(this);
        }
    }

    public sealed class OutArgument<T> : Argument
    {
    }

    public sealed class CodeActivityContext
    {
        private readonly Dictionary<Argument, object> values = new Dictionary<Argument, object>();

        internal CodeActivityContext(Activity activity)
        {
            foreach (var property in activity.GetType().GetProperties())
            {
                if (!typeof(Argument).IsAssignableFrom(property.PropertyType) || !property.CanWrite)
                    continue;
                var argument = (Argument)property.GetValue(activity);
                if (argument == null)
                {
                    argument = (Argument)Activator.CreateInstance(property.PropertyType);
                    property.SetValue(activity, argument);
                }
                this.values[argument] = argument.Value;
            }
        }

        public T GetValue<T>(InArgument<T> argument)
        {
            return this.Read<T>(argument);
        }

        public T GetValue<T>(OutArgument<T> argument)
        {
            return this.Read<T>(argument);
        }

        public void SetValue<T>(OutArgument<T> argument, T value)
        {
            this.values[argument] = value;
        }

        private T Read<T>(Argument argument)
        {
            object value;
            return this.values.TryGetValue(argument, out value) && value is T ? (T)value : default(T);
        }
    }

    public static class WorkflowInvoker
    {
        public static void Invoke(Activity activity)
        {
            activity.Run(new CodeActivityContext(activity));
        }

        public static TResult Invoke<TResult>(Activity<TResult> activity)
        {
            var context = new CodeActivityContext(activity);
            activity.Run(context);
            return context.GetValue(activity.Result);
        }
    }
}
