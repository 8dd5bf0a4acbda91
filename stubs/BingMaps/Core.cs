// DalveTro imports these namespaces of the Bing Maps WPF control and uses nothing from them.
namespace Microsoft.Maps.MapControl.WPF.Core
{
    internal static class NamespaceMarker
    {
    }
}

namespace Microsoft.Maps.MapControl.WPF.Design
{
    internal static class NamespaceMarker
    {
    }
}
