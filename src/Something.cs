/*
 * Swaps NPC sprites and portraits day by day, using image files stored in per-character folders
 * beside the mod, and keeps each character's progress in the mod's config file. Entry reads the
 * config and builds one NPCImageInfo per listed character from its saved three-number state. It
 * writes that state straight back and lists the files in Sprites/<name> and Portraits/<name>. When
 * the game loads, GameLoaded reads those files into textures; on each day change, AfterDayChange
 * applies the current image to matching NPCs and then lets each character's schedule decide
 * whether to move on. After every save, the live state is copied back into the config and written
 * out.
 */
using StardewValley;
using StardewModdingAPI;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using System.IO;
using System;
using StardewModdingAPI.Events;

namespace DiffFileLoading
{
    /// <summary>
    /// Serialized settings and progress, read and written through the SMAPI helper; SaveCharacters
    /// overwrites the arrays with live state before each write.
    /// </summary>
    public class FileLoadingConfig
    {
        /// <summary>
        /// Each array holds, in order, the schedule code, the current image index and the change
        /// counter, the order the NPCImageInfo constructor reads and returnIntInfo writes. The
        /// default of three zeros means schedule code 0 (change every day), starting at the first
        /// image.
        /// </summary>
        public int[] configPlayer { get; set; } = new int[3];
        public int[] configAbigail { get; set; } = new int[3];
        public int[] configAlex { get; set; } = new int[3];
        public int[] configCaroline { get; set; } = new int[3];
        public int[] configClint { get; set; } = new int[3];
        public int[] configDemetrius { get; set; } = new int[3];
        public int[] configElliott { get; set; } = new int[3];
        public int[] configEmily { get; set; } = new int[3];
        public int[] configEvelyn { get; set; } = new int[3];
        public int[] configGeorge { get; set; } = new int[3];
        public int[] configGus { get; set; } = new int[3];
        public int[] configHaley { get; set; } = new int[3];
        public int[] configHarvey { get; set; } = new int[3];
        public int[] configJas { get; set; } = new int[3];
        public int[] configJodi { get; set; } = new int[3];
        public int[] configKent { get; set; } = new int[3];
        public int[] configLeah { get; set; } = new int[3];
        public int[] configLewis { get; set; } = new int[3];
        public int[] configLinus { get; set; } = new int[3];
        public int[] configMarnie { get; set; } = new int[3];
        public int[] configMaru { get; set; } = new int[3];
        public int[] configPam { get; set; } = new int[3];
        public int[] configPenny { get; set; } = new int[3];
        public int[] configPierre { get; set; } = new int[3];
        public int[] configRobin { get; set; } = new int[3];
        public int[] configSam { get; set; } = new int[3];
        public int[] configSebastian { get; set; } = new int[3];
        public int[] configShane { get; set; } = new int[3];
        public int[] configVincent { get; set; } = new int[3];
        public int[] configWilly { get; set; } = new int[3];
        public int[] configSandy { get; set; } = new int[3];
        public int[] configWizard { get; set; } = new int[3];
        public int[] configDwarf { get; set; } = new int[3];
        public int[] configKrobus { get; set; } = new int[3];

