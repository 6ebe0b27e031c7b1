// Empty namespaces for packages the game's scripts import but do not use here (scene management,
// in-app purchasing, ads, threading helpers). Nothing of theirs is called, so nothing stands in.
namespace UnityEngine.SceneManagement { }
namespace UnityEngine.Purchasing { }
namespace UnityEngine.Purchasing.Security { }
namespace UnityEngine.Advertisements { }
namespace CielaSpike { }
