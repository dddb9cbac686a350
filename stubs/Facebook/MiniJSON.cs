// Stand-in for the Facebook SDK's Facebook.MiniJSON namespace: the game only names it in a using
// directive (GlobalFirstScript) and calls nothing from it, so it is declared empty. An empty
// namespace is not carried across assemblies, so src/Game.csproj compiles this file into Game too.
namespace Facebook.MiniJSON
{
}
