/*
 * Holds the player's settings and a high-score table, and saves and loads them as one file in
 * isolated storage with a DataContractSerializer. The score list is marked non-serialized, so
 * serialization callbacks copy it into an array before writing and rebuild the list from that
 * array after reading. Read falls back to a seeded default table when loading fails, and
 * Initialize saves that table straight away. Query methods filter the shared list by difficulty,
 * and DrawHighScores uses them to render three stacked top-five tables.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Runtime.Serialization;

namespace GravityWars
{
    [Serializable]
    public class UserData
    {
        /// <summary>
        /// One table entry. Scores for every difficulty share one list and are told apart by
        /// Difficulty.
        /// </summary>
        [Serializable]
        public class HiScore
        {
            public Microsoft.Xna.Framework.GamerServices.GameDifficulty Difficulty;
            public string PlayerName;
            public int Score;

            public HiScore(Microsoft.Xna.Framework.GamerServices.GameDifficulty difficulty,
                string playerName, int score)
            {
                Difficulty = difficulty; PlayerName = playerName; Score = score;
            }
        }

        /// <summary>
        /// Settings saved with the scores. These defaults apply to a new instance and to the
        /// fallback built by Read.
        /// </summary>
        public Microsoft.Xna.Framework.GamerServices.GameDifficulty Difficulty = Microsoft.Xna.Framework.GamerServices.GameDifficulty.Normal;
        public ControlSchema ControlSchema;
        public Performance Performance = Performance.Normal;
        public string PlayerName = "";
        public int LevelAchieved = 0;
        public float MusicVolume = 1f;
        public float SoundEffectVolume = 1f;

        /// <summary>
        /// Array copy of Scores that exists only around serialization. It is filled just before
        /// writing, cleared right after, and turned back into Scores after loading.
        /// </summary>
        HiScore[] _scoresToSerialize;
        [OnSerializing]
        void OnSerializing(StreamingContext context)
        {
            // Runs before the serializer writes fields, so the non-serialized list is copied into
            // a field that does get written.
            _scoresToSerialize = Scores.ToArray();
        }

        [OnSerialized]
        void OnSerialized(StreamingContext context)
        {
            // Drops the copy so the live data stays only in Scores.
            _scoresToSerialize = null;
        }

        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            // If the loaded data holds no score array, the List constructor throws on null. Read's
            // catch then replaces the data with defaults.
            Scores = new List<HiScore>(_scoresToSerialize);
        }
        /// <summary>
        /// DataContractSerializer does not run the constructor, so after a load this list is set
        /// only by OnDeserialized.
        /// </summary>
        [NonSerialized]
        public List<HiScore> Scores;

        public UserData()
        {
            Scores = new List<HiScore>();
        }

        /// <summary>
        /// Returns all easy entries in stored order, unsorted and not limited to five.
        /// </summary>
        public List<HiScore> EasyScores
        {
            get
            {
                return Scores.Where(s => s.Difficulty == Microsoft.Xna.Framework.GamerServices.GameDifficulty.Easy).ToList();
            }
        }

        /// <summary>
        /// Sorts ascending, reverses to put the highest first, then keeps at most five. The seeded
        /// easy table, for example, yields 2500, 2000, 1500, 1000, 500.
        /// </summary>
        public List<HiScore> DifficultyScores(Microsoft.Xna.Framework.GamerServices.GameDifficulty difficulty)
        {
            // get top five scores from the given difficulty level
            return Scores.Where(s => s.Difficulty == difficulty)
                .OrderBy(s => s.Score).Reverse().Take(5).ToList();
        }

        /// <summary>
        /// Returns the lowest score in the difficulty's top five, e.g. 500 for the seeded table.
        /// Returns 0 while fewer than five entries exist.
        /// </summary>
        public int BottomScore(Microsoft.Xna.Framework.GamerServices.GameDifficulty difficulty)
        {
            var diffScores = DifficultyScores(difficulty);
            if (diffScores.Count < 5) return 0;
            else
                return diffScores.Last().Score;
        }

        /// <summary>
        /// Replaces all scores with five seeded entries per difficulty, from 500 to 2500, resets
        /// the level reached, and saves at once. Difficulty, volumes, name and the other settings
        /// are kept.
        /// </summary>
        public void Initialize()
        {
            Scores.Clear();
            Scores.Add(new HiScore(Microsoft.Xna.Framework.GamerServices.GameDifficulty.Easy, "COMET", 500));
            Scores.Add(new HiScore(Microsoft.Xna.Framework.GamerServices.GameDifficulty.Easy, "ORBIT", 1000));
            Scores.Add(new HiScore(Microsoft.Xna.Framework.GamerServices.GameDifficulty.Easy, "VEGA", 1500));
            Scores.Add(new HiScore(Microsoft.Xna.Framework.GamerServices.GameDifficulty.Easy, "PULSAR", 2000));
            Scores.Add(new HiScore(Microsoft.Xna.Framework.GamerServices.GameDifficulty.Easy, "NOVA", 2500));

            Scores.Add(new HiScore(Microsoft.Xna.Framework.GamerServices.GameDifficulty.Normal, "RIGEL", 500));
            Scores.Add(new HiScore(Microsoft.Xna.Framework.GamerServices.GameDifficulty.Normal, "ASTRO", 1000));
            Scores.Add(new HiScore(Microsoft.Xna.Framework.GamerServices.GameDifficulty.Normal, "LUNA", 1500));
            Scores.Add(new HiScore(Microsoft.Xna.Framework.GamerServices.GameDifficulty.Normal, "QUASAR", 2000));
            Scores.Add(new HiScore(Microsoft.Xna.Framework.GamerServices.GameDifficulty.Normal, "NEBULA", 2500));

            Scores.Add(new HiScore(Microsoft.Xna.Framework.GamerServices.GameDifficulty.Hard, "SOL", 500));
            Scores.Add(new HiScore(Microsoft.Xna.Framework.GamerServices.GameDifficulty.Hard, "TITAN", 1000));
            Scores.Add(new HiScore(Microsoft.Xna.Framework.GamerServices.GameDifficulty.Hard, "ATLAS", 1500));
            Scores.Add(new HiScore(Microsoft.Xna.Framework.GamerServices.GameDifficulty.Hard, "ORION", 2000));
            Scores.Add(new HiScore(Microsoft.Xna.Framework.GamerServices.GameDifficulty.Hard, "ZENITH", 2500));

            LevelAchieved = 0;
            Write(this);
        }

        /// <summary>
        /// FileMode.Create replaces any earlier file. Private fields are written along with public
        /// ones. Any exception is swallowed and only its message goes to GravityWarsGame.Debug, so
        /// callers cannot tell that a save failed.
        /// </summary>
        public static void Write(UserData data)
        {
            using var store = IsolatedStorageFile.GetUserStoreForDomain();
            string fileName = "hs.bin";
            var serializer = new DataContractSerializer(typeof(UserData));

            try
            {
                using (IsolatedStorageFileStream stream =
                    store.OpenFile(fileName, System.IO.FileMode.Create))
                {
                    serializer.WriteObject(stream, data);
                    stream.Close();
                }
            }
            catch(Exception ex)
            {
                GravityWarsGame.Debug = ex.Message;
            }
        }
        /// <summary>
        /// Any failure falls back to fresh defaults, including a missing file (which FileMode.Open
        /// reports by throwing) or unreadable content. Initialize also writes those defaults, so
        /// the next Read finds a file.
        /// </summary>
        public static UserData Read()
        {
            using var store = IsolatedStorageFile.GetUserStoreForDomain();
            UserData data = null;
            var serializer = new DataContractSerializer(typeof(UserData));

            try
            {
                using (IsolatedStorageFileStream stream =
                    store.OpenFile("hs.bin", System.IO.FileMode.Open))
                {
                    data = (UserData)serializer.ReadObject(stream);
                    stream.Close();
                }
            }
            catch 
            { 
                data = new UserData(); 
                data.Initialize(); 
            }
            return data;
        }

        /// <summary>
        /// Draws a title and three sections (easy, normal, hard), each with five ranked rows.
        /// Missing entries show as dashes, so the layout does not change when a table is short.
        /// </summary>
        public void DrawHighScores(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch)
        {
            var easyScores = DifficultyScores(Microsoft.Xna.Framework.GamerServices.GameDifficulty.Easy);
            var normalScores = DifficultyScores(Microsoft.Xna.Framework.GamerServices.GameDifficulty.Normal);
            var hardScores = DifficultyScores(Microsoft.Xna.Framework.GamerServices.GameDifficulty.Hard);

            var font = GravityWarsGame.ThisGame.fontCoalition;
            var fontSmall = GravityWarsGame.ThisGame.fontCoalitionSmall;
            string Name, Score;
            Name = "HIGH SCORES";
            var size = font.MeasureString(Name);
            // Headings are centred on maxX/2 by subtracting half their measured size.
            var loc = new Microsoft.Xna.Framework.Vector2(
                GravityWarsGame.maxX / 2, 50);
            spriteBatch.DrawString(font, Name, loc - (size / 2), new Microsoft.Xna.Framework.Color(50, 255, 50));

            // Rows use fixed columns: rank at x = 500, name at 570, score at 1000. y starts at the
            // centre of the easy heading.
            float x = 500, y = 150;
            Name = "EASY";
            size = fontSmall.MeasureString(Name);
            loc = new Microsoft.Xna.Framework.Vector2(
                GravityWarsGame.maxX / 2, y);

            spriteBatch.DrawString(fontSmall, Name, loc - (size / 2), Microsoft.Xna.Framework.Color.Red);

            for (int i = 0; i < 5; i++)
            {
                // Each row moves down by the height of the section heading measured just before,
                // not by the row text's own height.
                y += size.Y;

                spriteBatch.DrawString(fontSmall, (i + 1).ToString(), new Microsoft.Xna.Framework.Vector2( x , y),
                    Microsoft.Xna.Framework.Color.Green);
                if (i < easyScores.Count)
                {
                    var score = easyScores[i];
                    spriteBatch.DrawString(fontSmall, score.PlayerName, 
                        new Microsoft.Xna.Framework.Vector2(x + 70, y), Microsoft.Xna.Framework.Color.Green);
                    spriteBatch.DrawString(fontSmall, score.Score.ToString(), 
                        new Microsoft.Xna.Framework.Vector2(x+500, y), Microsoft.Xna.Framework.Color.Green);
                }
                else
                {
                    spriteBatch.DrawString(fontSmall, "  -------", 
                        new Microsoft.Xna.Framework.Vector2(x + 70, y), Microsoft.Xna.Framework.Color.Green);
                }
            }

            Name = "NORMAL";
            size = fontSmall.MeasureString(Name);
            // Leaves two line heights below the last easy row before the next heading.
            y += size.Y * 2;
            loc = new Microsoft.Xna.Framework.Vector2(
                GravityWarsGame.maxX / 2, y);
            spriteBatch.DrawString(fontSmall, Name, loc - (size / 2), Microsoft.Xna.Framework.Color.Red);

            for (int i = 0; i < 5; i++)
            {
                y += size.Y;


                spriteBatch.DrawString(fontSmall, (i + 1).ToString(), new Microsoft.Xna.Framework.Vector2(x, y),
                    Microsoft.Xna.Framework.Color.Green);
                if (i < normalScores.Count)
                {
                    var score = normalScores[i];
                    spriteBatch.DrawString(fontSmall, score.PlayerName,
                        new Microsoft.Xna.Framework.Vector2(x + 70, y), Microsoft.Xna.Framework.Color.Green);
                    spriteBatch.DrawString(fontSmall, score.Score.ToString(),
                        new Microsoft.Xna.Framework.Vector2(x + 500, y), Microsoft.Xna.Framework.Color.Green);
                }
                else
                {
                    spriteBatch.DrawString(fontSmall, "  -------",
                        new Microsoft.Xna.Framework.Vector2(x + 70, y), Microsoft.Xna.Framework.Color.Green);
                }
            }

            Name = "HARD";
            size = fontSmall.MeasureString(Name);
            // Same spacing as the normal section: two line heights below the last normal row.
            y += size.Y * 2;
            loc = new Microsoft.Xna.Framework.Vector2(
                GravityWarsGame.maxX / 2, y);
            spriteBatch.DrawString(fontSmall, Name, loc - (size / 2), Microsoft.Xna.Framework.Color.Red);

            for (int i = 0; i < 5; i++)
            {
                y += size.Y;


                spriteBatch.DrawString(fontSmall, (i + 1).ToString(), new Microsoft.Xna.Framework.Vector2(x, y),
                    Microsoft.Xna.Framework.Color.Green);
                if (i < hardScores.Count)
                {
                    var score = hardScores[i];
                    spriteBatch.DrawString(fontSmall, score.PlayerName,
                        new Microsoft.Xna.Framework.Vector2(x + 70, y), Microsoft.Xna.Framework.Color.Green);
                    spriteBatch.DrawString(fontSmall, score.Score.ToString(),
                        new Microsoft.Xna.Framework.Vector2(x + 500, y), Microsoft.Xna.Framework.Color.Green);
                }
                else
                {
                    spriteBatch.DrawString(fontSmall, "  -------",
                        new Microsoft.Xna.Framework.Vector2(x + 70, y), Microsoft.Xna.Framework.Color.Green);
                }
            }

            Name = "PRESS SELECT OR SPACE TO CONTINUE";
            size = fontSmall.MeasureString(Name);
            // The closing prompt is centred two line heights below the last hard row.
            y += size.Y * 2;
            loc = new Microsoft.Xna.Framework.Vector2(
                GravityWarsGame.maxX / 2, y);

            spriteBatch.DrawString(fontSmall, Name, loc - (size / 2), Microsoft.Xna.Framework.Color.Orange);
        }
    }
}
