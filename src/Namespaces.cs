// Namespaces the game's files import.
namespace Glaz3 { }
namespace Telvorix.Diagnostics { }
namespace NSPowerups { }
