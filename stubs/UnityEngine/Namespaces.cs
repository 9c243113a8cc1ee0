// Stand-in for Unity namespaces the scripts import but take nothing from (a namespace needs a type to exist in an assembly).
namespace UnityEngine.Events { internal class NamespaceMarker { } }
namespace UnityEngine.Assertions { internal class NamespaceMarker { } }
namespace UnityEngine.Assertions.Must { internal class NamespaceMarker { } }
namespace UnityEngine.SceneManagement { internal class NamespaceMarker { } }
namespace UnityEngine.UI { internal class NamespaceMarker { } }
