// Namespaces which files of this library import without using anything of them.

namespace Shared.Logger
{
}

namespace Shared.Models
{
}