        /// <summary>
        /// When true, a character whose index passes its last sprite file starts again at the
        /// first; the default is true for every character.
        /// </summary>
        public bool loopPlayer { get; set; } = true;
        public bool loopAbigail { get; set; } = true;
        public bool loopAlex { get; set; } = true;
        public bool loopCaroline { get; set; } = true;
        public bool loopClint { get; set; } = true;
        public bool loopDemetrius { get; set; } = true;
        public bool loopElliott { get; set; } = true;
        public bool loopEmily { get; set; } = true;
        public bool loopEvelyn { get; set; } = true;
        public bool loopGeorge { get; set; } = true;
        public bool loopGus { get; set; } = true;
        public bool loopHaley { get; set; } = true;
        public bool loopHarvey { get; set; } = true;
        public bool loopJas { get; set; } = true;
        public bool loopJodi { get; set; } = true;
        public bool loopKent { get; set; } = true;
        public bool loopLeah { get; set; } = true;
        public bool loopLewis { get; set; } = true;
        public bool loopLinus { get; set; } = true;
        public bool loopMarnie { get; set; } = true;
        public bool loopMaru { get; set; } = true;
        public bool loopPam { get; set; } = true;
        public bool loopPenny { get; set; } = true;
        public bool loopPierre { get; set; } = true;
        public bool loopRobin { get; set; } = true;
        public bool loopSam { get; set; } = true;
        public bool loopSebastian { get; set; } = true;
        public bool loopShane { get; set; } = true;
        public bool loopVincent { get; set; } = true;
        public bool loopWilly { get; set; } = true;
        public bool loopSandy { get; set; } = true;
        public bool loopWizard { get; set; } = true;
        public bool loopDwarf { get; set; } = true;
        public bool loopKrobus { get; set; } = true;

    }
    /// <summary>
    /// The handlers share npcFiles and the static config. The list's order is the order in which
    /// characters are processed on load, on day change and on save.
    /// </summary>
    public class FileLoadingMain : Mod
    {
        /// <summary>
        /// Filled once by AddCharacters in Entry; each entry pairs an in-game NPC name with its
        /// image files and schedule state.
        /// </summary>
        private List<NPCImageInfo> npcFiles = new List<NPCImageInfo>();

        /// <summary>
        /// Static, so the whole mod shares a single config instance; AddCharacters reads from it
        /// and SaveCharacters writes into it.
        /// </summary>
        public static FileLoadingConfig config;
        /// <summary>
        /// Order matters: the config must be read before AddCharacters, which takes its arrays. The
        /// file lists must be set before GameLoaded, which sizes the image arrays from them. The
        /// event handlers are attached first but only fire later.
        /// </summary>
        public override void Entry(IModHelper helper)
        {
            GameEvents.GameLoaded += GameLoaded;
            TimeEvents.DayOfMonthChanged += AfterDayChange;
            SaveEvents.AfterSave += playerSaved;

            // When no config file exists, SMAPI's ReadConfig returns a default instance, so every
            // character starts with all-zero state and looping on.
            config = helper.ReadConfig<FileLoadingConfig>();
            AddCharacters();
            // Writes the state just read back at once, which also creates the config file on a
            // first run.
            SaveCharacters();
            
            foreach (NPCImageInfo character in npcFiles)
            {
                // Directory.GetFiles throws when a folder is missing, so each listed character
                // needs both a Sprites and a Portraits folder. Index positions follow the order in
                // which GetFiles returns the files.
                character.pathSprites = Directory.GetFiles(Path.Combine(helper.DirectoryPath, "Sprites", character.name));
                character.pathPortraits = Directory.GetFiles(Path.Combine(helper.DirectoryPath, "Portraits", character.name));
            }
        }

        /// <summary>
        /// Loads file i into slot i of the matching image array, so a single index picks the same
        /// file position among both sprites and portraits.
        /// </summary>
        public void GameLoaded(object sender, EventArgs args)
        {
            foreach(NPCImageInfo character in npcFiles)
            {
                // Must run before the loops: it sizes the sprite and portrait arrays to the file
                // counts and records the starting heart level that later heart checks compare
                // against.
                character.setUpSprites();
                for (int i = 0; i < character.pathSprites.Length; i++)
                {
                    stream = new FileStream(character.pathSprites[i], FileMode.Open);
                    // Each sprite sheet is cut into 16 by 32 pixel frames, starting at the
                    // character's currentFrame (6, 0 or 12 as set in AddCharacters).
                    character.sprites[i] = new AnimatedSprite(Texture2D.FromStream(Game1.graphics.GraphicsDevice, stream), character.currentFrame, 16, 32);
                    stream.Close();
                }
                for (int i = 0; i < character.pathPortraits.Length; i++)
                {
                    stream = new FileStream(character.pathPortraits[i], FileMode.Open);
                    character.portraits[i] = Texture2D.FromStream(Game1.graphics.GraphicsDevice, stream);
                    stream.Close();
                }

            }
            // Every stream opened above is already closed. If no file was opened at all, stream is
            // still null here.
            stream?.Close();
        }

