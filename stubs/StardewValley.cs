// Plain stand-in for the game: only what the mod calls, and the little a host needs to drive it.
// It is not the real game.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace StardewValley
{
    public class Game1 : Game
    {
        public static GraphicsDeviceManager graphics;
        public static Farmer player;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
        }
    }

    public class Farmer
    {
        /// <summary>
        /// Heart level by villager name. The host sets it; a villager never met is not in it.
        /// </summary>
        public Dictionary<string, int> heartLevels = new Dictionary<string, int>();

        public int getFriendshipHeartLevelForNPC(string name)
        {
            return heartLevels.TryGetValue(name, out int level) ? level : 0;
        }
    }

    public class NPC
    {
        public string name;
        public AnimatedSprite sprite;
        public Texture2D Portrait;

        public NPC(string name)
        {
            this.name = name;
        }
    }

    public class AnimatedSprite
    {
        public Texture2D Texture;
        public int currentFrame;
        public int spriteWidth;
        public int spriteHeight;

        public AnimatedSprite(Texture2D texture, int currentFrame, int spriteWidth, int spriteHeight)
        {
            Texture = texture;
            this.currentFrame = currentFrame;
            this.spriteWidth = spriteWidth;
            this.spriteHeight = spriteHeight;
        }
    }

    public static class Utility
    {
        /// <summary>
        /// The villagers that the host put in the world.
        /// </summary>
        public static List<NPC> characters = new List<NPC>();

        public static List<NPC> getAllCharacters()
        {
            return characters;
        }
    }
}
