// Stands in for the Prism library (not served here): the Prism.Mvvm namespace, which some files import
// though they use nothing from it; the player's view models derive from its own ObservableObject.
namespace Prism.Mvvm
{
    internal static class NamespaceMarker
    {
    }
}
