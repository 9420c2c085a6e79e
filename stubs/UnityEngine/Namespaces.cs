// A stand-in for the Unity engine: namespaces the game imports and never uses.
// A namespace reaches another assembly only through a type in it, hence one empty internal type each.
namespace UnityEngine.UI { internal class Empty { } }
namespace UnityEngine.SceneManagement { internal class Empty { } }
namespace UnityEngine.EventSystems { internal class Empty { } }
namespace UnityEngine.Audio { internal class Empty { } }
