// Plain stand-in for the game's mod loader: only what the mod calls, and the little a host needs
// to drive it. It is not the real loader.
using System;
using System.IO;
using Newtonsoft.Json;

namespace StardewModdingAPI
{
    public abstract class Mod
    {
        /// <summary>
        /// The loader sets this before it calls Entry.
        /// </summary>
        public IModHelper Helper { get; set; }

        public abstract void Entry(IModHelper helper);
    }

    public interface IModHelper
    {
        string DirectoryPath { get; }
        T ReadConfig<T>() where T : class, new();
        void WriteConfig<T>(T config) where T : class, new();
    }

    /// <summary>
    /// Reads and writes config.json in the mod's folder. A missing file gives the default settings.
    /// </summary>
    public class ModHelper : IModHelper
    {
        public string DirectoryPath { get; }

        public ModHelper(string directoryPath)
        {
            DirectoryPath = directoryPath;
        }

        private string ConfigPath => Path.Combine(DirectoryPath, "config.json");

        public T ReadConfig<T>() where T : class, new()
        {
            if (!File.Exists(ConfigPath))
                return new T();
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(ConfigPath));
        }

        public void WriteConfig<T>(T config) where T : class, new()
        {
            File.WriteAllText(ConfigPath, JsonConvert.SerializeObject(config, Formatting.Indented));
        }
    }
}

namespace StardewModdingAPI.Events
{
    public static class GameEvents
    {
        public static event EventHandler GameLoaded;

        public static void RaiseGameLoaded()
        {
            GameLoaded?.Invoke(null, EventArgs.Empty);
        }
    }

    public static class TimeEvents
    {
        public static event EventHandler DayOfMonthChanged;

        public static void RaiseDayOfMonthChanged()
        {
            DayOfMonthChanged?.Invoke(null, EventArgs.Empty);
        }
    }

    public static class SaveEvents
    {
        public static event EventHandler AfterSave;

        public static void RaiseAfterSave()
        {
            AfterSave?.Invoke(null, EventArgs.Empty);
        }
    }
}
