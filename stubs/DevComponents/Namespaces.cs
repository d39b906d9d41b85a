// Stand-in for the DotNetBar namespaces that the program's files import but take no type from: each
// needs one type to exist for a using directive. Nothing else lives here.
namespace DevComponents.DotNetBar.Layout { internal static class Namespace { } }
namespace DevComponents.DotNetBar.Metro { internal static class Namespace { } }
namespace DevComponents.DotNetBar.Rendering { internal static class Namespace { } }
namespace DevComponents.DotNetBar.Super { internal static class Namespace { } }
namespace DevComponents.DotNetBar.Widgets { internal static class Namespace { } }
namespace DevComponents.Editors.DateTimeAdv { internal static class Namespace { } }
namespace DevComponents.SuperTooltip { internal static class Namespace { } }
namespace DevComponents.Tree { internal static class Namespace { } }
namespace DevComponents.WinForms.BreadcrumbBar { internal static class Namespace { } }
namespace DevComponents.WinForms.DragDrop { internal static class Namespace { } }
