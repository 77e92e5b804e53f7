/*
 * Each test drives FileLoadingMain through a fresh Host, which works on a temporary copy of the
 * mod's folder. The usual order is: write any images with Images, then call Start with the config
 * JSON and the villager names, then advance with Days. Worn then reports which image pair a
 * villager wears. Config keys take the form configNAME, an array of three ints, and loopNAME, a
 * bool; keys that are left out fall back to the defaults of FileLoadingConfig.
 */
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;
using StardewValley;
using StardewModdingAPI.Events;
using Xunit;

namespace DiffFileLoading.Tests
{
    public class JobTests
    {
        [Fact]
        public void StartReadsTheSettingsAndWritesEveryKeyBack()
        {
            using Host host = new Host();
            // Only Alex's two keys are given, so the loop below checks that Start alone writes
            // every FileLoadingConfig property back to config.json, with no save event needed.
            host.Start("{\"configAlex\":[2,1,5],\"loopAlex\":false}");

            JObject written = host.Config();
            Assert.Equal(new[] { 2, 1, 5 }, written["configAlex"].ToObject<int[]>());
            Assert.False((bool)written["loopAlex"]);
            foreach (PropertyInfo property in typeof(FileLoadingConfig).GetProperties())
                Assert.True(written.ContainsKey(property.Name), property.Name);
        }

        [Fact]
        public void StartThrowsWhenARegisteredVillagerHasNoFolder()
        {
            using Host host = new Host();
            // The shipped folders are copied into the temporary folder, so this removes Jodi's
            // portraits while Jodi is not put in the world; Start is still expected to fail.
            Directory.Delete(Path.Combine(host.Folder, "Portraits", "Jodi"), true);

            Assert.Throws<DirectoryNotFoundException>(() => host.Start("{}"));
        }

        [Fact]
        public void EachDayTheVillagerWearsTheNextImagesInFileOrder()
        {
            using Host host = new Host();
            // This gives three pairs, 0.png to 2.png, with widths 16, 32 and 48, which is how Worn
            // tells them apart.
            host.Images("George", 3);
            host.Start("{}", "George");

            for (int day = 0; day < 3; day++)
            {
                host.Days(1);
                // Day 1 gives position 0, day 2 gives 1 and day 3 gives 2, and the sprite frame is
                // set to 12 each time.
                Assert.Equal(day, host.Worn("George"));
                Assert.Equal(12, host.Npc("George").sprite.currentFrame);
            }
        }

        [Fact]
        public void SavingWritesTheProgressOfTheDays()
        {
            using Host host = new Host();
            host.Images("Alex", 2);
            host.Start("{\"configAlex\":[1,0,0]}", "Alex");

            host.Days(4);
            // Four days pass without any change reaching the file; only the AfterSave event below
            // writes [1,1,1].
            Assert.Equal(new[] { 1, 0, 0 }, host.Config()["configAlex"].ToObject<int[]>());
            SaveEvents.RaiseAfterSave();
            Assert.Equal(new[] { 1, 1, 1 }, host.Config()["configAlex"].ToObject<int[]>());
        }
    }

    public class DayChangeRuleTests
    {
        [Fact]
        public void ScheduleCodeOneChangesTheImageOnTheThirdDay()
        {
            using Host host = new Host();
            host.Images("Alex", 2);
            host.Start("{\"configAlex\":[1,0,0]}", "Alex");

            // With schedule code 1, three days keep the first images and the fourth day moves to
            // position 1.
            host.Days(3);
            Assert.Equal(0, host.Worn("Alex"));
            host.Days(1);
            Assert.Equal(1, host.Worn("Alex"));
        }

        [Fact]
        public void HeartCodesCountOnlyRisesAboveTheHighestLevelSeen()
        {
            using Host host = new Host();
            host.Images("Alex", 2);
            host.Images("Penny", 2);
            // Alex's code 5 and Penny's code 6 behave differently when the heart level goes from 0
            // to 1.
            host.Start("{\"configAlex\":[5,0,0],\"configPenny\":[6,0,0]}", "Alex", "Penny");

            host.Days(2);
            Assert.Equal(0, host.Worn("Alex"));
            Game1.player.heartLevels["Alex"] = 1;
            Game1.player.heartLevels["Penny"] = 1;
            host.Days(2);
            Assert.Equal(1, host.Worn("Alex"));
            Assert.Equal(0, host.Worn("Penny"));

            // A drop and a regain is no rise.
            Game1.player.heartLevels["Penny"] = 0;
            // Penny drops to 0 and then regains 1, which does not exceed the highest level seen so
            // far, 1; only a rise to 2 moves her on.
            host.Days(1);
            Game1.player.heartLevels["Penny"] = 1;
            host.Days(2);
            Assert.Equal(0, host.Worn("Penny"));
            Game1.player.heartLevels["Penny"] = 2;
            host.Days(2);
            Assert.Equal(1, host.Worn("Penny"));
        }

        [Fact]
        public void AnUnknownScheduleCodeNeverChangesTheImage()
        {
            using Host host = new Host();
            host.Images("Alex", 2);
            // Four days with code 7 leave Alex at position 0.
            host.Start("{\"configAlex\":[7,0,0]}", "Alex");

            host.Days(4);
            Assert.Equal(0, host.Worn("Alex"));
        }

        [Fact]
        public void WithoutLoopingTheLastImageStaysAndWithItTheImagesWrap()
        {
            using Host host = new Host();
            host.Images("Alex", 2);
            host.Images("Penny", 2);
            // Penny keeps the default looping, so her three days run 0, 1, 0; Alex stops at 1 on
            // day 2 and stays there.
            host.Start("{\"loopAlex\":false}", "Alex", "Penny");

            host.Days(3);
            Assert.Equal(1, host.Worn("Alex"));
            Assert.Equal(0, host.Worn("Penny"));
        }

        [Fact]
        public void AnIndexWithoutImagesLeavesThemAndWithoutLoopingGoesToTheLast()
        {
            using Host host = new Host();
            host.Images("Alex", 2);
            // Alex keeps a 16-wide portrait because image 1 has no portrait.
            File.Delete(Path.Combine(host.Folder, "Portraits", "Alex", "1.png"));
            // George has no images at all, so he gets no sprite.
            host.Images("George", 0);
            host.Images("Sam", 2);
            // Sam's settings hold a 5 although Sam has only two images; with looping off, the test
            // expects the last one, position 1.
            host.Start("{\"configSam\":[0,5,0],\"loopSam\":false,\"loopGeorge\":false}", "Alex", "George", "Sam");

            host.Days(2);
            Assert.Equal(16, host.Npc("Alex").Portrait.Width);
            Assert.Null(host.Npc("George").sprite);
            Assert.Equal(1, host.Worn("Sam"));
        }
    }
}
