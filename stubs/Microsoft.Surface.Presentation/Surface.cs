// Stands in for the Surface SDK controls (Microsoft.Surface.Presentation), which are not served anywhere.
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/surface/2008", "Microsoft.Surface.Presentation.Controls")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/surface/2008", "Microsoft.Surface.Presentation.Controls.Primitives")]

namespace Microsoft.Surface.Presentation.Controls {
  public class SurfaceButton : Button {
  }
}

namespace Microsoft.Surface.Presentation.Controls.Primitives {
  public class SurfaceToggleButton : ToggleButton {
  }
}
