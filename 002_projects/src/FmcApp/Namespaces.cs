// Namespaces which App.cs imports without using anything of them.
// Shared.UI is declared here, not in the Shared library: an empty namespace is not visible to other assemblies.

namespace FmcApp.UI
{
}

namespace Shared.UI
{
}
