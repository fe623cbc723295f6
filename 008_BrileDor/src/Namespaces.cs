// Namespaces that the files name only in using directives; no type of theirs is used, so they stay empty.
namespace Resources { }
namespace BrileDor.Properties { }
namespace Valraria.Data.DataPortal { }
