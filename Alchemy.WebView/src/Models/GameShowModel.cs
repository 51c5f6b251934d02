/*
 * Declares an internal GameShowModel class with no members in the models namespace.
 */
namespace Alchemy.WebView.Models;

class GameShowModel
{
}
