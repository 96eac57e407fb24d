/*
 * Checks what the overlay draws. This covers the nearby-fish count and bait line, how the show
 * settings and a missing local player hide the panel or clock, and Shift hook assist hooking the
 * nearest fish at most once per press. It also covers the world clock's day, time and phase, with
 * placeholders until an EnvMan exists.
 */
using Xunit;

namespace PeasFishing.Tests
{
    public class PanelTests
    {
        /// <summary>
        /// Besides the fish at the bait, every case adds fish at -5 and 50. With the float at 15,
        /// the count is atBait + 1: two bait fish at 15 and 16 plus the one at -5 give 3, and the
        /// fish at 50 is not counted. At 90 neither the float's fish nor the float itself is in
        /// reach.
        /// </summary>
        [Theory]
        [InlineData(15f, 0, 1, "Waiting for interest...")]
        [InlineData(15f, 1, 2, "A fish is checking the bait...")]
        [InlineData(15f, 2, 3, "2 fish are checking the bait...")]
        [InlineData(90f, 1, 1, "Waiting for interest...")]
        public void NearbyPanel_CountsFishNearPlayer_AndAtTheNearestFloatWithin80m(float floatDistance, int atBait, int nearby, string baitLine)
        {
            var host = new Host();
            host.AddFloat(floatDistance, host.Player);
            for (int i = 0; i < atBait; i++) host.AddFish(floatDistance + i);
            host.AddFish(-5f);
            host.AddFish(50f);
            host.Load();
            host.Run(0.1f);
            Assert.Contains("FISH NEARBY  " + nearby, host.Labels);
            Assert.Contains(baitLine, host.Labels);
        }

        [Theory]
        [InlineData("[UI]\nShow UI = false\n", true, false, true)]
        [InlineData("[World Clock]\nShow World Clock = false\n", true, true, false)]
        [InlineData("", false, false, false)]
        public void ShowSettings_AndLocalPlayer_DecideWhatIsDrawn(string config, bool localPlayer, bool panel, bool clock)
        {
            var host = new Host(config);
            host.AddEnvMan(3, 0.5f);
            host.AddFish(5f);
            // Clearing the local player hides the panel and the clock together.
            if (!localPlayer) Player.m_localPlayer = null;
            host.Load();
            host.Run(0.1f);
            // The single fish at 5 gives a count of 1.
            Assert.Equal(panel, host.Labels.Contains("FISH NEARBY  1"));
            Assert.Equal(clock, host.Labels.Contains("DAY 3"));
        }

        [Fact]
        public void RaiseKeyDown_HooksNearestFish_OnceWhileHeld()
        {
            var host = new Host();
            FishingFloat bobber = host.AddFloat(10f, host.Player);
            host.AddFish(14f);
            Fish nearest = host.AddFish(11f);
            host.Load();
            host.Run(0.1f);

            // Holding the key hooks the fish at 11 rather than the one at 14.
            host.Run(0.2f, () => true);
            Assert.Same(nearest, bobber.GetCatch());
            Assert.Contains("PEAS FISHING", host.Labels);

            bobber.SetCatch(null);
            // The key stays held after the catch is cleared, so no new fish is hooked until it is
            // pressed again.
            host.Run(0.5f, () => true);
            Assert.Null(bobber.GetCatch());
        }

        /// <summary>
        /// The first case has assist off at 10 m; the second has assist on but the float at 90 m.
        /// </summary>
        [Theory]
        [InlineData("[Controls]\nShift Hook Assist = false\n", 10f)]
        [InlineData("", 90f)]
        public void HookAssist_OffOrOutOfReach_HooksNothing(string config, float floatDistance)
        {
            var host = new Host(config);
            FishingFloat bobber = host.AddFloat(floatDistance, host.Player);
            host.AddFish(floatDistance + 1f);
            host.Load();
            host.Run(0.1f);
            host.Run(0.3f, () => true);
            Assert.Null(bobber.GetCatch());
        }

        /// <summary>
        /// A day fraction of 0.79 is 18.96 hours, or 18 hours 57.6 minutes, shown as 18:57, so
        /// minutes are cut down rather than rounded.
        /// </summary>
        [Theory]
        [InlineData(0.5f, "12:00", "DAYLIGHT")]
        [InlineData(0.79f, "18:57", "NIGHT")]
        public void WorldClock_ShowsDay_Time_AndPhase(float dayFraction, string time, string phase)
        {
            var host = new Host();
            host.AddEnvMan(7, dayFraction);
            host.Load();
            host.Run(0.1f);
            Assert.Contains("DAY 7", host.Labels);
            Assert.Contains(time, host.Labels);
            Assert.Contains(phase, host.Labels);
        }

        [Fact]
        public void WorldClock_ShowsPlaceholders_UntilEnvManIsRead()
        {
            var host = new Host();
            host.Load();
            host.Run(0.1f);
            Assert.Contains("WORLD", host.Labels);
            Assert.Contains("--:--", host.Labels);

            host.AddEnvMan(2, 0.25f);
            // A day fraction of 0.25 reads as 06:00 once the new EnvMan is picked up within the
            // 0.4-second run.
            host.Run(0.4f);
            Assert.Contains("DAY 2", host.Labels);
            Assert.Contains("06:00", host.Labels);
        }
    }
}
