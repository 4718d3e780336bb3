/*
 * Shared enums and small structs used across the game. The enums cover teams, screen edges, play
 * and control modes, game states, render detail, powerup effects and text animation kinds. The
 * structs are plain value holders for game status, a player's score and lives, edge collisions and
 * particles. As value types they are copied on assignment or when passed, so changes to a copy
 * leave the original untouched.
 */
namespace GravityWars
{
    /// <summary>
    /// Whose team is a ship on?
    /// </summary>
    public enum Alliance
    {
        /// <summary>
        /// Starting at -1 puts player1 at 0, aliens at 1, player2 at 2 and ETs at 3; reordering the
        /// members changes these integer values.
        /// </summary>
        invalid = -1,
        /// <summary>Player 1 (First player)</summary>
        player1,
        /// <summary>Aliens</summary>
        aliens,
        /// <summary>Player 2 (Second player)</summary>
        player2,
        /// <summary>ET's</summary>
        ETs
    }

    /// <summary>
    /// Which edge are we talking about?
    /// </summary>
    public enum EdgeCollisionType
    {
        /// <summary>Object is off no edges</summary>
        none,
        /// <summary>Object is off the left side</summary>
        left,
        /// <summary>Object is off the right side</summary>
        right,
        /// <summary>Object is off the top</summary>
        top,
        /// <summary>Object is off the bottom</summary>
        bottom
    }

    /// <summary>
    /// Different ways to play
    /// </summary>
    public enum PlayerMode
    {
        /// <summary>2 players competing</summary>
        twoPlayer,
        /// <summary>1 player vs. the computer</summary>
        onePlayer,
    }

    /// <summary>
    /// Control Scheme Defs
    /// </summary>
    public enum ControlSchema
    {
        /// <summary>
        /// Members take 0, 1 and 2 in declaration order.
        /// </summary>
        Schema1,
        Schema2,
        Schema3,
    }

    /// <summary>
    /// Current state of the game.
    /// </summary>
    public enum GameState
    {
        /// <summary>
        /// Game is running normally
        /// </summary>
        playing,

        /// <summary>
        /// Game is paused
        /// </summary>
        paused,

        /// <summary>
        /// Count before starting or re-starting game.
        /// </summary>
        countIn,

        /// <summary>
        /// Level is changing
        /// </summary>
        levelUp,

        /// <summary>
        /// The game is over
        /// </summary>
        gameOver,

        /// <summary>
        /// The player asked for help
        /// </summary>
        help,

        /// <summary>
        /// The ship shows the hi score list
        /// </summary>
        hiScores,

        /// <summary>
        /// Congratulations, you beat a high score!  Type in your name.
        /// </summary>
        enterHiScore,
        
        /// <summary>
        /// Demo mode is over, buy the game already!
        /// </summary>
        trialLimit
    }

    /// <summary>
    /// Status object to pass info between different elements of the game
    /// </summary>
    public struct GameStatus
    {
        /// <summary>
        /// Code that receives a GameStatus by value must write it back for changes to fields such
        /// as State or GameWon to last.
        /// </summary>
        public GameState State;
        public bool GameWon;
        public bool LevelCompleted;
        public PlayerMode Mode;
        public bool StepMode;
        public bool NextStep;
        /// <summary>
        /// Like every field of a default struct, these flags start as false.
        /// </summary>
        public bool InvincibleMode;
        public bool DebugCollisionsMode;
    }

    /// <summary>
    /// Interface to call an object's Play method.
    /// </summary>
    public interface IPlayable
    {
        /// <summary>
        /// Lets objects of different types be advanced through a single Play call.
        /// </summary>
        void Play();
    }

    /// <summary>
    /// One player's score
    /// </summary>
    public struct Player
    {
        /// <summary>
        /// In a default Player, Score and Lives both start at zero.
        /// </summary>
        public int Score;
        public int Lives;
    }

    /// <summary>
    /// Render detail settings
    /// </summary>
    public enum Performance
    {
        /// <summary>As low as it gets, nothing rendered but a global color</summary>
        Lowest,
        /// <summary>Background is calculated in low resolution, and then blown
        /// up and smoothed out for this background</summary>
        Low,
        /// <summary>This is the normal setting, uses the medium resolution
        /// background texture</summary>
        Normal,
        /// <summary>Renders a Hi-Resolution background/// </summary>
        High
    }

    /// <summary>
    /// What happens to the powerup when collected
    /// </summary>
    public enum PowerupType
    {
        /// <summary>More health for your ship</summary>
        Health,
        /// <summary>Energy refilled</summary>
        Energy,
        /// <summary>Missiles refilled to starting amount</summary>
        Missile,
        /// <summary>Gun replaced with a new one</summary>
        Gun,
        /// <summary>Laser refilled with starting amount</summary>
        Laser,
        /// <summary>Extra life!</summary>
        Life,
        /// <summary>Shield battery refilled!</summary>
        Shield,
        /// <summary>Deploys a remote controlled ally ship</summary>
        Ally
    }

    /// <summary>
    /// Kind of text explosions
    /// </summary>
    public enum TextAnimType
    {
        centred,
        positioned
    }

    /// <summary>
    /// Status of floating point objects colliding with the edge of the
    /// coordinate system.  Used for bouncing off walls, wrapping, etc.
    /// </summary>
    public struct EdgeCollision
    {
        /// <summary>At least one collision at the top edge</summary>
        public bool TOP;
        /// <summary>At least one collision at the bottom edge</summary>
        public bool BOTTOM;
        /// <summary>At least one collision at the left edge</summary>
        public bool LEFT;
        /// <summary>At least one collision at the right edge</summary>
        public bool RIGHT;
        /// <summary>Object is currently on the edge of the current 
        /// simulation universe</summary>
        public bool ONEDGE;
    }

    // particle 
    public struct ParticleData
    {
        /// <summary>
        /// Position and colour of one particle; as a struct, an array of these stores the data
        /// inline, with no separate object per particle.
        /// </summary>
        public Microsoft.Xna.Framework.Vector2 pos;
        public Microsoft.Xna.Framework.Color color;
    }
}