        /// <summary>
        /// Shared by both loading loops in GameLoaded; each file's stream is assigned here and
        /// closed before the next file is opened.
        /// </summary>
        FileStream stream;
        /// <summary>
        /// The image is applied before the index is advanced, so a change decided on one day change
        /// shows on the next. A listed character that matches no NPC is never advanced, and a name
        /// that appears more than once among the NPCs advances its character once per match.
        /// </summary>
        public void AfterDayChange(object sender, EventArgs args)
        {
            NPC[] npcs = Utility.getAllCharacters().ToArray();

            foreach (NPC npc in npcs)
            {
                foreach (NPCImageInfo character in npcFiles)
                {
                    if (npc.name == character.name)
                    {
                        character.setImage(npc);
                        character.incrementIndex();
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the config file in step with progress made since the last save.
        /// </summary>
        public void playerSaved(object sender, EventArgs args)
        {
            SaveCharacters();
        }

        /// <summary>
        /// The number after each name is that character's starting AnimatedSprite frame. Each name
        /// must match both the NPC's in-game name and its folder names. Each config array must hold
        /// at least three numbers, since the constructor reads indexes 0 to 2.
        /// </summary>
        public void AddCharacters()
        {
            npcFiles.Add(new NPCImageInfo("Alex", 6, config.configAlex, config.loopAlex));
            npcFiles.Add(new NPCImageInfo("Penny", 6, config.configPenny, config.loopPenny));
            npcFiles.Add(new NPCImageInfo("Sam", 6, config.configSam, config.loopSam));
            npcFiles.Add(new NPCImageInfo("Abigail", 6, config.configAbigail, config.loopAbigail));
            npcFiles.Add(new NPCImageInfo("Maru", 6, config.configMaru, config.loopMaru));
            npcFiles.Add(new NPCImageInfo("Robin", 6, config.configRobin, config.loopRobin));
            npcFiles.Add(new NPCImageInfo("Demetrius", 6, config.configDemetrius, config.loopDemetrius));
            npcFiles.Add(new NPCImageInfo("Sebastian", 6, config.configSebastian, config.loopSebastian));
            npcFiles.Add(new NPCImageInfo("Shane", 6, config.configShane, config.loopShane));
            npcFiles.Add(new NPCImageInfo("Marnie", 0, config.configMarnie, config.loopMarnie));
            npcFiles.Add(new NPCImageInfo("Haley", 6, config.configHaley, config.loopHaley));
            npcFiles.Add(new NPCImageInfo("Harvey", 6, config.configHarvey, config.loopHarvey));
            npcFiles.Add(new NPCImageInfo("Leah", 6, config.configLeah, config.loopLeah));
            npcFiles.Add(new NPCImageInfo("Wizard", 0, config.configWizard, config.loopWizard));
            npcFiles.Add(new NPCImageInfo("Emily", 0, config.configEmily, config.loopEmily));
            npcFiles.Add(new NPCImageInfo("Vincent", 0, config.configVincent, config.loopVincent));
            npcFiles.Add(new NPCImageInfo("Clint", 0, config.configClint, config.loopClint));
            npcFiles.Add(new NPCImageInfo("Pierre", 0, config.configPierre, config.loopPierre));
            npcFiles.Add(new NPCImageInfo("Caroline", 0, config.configCaroline, config.loopCaroline));
            npcFiles.Add(new NPCImageInfo("Gus", 0, config.configGus, config.loopGus));
            npcFiles.Add(new NPCImageInfo("Pam", 0, config.configPam, config.loopPam));
            npcFiles.Add(new NPCImageInfo("Linus", 0, config.configLinus, config.loopLinus));
            npcFiles.Add(new NPCImageInfo("Jas", 0, config.configJas, config.loopJas));
            npcFiles.Add(new NPCImageInfo("Dwarf", 0, config.configDwarf, config.loopDwarf));
            npcFiles.Add(new NPCImageInfo("Willy", 0, config.configWilly, config.loopWilly));
            npcFiles.Add(new NPCImageInfo("George", 12, config.configGeorge, config.loopGeorge));
            npcFiles.Add(new NPCImageInfo("Lewis", 12, config.configLewis, config.loopLewis));
            npcFiles.Add(new NPCImageInfo("Elliott", 12, config.configElliott, config.loopElliott));
            npcFiles.Add(new NPCImageInfo("Jodi", 12, config.configJodi, config.loopJodi));
            
        }

        /// <summary>
        /// Matches each character by name to its config property and stores a fresh array from
        /// returnIntInfo; a character with no branch here keeps whatever the config already held.
        /// WriteConfig then saves the whole config, including the loop flags as they were read.
        /// </summary>
        public void SaveCharacters()
        {
            foreach (NPCImageInfo npc in npcFiles)
            {
                if (npc.name == "Alex")
                {
                    int[] newConfig = npc.returnIntInfo();
                    config.configAlex = newConfig;
                }
                else if (npc.name == "Harvey")
                {
                    int[] newConfig = npc.returnIntInfo();
                    config.configHarvey = newConfig;
                }
                else if (npc.name == "Haley")
                {
                    int[] newConfig = npc.returnIntInfo();
                    config.configHaley = newConfig;
                }
                else if (npc.name == "Leah")
                {
                    int[] newConfig = npc.returnIntInfo();
                    config.configLeah = newConfig;
                }
                else if (npc.name == "Wizard")
                {
                    int[] newConfig = npc.returnIntInfo();
                    config.configWizard = newConfig;
                }
                else if (npc.name == "George")
                {
                    int[] newConfig = npc.returnIntInfo();
                    config.configGeorge = newConfig;
                }
                else if (npc.name == "Evelyn")
                {
                    int[] newConfig = npc.returnIntInfo();
                    config.configEvelyn = newConfig;
                }
                else if (npc.name == "Emily")
                {
                    int[] newConfig = npc.returnIntInfo();
                    config.configEmily = newConfig;
                }
                else if (npc.name == "Vincent")
                {
                    int[] newConfig = npc.returnIntInfo();
                    config.configVincent = newConfig;
                }
                else if (npc.name == "Sam")
                {
                    int[] newConfig = npc.returnIntInfo();
                    config.configSam = newConfig;
                }
                else if (npc.name == "Jodi")
                {
                    int[] newConfig = npc.returnIntInfo();
                    config.configJodi = newConfig;
                }
                else if (npc.name == "Clint")
                {
                    int[] newConfig = npc.returnIntInfo();
                    config.configClint = newConfig;
                }
                else if (npc.name == "Lewis")
                {
                    int[] newConfig = npc.returnIntInfo();
                    config.configLewis = newConfig;
                }
                else if (npc.name == "Pierre")
                {
                    int[] newConfig = npc.returnIntInfo();
                    config.configPierre = newConfig;
                }
                else if (npc.name == "Caroline")
                {
                    int[] newConfig = npc.returnIntInfo();
                    config.configCaroline = newConfig;
                }
                else if (npc.name == "Abigail")
                {
                    int[] newConfig = npc.returnIntInfo();
                    config.configAbigail = newConfig;
                }
                else if (npc.name == "Gus")
                {
                    int[] newConfig = npc.returnIntInfo();
                    config.configGus = newConfig;
                }
                else if (npc.name == "Penny")
                {
                    int[] newConfig = npc.returnIntInfo();
                    config.configPenny = newConfig;
                }
                else if (npc.name == "Pam")
                {
                    int[] newConfig = npc.returnIntInfo();
                    config.configPam = newConfig;
                }
                else if (npc.name == "Elliott")
                {
                    int[] newConfig = npc.returnIntInfo();
                    config.configElliott = newConfig;
                }
                else if (npc.name == "Maru")
                {
                    int[] newConfig = npc.returnIntInfo();
                    config.configMaru = newConfig;
                }
                else if (npc.name == "Demetrius")
                {
                    int[] newConfig = npc.returnIntInfo();
                    config.configDemetrius = newConfig;
                }
                else if (npc.name == "Robin")
                {
                    int[] newConfig = npc.returnIntInfo();
                    config.configRobin = newConfig;
                }
                else if (npc.name == "Sebastian")
                {
                    int[] newConfig = npc.returnIntInfo();
                    config.configSebastian = newConfig;
                }
                else if (npc.name == "Linus")
                {
                    int[] newConfig = npc.returnIntInfo();
                    config.configLinus = newConfig;
                }
                else if (npc.name == "Jas")
                {
                    int[] newConfig = npc.returnIntInfo();
                    config.configJas = newConfig;
                }
                else if (npc.name == "Marnie")
                {
                    int[] newConfig = npc.returnIntInfo();
                    config.configMarnie = newConfig;
                }
                else if (npc.name == "Shane")
                {
                    int[] newConfig = npc.returnIntInfo();
                    config.configShane = newConfig;
                }
                else if (npc.name == "Dwarf")
                {
                    int[] newConfig = npc.returnIntInfo();
                    config.configDwarf = newConfig;
                }
                else if (npc.name == "Willy")
                {
                    int[] newConfig = npc.returnIntInfo();
                    config.configWilly = newConfig;
                }
            }
            Helper.WriteConfig(config);
        }
    }

    /// <summary>
    /// Per-character state: the file lists, the loaded images, the index of the image in use, and
    /// the schedule that decides when that index moves on.
    /// </summary>
    class NPCImageInfo
    {
        /// <summary>
        /// Used both as the folder name under Sprites and Portraits and to match NPC.name in
        /// AfterDayChange.
        /// </summary>
        public string name;
        /// <summary>
        /// Passed to AnimatedSprite as the starting frame for every sprite sheet of this character.
        /// </summary>
        public int currentFrame;
        //0: The file will change imeadetly after the day has elapsed.
        //1: The file will change every 3 days.
        //2: The file will change every 7 days.
        //3: The file will change every 28 days.
        //4: The file will change every 112 days.
        //5: The file will change whenever their relationship hearts go up.
        //6: The file will change every 2 times their relationship hearts are changed.
        public int scheduleCode;
        /// <summary>
        /// The count of these paths bounds currentIndex in incrementIndex; the portrait list is not
        /// consulted there.
        /// </summary>
        public string[] pathSprites;
        public string[] pathPortraits;
        public AnimatedSprite[] sprites;
        public Texture2D[] portraits;
        /// <summary>
        /// Position of the image in use within the sprite and portrait arrays; saved and restored
        /// through the config.
        /// </summary>
        public int currentIndex;
        /// <summary>
        /// Counts day changes for codes 1 to 4, or heart rises for code 6; reset to 0 whenever the
        /// index changes.
        /// </summary>
        public int checkNum;
        /// <summary>
        /// Highest heart level seen so far. A drop is not stored, so after falling from 4 hearts to
        /// 3 the level must pass 4 again to count as a rise.
        /// </summary>
        int heartLevel;
        /// <summary>
        /// Chooses between wrapping to the first image and holding the last one when the index runs
        /// past the sprite files.
        /// </summary>
        bool isLooping;

        /// <summary>
        /// savedInfo is read as schedule code, index and counter, the same order returnIntInfo
        /// produces.
        /// </summary>
        public NPCImageInfo(string name, int currentFrame, int[] savedInfo, bool looping)
        {
            this.name = name;
            this.currentFrame = currentFrame;
            this.scheduleCode = savedInfo[0];
            this.currentIndex = savedInfo[1];
            this.checkNum = savedInfo[2];
            this.isLooping = looping;
        }

        /// <summary>
        /// Needs pathSprites and pathPortraits already set by Entry. It also resets the heart
        /// baseline, so rises gained before loading do not count as changes.
        /// </summary>
        public void setUpSprites()
        {
            sprites = new AnimatedSprite[pathSprites.Length];
            portraits = new Texture2D[pathPortraits.Length];
            heartLevel = Game1.player.getFriendshipHeartLevelForNPC(name);
        }
        /// <summary>
        /// Where currentIndex has no loaded sprite or portrait, as with fewer portrait files than
        /// sprite files, an empty folder or a saved index past the file count, that image is left
        /// as it was.
        /// </summary>
        public void setImage(NPC npc)
        {
            // The bounds checks keep a saved index larger than the file count from throwing.
            if (currentIndex < sprites.Length)
                npc.sprite = sprites[currentIndex];
            if (currentIndex < portraits.Length)
                npc.Portrait = portraits[currentIndex];
        }
        /// <summary>
        /// The counter resets on every change. With looping turned off, an index that reaches or
        /// passes the end goes to the last sprite and stays there.
        /// </summary>
        public void incrementIndex()
        {
            // checkChange both decides and updates the counters, so it runs only once per day
            // change for each matching NPC.
            if (checkChange())
            {
                checkNum = 0;
                currentIndex++;
                // Example with three sprite files: an index of 2 moves to 3, which is past the
                // end, so with looping on it wraps to 0 and with looping off it returns to 2. With
                // no sprite files, Math.Max keeps the index at 0.
                if (currentIndex >= pathSprites.Length)
                {
                    if (isLooping)
                    {
                        currentIndex = 0;
                    }
                    else
                        currentIndex = Math.Max(pathSprites.Length - 1, 0);
                }
            }
        }

        /// <summary>
        /// Has side effects: codes 1 to 4 and 6 raise checkNum, and codes 5 and 6 may raise
        /// heartLevel. Calling it more than once a day would therefore speed up every schedule.
        /// </summary>
        public bool checkChange()
        {
            switch (scheduleCode)
            {
                case 0:
                    return true;
                // Example for code 1: starting from 0, the counter reads 1 and then 2 on the first
                // two days with no change, and 3 on the third day, which returns true;
                // incrementIndex then resets it to 0. Codes 2 to 4 work the same way with 7, 28
                // and 112.
                case 1:
                    checkNum++;
                    if (checkNum >= 3)
                        return true;
                    else
                        return false;
                case 2:
                    checkNum++;
                    if (checkNum >= 7)
                        return true;
                    else
                        return false;
                case 3:
                    checkNum++;
                    if (checkNum >= 28)
                        return true;
                    else
                        return false;
                case 4:
                    checkNum++;
                    if (checkNum >= 112)
                        return true;
                    else
                        return false;
                // Code 5 uses no counter. Any day on which the heart level has risen since the
                // last check causes a change, however many hearts were gained.
                case 5:
                    if (hasRelationshipChanged())
                        return true;
                    else
                        return false;
                // At most one rise is counted per day, so the second day with a rise returns true.
                // The counter is checked even on days without a rise, so a saved counter already
                // at 2 or more changes on the next day change.
                case 6:
                    if (hasRelationshipChanged())
                        checkNum++;
                    if (checkNum >= 2)
                        return true;
                    else
                        return false;
                // Any other code never changes the image.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns true only when the current heart level is above the stored one. It then stores
        /// the new level, so the same rise is not counted twice.
        /// </summary>
        public bool hasRelationshipChanged()
        {
            if (heartLevel < Game1.player.getFriendshipHeartLevelForNPC(name))
            {
                heartLevel = Game1.player.getFriendshipHeartLevelForNPC(name);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Packs the state in the order the constructor reads it, so a save and reload round trip
        /// restores the same schedule, index and counter.
        /// </summary>
        public int[] returnIntInfo()
        {
            return new int[] { scheduleCode, currentIndex, checkNum };
        }
    
    }
}
