/*
 * Namespaces that the app's files import but that hold none of the app's types.
 */
namespace Stores
{
}

namespace DC2
{
}

namespace LoggerClasses
{
}

namespace QueryData
{
}

namespace Caltevex.Com.Agent
{
}

namespace Caltevex.XMLElementParser
{
}
