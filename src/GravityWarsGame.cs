/*
 * Update reads the keyboard and controller once a frame and sends control either to the current
 * menu or, when no menu is open, to the branch of Status.State. In play, PlayFrame moves every
 * list of objects through playWorld, then spawns the level's powerups and floaters, respawns
 * players and checks for a won level, and the state moves on through count-in, level-up, game-over
 * and the score screens. The lists, Status and the content fields are shared with the game objects
 * through the static ThisGame. LoadContent has to run before buildMenus, because the menus use the
 * loaded fonts and ship textures. Draw renders the background, then three sprite batches under a
 * scale matrix, so all game code works in NativeScreenSize coordinates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using GravityWars.Trial;

namespace GravityWars
{
    /// <summary>
    /// The game: loads the content, holds every list of objects in play, runs the menus, the
    /// levels, the two-player duel and the duel test, and draws the play area of
    /// NativeScreenSize scaled to the back buffer.
    /// </summary>
    public class GravityWarsGame : Game
    {
        #region statics
        /// <summary>
        /// Set in the constructor, so objects can reach the running game from static code once it
        /// has been constructed.
        /// </summary>
        public static GravityWarsGame ThisGame;
        /// <summary>
        /// A new GameStatus replaces this object in StartGame and StartDuelTest; StartGame carries
        /// over only InvincibleMode.
        /// </summary>
        public static GameStatus Status;
        public static ThreadSafeRandom r = new ThreadSafeRandom();
        public static string Debug = "";

        /// <summary>
        /// All game positions and sizes are in this native space; Draw scales them to the real back
        /// buffer.
        /// </summary>
        public static Vector2 NativeScreenSize = new Vector2(1920, 1080);
        /// <summary>
        /// These repeat NativeScreenSize as ints for pixel maths and must be changed together with
        /// it.
        /// </summary>
        public static int maxX = 1920;
        public static int maxY = 1080;
        public static Vector2 ScreenCenter = NativeScreenSize / 2;
        /// <summary>
        /// Stays One until Initialize sets it to the ratio of the back buffer to the native size.
        /// </summary>
        public static Vector2 ScreenScale = Vector2.One;
        public static Vector2 InvalidVector2 = new Vector2(-1, -1);

        public static float GlobalShipStrength = 1f;
        public static float BodyElasticity = 0.8f;
        public static int numCores = Environment.ProcessorCount;
        /// <summary>
        /// Refreshed from GameTime.IsRunningSlowly at the start of every Update.
        /// </summary>
        public static bool gameIsSlow = false;
        public static bool economizeIfSlow = true;

        public static Texture2D shipTextureP1, shipTextureP2, shipTextureP3, shipTextureP4, shipTextureP5,
            shipTextureP6, shipTextureP7, shipTextureP8, shipTextureP9, shipTextureP10, shipTextureP11,
            shipTextureP12, shipTextureP13, shipTextureP14, shipTextureP15, shipTextureP16, shipTextureP17;
        public static Texture2D pixel, powerGunTexture, laserSpotTexture, laserTurretTexture, viperTurretTexture,
            bossTurretTexture, bossHubTexture, bossArmsTexture, bossIrisTexture, bossYellowIrisTexture,
            bossLaserTexture, bossLaserGlowTexture, bulletTexture, bulletTrailTexture, fadeParticleTexture,
            laserTexture, laserGlowTexture, missileTexture, roundParticleTexture, flashTexture, flashSpikeTexture,
            shieldParticleTexture, rockTexture, planetoidTexture, planetoid2Texture, neutronStarTexture,
            arrowTexture, mineTexture, gemTexture, diamondTexture, rubyTexture, powerupTexture,
            powerupEnergyTexture, powerupGunTexture, powerupMissileTexture, powerupLaserTexture,
            powerupLifeTexture, powerupShieldTexture, powerupAllyTexture, powerupRingTexture, slider, sliderKnob;
        /// <summary>
        /// Indices 0 to 8 are filled in LoadContent from the textures particle0 to particle8.
        /// </summary>
        public static Texture2D[] particleTexture = new Texture2D[9];
        public static Texture2D[] debrisTexture = new Texture2D[8];
        /// <summary>
        /// Only indices 1 to 6 of these two mask arrays are filled; index 0 stays null, matching
        /// the asteroid texture arrays.
        /// </summary>
        public static List<Vector2>[] asteroidCollisionMask = new List<Vector2>[7];
        public static List<Vector2>[] smallAsteroidCollisionMask = new List<Vector2>[7];

        public static Gradient healthGradient, bulletGradient, starGradient, flameGradient, preExplodeGradient,
            smokeGradient, fireballGradient, cometGradient;

        public static SoundEffect jetSound, boffSound, gunSound, laserSound, rockHitSound, bounceSound,
            starShotSound, maydaySound, beamSound, missileHit, bulletHitSound, crackSound, whooshSound,
            missileSound, shipExplodeSound, flashSound, buzzSound, shortCircuitSound, sirenSound, smashSound,
            powerupSound;

        /// <summary>Work range of one thread pool item (Comet's sparks).</summary>
        public class ListPlayParams
        {
            public AutoResetEvent autoEvent;
            public int First;
            public int Last;
        }

        /// <summary>
        /// The frame constants below are counted in Update calls; levelCompleted counts 60 frames a
        /// second, so 180 frames is three seconds.
        /// </summary>
        public const int StartingLives = 3;
        const int CountInFrames = 180;
        const int RespawnDelayFrames = 90;
        const int BannerFrames = 180;
        /// <summary>
        /// 60 * 180 = 10800 frames, or three minutes, after which checkDuel ends a duel that
        /// neither team has won.
        /// </summary>
        const int DuelMaxFrames = 60 * 180;

        /// <summary>
        /// One entry a level, getting harder; the last one is the Boss.
        /// </summary>
        public static LevelParameters[] Levels =
        {
            new LevelParameters { BackgroundIndex = 0, AllowNeutronStar = false, BonusTimeSeconds = 60,
                MinNumAsteroids = 2, MaxNumAsteroids = 4, MaxEnergyPowerups = 1, MaxAllyPowerups = 0 },
            new LevelParameters { BackgroundIndex = 1, AllowNeutronStar = false, BonusTimeSeconds = 70,
                MinNumAsteroids = 3, MaxNumAsteroids = 5, MinNumRocks = 1, MaxNumRocks = 2 },
            new LevelParameters { BackgroundIndex = 2, BonusTimeSeconds = 80, MinNumAsteroids = 2,
                MaxNumAsteroids = 4, MinNumMines = 1, MaxNumMines = 2, MaxNumRocks = 2, GemPowerupFrames = 3000 },
            new LevelParameters { BackgroundIndex = 3, BonusTimeSeconds = 90, HasPlanetoid = true,
                MinNumAsteroids = 1, MaxNumAsteroids = 3, MaxNumMines = 2, MinNumRocks = 1, MaxNumRocks = 3 },
            new LevelParameters { BackgroundIndex = 0, BonusTimeSeconds = 100, MinNumAsteroids = 3,
                MaxNumAsteroids = 6, MinNumMines = 2, MaxNumMines = 3, MaxNumRocks = 2, MaxShieldPowerups = 2,
                ShieldPowerupFrames = 1500 },
            new LevelParameters { BackgroundIndex = 1, BonusTimeSeconds = 110, HasPlanetoid = true,
                MinNumAsteroids = 2, MaxNumAsteroids = 4, MinNumMines = 2, MaxNumMines = 4, MaxNumRocks = 3,
                MaxHealthPowerups = 2, HealthPowerupFrames = 400, LaserPowerupFrames = 3000 },
            new LevelParameters { BackgroundIndex = 2, BonusTimeSeconds = 120, MinNumAsteroids = 4,
                MaxNumAsteroids = 7, MinNumMines = 2, MaxNumMines = 4, MinNumRocks = 1, MaxNumRocks = 3,
                GunPowerupFrames = 4000, MissilePowerupFrames = 3500, AllyPowerupFrames = 8000 },
            new LevelParameters { BackgroundIndex = 3, BonusTimeSeconds = 130, HasPlanetoid = true,
                MinNumAsteroids = 3, MaxNumAsteroids = 5, MinNumMines = 3, MaxNumMines = 5, MaxNumRocks = 4,
                MaxEnergyPowerups = 3, EnergyPowerupFrames = 400, LifePowerupFrames = 9000 },
            new LevelParameters { BackgroundIndex = 0, BonusTimeSeconds = 150, MinNumAsteroids = 4,
                MaxNumAsteroids = 8, MinNumMines = 3, MaxNumMines = 6, MinNumRocks = 2, MaxNumRocks = 4,
                MaxAllyPowerups = 2, GemPowerupFrames = 2500 },
            new LevelParameters { BackgroundIndex = 3, BonusTimeSeconds = 180, MinNumAsteroids = 2,
                MaxNumAsteroids = 4, MaxNumMines = 2, MaxNumRocks = 2, MaxHealthPowerups = 2,
                MaxShieldPowerups = 2 },
        };

        /// <summary>The arena of the two-player duel: floaters and powerups, no allies.</summary>
        public static LevelParameters DuelArena = new LevelParameters
        {
            BackgroundIndex = 2, MinNumAsteroids = 2, MaxNumAsteroids = 4, MinNumMines = 1, MaxNumMines = 2,
            MaxNumRocks = 2, MaxAllyPowerups = 0, AllyPowerupFrames = 0, GemPowerupFrames = 0
        };
        #endregion

        #region instance fields
        GraphicsDeviceManager graphics;
        public SpriteBatch spriteBatch;
        public SpriteFont fontCoalition, fontCoalitionSmall, fontCoalitionSmaller, fontArial;
        public Texture2D[] asteroidTexture = new Texture2D[7];
        public Texture2D[] smallAsteroidTexture = new Texture2D[7];
        public Texture2D[] neutronStarLayerTexture = new Texture2D[4];
        /// <summary>
        /// Indexed by the level's BackgroundIndex first, then by detail column (0 Low, 1 Medium, 2
        /// High).
        /// </summary>
        Texture2D[,] backgrounds = new Texture2D[4, 3];
        Song music;

        /// <summary>
        /// 0 means no game is running (menus and score screens); a game counts levels from 1, and
        /// CurrentLevel subtracts one to index Levels.
        /// </summary>
        public int level = 0;
        /// <summary>
        /// Counts every Update, including frames spent in menus.
        /// </summary>
        public int FrameCount = 0;
        public Player[] players = new Player[2];
        public List<SpaceShip> ships = new List<SpaceShip>();
        public List<Floater> floaters = new List<Floater>();
        /// <summary>
        /// Floaters created while the floaters list is being played go here and are merged in after
        /// the loop, so the list never grows during its own iteration; the spawn counts include
        /// this queue.
        /// </summary>
        public List<Floater> floatersQueue = new List<Floater>();
        public bool floatersAffectedByGravity = true;
        public List<Bullet> bullets = new List<Bullet>();
        public List<LaserBlast> lasers = new List<LaserBlast>();
        public List<Missile> missiles = new List<Missile>();
        public List<Explosion> explosions = new List<Explosion>();
        public List<Disintegration> disintegrations = new List<Disintegration>();
        public List<SmokeParticle> smoke = new List<SmokeParticle>();
        public List<Fireball> fireballs = new List<Fireball>();
        public List<Flash> flashes = new List<Flash>();
        public List<FlashBurst> flashBursts = new List<FlashBurst>();
        public List<TextAlert> alerts = new List<TextAlert>();
        public List<PowerupRing> powerupRings = new List<PowerupRing>();
        public List<Shield> shields = new List<Shield>();
        public List<Comet> comets = new List<Comet>();
        /// <summary>
        /// Read by PlayFrame, which adds one AlliedCyclops and then clears the flag.
        /// </summary>
        public bool queueAlly = false;

        public Menu CurrentMenu;
        public Menu MainMenu, SettingsMenu, ShipMenu;
        public UserData userData;
        public TrialMaker.RunTypes RunType;
        public int DisintegrationLifeTime = 120;
        public int MaxDisintegrationParticles = 400;
        public bool DuelTestRunning = false;

        /// <summary>Ship classes the players picked, and their ships now in play.</summary>
        public Type[] PlayerShipTypes = new Type[2];
        /// <summary>
        /// A crashed player ship stays referenced here after playShips drops it from ships, which
        /// is how checkPlayers sees the crash.
        /// </summary>
        public SpaceShip[] PlayerShips = new SpaceShip[2];
        public string HiScoreName = "";

        /// <summary>
        /// _oldKeys keeps last frame's keyboard, so newKey reports only a key that went down on
        /// this frame.
        /// </summary>
        KeyboardState _keys, _oldKeys;
        ControllerState _controller;
        /// <summary>
        /// Reset to 0 by each state change that times itself, and incremented at the top of every
        /// Update.
        /// </summary>
        int _stateFrames = 0;
        /// <summary>
        /// Frames played in the current level or duel; drives the spawn timers, the time bonus and
        /// the duel time limit.
        /// </summary>
        int _levelFrames = 0;
        /// <summary>
        /// Per-player frames waited since a crash, counted up to RespawnDelayFrames.
        /// </summary>
        int[] _respawnFrames = new int[2];
        /// <summary>
        /// 0 while player 1 picks a ship from ShipMenu, 1 while player 2 picks in a two-player
        /// game.
        /// </summary>
        int _choosingPlayer = 0;
        public string BannerText;
        /// <summary>
        /// Count-in, level-up and game-over text, drawn by drawState only in those states.
        /// </summary>
        TextAnimation _banner;
        /// <summary>
        /// Set once the last level is won and drawn in every game state after that, until
        /// clearWorld clears it.
        /// </summary>
        TextAnimation _winBanner;
        #endregion

        /// <summary>
        /// ThisGame is set first, so objects created later can find the game; the saved settings
        /// are read here, before LoadContent applies their volumes.
        /// </summary>
        public GravityWarsGame(TrialMaker.RunTypes runType)
        {
            ThisGame = this;
            RunType = runType;
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            Status = new GameStatus();
            userData = UserData.Read();
        }

        #region settings read from UserData
        public GameDifficulty DifficultyLevel
        {
            get { return userData.Difficulty; }
        }

        public ControlSchema ControlSchema
        {
            get { return userData.ControlSchema; }
        }

        public Performance PerformanceLevel
        {
            get { return userData.Performance; }
        }

        public LevelParameters CurrentLevel
        {
            // A two-player game always uses DuelArena. Otherwise Math.Min caps the index at the
            // last entry, so level 12 would still read Levels[9].
            get { return Status.Mode == PlayerMode.twoPlayer ? DuelArena : Levels[Math.Min(level, Levels.Length) - 1]; }
        }
        #endregion

        #region start up
        protected override void Initialize()
        {
            // Picks a display mode suited to the 1920x1080 native size from those the adapter
            // supports.
            Vector2 resolution = Helpers.GetBestResolution(NativeScreenSize, GraphicsAdapter.DefaultAdapter.SupportedDisplayModes);
            graphics.PreferredBackBufferWidth = (int)resolution.X;
            graphics.PreferredBackBufferHeight = (int)resolution.Y;
            graphics.IsFullScreen = true;
            graphics.ApplyChanges();
            // Read back after ApplyChanges, so the scale matches the buffer the device really has:
            // a 1280x720 buffer gives 1280/1920 = 0.667 on both axes.
            ScreenScale = new Vector2(GraphicsDevice.PresentationParameters.BackBufferWidth / NativeScreenSize.X,
                GraphicsDevice.PresentationParameters.BackBufferHeight / NativeScreenSize.Y);
            Window.Title = "Gravity Wars";
            _controller = new ControllerState(0);
            base.Initialize();
        }

        Texture2D texture(string name)
        {
            return Content.Load<Texture2D>("Textures/" + name);
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // Size 18 leaves index 0 unused, so s[i] lines up with the texture named shipTextureP
            // + i.
            Texture2D[] s = new Texture2D[18];
            for (int i = 1; i <= 17; i++) s[i] = texture("shipTextureP" + i);
            shipTextureP1 = s[1]; shipTextureP2 = s[2]; shipTextureP3 = s[3]; shipTextureP4 = s[4]; shipTextureP5 = s[5];
            shipTextureP6 = s[6]; shipTextureP7 = s[7]; shipTextureP8 = s[8]; shipTextureP9 = s[9]; shipTextureP10 = s[10];
            shipTextureP11 = s[11]; shipTextureP12 = s[12]; shipTextureP13 = s[13]; shipTextureP14 = s[14];
            shipTextureP15 = s[15]; shipTextureP16 = s[16]; shipTextureP17 = s[17];

            pixel = texture("pixel"); powerGunTexture = texture("powerGunTexture");
            laserSpotTexture = texture("laserSpotTexture"); laserTurretTexture = texture("laserTurretTexture");
            viperTurretTexture = texture("viperTurretTexture"); bossTurretTexture = texture("bossTurretTexture");
            bossHubTexture = texture("bossHubTexture"); bossArmsTexture = texture("bossArmsTexture");
            bossIrisTexture = texture("bossIrisTexture"); bossYellowIrisTexture = texture("bossYellowIrisTexture");
            bossLaserTexture = texture("bossLaserTexture"); bossLaserGlowTexture = texture("bossLaserGlowTexture");
            bulletTexture = texture("bulletTexture"); bulletTrailTexture = texture("bulletTrailTexture");
            fadeParticleTexture = texture("fadeParticleTexture"); laserTexture = texture("laserTexture");
            laserGlowTexture = texture("laserGlowTexture"); missileTexture = texture("missileTexture");
            roundParticleTexture = texture("roundParticleTexture"); flashTexture = texture("flashTexture");
            flashSpikeTexture = texture("flashSpikeTexture"); shieldParticleTexture = texture("shieldParticleTexture");
            rockTexture = texture("rockTexture"); planetoidTexture = texture("planetoidTexture");
            planetoid2Texture = texture("planetoid2Texture"); neutronStarTexture = texture("neutronStarTexture");
            arrowTexture = texture("arrowTexture"); mineTexture = texture("mineTexture");
            gemTexture = texture("gemTexture"); diamondTexture = texture("diamondTexture");
            rubyTexture = texture("rubyTexture"); powerupTexture = texture("powerupTexture");
            powerupEnergyTexture = texture("powerupEnergyTexture"); powerupGunTexture = texture("powerupGunTexture");
            powerupMissileTexture = texture("powerupMissileTexture");
            powerupLaserTexture = texture("powerupLaserTexture"); powerupLifeTexture = texture("powerupLifeTexture");
            powerupShieldTexture = texture("powerupShieldTexture"); powerupAllyTexture = texture("powerupAllyTexture");
            powerupRingTexture = texture("powerupRingTexture");
            slider = texture("slider"); sliderKnob = texture("sliderKnob");

            for (int i = 0; i < particleTexture.Length; i++) particleTexture[i] = texture("particle" + i);
            for (int i = 0; i < debrisTexture.Length; i++) debrisTexture[i] = texture("debris" + i);
            for (int i = 0; i < neutronStarLayerTexture.Length; i++)
                neutronStarLayerTexture[i] = texture("neutronStarLayer" + i);
            // The asteroid textures are numbered 1 to 6, and each collision mask is built once
            // here from its texture's pixels.
            for (int i = 1; i <= 6; i++)
            {
                asteroidTexture[i] = texture("asteroid" + i);
                smallAsteroidTexture[i] = texture("smallAsteroid" + i);
                asteroidCollisionMask[i] = CollisionEngine.MakeCollisionMask(Helpers.TextureTo2DArray(asteroidTexture[i]), 10F, 0);
                smallAsteroidCollisionMask[i] = CollisionEngine.MakeCollisionMask(Helpers.TextureTo2DArray(smallAsteroidTexture[i]), 10F, 0);
            }
            // The order of this array sets the detail column of backgrounds that drawBackground
            // picks from.
            string[] detail = { "Low", "Medium", "High" };
            for (int i = 0; i < backgrounds.GetLength(0); i++)
                for (int j = 0; j < detail.Length; j++)
                    backgrounds[i, j] = Content.Load<Texture2D>("Backgrounds/background" + i + detail[j]);

            healthGradient = gradient("healthGradient"); bulletGradient = gradient("bulletGradient");
            starGradient = gradient("starGradient"); flameGradient = gradient("flameGradient");
            preExplodeGradient = gradient("preExplodeGradient"); smokeGradient = gradient("smokeGradient");
            fireballGradient = gradient("fireballGradient"); cometGradient = gradient("cometGradient");

            jetSound = sound("jetSound"); boffSound = sound("boffSound"); gunSound = sound("gunSound");
            laserSound = sound("laserSound"); rockHitSound = sound("rockHitSound"); bounceSound = sound("bounceSound");
            starShotSound = sound("starShotSound"); maydaySound = sound("maydaySound"); beamSound = sound("beamSound");
            missileHit = sound("missileHit"); bulletHitSound = sound("bulletHitSound"); crackSound = sound("crackSound");
            whooshSound = sound("whooshSound"); missileSound = sound("missileSound");
            shipExplodeSound = sound("shipExplodeSound"); flashSound = sound("flashSound"); buzzSound = sound("buzzSound");
            shortCircuitSound = sound("shortCircuitSound"); sirenSound = sound("sirenSound");
            smashSound = sound("smashSound"); powerupSound = sound("powerupSound");

            fontCoalition = Content.Load<SpriteFont>("Fonts/fontCoalition");
            fontCoalitionSmall = Content.Load<SpriteFont>("Fonts/fontCoalitionSmall");
            fontCoalitionSmaller = Content.Load<SpriteFont>("Fonts/fontCoalitionSmaller");
            fontArial = Content.Load<SpriteFont>("Fonts/fontArial");

            music = Content.Load<Song>("Music/music");
            // The saved volumes are applied before the music starts, and the song repeats for as
            // long as the game runs.
            SoundEffect.MasterVolume = userData.SoundEffectVolume;
            MediaPlayer.Volume = userData.MusicVolume;
            MediaPlayer.IsRepeating = true;
            MediaPlayer.Play(music);

            // Must come last, because the menus need the fonts and shipItem needs the ship
            // textures loaded above.
            buildMenus();
        }

        Gradient gradient(string name)
        {
            return new Gradient(Content.Load<Texture2D>("Gradients/" + name));
        }

        SoundEffect sound(string name)
        {
            return Content.Load<SoundEffect>("Sounds/" + name);
        }
        #endregion

        #region menus
        Menu menu(string title, Menu parent, SpriteFont font, List<MenuItem> items, int imageOffset, int selected)
        {
            // Every menu shows its item descriptions in fontArial.
            Menu m = new Menu(title, parent, NativeScreenSize, font, items, imageOffset, selected, 1.3f);
            m.DescriptionFont = fontArial;
            return m;
        }

        /// <summary>
        /// A menu of exclusive choices; picking one calls choose with its index, saves and goes back.
        /// </summary>
        Menu choiceMenu(string title, string[] names, string[] descriptions, int current, Action<int> choose)
        {
            List<MenuItem> items = new List<MenuItem>();
            for (int i = 0; i < names.Length; i++)
            {
                // A for loop shares one variable across all its iterations, so each lambda needs
                // its own copy; without it, every item would pass names.Length.
                int choice = i;
                // Whatever is picked, the settings are saved at once and control returns to
                // SettingsMenu.
                items.Add(new MenuItem(names[i], () => { choose(choice); UserData.Write(userData); CurrentMenu = SettingsMenu; }, null, true,
                    descriptions == null ? string.Empty : descriptions[i]));
            }
            // current is the index of the setting now in force, so the menu opens with that item
            // selected.
            Menu m = menu(title, SettingsMenu, fontCoalitionSmall, items, 0, current);
            m.DescriptionOffset = 420;
            m.XOffset = -250;
            return m;
        }

        void buildMenus()
        {
            MainMenu = menu("GRAVITY WARS", null, fontCoalition, new List<MenuItem>
            {
                new MenuItem("One Player", () => chooseShips(PlayerMode.onePlayer)),
                new MenuItem("Two Players", () => chooseShips(PlayerMode.twoPlayer)),
                new MenuItem("Settings", () => CurrentMenu = SettingsMenu),
                new MenuItem("High Scores", () => showScreen(GameState.hiScores)),
                new MenuItem("Help", () => showScreen(GameState.help)),
                new MenuItem("Exit", Exit),
            }, 0, 0);

            // Each choice menu is built inside its item's action, so it is made afresh every time
            // and opens on the current value. The sliders set the engine volume and the saved
            // value in one assignment, then save.
            SettingsMenu = menu("SETTINGS", MainMenu, fontCoalitionSmall, new List<MenuItem>
            {
                new MenuItem("Difficulty", () => CurrentMenu = choiceMenu("DIFFICULTY",
                    new[] { "Easy", "Normal", "Hard" }, null, (int)userData.Difficulty,
                    i => userData.Difficulty = (GameDifficulty)i)),
                new MenuItem("Controls", () => CurrentMenu = choiceMenu("CONTROLS",
                    new[] { "Layout 1", "Layout 2", "Layout 3" }, ControlDescriptions, (int)userData.ControlSchema,
                    i => userData.ControlSchema = (ControlSchema)i)),
                new MenuItem("Detail", () => CurrentMenu = choiceMenu("DETAIL",
                    new[] { "Lowest", "Low", "Normal", "High" }, null, (int)userData.Performance,
                    i => userData.Performance = (Performance)i)),
                new SliderMenuItem("Music", v => { userData.MusicVolume = MediaPlayer.Volume = v; UserData.Write(userData); },
                    userData.MusicVolume),
                new SliderMenuItem("Sound", v => { userData.SoundEffectVolume = SoundEffect.MasterVolume = v; UserData.Write(userData); },
                    userData.SoundEffectVolume),
            }, 320, 0);

            // Picking a ship item calls shipChosen with that ship class; each item's image is the
            // ship's texture.
            ShipMenu = menu("CHOOSE YOUR SHIP", MainMenu, fontCoalitionSmall, new List<MenuItem>
            {
                shipItem("Cyclops", typeof(PlayerCyclops), shipTextureP1),
                shipItem("Scorpion", typeof(Scorpion), shipTextureP12),
                shipItem("Predator", typeof(Predator), shipTextureP13),
                shipItem("Star Viper", typeof(StarViper), shipTextureP14),
            }, -120, 0);

            // The game opens on the main menu; Update sends input to it while CurrentMenu is not
            // null.
            CurrentMenu = MainMenu;
        }

        /// <summary>The keys of each ControlSchema, as PlayerShip sets them.</summary>
        public static string[] ControlDescriptions =
        {
            "Arrows, Right Shift gun, Right Ctrl laser, Enter missile",
            "Arrows, Left Shift gun, Left Ctrl laser, Tab missile",
            "W A D, Right Shift gun, Right Ctrl laser, Space missile",
        };

        /// <summary>
        /// The origin at the image centre makes the menu's ship picture turn about its middle.
        /// </summary>
        MenuItem shipItem(string name, Type shipType, Texture2D image)
        {
            SpaceObject spinningShip = new SpaceObject();
            spinningShip.Image = image;
            spinningShip.Origin = new Vector2(image.Width / 2f, image.Height / 2f);
            return new MenuItem(name, () => shipChosen(shipType), spinningShip, true);
        }

        /// <summary>
        /// In a two-player game ShipMenu is shown twice, and shipChosen advances _choosingPlayer
        /// between the two picks.
        /// </summary>
        void chooseShips(PlayerMode mode)
        {
            Status.Mode = mode;
            _choosingPlayer = 0;
            ShipMenu.Title = mode == PlayerMode.onePlayer ? "CHOOSE YOUR SHIP" : "PLAYER 1: CHOOSE YOUR SHIP";
            CurrentMenu = ShipMenu;
        }

        /// <summary>
        /// After player 1's pick in a two-player game the same menu stays open for player 2;
        /// otherwise the game starts. In a one-player game StartGame ignores the second type passed
        /// to it.
        /// </summary>
        void shipChosen(Type shipType)
        {
            PlayerShipTypes[_choosingPlayer] = shipType;
            if (Status.Mode == PlayerMode.twoPlayer && _choosingPlayer == 0)
            {
                _choosingPlayer = 1;
                ShipMenu.Title = "PLAYER 2: CHOOSE YOUR SHIP";
                return;
            }
            StartGame(Status.Mode, PlayerShipTypes[0], PlayerShipTypes[1]);
        }

        /// <summary>
        /// With CurrentMenu null, Update and Draw handle the chosen state instead of a menu.
        /// </summary>
        void showScreen(GameState state)
        {
            CurrentMenu = null;
            Status.State = state;
        }

        void updateMenu()
        {
            // Returns the item picked this frame, if any; a disabled item is ignored.
            MenuItem item = CurrentMenu.GetMenuResult(_keys, _oldKeys, _controller);
            if (item != null && item.Enabled)
            {
                item.DoChoice();
            }

            // F2 on the main menu starts the computer-against-computer duel test.
            if (CurrentMenu == MainMenu && newKey(Keys.F2))
            {
                StartDuelTest();
            }
            if (CurrentMenu == null) return; // a game has started: its ships play from the next frame

            // Now and then a ship flies across behind the menus.
            if (r.Next(400) == 0)
            {
                ships.Add(new BackgroundShip(0, this));
            }
            // Behind the menus only ships and effects are played; floaters and projectiles stay
            // still.
            playShips();
            playEffects();
        }

        public void ReturnToMainMenu()
        {
            // Empties all lists and the player ships, then sets level to 0, which marks that no
            // game is running.
            clearWorld();
            level = 0;
            DuelTestRunning = false;
            // The state is reset so nothing left from the last game shows once the menu is closed
            // again.
            Status.State = GameState.playing;
            // The main menu's cursor goes back to its first item.
            MainMenu.CurrentItem = 0;
            CurrentMenu = MainMenu;
        }
        #endregion

        #region starting and ending games
        /// <summary>
        /// Starts a one-player game of levels or a two-player duel with the given ship classes.
        /// </summary>
        public void StartGame(PlayerMode mode, Type ship1, Type ship2)
        {
            clearWorld();
            // Only the invincible cheat survives the new GameStatus, so F5 stays in effect from
            // game to game.
            bool invincible = Status.InvincibleMode;
            Status = new GameStatus { Mode = mode, InvincibleMode = invincible };
            PlayerShipTypes[0] = ship1;
            PlayerShipTypes[1] = mode == PlayerMode.twoPlayer ? ship2 : null;
            for (int i = 0; i < players.Length; i++)
            {
                players[i].Score = 0;
                // A player with no ship type gets 0 lives, so checkPlayers and the HUD leave
                // player 2 out of a one-player game.
                players[i].Lives = PlayerShipTypes[i] == null ? 0 : StartingLives;
                _respawnFrames[i] = 0;
            }
            CurrentMenu = null;
            // Games start at level 1, and StartLevel makes the player ships because clearWorld has
            // just emptied PlayerShips.
            level = 1;
            StartLevel();
        }

        void clearWorld()
        {
            // Shields are stopped before the list is emptied, the same as playWorld does for
            // expired ones.
            foreach (Shield s in shields) s.Stop();
            ships.Clear(); floaters.Clear(); floatersQueue.Clear(); bullets.Clear(); lasers.Clear();
            missiles.Clear(); explosions.Clear(); disintegrations.Clear(); smoke.Clear(); fireballs.Clear();
            flashes.Clear(); flashBursts.Clear(); alerts.Clear(); powerupRings.Clear(); shields.Clear();
            comets.Clear();
            // Nulling these makes StartLevel build new player ships for the next game.
            PlayerShips[0] = PlayerShips[1] = null;
            queueAlly = false;
            _banner = _winBanner = null;
        }

        void makePlayerShip(int player)
        {
            // The ship class needs a constructor taking an int and the game; players are passed
            // 1-based, while duelShip passes 0.
            PlayerShips[player] = (SpaceShip)Activator.CreateInstance(PlayerShipTypes[player], player + 1, this);
            ships.Add(PlayerShips[player]);
        }

        /// <summary>Starts the level numbered level (the duel arena in a two-player game).</summary>
        public void StartLevel()
        {
            LevelParameters p = CurrentLevel;
            // Computer ships and floaters of the last level go; the players keep their ships.
            ships.RemoveAll(s => s.ComputerPlayer);
            floaters.Clear();
            floatersQueue.Clear();
            for (int i = 0; i < PlayerShips.Length; i++)
            {
                // A ship is built only for a player with a chosen type whose ship is missing or
                // crashed.
                if (PlayerShipTypes[i] != null && (PlayerShips[i] == null || PlayerShips[i].Crashed))
                {
                    makePlayerShip(i);
                }
            }

            if (p.HasPlanetoid)
            {
                // Even levels show the callisto image and odd levels the dione image.
                floaters.Add(new Planetoid(this, level % 2 == 0 ? Planetoid.PlanetoidImage.callisto : Planetoid.PlanetoidImage.dione));
            }
            // A level start picks a count for each kind of floater, and the queue is merged at
            // once so the level begins with them in place.
            addFloaters(p, true);
            floaters.AddRange(floatersQueue);
            floatersQueue.Clear();

            if (Status.Mode == PlayerMode.onePlayer)
            {
                // The last entry of Levels is the boss fight: a single Boss placed a quarter of
                // the way across, at mid height.
                if (level == Levels.Length)
                {
                    Boss boss = new Boss(0, this);
                    boss.Position = new Vector2(maxX / 4f, maxY / 2f);
                    ships.Add(boss);
                }
                else
                {
                    // The arguments grow with the level, the second capped at 10: level 3 passes
                    // 14 and 3.
                    List<SpaceShip> enemies = EnemyRandomizer.GetRandomEnemies(2 + 4 * level, Math.Min(level, 10));
                    ships.AddRange(enemies);
                }
            }

            _levelFrames = 0;
            Status.LevelCompleted = false;
            // Every level opens with the three-second count-in, with the world frozen.
            startCountIn();
        }

        /// <summary>
        /// Keeps each kind of floater between the level's minimum and maximum count; at the start
        /// of a level the count is picked between the two.
        /// </summary>
        void addFloaters(LevelParameters p, bool levelStart)
        {
            addFloaters<Asteroid>(p.MinNumAsteroids, p.MaxNumAsteroids, levelStart, () => new Asteroid(this));
            addFloaters<Mine>(p.MinNumMines, p.MaxNumMines, levelStart, () => new Mine(this));
            addFloaters<SpaceRock>(p.MinNumRocks, p.MaxNumRocks, levelStart, () => new SpaceRock(this));
        }

        void addFloaters<T>(int min, int max, bool levelStart, Func<Floater> make) where T : Floater
        {
            // Both floaters and the queue are counted, so a type already queued this frame is not
            // added twice.
            int count = floaters.Concat(floatersQueue).Count(f => f is T);
            // At a level start the target is drawn between min and max (the +1 lets max itself be
            // drawn); during play it is min. With 2 to 4 asteroids, if one of two is left in play,
            // one more is queued, and none are added while 2 or more remain.
            int wanted = levelStart ? r.Next(min, max + 1) : min;
            for (int i = count; i < wanted; i++)
            {
                floatersQueue.Add(make());
            }
        }

        void spawnPowerups(LevelParameters p)
        {
            spawnPowerup(PowerupType.Health, p.HealthPowerupFrames, p.MaxHealthPowerups);
            spawnPowerup(PowerupType.Energy, p.EnergyPowerupFrames, p.MaxEnergyPowerups);
            spawnPowerup(PowerupType.Shield, p.ShieldPowerupFrames, p.MaxShieldPowerups);
            spawnPowerup(PowerupType.Ally, p.AllyPowerupFrames, p.MaxAllyPowerups);
            // Passing int.MaxValue as the limit lets these powerups appear on every period,
            // however many are already out.
            spawnPowerup(PowerupType.Laser, p.LaserPowerupFrames, int.MaxValue);
            spawnPowerup(PowerupType.Gun, p.GunPowerupFrames, int.MaxValue);
            spawnPowerup(PowerupType.Missile, p.MissilePowerupFrames, int.MaxValue);
            spawnPowerup(PowerupType.Life, p.LifePowerupFrames, int.MaxValue);
            // Every GemPowerupFrames frames one of three gem kinds is queued: 3000 on level 3
            // gives a gem at frames 3000, 6000 and so on.
            if (p.GemPowerupFrames > 0 && _levelFrames % p.GemPowerupFrames == 0)
            {
                int kind = r.Next(3);
                floatersQueue.Add(kind == 0 ? new Gem(this) : kind == 1 ? (Gem)new Ruby(this) : new Diamond(this));
            }
            // Only one neutron star is allowed at a time, checked against floaters only, not the
            // queue.
            if (p.AllowNeutronStar && r.Next(3000) == 0 && !floaters.Any(f => f is NeutronStar))
            {
                floatersQueue.Add(new NeutronStar(this));
            }
        }

        void spawnPowerup(PowerupType type, int frames, int max)
        {
            // frames > 0 keeps the modulo away from zero and lets a level turn a powerup off.
            // _levelFrames starts at 1, so a period of 400 spawns at frames 400, 800 and on, each
            // time only while fewer than max of that type are out.
            if (frames > 0 && _levelFrames % frames == 0 && max > 0 &&
                floaters.Concat(floatersQueue).Count(f => f is Powerup && ((Powerup)f).PowerType == type) < max)
            {
                floatersQueue.Add(new Powerup(this, type));
            }
        }

        void startCountIn()
        {
            // _stateFrames goes back to 0 so that Update shows "3" on the next frame, and the old
            // banner is dropped.
            Status.State = GameState.countIn;
            _stateFrames = 0;
            _banner = null;
        }

        TextAnimation banner(string text, Color color)
        {
            return new TextAnimation(TextAnimType.centred, text, fontCoalition, null, 8f, 5f, color, 2f);
        }

        void showBanner(string text, Color color)
        {
            // BannerText keeps the text where other code can read it; _banner is the animation
            // drawStateDraws.
            BannerText = text;
            _banner = banner(text, color);
        }

        /// <summary>
        /// Ends the game running now the way a lost last life does; later calls do nothing.
        /// </summary>
        public void EndTheGame()
        {
            // No game is running at level 0, and a second call during game over would restart the
            // banner and its timer, so both return at once.
            if (level == 0 || Status.State == GameState.gameOver) return;
            Status.State = GameState.gameOver;
            _stateFrames = 0;
            string text = "GAME OVER";
            if (Status.Mode == PlayerMode.twoPlayer)
            {
                // In a duel the winner is the player who still has lives: player 1 if player 1 has
                // any left, else player 2.
                text = "PLAYER " + (players[0].Lives > 0 ? 1 : 2) + " WINS";
            }
            showBanner(text, Color.Red);
        }

        void gameOverDone()
        {
            // Score and mode are read before ReturnToMainMenu, so they come from the game just
            // finished.
            int score = players[0].Score;
            bool onePlayer = Status.Mode == PlayerMode.onePlayer;
            ReturnToMainMenu();
            if (onePlayer)
            {
                // The score only enters the table if it beats the lowest score kept for the
                // current difficulty; otherwise the table is shown.
                if (score > userData.BottomScore(DifficultyLevel))
                {
                    HiScoreName = userData.PlayerName;
                    // The name box starts with the name last entered, which EnterHiScore saved in
                    // userData.
                    showScreen(GameState.enterHiScore);
                }
                else
                {
                    showScreen(GameState.hiScores);
                }
            }
        }

        /// <summary>Adds the score typed in to its difficulty's table and shows the table.</summary>
        public void EnterHiScore(string name)
        {
            userData.PlayerName = name;
            // The score goes into the table of the difficulty in force now, along with its name.
            userData.Scores.Add(new UserData.HiScore(DifficultyLevel, name, players[0].Score));
            UserData.Write(userData);
            // showScreen closes any menu, so Update handles the high score screen next.
            showScreen(GameState.hiScores);
        }

        /// <summary>The level is won: a trial stops after level 3, else the next level follows.</summary>
        void levelCompleted()
        {
            Status.LevelCompleted = true;
            // Bonus is 10 points for each whole second under the level's limit: level 1 (60 s)
            // finished in 2700 frames is 45 s, giving (60 - 45) * 10 = 150.
            int seconds = _levelFrames / 60;
            LevelParameters p = CurrentLevel;
            if (seconds < p.BonusTimeSeconds)
            {
                int bonus = (p.BonusTimeSeconds - seconds) * 10;
                players[0].Score += bonus;
                TextAlert.AddToGameList(new TextAlert("TIME BONUS " + bonus, ScreenCenter, fontCoalitionSmall));
            }
            // LevelAchieved stores the number of the next level, so finishing level 3 saves 4.
            if (level + 1 > userData.LevelAchieved)
            {
                userData.LevelAchieved = level + 1;
                UserData.Write(userData);
            }
            _stateFrames = 0;
            // A trial run stops after level 3 or later is completed, before the level-up banner.
            if (RunType == TrialMaker.RunTypes.Trial && level >= 3)
            {
                Status.State = GameState.trialLimit;
                return;
            }
            Status.State = GameState.levelUp;
            // The world keeps playing under the banner until Update raises level and calls
            // StartLevel.
            showBanner("LEVEL " + (level + 1), Color.Orange);
        }
        #endregion

        #region duel test
        /// <summary>Starts the duel test: computer aliens against computer ETs, duel after duel.</summary>
        public void StartDuelTest()
        {
            // Resetting TestsComplete first lets checkDuel run until DuelTest reports that all
            // pairings are done.
            DuelTest.TestsComplete = false;
            DuelTest.InitializeTests();
            CurrentMenu = null;
            // The duel test runs in one-player mode at level 1, but PlayFrame sends it to
            // checkDuel before any level spawns or win checks.
            Status = new GameStatus { Mode = PlayerMode.onePlayer, State = GameState.playing };
            level = 1;
            DuelTestRunning = true;
            startDuel();
        }

        void startDuel()
        {
            // Each duel starts from an empty world, with no floaters and no player ships, and
            // restarts the frame count for the time limit.
            clearWorld();
            _levelFrames = 0;
            for (int i = 0; i < DuelTest.NumAliens; i++) ships.Add(duelShip(DuelTest.AlienType, Alliance.aliens));
            for (int i = 0; i < DuelTest.NumETs; i++) ships.Add(duelShip(DuelTest.ETType, Alliance.ETs));
        }

        SpaceShip duelShip(Type type, Alliance team)
        {
            SpaceShip s = (SpaceShip)Activator.CreateInstance(type, 0, this);
            s.Team = team;
            // Every duel ship gets the same pilot level, so the ship types alone are compared.
            s.Pilot.Level = 10;
            return s;
        }

        /// <summary>
        /// Ends the duel once a team is gone (or the time is up): the survivors count for their
        /// team, and after enough valid duels the next pairing of ship types is set up.
        /// </summary>
        void checkDuel()
        {
            int aliens = ships.Count(s => s.Team == Alliance.aliens);
            int ets = ships.Count(s => s.Team == Alliance.ETs);
            // A duel goes on while both teams have ships and the time limit has not been reached.
            if (aliens > 0 && ets > 0 && _levelFrames < DuelMaxFrames) return;

            DuelTest.numDuels++;
            // A duel counts only when exactly one team is left; a time-out, or both teams
            // destroyed, raises numDuels and nothing else.
            if ((aliens == 0) != (ets == 0))
            {
                Alliance victor = aliens > 0 ? Alliance.aliens : Alliance.ETs;
                // VictorChanged is set only when an earlier duel had a victor and this victor
                // differs from it.
                DuelTest.VictorChanged = DuelTest.LastVictor != Alliance.invalid && DuelTest.LastVictor != victor;
                DuelTest.LastVictor = victor;
                DuelTest.ValidDuels++;
                DuelTest.TotalAliens += aliens;
                DuelTest.TotalETs += ets;
            }
            // Once enough valid duels are in, DuelTest moves on to the next pairing of ship types.
            if (DuelTest.ValidDuels >= DuelTest.ValidDuelsPerTest)
            {
                DuelTest.SetupNextTest();
            }
            if (DuelTest.TestsComplete)
            {
                ReturnToMainMenu();
            }
            else
            {
                startDuel();
            }
        }
        #endregion

        #region the frame
        bool newKey(Keys key)
        {
            // A key counts only on the frame it goes down; holding it does not repeat.
            return _keys.IsKeyDown(key) && _oldKeys.IsKeyUp(key);
        }

        bool anyNewKey()
        {
            // Any key that went down this frame, or a new controller Start press.
            return _keys.GetPressedKeys().Any(k => _oldKeys.IsKeyUp(k)) || _controller.NewStart;
        }

        protected override void Update(GameTime gameTime)
        {
            _keys = Keyboard.GetState();
            // The controller is polled once, here, so every check in this frame sees the same pad
            // state.
            _controller.GetState();
            gameIsSlow = gameTime.IsRunningSlowly;
            FrameCount++;
            // Incremented before the dispatch, so the first frame after a reset sees 1.
            _stateFrames++;

            // An open menu has priority: no game state runs while CurrentMenu is set.
            if (CurrentMenu != null)
            {
                updateMenu();
            }
            else
            {
                switch (Status.State)
                {
                    case GameState.playing: updatePlaying(); break;
                    case GameState.paused: updatePaused(); break;
                    case GameState.countIn:
                        // With 180 frames the check fires at 1, 61 and 121: 3 - 1*3/180 = 3, 3 -
                        // 183/180 = 2 and 3 - 363/180 = 1. No world play happens during the
                        // count-in.
                        if (_stateFrames % (CountInFrames / 3) == 1)
                            showBanner((3 - _stateFrames * 3 / CountInFrames).ToString(), Color.Orange);
                        if (_stateFrames >= CountInFrames) Status.State = GameState.playing;
                        break;
                    case GameState.levelUp:
                        // The world keeps moving under the level-up banner for BannerFrames before
                        // the next level starts.
                        playWorld();
                        if (_stateFrames >= BannerFrames)
                        {
                            level++;
                            StartLevel();
                        }
                        break;
                    case GameState.gameOver:
                        playWorld();
                        // After 180 frames, or after a key press once 30 frames have passed, so a
                        // key still held from play does not skip the banner at once.
                        if (_stateFrames >= BannerFrames || (_stateFrames > 30 && anyNewKey())) gameOverDone();
                        break;
                    case GameState.trialLimit:
                        // The trial message stays until a key is pressed after the first 30
                        // frames.
                        if (_stateFrames > 30 && anyNewKey()) ReturnToMainMenu();
                        break;
                    case GameState.hiScores:
                        if (newKey(Keys.Space) || newKey(Keys.Escape) || _controller.PadState.Buttons.Back == ButtonState.Pressed)
                            ReturnToMainMenu();
                        break;
                    case GameState.help:
                        if (newKey(Keys.Space) || newKey(Keys.Escape)) ReturnToMainMenu();
                        break;
                    case GameState.enterHiScore: updateNameEntry(); break;
                }
            }

            // Must come after every newKey check in this frame, or keys would be seen as newly
            // pressed on every frame.
            _oldKeys = _keys;
            base.Update(gameTime);
        }

        void updateNameEntry()
        {
            // Only keys that went down this frame are handled, so a held key types one character.
            foreach (Keys k in _keys.GetPressedKeys().Where(k => _oldKeys.IsKeyUp(k)))
            {
                if (k == Keys.Back && HiScoreName.Length > 0)
                    HiScoreName = HiScoreName.Substring(0, HiScoreName.Length - 1);
                else if (k == Keys.Enter && HiScoreName.Length > 0)
                    EnterHiScore(HiScoreName);
                else if (HiScoreName.Length < 10 && k >= Keys.A && k <= Keys.Z)
                    HiScoreName += k.ToString();
                else if (HiScoreName.Length < 10 && k >= Keys.D0 && k <= Keys.D9)
                    HiScoreName += (char)('0' + (k - Keys.D0));
            }
        }

        /// <summary>
        /// While paused nothing is played; P or Start resumes, and Esc leaves the game for the main
        /// menu.
        /// </summary>
        void updatePaused()
        {
            if (newKey(Keys.P) || _controller.NewStart)
                Status.State = GameState.playing;
            else if (newKey(Keys.Escape))
                ReturnToMainMenu();
        }

        void updatePlaying()
        {
            // Pausing returns before any play, so this frame does not move the world.
            if (newKey(Keys.P) || _controller.NewStart)
            {
                Status.State = GameState.paused;
                return;
            }
            // Esc ends the duel test at once; in normal play it works only from the pause screen.
            if (DuelTestRunning && newKey(Keys.Escape))
            {
                ReturnToMainMenu();
                return;
            }
            // F5 to F8 toggle invincibility, collision drawing and step mode, and F8 asks for one
            // step.
            if (newKey(Keys.F5)) Status.InvincibleMode = !Status.InvincibleMode;
            if (newKey(Keys.F6)) Status.DebugCollisionsMode = !Status.DebugCollisionsMode;
            if (newKey(Keys.F7)) Status.StepMode = !Status.StepMode;
            if (newKey(Keys.F8)) Status.NextStep = true;
            // In step mode a frame is played only on the frame F8 was pressed, and NextStep is
            // cleared so each press plays exactly one frame.
            if (Status.StepMode && !Status.NextStep) return;
            Status.NextStep = false;

            PlayFrame();
        }

        /// <summary>One frame of play: the world, the level's spawns and its rules.</summary>
        public void PlayFrame()
        {
            // Counted before playWorld, so the first level frame is 1 and no spawn period fires on
            // a level's first frame.
            _levelFrames++;
            playWorld();
            if (DuelTestRunning)
            {
                checkDuel();
                return;
            }

            // Spawns and floater top-ups are queued; playWorld merges the queue into floaters on
            // the next frame.
            LevelParameters p = CurrentLevel;
            spawnPowerups(p);
            addFloaters(p, false);
            if (r.Next(1500) == 0) comets.Add(new Comet());
            if (queueAlly)
            {
                ships.Add(new AlliedCyclops(0, this));
                queueAlly = false;
            }

            // Respawns and game over are checked before the win test, so a last life lost in the
            // frame that clears the level ends the game first.
            checkPlayers();
            // The level is won when no computer ship outside player 1's team is left; ships on
            // player 1's team do not hold the level open.
            if (Status.State == GameState.playing && Status.Mode == PlayerMode.onePlayer && !Status.GameWon &&
                !ships.Any(s => s.ComputerPlayer && s.Team != Alliance.player1))
            {
                // Winning the last level only sets GameWon and shows the banner; the state stays
                // playing and GameWon stops this check from running again.
                if (level == Levels.Length)
                {
                    Status.GameWon = true;
                    _winBanner = banner("YOU WIN!", Color.Gold);
                }
                else
                {
                    levelCompleted();
                }
            }
        }

        /// <summary>
        /// A destroyed player ship comes back after a delay while its player has lives; the last
        /// life lost ends the game.
        /// </summary>
        void checkPlayers()
        {
            for (int i = 0; i < PlayerShips.Length; i++)
            {
                // Only a crashed ship is handled here; its reference is still in PlayerShips after
                // playShips removed it from ships.
                if (PlayerShips[i] == null || !PlayerShips[i].Crashed) continue;
                // A crash with no lives left ends the whole game, and the return skips the other
                // player for this frame.
                if (players[i].Lives <= 0)
                {
                    PlayerShips[i] = null;
                    EndTheGame();
                    return;
                }
                _respawnFrames[i]++;
                // After RespawnDelayFrames (90) the ship is rebuilt and the count-in freezes play
                // again.
                if (_respawnFrames[i] >= RespawnDelayFrames)
                {
                    _respawnFrames[i] = 0;
                    makePlayerShip(i);
                    startCountIn();
                }
            }
        }

        void playShips()
        {
            // Index loops read Count on every pass, so ships added during Control or Play are also
            // played in this frame.
            for (int i = 0; i < ships.Count; i++)
            {
                if (!ships[i].Crashed)
                {
                    ships[i].Control();
                    ships[i].Play();
                }
            }
            // Crashed ships are removed in a second pass, from the end, so RemoveAt does not skip
            // the next ship; Expired is set so objects still holding them can tell.
            for (int i = ships.Count - 1; i >= 0; i--)
            {
                if (ships[i].Crashed)
                {
                    ships[i].Expired = true;
                    ships.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Every item plays, then the expired ones are removed in a single pass; items added to the
        /// list during play are played in the same frame.
        /// </summary>
        static void playList<T>(List<T> list, Action<T> play, Predicate<T> expired)
        {
            for (int i = 0; i < list.Count; i++)
            {
                play(list[i]);
            }
            list.RemoveAll(expired);
        }

        void playWorld()
        {
            // Order of play: ships, then floaters, then projectiles and shields, and last the
            // effects, which can react to what happened this frame.
            playShips();

            for (int i = 0; i < floaters.Count; i++)
            {
                // Each floater plays its move and then handles its collisions before the next
                // floater moves.
                floaters[i].Play();
                floaters[i].ProcessCollisions();
            }
            // The queue is merged before expired floaters are removed, so a queued floater that
            // has already expired is dropped in the same frame.
            floaters.AddRange(floatersQueue);
            floatersQueue.Clear();
            floaters.RemoveAll(f => f.Expired);

            playList(bullets, b => b.Play(), b => b.Expired);
            playList(lasers, l => l.Play(), l => l.Expired);
            playList(missiles, m => m.Play(), m => m.Expired);
            // An expired shield is stopped before it is removed, the same as in clearWorld.
            playList(shields, s => { s.Play(); if (s.Expired) s.Stop(); }, s => s.Expired);
            playEffects();
        }

        void playEffects()
        {
            playList(smoke, s => s.Play(), s => s.Expired);
            playList(fireballs, f => f.Play(), f => f.Expired);
            playList(flashes, f => f.Play(), f => f.Expired);
            playList(flashBursts, f => f.Play(), f => f.Expired);
            playList(alerts, a => a.Play(), a => a.Expired);
            playList(powerupRings, p => p.Play(), p => p.Expired);
            playList(comets, c => c.Play(), c => c.Expired);
            playList(disintegrations, d => d.Play(), d => d.Expired);
            playList(explosions, e => e.Play(), e => e.Expired);
        }
        #endregion

        #region drawing
        protected override void Draw(GameTime gameTime)
        {
            // Everything is drawn in 1920x1080 native coordinates and scaled to the back buffer by
            // this matrix.
            Matrix scale = Matrix.CreateScale(ScreenScale.X, ScreenScale.Y, 1);

            drawBackground(scale);

            // Deferred sorting draws in call order, so the order of these loops sets the layering:
            // floaters at the bottom, text alerts on top.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, scale);
            foreach (Floater f in floaters) f.Draw(spriteBatch);
            foreach (SpaceShip s in ships) s.Draw();
            foreach (Bullet b in bullets) b.Draw(spriteBatch);
            foreach (LaserBlast l in lasers) l.Draw(spriteBatch);
            foreach (Missile m in missiles) m.Draw(spriteBatch);
            foreach (Shield s in shields) s.Draw(spriteBatch);
            foreach (SmokeParticle s in smoke) s.Draw(spriteBatch);
            foreach (Fireball f in fireballs) f.Draw(spriteBatch);
            foreach (Comet c in comets) c.Draw(spriteBatch);
            foreach (Disintegration d in disintegrations) d.Draw(spriteBatch);
            foreach (Explosion e in explosions) e.Draw(spriteBatch);
            foreach (PowerupRing p in powerupRings) p.Draw(spriteBatch);
            foreach (TextAlert a in alerts) a.Draw(spriteBatch);
            // F6 mode draws each ship's recorded collisions that have a first object.
            if (Status.DebugCollisionsMode)
            {
                foreach (SpaceShip s in ships)
                    foreach (Deflection d in s._collisions.Where(d => d.collisionObject1 != null))
                        DebugDeflect.DrawDeflect(d);
            }
            spriteBatch.End();

            // Flashes are drawn in their own additive batch, so they brighten what lies beneath
            // them.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, null, null, null, null, scale);
            foreach (Flash f in flashes) f.Draw(spriteBatch);
            spriteBatch.End();

            // The last batch puts the menu, or the HUD and state screens, above everything else.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, scale);
            if (CurrentMenu != null)
            {
                CurrentMenu.Draw(spriteBatch);
            }
            else
            {
                // The HUD is left out on the menus (level 0) and during the duel test.
                if (level > 0 && !DuelTestRunning) drawHud();
                drawState();
            }
            spriteBatch.End();

            base.Draw(gameTime);
        }

        /// <summary>The background covers the whole back buffer, so no other clear is needed.</summary>
        void drawBackground(Matrix scale)
        {
            if (PerformanceLevel == Performance.Lowest)
            {
                // At the lowest detail the screen is cleared to a plain dark blue instead of
                // drawing a texture.
                GraphicsDevice.Clear(new Color(5, 5, 20));
                return;
            }
            // Outside a game background 0 is used, which also keeps CurrentLevel from being read
            // at level 0.
            int index = level > 0 ? CurrentLevel.BackgroundIndex : 0;
            // The detail levels above Lowest pick the Low, Medium and High columns by subtracting
            // one.
            Texture2D t = backgrounds[index, (int)PerformanceLevel - 1];
            // Opaque blending suits a picture that covers the whole screen; the Low setting
            // samples linearly, the others by nearest point.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque,
                PerformanceLevel == Performance.Low ? SamplerState.LinearClamp : SamplerState.PointClamp, null, null, null, scale);
            // Drawn at the native size, and the matrix stretches it to fill the back buffer.
            spriteBatch.Draw(t, new Rectangle(0, 0, maxX, maxY), Color.White);
            spriteBatch.End();
        }

        void drawText(SpriteFont font, string text, float y, Color color)
        {
            Vector2 size = font.MeasureString(text);
            // Centred across the native width: a 400-pixel-wide text starts at 960 - 200 = 760.
            spriteBatch.DrawString(font, text, new Vector2(maxX / 2f - size.X / 2f, y), color);
        }

        void drawHud()
        {
            Color c = new Color(120, 200, 255);
            if (Status.Mode == PlayerMode.onePlayer)
            {
                spriteBatch.DrawString(fontCoalitionSmaller, "SCORE " + players[0].Score, new Vector2(20, 10), c);
                spriteBatch.DrawString(fontCoalitionSmaller, "LEVEL " + level, new Vector2(maxX / 2f - 60, 10), c);
            }
            for (int i = 0; i < PlayerShips.Length; i++)
            {
                if (PlayerShipTypes[i] == null) continue;
                // Player 1 starts on the right, player 2 on the left.
                float x = i == 0 ? maxX - 320 : 20, y = 10;
                spriteBatch.DrawString(fontCoalitionSmaller, (Status.Mode == PlayerMode.twoPlayer ? "P" + (i + 1) + " " : "") +
                    "LIVES " + players[i].Lives, new Vector2(x, y), c);
                if (PlayerShips[i] != null)
                {
                    // One missile icon for each missile the ship holds, spaced by the texture
                    // width plus 6 pixels, under the lives line.
                    for (int m = 0; m < PlayerShips[i].Missiles; m++)
                    {
                        spriteBatch.Draw(missileTexture, new Vector2(x + m * (missileTexture.Width + 6), y + 40), Color.White);
                    }
                }
            }
            // Active debug modes are listed at the bottom left.
            List<string> modes = new List<string>();
            if (Status.InvincibleMode) modes.Add("INVINCIBLE");
            if (Status.DebugCollisionsMode) modes.Add("COLLISIONS");
            if (Status.StepMode) modes.Add("STEP");
            if (modes.Count > 0)
                spriteBatch.DrawString(fontArial, string.Join(" ", modes), new Vector2(20, maxY - 30), Color.Yellow);
        }

        void drawState()
        {
            switch (Status.State)
            {
                case GameState.paused:
                    drawText(fontCoalition, "PAUSED", maxY / 2f - 40, Color.Orange);
                    drawText(fontCoalitionSmaller, "P to resume, Esc to quit", maxY / 2f + 40, Color.Orange);
                    break;
                case GameState.trialLimit:
                    drawText(fontCoalitionSmall, "Demo mode is over, buy the game already!", maxY / 2f - 20, Color.Red);
                    break;
                case GameState.hiScores:
                    userData.DrawHighScores(spriteBatch);
                    break;
                case GameState.enterHiScore:
                    drawText(fontCoalition, "NEW HIGH SCORE: " + players[0].Score, 300, Color.Gold);
                    drawText(fontCoalitionSmall, "ENTER YOUR NAME", 420, Color.Orange);
                    drawText(fontCoalition, HiScoreName + "_", 500, Color.White);
                    break;
                case GameState.help:
                    drawHelp();
                    break;
            }
            // The banner is drawn only during count-in, level-up and game over, even though
            // _banner may still be set afterwards.
            if (_banner != null && (Status.State == GameState.countIn || Status.State == GameState.levelUp ||
                Status.State == GameState.gameOver))
                _banner.Draw(spriteBatch);
            if (_winBanner != null) _winBanner.Draw(spriteBatch);
        }

        /// <summary>
        /// {0} is filled with the keys of the current control layout when the lines are drawn.
        /// </summary>
        public static string[] HelpLines =
        {
            "Destroy every enemy ship to reach the next level.",
            "",
            "PLAYER 1: {0}",
            "PLAYER 2: W A D, Left Shift gun, Left Ctrl laser, Tab missile",
            "P pauses, Esc in the pause quits the game",
            "",
            "POWERUPS",
            "Health: full health    Energy: full energy    Missile: one more missile",
            "Gun: fast gun for a while    Laser: fast red laser for a while",
            "Life: an extra life    Shield: a shield for a while    Ally: a friendly ship joins you",
            "",
            "PRESS SPACE TO CONTINUE",
        };

        void drawHelp()
        {
            drawText(fontCoalition, "HELP", 100, Color.Red);
            float y = 220;
            foreach (string line in HelpLines)
            {
                // Each line is centred, 50 pixels below the one before, starting at y = 220.
                drawText(fontCoalitionSmaller, string.Format(line, ControlDescriptions[(int)ControlSchema]), y, Color.LightGreen);
                y += 50;
            }
        }
        #endregion
    }
}
