/*
 * Exercises the fishing minigame from bite to outcome. The tests cover which bites start a session
 * and how a full meter lands the fish, into the inventory or in front of the player when there is
 * no room. They also cover how an empty meter frees the fish, and how a session cut short by a
 * destroyed player, float or plugin, or a cleared catch, shows no result message. Host.Stamina
 * reads four stamina values from the float and fish: all zero while a session runs, and 4, 8, 7
 * and 9 once it ends.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace PeasFishing.Tests
{
    public class MinigameTests
    {
        /// <summary>
        /// These are the three result messages; a session that ends early must show none of them.
        /// </summary>
        private static readonly string[] Results = { "You caught:", "Catch complete:", "The fish got away!" };

        [Fact]
        public void Bite_OnOwnFloat_StartsMinigame_AndZeroesStamina()
        {
            var host = new Host();
            Fish fish = host.AddFish(12f);
            FishingFloat bobber = host.AddFloat(10f, host.Player);
            host.Load();
            // Before any catch is set, running 0.1 seconds must not open the minigame.
            host.Run(0.1f);
            Assert.DoesNotContain("PEAS FISHING", host.Labels);

            bobber.SetCatch(fish);
            host.Run(0.25f);
            Assert.Contains("BITE!", host.Labels);
            Assert.Contains("PEAS FISHING", host.Labels);
            // The pattern needs exactly two spaces between CATCH and a whole-number percent, such
            // as "CATCH  0%".
            Assert.Contains(host.Labels, l => System.Text.RegularExpressions.Regex.IsMatch(l, @"^CATCH  \d+%$"));
            // With no config given, the prompt names LeftShift as the raise key.
            Assert.Contains("Hold LeftShift to raise.\nRelease to let it fall.", host.Labels);
            Assert.Equal(new[] { 0f, 0f, 0f, 0f }, Host.Stamina(bobber, fish));
        }

        /// <summary>
        /// A float owned by another player never starts the minigame. An ownerless float starts it
        /// at 50 m but not at 100 m. The player's own float does nothing when Enabled is false. The
        /// float's hooked stamina stays 4 when no session starts and drops to 0 when one does.
        /// </summary>
        [Theory]
        [InlineData("other", 10f, "", false)]
        [InlineData("none", 100f, "", false)]
        [InlineData("none", 50f, "", true)]
        [InlineData("own", 10f, "[General]\nEnabled = false\n", false)]
        public void OnlyOwnFloat_OrOwnerlessWithin80m_StartsMinigame(string owner, float distance, string config, bool starts)
        {
            var host = new Host(config);
            // A null owner makes the float ownerless.
            Character floatOwner = owner == "own" ? host.Player : owner == "other" ? new GameObject("Other").AddComponent<Player>() : null;
            Fish fish = host.AddFish(distance + 2f);
            FishingFloat bobber = host.AddFloat(distance, floatOwner);
            bobber.SetCatch(fish);
            host.Load();
            host.Run(0.5f);
            Assert.Equal(starts, host.Labels.Contains("PEAS FISHING"));
            Assert.Equal(starts ? 0f : 4f, bobber.m_hookedStaminaPerSec);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void FullMeter_LandsFish_InInventory_OrAheadOfPlayerWithoutRoom(bool room)
        {
            // A wide bar, a 2-second catch time and a 3x catch speed let the meter fill within the
            // 10-second run.
            var host = new Host("[Gameplay]\nDifficulty = 0.25\nBar Size = 0.6\nSeconds To Catch = 2\nCatch Speed Multiplier = 3\n");
            // An inventory size of 0 leaves no room, which sends the catch down the "Catch
            // complete:" path.
            host.Player.m_inventorySize = room ? 32 : 0;
            host.Player.transform.position = new Vector3(2f, 0f, 0f);
            Fish fish = host.AddFish(12f);
            FishingFloat bobber = host.AddFloat(10f, host.Player);
            bobber.SetCatch(fish);
            host.Load();

            string result = room ? "You caught:" : "Catch complete:";
            // The key is held while the fish is above the bar, so the bar chases it until the
            // result label appears.
            Assert.True(host.Run(10f, () => host.Read("_fishY") > host.Read("_barY"), () => host.Labels.Contains(result)));
            Assert.Contains("fish perch", host.Labels);
            if (room)
            {
                Assert.Same(fish.m_itemDrop.m_itemData, Assert.Single(host.Player.m_inventory));
                // Unity's overloaded == reports a destroyed object as null, so the landed fish
                // object must be gone.
                Assert.True(fish == null);
                // Only the float's two values are compared, since the fish has been destroyed.
                Assert.Equal(new[] { 4f, 8f }, Host.Stamina(bobber, fish).Take(2));
            }
            else
            {
                Assert.Empty(host.Player.m_inventory);
                // With the player at (2, 0, 0), the fish and float are expected 0.8 above it and
                // 1.1 along +z.
                var ahead = new Vector3(2f, 0.8f, 1.1f);
                Assert.Equal(ahead, fish.transform.position);
                Assert.Equal(ahead, bobber.transform.position);
                Assert.Equal(new[] { 4f, 8f, 7f, 9f }, Host.Stamina(bobber, fish));
                // Half a second later the result message is still shown, while the minigame panel
                // has closed.
                host.Run(0.5f);
                Assert.Contains(result, host.Labels);
                Assert.DoesNotContain("PEAS FISHING", host.Labels);
            }

            // Three more seconds clear the result message.
            host.Run(3f);
            Assert.DoesNotContain(result, host.Labels);
        }

        [Fact]
        public void EmptyMeter_ReleasesFish_AndRestoresStamina()
        {
            // A narrow 0.15 bar and a 3-second loss time let the meter empty within the 5-second
            // run.
            var host = new Host("[Gameplay]\nBar Size = 0.15\nSeconds To Lose = 3\n");
            Fish fish = host.AddFish(12f);
            FishingFloat bobber = host.AddFloat(10f, host.Player);
            bobber.SetCatch(fish);
            host.Load();

            // The key is held while the fish is below the bar, so the bar keeps away from it.
            Assert.True(host.Run(5f, () => host.Read("_fishY") < host.Read("_barY"), () => host.Labels.Contains("The fish got away!")));
            // Losing the fish clears the float's catch.
            Assert.Null(bobber.GetCatch());
            Assert.Empty(host.Player.m_inventory);
            Assert.Equal(new[] { 4f, 8f, 7f, 9f }, Host.Stamina(bobber, fish));
        }

        [Theory]
        [InlineData("player")]
        [InlineData("float")]
        [InlineData("catch")]
        [InlineData("plugin")]
        public void SessionEndsEarly_WithoutResult_AndRestoresWhatRemains(string cause)
        {
            var host = new Host();
            Fish fish = host.AddFish(12f);
            FishingFloat bobber = host.AddFloat(10f, host.Player);
            bobber.SetCatch(fish);
            host.Load();
            host.Run(0.1f);
            Assert.Contains("PEAS FISHING", host.Labels);

            // Each cause removes one part the session depends on while the minigame is open.
            if (cause == "player") Object.Destroy(host.Player.gameObject);
            if (cause == "float") Object.Destroy(bobber.gameObject);
            if (cause == "catch") bobber.SetCatch(null);
            if (cause == "plugin") Object.Destroy(host.Plugin);
            host.Run(0.5f);

            Assert.DoesNotContain("PEAS FISHING", host.Labels);
            Assert.Empty(host.Labels.Intersect(Results));
            // The fish's stamina values return to 7 and 9 in every case, even when the float is
            // destroyed.
            Assert.Equal(new[] { 7f, 9f }, new[] { fish.m_staminaUse, fish.m_escapeStaminaUse });
            if (cause != "float") Assert.Equal(new[] { 4f, 8f }, Host.Stamina(bobber, fish).Take(2));
        }
    }
}
