// Part of the CodeStage Anti-Cheat Toolkit stand-in: the toolkit's Utils namespace, which the game
// imports (URLs.cs) but takes nothing from; this internal type only makes the namespace exist.
namespace CodeStage.AntiCheat.Utils
{
	internal static class NamespaceMarker
	{
	}
}
