// Namespaces that the files name only in using directives; no type of theirs is used, so they stay empty.
namespace Valraria.Security { }
