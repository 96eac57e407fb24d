/*
 * Checks that loading the plugin writes every section and setting to the config file and keeps the
 * raise key the user wrote, which then appears in the minigame prompt. It also checks that a
 * Difficulty of 0 still lets the fish move while the bar rises. Everything runs through Host: it
 * builds the scene, loads the plugin and advances frames.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace PeasFishing.Tests
{
    public class LoadingTests
    {
        [Fact]
        public void Awake_WritesEverySetting_AndPlaysWithWhatTheUserWrote()
        {
            // The config holds only a custom raise key and Difficulty 0, so every other entry in
            // the file must come from loading.
            var host = new Host("[Controls]\nRaise Bar Key = Space\n\n[Gameplay]\nDifficulty = 0\n");
            Fish fish = host.AddFish(12f);
            host.AddFloat(10f, host.Player).SetCatch(fish);
            host.Load();

            string file = File.ReadAllText(Host.ConfigPath);
            foreach (string line in new[]
            {
                "[General]", "Enabled = true",
                "[Controls]", "Raise Bar Key = Space", "Shift Hook Assist = true",
                "[Gameplay]", "Difficulty = 0.25", "Bar Size = 0.3", "Seconds To Catch = 5", "Seconds To Lose = 8", "Catch Speed Multiplier = 1.35",
                "[Bar Physics]", "Lift Acceleration = 2.15", "Gravity Acceleration = 2.75", "Max Bar Speed = 0.92", "Bar Damping = 0.55", "Bottom Bounce = 0.26",
                "[UI]", "Show UI = true", "UI Scale = 1",
                "[Fishing Info]", "Nearby Fish Radius = 20",
                "[World Clock]", "Show World Clock = true"
            })
            {
                // Assert.Contains on two strings matches a substring, so each entry only has to
                // appear somewhere in the file text.
                Assert.Contains(line, file);
            }

            host.Run(Host.Step);
            Assert.Contains("Hold Space to raise.\nRelease to let it fall.", host.Labels);

            // Holding Space lifts the bar, and the fish moves: at the unclamped Difficulty of 0
            // its top speed would be 0.
            float fishStart = host.Read("_fishY");
            // Holding Space for 0.3 seconds must lift _barY above 0.35 and change _fishY from its
            // value before the hold.
            host.Run(0.3f, () => true, key: KeyCode.Space);
            Assert.True(host.Read("_barY") > 0.35f);
            Assert.NotEqual(fishStart, host.Read("_fishY"));
        }
    }
}
