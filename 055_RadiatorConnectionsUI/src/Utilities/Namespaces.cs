// Namespace that App.xaml.cs imports but that holds none of the types it uses.
namespace RadiatorConnections.UI.Utilities { }
