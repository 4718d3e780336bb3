using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using GravityWars.Trial;
using Xunit;

namespace GravityWars.Tests
{
    /// <summary>
    /// One game, built and driven on one dedicated thread (MonoGame's Texture2D.GetData throws
    /// off the thread that made the game). Tests hand it work and wait for it.
    /// </summary>
    public sealed class GameHost : IDisposable
    {
        readonly BlockingCollection<Action> _work = new BlockingCollection<Action>();
        public GravityWarsGame Game;
        public string[] StartMenuItems;
        public string DataFolder = Path.Combine(Path.GetTempPath(), "gravitywars-tests-" + Guid.NewGuid());

        public GameHost()
        {
            // UserData lives in isolated storage under the user's data folder: keep the tests' apart.
            Directory.CreateDirectory(DataFolder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataFolder);
            Directory.SetCurrentDirectory(DataFolder);
            Thread thread = new Thread(() => { foreach (Action a in _work.GetConsumingEnumerable()) a(); });
            thread.IsBackground = true;
            thread.Start();
            Run(g =>
            {
                Game = new GravityWarsGame(TrialMaker.RunTypes.Trial);
                Game.RunOneFrame();
                StartMenuItems = Game.CurrentMenu == Game.MainMenu
                    ? Game.CurrentMenu.Items.Select(i => i.ItemText).ToArray() : null;
            });
        }

        public void Run(Action<GravityWarsGame> action)
        {
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                _work.Add(() =>
                {
                    try { action(Game); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null) throw new Exception("On the game thread: " + error.Message, error);
        }

        public T Get<T>(Func<GravityWarsGame, T> read)
        {
            T result = default(T);
            Run(g => result = read(g));
            return result;
        }

        public void Frames(int count)
        {
            Run(g => { for (int i = 0; i < count; i++) g.RunOneFrame(); });
        }

        public void Dispose()
        {
            _work.CompleteAdding();
        }
    }

    /// <summary>Each test starts from the main menu of the one game.</summary>
    [Collection("game")]
    public abstract class GameTest
    {
        protected readonly GameHost _host;

        protected GameTest(GameHost host)
        {
            _host = host;
            _host.Run(g => g.ReturnToMainMenu());
        }
    }

    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameHost>
    {
    }
}
