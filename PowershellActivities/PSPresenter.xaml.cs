/*
 * Workflow designer attached to PowershellActivity; its constructor only loads the XAML-defined
 * layout.
 */
using System.Windows.Markup;
using System.Activities.Presentation;
using System.Windows.Controls;

namespace PowershellActivities
{
    public partial class PSPresenter : ActivityDesigner
    {
          public PSPresenter()
          {
                this.InitializeComponent();
          }
    }
}
