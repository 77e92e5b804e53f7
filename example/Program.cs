// Example host: plays the part of the game and its mod loader for the mod, and no more.
using System;
using System.IO;
using StardewValley;
using StardewModdingAPI;
using StardewModdingAPI.Events;

namespace DiffFileLoading.Example
{
    public static class Program
    {
        /// <summary>
        /// Arguments: [--dir MOD_FOLDER] NAME... The villagers named are put in the world. The mod's
        /// folder is the one its files were built into, unless --dir gives another.
        /// </summary>
        public static void Main(string[] args)
        {
            // The default folder is the one that holds the assembly containing FileLoadingMain.
            string directory = Path.GetDirectoryName(typeof(FileLoadingMain).Assembly.Location);
            int first = 0;
            // "--dir" needs a value after it: run alone, as "--dir" with nothing else, it is taken
            // as a villager name.
            if (args.Length > 1 && args[0] == "--dir")
            {
                directory = Path.GetFullPath(args[1]);
                first = 2;
            }
            // Villagers are added before Entry and GameLoaded, so the mod finds them when it
            // starts.
            for (int i = first; i < args.Length; i++)
                Utility.characters.Add(new NPC(args[i]));

            using Game1 game = new Game1();
            // One frame is run so that the graphics device managed by Game1.graphics exists before
            // the mod loads any images.
            game.RunOneFrame();
            // The player must exist before the day events, since heart levels are read from
            // Game1.player.
            Game1.player = new Farmer();

            FileLoadingMain mod = new FileLoadingMain();
            // Helper is set before Entry, as the Mod contract requires, and GameLoaded is raised
            // only after Entry, so any handlers that Entry attaches receive it.
            mod.Helper = new ModHelper(directory);
            mod.Entry(mod.Helper);
            GameEvents.RaiseGameLoaded();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // Empty entries are dropped, so extra spaces are ignored and a blank line prints
                // nothing.
                string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 1 && words[0] == "day")
                {
                    TimeEvents.RaiseDayOfMonthChanged();
                    foreach (NPC npc in Utility.getAllCharacters())
                        Console.WriteLine(Describe(npc));
                }
                else if (words.Length == 3 && words[0] == "hearts" && int.TryParse(words[2], out int hearts))
                    Game1.player.heartLevels[words[1]] = hearts;
                else if (words.Length == 1 && words[0] == "save")
                {
                    SaveEvents.RaiseAfterSave();
                    // This prints the config path without checking that anything was written.
                    Console.WriteLine("saved " + Path.Combine(directory, "config.json"));
                }
                else if (words.Length > 0)
                    Console.WriteLine("commands: day, hearts NAME N, save");
            }
        }

        private static string Describe(NPC npc)
        {
            // Sprite and Portrait are checked separately because each can still be null.
            if (npc.sprite == null)
                return npc.name + ": no images yet";
            return $"{npc.name}: sprite {npc.sprite.Texture.Width}x{npc.sprite.Texture.Height} frame {npc.sprite.currentFrame}, "
                + (npc.Portrait == null ? "no portrait yet" : $"portrait {npc.Portrait.Width}x{npc.Portrait.Height}");
        }
    }
}
