// Stand-in for namespaces the game imports but uses nothing from (DR, Norn, PelvovelLibrary, UnityEngine.Networking): one placeholder type each.
namespace DR
{
    internal sealed class Placeholder
    {
    }
}

namespace Norn
{
    internal sealed class Placeholder
    {
    }
}

namespace PelvovelLibrary
{
    internal sealed class Placeholder
    {
    }
}

namespace UnityEngine.Networking
{
    internal sealed class Placeholder
    {
    }
}
