/*
 * Keeps one shared text buffer: AppendOutput adds a line and a newline, then raises
 * PropertyChanged for "OutputString" so bound views refresh.
 */
using System;
using System.ComponentModel;

namespace PowershellActivities
{
    public class OutputContainer: INotifyPropertyChanged
    {
        public static OutputContainer Instance = new OutputContainer();

        private string outputString;

        protected void OnPropertyChanged(string propertyName)
        {
            // The delegate is copied first, so a subscriber removed after the null check cannot
            // cause a null call.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;

        public void ClearOutput()
        {
            // Raises no change event, so views show the old text until the next append.
            this.outputString = "";
        }

        public void AppendOutput(string outputLine)
        {
            // The buffer starts null, which concatenation treats as empty, so the first append of
            // "a" gives "a" plus a newline.
            this.outputString = this.outputString + outputLine + System.Environment.NewLine;

            this.OnPropertyChanged("OutputString");
        }

        public string OutputString
        {
            get { return this.outputString; }

        }

    }
}
