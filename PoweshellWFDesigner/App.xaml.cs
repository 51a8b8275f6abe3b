namespace PoweshellWFDesigner {
    using System.Windows;

    /// <summary>
    /// App: starts the designer with MainWindow
    /// </summary>
    public partial class App : Application {
    }
}
