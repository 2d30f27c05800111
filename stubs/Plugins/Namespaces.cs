// The game names these libraries' namespaces with `using` but calls nothing in them.
namespace Boomlagoon.JSON { internal static class Marker { } }
namespace P31RestKit { internal static class Marker { } }
namespace EnemyAICallBacks { internal static class Marker { } }
