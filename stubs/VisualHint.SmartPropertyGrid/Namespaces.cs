// Stand-in for VisualHint Smart PropertyGrid: namespaces that Workbench files import without using any
// type from them. A namespace is visible to a referencing assembly only when it holds a type.

namespace VisualHint.SmartPropertyGrid.SpgSfpeAdapter.Data
{
    internal static class NamespaceMarker
    {
    }
}

namespace VisualHint.SmartPropertyGrid.PropertyGridVisualStyles
{
    internal static class NamespaceMarker
    {
    }
}

namespace VisualHint.SmartPropertyGrid.Edit
{
    internal static class NamespaceMarker
    {
    }
}

namespace VisualHint.SpecializedProperties
{
    internal static class NamespaceMarker
    {
    }
}
