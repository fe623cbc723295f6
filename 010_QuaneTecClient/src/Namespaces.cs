// Namespaces of a newer version of this client. Files taken from that version name them in
// using directives only; no type of theirs is used.
namespace QuaneTec.Client.Scopes { }
namespace QuaneTec.Client.Command { }
namespace QuaneTec.Client.Rest { }
namespace QuaneTec.Client.Transport { }
namespace QuaneTec.Client.GeneratedClient { }
namespace QuaneTec.Client.Object.Annotations.Views { }
namespace QuaneTec.Client.Object.Impl { }
