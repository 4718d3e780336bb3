// Stand-in for XNA 4's Microsoft.Xna.Framework.GamerServices, which MonoGame does not ship.
// The game uses only the GameDifficulty enum from it.
namespace Microsoft.Xna.Framework.GamerServices
{
    public enum GameDifficulty
    {
        Easy,
        Normal,
        Hard
    }
}
