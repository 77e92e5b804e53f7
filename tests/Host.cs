using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework.Graphics;
using Newtonsoft.Json.Linq;
using StardewValley;
using StardewModdingAPI;
using StardewModdingAPI.Events;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DiffFileLoading.Tests
{
    /// <summary>
    /// Drives the mod as the game would, on a temporary copy of the mod's folder. MonoGame wants one
    /// Game and all graphics work on the thread that made it, so one shared thread does that work.
    /// </summary>
    sealed class Host : IDisposable
    {
        private static readonly BlockingCollection<Action> graphicsWork = new BlockingCollection<Action>();

        static Host()
        {
            // The thread must not touch Host's statics: they are not ready until this returns.
            BlockingCollection<Action> work = graphicsWork;
            Thread thread = new Thread(() =>
            {
                foreach (Action action in work.GetConsumingEnumerable())
                    action();
            });
            thread.IsBackground = true;
            thread.Start();
            OnGraphicsThread(() => new Game1().RunOneFrame());
        }

        public static void OnGraphicsThread(Action action)
        {
            ExceptionDispatchInfo error = null;
            using ManualResetEventSlim done = new ManualResetEventSlim();
            graphicsWork.Add(() =>
            {
                try { action(); }
                catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                done.Set();
            });
            done.Wait();
            error?.Throw();
        }

        public readonly string Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        public FileLoadingMain Mod;
        private readonly Dictionary<string, NPC> world = new Dictionary<string, NPC>();

        /// <summary>
        /// The temporary folder starts as the shipped one: a blank image pair for every villager.
        /// </summary>
        public Host()
        {
            foreach (string kind in new[] { "Sprites", "Portraits" })
                foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, kind), "*", SearchOption.AllDirectories))
                {
                    string target = Path.Combine(Folder, Path.GetRelativePath(AppContext.BaseDirectory, file));
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(file, target);
                }
        }

        /// <summary>
        /// Replaces a villager's images with count pairs. Image i is "i.png": a 16(i+1) by 32
        /// sprite sheet and a square portrait 16(i+1) wide.
        /// </summary>
        public void Images(string name, int count)
        {
            foreach (string kind in new[] { "Sprites", "Portraits" })
            {
                string folder = Path.Combine(Folder, kind, name);
                Directory.Delete(folder, true);
                Directory.CreateDirectory(folder);
                for (int i = 0; i < count; i++)
                {
                    int width = 16 * (i + 1);
                    int height = kind == "Sprites" ? 32 : width;
                    OnGraphicsThread(() =>
                    {
                        using Texture2D texture = new Texture2D(Game1.graphics.GraphicsDevice, width, height);
                        using FileStream file = File.Create(Path.Combine(folder, i + ".png"));
                        texture.SaveAsPng(file, width, height);
                    });
                }
            }
        }

        public void Start(string configJson, params string[] names)
        {
            File.WriteAllText(Path.Combine(Folder, "config.json"), configJson);
            Game1.player = new Farmer();
            Utility.characters.Clear();
            foreach (string name in names)
            {
                world[name] = new NPC(name);
                Utility.characters.Add(world[name]);
            }
            Mod = new FileLoadingMain();
            Mod.Helper = new ModHelper(Folder);
            Mod.Entry(Mod.Helper);
            OnGraphicsThread(GameEvents.RaiseGameLoaded);
        }

        public void Days(int count)
        {
            for (int i = 0; i < count; i++)
                TimeEvents.RaiseDayOfMonthChanged();
        }

        public NPC Npc(string name) => world[name];

        public JObject Config() => JObject.Parse(File.ReadAllText(Path.Combine(Folder, "config.json")));

        /// <summary>
        /// The position, in Directory.GetFiles order, of the images that the villager wears. The
        /// sprite and the portrait must stand at the same position.
        /// </summary>
        public int Worn(string name)
        {
            int sprite = Position(name, "Sprites", world[name].sprite.Texture.Width);
            Assert.Equal(sprite, Position(name, "Portraits", world[name].Portrait.Width));
            return sprite;
        }

        private int Position(string name, string kind, int width)
        {
            string[] files = Directory.GetFiles(Path.Combine(Folder, kind, name));
            return Array.IndexOf(files, Path.Combine(Folder, kind, name, (width / 16 - 1) + ".png"));
        }

        public void Dispose()
        {
            if (Mod != null)
            {
                GameEvents.GameLoaded -= Mod.GameLoaded;
                TimeEvents.DayOfMonthChanged -= Mod.AfterDayChange;
                SaveEvents.AfterSave -= Mod.playerSaved;
            }
            Directory.Delete(Folder, true);
        }
    }
}
