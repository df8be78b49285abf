// Namespaces that game files import but take nothing from; declared empty so the using directives resolve.

namespace DorvoRix.Variables
{
}

namespace DorvoRix.Extensions
{
}

namespace Evrofen.Logging
{
}

namespace Evrofen.Logger
{
}

namespace Evrofen.Common
{
}

namespace Evrofen.VSAnim
{
}

namespace Evrofen.VSMessageInterface.Common.Application
{
}

namespace MelriRa.Tutorial.Variable.Type
{
}

namespace MelriRa.Extensions
{
}

namespace MelriRa.Stores
{
}
