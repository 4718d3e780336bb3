/*
 * Holds one level's settings as public fields with defaults: background index, whether a neutron
 * star is allowed, bonus time, spawn limits for asteroids, mines, rocks and powerups, and frame
 * counts for each powerup type.
 */
using System.Linq;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

using MicrosoftXNAGamePadState = Microsoft.Xna.Framework.Input.GamePadState;

namespace GravityWars
{
    public class LevelParameters
    {
        public int BackgroundIndex;
        public bool AllowNeutronStar = true;
        public int BonusTimeSeconds = 0;
        
        public int MaxNumAsteroids = 0; // set these to 0 to ommit things from
        public int MaxNumMines = 0; // spawning in space
        public int MaxNumRocks = 0;
        public int MinNumAsteroids = 0;
        public int MinNumMines = 0;
        public int MinNumRocks = 0;
        /// <summary>
        /// Unlike the hazard limits above, which default to 0, powerup limits default to one or
        /// two.
        /// </summary>
        public int MaxHealthPowerups = 1;
        public int MaxEnergyPowerups = 2;
        public int MaxShieldPowerups = 1;
        public int MaxAllyPowerups = 1;


        public bool HasPlanetoid = false;
        /// <summary>
        /// These are counted in frames, while BonusTimeSeconds is in seconds.
        /// </summary>
        public int HealthPowerupFrames = 500;
        public int EnergyPowerupFrames = 500;
        public int LaserPowerupFrames = 4000;
        public int GunPowerupFrames = 6000; 
        public int MissilePowerupFrames = 5000;
        public int LifePowerupFrames = 12000;
        public int GemPowerupFrames = 4000;
        public int ShieldPowerupFrames = 2000;
        public int AllyPowerupFrames = 10000;
    }
}
