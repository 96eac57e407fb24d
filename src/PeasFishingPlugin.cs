/*
 * Runs a timing minigame whenever a fishing float belonging to, or near, the local player holds a
 * fish, and decides the catch from that minigame. Update drives it: each frame it refreshes the
 * world clock and the fish-nearby counters and checks the hook-assist key. It then either polls
 * for a hooked fish every 0.2 seconds or, during a session, moves the fish and the player's bar
 * and fills or drains the catch meter. BeginSession stores the float and fish and zeroes their
 * stamina fields, keeping the old values; EndSession writes them back and clears the session, and
 * both CatchFish and LoseFish finish through it. Game members are mostly reached by reflection
 * inside try blocks that swallow errors, and OnGUI draws everything from the state fields in a
 * scaled GUI space.
 */
using System;
using System.Linq;
using System.Reflection;
using BepInEx;
using BepInEx.Configuration;
using UnityEngine;

namespace PeasFishing
{
    /// <summary>
    /// PeasFishing adds a Stardew-style active catch area to Valheim fishing.
    /// </summary>
    [BepInPlugin(PluginGuid, PluginName, PluginVersion)]
    public sealed class PeasFishingPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// The BepInPlugin attribute on the class takes these three constants as the plugin's id,
        /// name and version.
        /// </summary>
        public const string PluginGuid = "callalor.peasfishing";
        public const string PluginName = "PeasFishing";
        public const string PluginVersion = "0.6.1";

        /// <summary>
        /// Assigned in Awake to the running plugin component.
        /// </summary>
        internal static PeasFishingPlugin Instance;
        /// <summary>
        /// Bound in Awake; every use below reads .Value rather than a cached copy, so an edited
        /// setting applies from the next read.
        /// </summary>
        internal static ConfigEntry<bool> Enabled;
        internal static ConfigEntry<KeyCode> RaiseKey;
        internal static ConfigEntry<float> Difficulty;
        internal static ConfigEntry<float> BarSize;
        internal static ConfigEntry<float> FillSeconds;
        internal static ConfigEntry<float> DrainSeconds;
        internal static ConfigEntry<float> CatchSpeedMultiplier;
        internal static ConfigEntry<float> LiftAcceleration;
        internal static ConfigEntry<float> GravityAcceleration;
        internal static ConfigEntry<float> MaxBarSpeed;
        internal static ConfigEntry<float> BarDamping;
        internal static ConfigEntry<float> BottomBounce;
        internal static ConfigEntry<bool> ShowUI;
        internal static ConfigEntry<float> UIScale;
        internal static ConfigEntry<float> NearbyFishRadius;
        internal static ConfigEntry<bool> ShiftHookAssist;
        internal static ConfigEntry<bool> ShowWorldClock;

        /// <summary>
        /// Non-null only while a session runs; BeginSession sets both and EndSession nulls both.
        /// </summary>
        private FishingFloat _bobber;
        private Fish _fish;
        /// <summary>
        /// Chooses the branch in Update: idle polling when false, minigame steps when true.
        /// </summary>
        private bool _active;
        /// <summary>
        /// Countdown for the idle poll; when it reaches zero, TryFindHookedFish runs and the timer
        /// resets to 0.2 seconds.
        /// </summary>
        private float _scanTimer;

        /// <summary>
        /// Fish position along the track from 0 (bottom) to 1 (top); OnGUI draws it at (1 - value)
        /// of the track height, because GUI y grows downward.
        /// </summary>
        private float _fishY = 0.65f;
        private float _fishTarget = 0.65f;
        private float _fishVelocity;
        /// <summary>
        /// Seconds until UpdateFish picks a new _fishTarget.
        /// </summary>
        private float _targetTimer;

        /// <summary>
        /// Centre of the green bar in the same 0..1 space; UpdateBar keeps it between half the bar
        /// size and 1 minus that.
        /// </summary>
        private float _barY = 0.35f;
        private float _barVelocity;
        /// <summary>
        /// Catch meter from 0 to 1; each session starts at 0.25, reaching 1 lands the fish and
        /// reaching 0 loses it.
        /// </summary>
        private float _progress = 0.25f;
        /// <summary>
        /// Seconds the result panel stays up; when it runs out, Update clears both result strings,
        /// which hides the panel.
        /// </summary>
        private float _resultTimer;
        /// <summary>
        /// Seconds left for the "BITE!" text; BeginSession sets it and Update counts it down.
        /// </summary>
        private float _biteFlashTimer;
        private string _resultText = "";
        private string _caughtName = "";
        /// <summary>
        /// Refreshed every 0.35 seconds by UpdateFishingAwareness and shown by OnGUI on the nearby
        /// panel.
        /// </summary>
        private int _nearbyFishCount;
        private int _interestedFishCount;
        private float _fishScanTimer;
        /// <summary>
        /// Smoothed copy of _barY used only for drawing; catch detection reads _barY.
        /// </summary>
        private float _barVisualY;
        /// <summary>
        /// White disc that DrawEllipse tints for every round shape; created in Awake and destroyed
        /// in OnDestroy.
        /// </summary>
        private Texture2D _circleTex;
        /// <summary>
        /// Values below zero mean "not read yet": the clock then shows "--:--" for the time and
        /// "WORLD" for the day.
        /// </summary>
        private float _worldDayFraction = -1f;
        private float _worldClockScanTimer;
        private int _worldDay = -1;

        /// <summary>
        /// Stamina values saved by BeginSession; -1 marks "nothing saved", and EndSession writes
        /// back only values of zero or more before resetting all four to -1.
        /// </summary>
        private float _oldHookedStamina = -1f;
        private float _oldPullStamina = -1f;
        private float _oldFishStamina = -1f;
        private float _oldFishEscapeStamina = -1f;

        private void Awake()
        {
            // The texture is built before any OnGUI call needs it, since DrawEllipse draws nothing
            // while it is null.
            Instance = this;
            _circleTex = CreateCircleTexture(64);
            Enabled = Config.Bind("General", "Enabled", true, "Enable PeasFishing.");

            RaiseKey = Config.Bind("Controls", "Raise Bar Key", KeyCode.LeftShift, "Hold this key to raise the green catch bar; release it to let the bar fall.");
            // The AcceptableValueRange makes BepInEx clamp the stored value; Difficulty's 0.25 to
            // 2 range is the same span UpdateFish feeds to InverseLerp for the fish's
            // acceleration.
            Difficulty = Config.Bind("Gameplay", "Difficulty", 0.75f, new ConfigDescription("Fish movement difficulty. Lower is easier.", new AcceptableValueRange<float>(0.25f, 2f)));
            BarSize = Config.Bind("Gameplay", "Bar Size", 0.30f, new ConfigDescription("Height of the green catch bar (0-1 of track).", new AcceptableValueRange<float>(0.15f, 0.6f)));
            FillSeconds = Config.Bind("Gameplay", "Seconds To Catch", 5f, new ConfigDescription("Approximate time inside the bar needed for a catch.", new AcceptableValueRange<float>(2f, 15f)));
            DrainSeconds = Config.Bind("Gameplay", "Seconds To Lose", 8f, new ConfigDescription("Approximate time outside the bar needed to lose from full meter.", new AcceptableValueRange<float>(3f, 30f)));
            CatchSpeedMultiplier = Config.Bind("Gameplay", "Catch Speed Multiplier", 1.35f, new ConfigDescription("How quickly the catch meter fills while the fish is inside the bar.", new AcceptableValueRange<float>(0.5f, 3f)));

            LiftAcceleration = Config.Bind("Bar Physics", "Lift Acceleration", 2.15f, new ConfigDescription("Upward acceleration while holding the raise key. Lower feels heavier.", new AcceptableValueRange<float>(0.75f, 5f)));
            GravityAcceleration = Config.Bind("Bar Physics", "Gravity Acceleration", 2.75f, new ConfigDescription("Downward acceleration after releasing the key.", new AcceptableValueRange<float>(0.75f, 6f)));
            MaxBarSpeed = Config.Bind("Bar Physics", "Max Bar Speed", 0.92f, new ConfigDescription("Maximum bar movement speed.", new AcceptableValueRange<float>(0.35f, 2f)));
            BarDamping = Config.Bind("Bar Physics", "Bar Damping", 0.55f, new ConfigDescription("Resistance applied to the bar velocity. Higher values feel heavier and smoother.", new AcceptableValueRange<float>(0f, 2.5f)));
            BottomBounce = Config.Bind("Bar Physics", "Bottom Bounce", 0.26f, new ConfigDescription("Bounce strength when the bar hits the bottom, Stardew-style.", new AcceptableValueRange<float>(0f, 0.75f)));

            ShowUI = Config.Bind("UI", "Show UI", true, "Show the PeasFishing minigame interface.");
            UIScale = Config.Bind("UI", "UI Scale", 1.0f, new ConfigDescription("Scale of the fishing minigame interface.", new AcceptableValueRange<float>(0.75f, 1.50f)));
            NearbyFishRadius = Config.Bind("Fishing Info", "Nearby Fish Radius", 20f, new ConfigDescription("Radius used by the nearby-fish display.", new AcceptableValueRange<float>(5f, 40f)));
            ShiftHookAssist = Config.Bind("Controls", "Shift Hook Assist", true, "Allows the same raise key to help hook/reel once a fish is on the float.");
            ShowWorldClock = Config.Bind("World Clock", "Show World Clock", true, "Always show the Valheim world day/time clock at the top-centre of the screen.");

            Logger.LogInfo(PluginName + " " + PluginVersion + " loaded.");
        }

        private void OnDestroy()
        {
            // Ending a running session here writes the saved stamina values back onto the float
            // and fish before the plugin goes away.
            EndSession();
            if (_circleTex != null) Destroy(_circleTex);
        }

        private void Update()
        {
            // These three run every frame whether or not a session is active; TryShiftHookAssist
            // itself does nothing during a session.
            UpdateWorldClock();
            UpdateFishingAwareness();
            TryShiftHookAssist();

            // Both timers count down here even when no session is running, so a result panel and
            // the bite flash still expire.
            if (_resultTimer > 0f)
            {
                _resultTimer -= Time.deltaTime;
                if (_resultTimer <= 0f)
                {
                    _resultText = "";
                    _caughtName = "";
                }
            }
            if (_biteFlashTimer > 0f)
            {
                _biteFlashTimer -= Time.deltaTime;
            }

            if (!_active)
            {
                // While idle, the scene is searched at most every 0.2 seconds instead of every
                // frame, and nothing below runs.
                _scanTimer -= Time.deltaTime;
                if (_scanTimer <= 0f)
                {
                    _scanTimer = 0.2f;
                    TryFindHookedFish();
                }
                return;
            }

            // Uses Unity's overloaded null check, so a float or fish object that has been
            // destroyed also ends the session here.
            if (!Enabled.Value || Player.m_localPlayer == null || _bobber == null || _fish == null)
            {
                EndSession();
                return;
            }

            Fish currentCatch = null;
            try
            {
                // A failing call leaves currentCatch null, which ends the session the same way as
                // an empty float.
                currentCatch = _bobber.GetCatch();
            }
            catch
            {
            }

            // The float no longer holds the fish, so the session ends with no result text.
            if (currentCatch == null)
            {
                EndSession();
                return;
            }

            // A long frame is capped at 0.05 seconds so the fish and bar cannot leap; a 0.2 second
            // hitch advances them as if 0.05 had passed.
            float dt = Mathf.Min(Time.deltaTime, 0.05f);
            UpdateFish(dt);
            UpdateBar(dt);

            float half = BarSize.Value * 0.5f;
            // The fish counts as inside when its centre is within half the bar height of the bar's
            // centre: with Bar Size 0.30, a bar at 0.35 and a fish at 0.48 differ by 0.13, which
            // is at most 0.15, so it overlaps.
            bool overlap = Mathf.Abs(_fishY - _barY) <= half;

            // With the defaults the meter fills at 1.35 / 5 = 0.27 per second inside the bar and
            // drains at 1 / 8 = 0.125 per second outside, so from the starting 0.25 a catch needs
            // about 2.8 seconds inside and a loss 2 seconds outside; Max(0.1) keeps either divisor
            // above zero.
            float fill = (dt / Mathf.Max(0.1f, FillSeconds.Value)) * CatchSpeedMultiplier.Value;
            float drain = dt / Mathf.Max(0.1f, DrainSeconds.Value);
            _progress = Mathf.Clamp01(_progress + (overlap ? fill : -drain));

            // Clamp01 makes exactly 1 and 0 reachable, and the catch test runs first.
            if (_progress >= 1f)
            {
                CatchFish();
            }
            else if (_progress <= 0f)
            {
                LoseFish();
            }
        }

        private void TryFindHookedFish()
        {
            // Scans every float in the scene and starts a session on the first usable one that
            // holds a fish.
            if (!Enabled.Value || Player.m_localPlayer == null) return;

            // FindObjectsSortMode.None returns the floats in no set order, so when several
            // qualify, which one starts the session is not fixed.
            FishingFloat[] floats = FindObjectsByType<FishingFloat>(FindObjectsSortMode.None);
            foreach (FishingFloat floatObj in floats)
            {
                if (floatObj == null) continue;

                Character owner = null;
                Fish fish = null;

                try
                {
                    // Different Valheim builds expose the owner under different names.
                    var ownerMethod = floatObj.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .FirstOrDefault(m => m.GetParameters().Length == 0
                            && typeof(Character).IsAssignableFrom(m.ReturnType)
                            && (m.Name.IndexOf("owner", StringComparison.OrdinalIgnoreCase) >= 0
                             || m.Name.IndexOf("character", StringComparison.OrdinalIgnoreCase) >= 0));
                    // Takes the first parameterless method returning a Character whose name
                    // contains "owner" or "character"; if that gives nothing, the first
                    // Character-typed field whose name contains "owner" is read instead.
                    if (ownerMethod != null) owner = ownerMethod.Invoke(floatObj, null) as Character;

                    if (owner == null)
                    {
                        var ownerField = floatObj.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                            .FirstOrDefault(f => typeof(Character).IsAssignableFrom(f.FieldType)
                                && f.Name.IndexOf("owner", StringComparison.OrdinalIgnoreCase) >= 0);
                        if (ownerField != null) owner = ownerField.GetValue(floatObj) as Character;
                    }
                }
                catch
                {
                }

                // A float owned by some other character is never used.
                if (owner != null && owner != Player.m_localPlayer) continue;

                // On some builds the float may not expose an owner directly. Only accept nearby floats.
                if (owner == null)
                {
                    // With no owner found, only floats within 80 units of the local player are
                    // considered, and a failure reading positions skips the float.
                    try
                    {
                        float dist = Vector3.Distance(floatObj.transform.position, Player.m_localPlayer.transform.position);
                        if (dist > 80f) continue;
                    }
                    catch { continue; }
                }

                try
                {
                    fish = floatObj.GetCatch();
                }
                catch
                {
                }

                // Only one session can run, so the scan stops at the first float with a catch.
                if (fish != null)
                {
                    BeginSession(floatObj, fish);
                    return;
                }
            }
        }

        private void BeginSession(FishingFloat bobber, Fish fish)
        {
            // Repeated calls during a session, or missing objects, change nothing.
            if (_active || bobber == null || fish == null) return;

            _bobber = bobber;
            _fish = fish;
            _active = true;
            _progress = 0.25f;
            // The fish starts somewhere between 0.35 and 0.75 while the bar starts at 0.35, which
            // with Bar Size 0.30 covers 0.20 to 0.50; zeroing _targetTimer makes the first
            // UpdateFish pick a new target at once.
            _fishY = UnityEngine.Random.Range(0.35f, 0.75f);
            _fishTarget = UnityEngine.Random.Range(0.20f, 0.85f);
            _fishVelocity = 0f;
            _barY = 0.35f;
            _barVelocity = 0f;
            _targetTimer = 0f;
            _resultText = "";
            _caughtName = "";
            _resultTimer = 0f;
            // OnGUI shows "BITE!" fully opaque until 0.35 seconds remain, then fades it out, so it
            // stays solid for about 0.8 seconds.
            _biteFlashTimer = 1.15f;

            try
            {
                // Old values are read before zeroing, and EndSession writes them back; the float
                // and the fish use separate try blocks, so a failure on one does not block the
                // other.
                _oldHookedStamina = bobber.m_hookedStaminaPerSec;
                _oldPullStamina = bobber.m_pullStaminaUse;
                bobber.m_hookedStaminaPerSec = 0f;
                bobber.m_pullStaminaUse = 0f;
            }
            catch
            {
            }

            try
            {
                _oldFishStamina = fish.m_staminaUse;
                _oldFishEscapeStamina = fish.m_escapeStaminaUse;
                fish.m_staminaUse = 0f;
                fish.m_escapeStaminaUse = 0f;
            }
            catch
            {
            }

            Logger.LogInfo("Fishing minigame started.");
        }

        /// <summary>
        /// Moves the fish toward a target that changes at random intervals, with Difficulty scaling
        /// how often, how far and how fast it moves.
        /// </summary>
        private void UpdateFish(float dt)
        {
            _targetTimer -= dt;
            float d = Difficulty.Value;

            if (_targetTimer <= 0f)
            {
                // At Difficulty 0.75 a new target comes every 0.33 to 1.0 seconds and may sit up
                // to 0.32 + 0.135 = 0.455 away from the fish; with chance 0.18 × 0.75 = 0.135 it
                // instead jumps to 0.08 or 0.92, near either end.
                _targetTimer = UnityEngine.Random.Range(0.25f, 0.75f) / Mathf.Max(0.25f, d);
                float range = Mathf.Clamp01(0.32f + d * 0.18f);
                _fishTarget = Mathf.Clamp01(_fishY + UnityEngine.Random.Range(-range, range));
                if (UnityEngine.Random.value < 0.18f * d) _fishTarget = UnityEngine.Random.value < 0.5f ? 0.08f : 0.92f;
            }

            // Acceleration is scaled over the Difficulty range 0.25 to 2: at 0.75 the blend point
            // is 0.5 / 1.75 ≈ 0.29, giving about 2.4 + 6.1 × 0.29 ≈ 4.1 units per second squared.
            float accel = Mathf.Lerp(2.4f, 8.5f, Mathf.InverseLerp(0.25f, 2f, d));
            // The push toward the target has a fixed strength whatever the distance, so the fish
            // overshoots and swings around its target; Mathf.Sign returns 1 at zero distance.
            _fishVelocity += Mathf.Sign(_fishTarget - _fishY) * accel * dt;
            // Pow(0.25, dt) keeps 25% of the velocity per second at any frame rate, and the
            // velocity is then capped at 1.8 × Difficulty, 1.35 at 0.75.
            _fishVelocity *= Mathf.Pow(0.25f, dt);
            _fishVelocity = Mathf.Clamp(_fishVelocity, -1.8f * d, 1.8f * d);
            _fishY = Mathf.Clamp01(_fishY + _fishVelocity * dt);

            // Clamp01 has already pinned the fish to the edge, so hitting 0 or 1 reverses its
            // velocity and keeps 45% of it as a bounce.
            if (_fishY <= 0f || _fishY >= 1f)
            {
                _fishVelocity *= -0.45f;
            }
        }

        private void UpdateBar(float dt)
        {
            // Holding the key accelerates the bar up and releasing lets gravity pull it down;
            // damping then slows it by a fixed amount per second, not a fraction.
            bool raising = Input.GetKey(RaiseKey.Value);
            _barVelocity += (raising ? LiftAcceleration.Value : -GravityAcceleration.Value) * dt;
            // With the defaults the bar gains 2.15 - 0.55 = 1.6 per second squared while rising
            // and reaches the 0.92 cap in about 0.58 seconds; when falling it gains 2.75 - 0.55 =
            // 2.2 downward.
            _barVelocity = Mathf.MoveTowards(_barVelocity, 0f, BarDamping.Value * dt);
            _barVelocity = Mathf.Clamp(_barVelocity, -MaxBarSpeed.Value, MaxBarSpeed.Value);

            // Clamping half the size to 0.02..0.48 keeps the range of allowed centres from
            // becoming empty.
            float half = Mathf.Clamp(BarSize.Value * 0.5f, 0.02f, 0.48f);
            _barY += _barVelocity * dt;

            // At the bottom, a downward velocity is reversed and scaled by Bottom Bounce: hitting
            // at -0.92 with 0.26 sends the bar back up at about 0.24.
            if (_barY <= half)
            {
                _barY = half;
                if (_barVelocity < 0f)
                {
                    _barVelocity = -_barVelocity * BottomBounce.Value;
                }
            }
            else if (_barY >= 1f - half)
            {
                // At the top the bar nearly stops, with a small reversal: 0.92 becomes about
                // -0.074.
                _barY = 1f - half;
                if (_barVelocity > 0f)
                {
                    _barVelocity *= -0.08f;
                }
            }
        }

        private void CatchFish()
        {
            // The name is stored for the result panel, which keeps showing it after EndSession has
            // cleared _fish.
            _caughtName = GetFishDisplayName(_fish);

            // Award the caught fish to the player.
            bool pickedUp = TryPickupFish(_fish);

            // Fallback: move the fish and the float to the player.
            if (!pickedUp && Player.m_localPlayer != null)
            {
                // Places the fish and the float 1.1 units in front of the player and 0.8 units up.
                Vector3 dest = Player.m_localPlayer.transform.position + Player.m_localPlayer.transform.forward * 1.1f + Vector3.up * 0.8f;
                try { _fish.transform.position = dest; } catch { }
                try { _bobber.transform.position = dest; } catch { }
                // The float lets go of the landed fish, so the idle scan does not start a new
                // minigame on it and erase the result.
                try
                {
                    var releaseMethod = _bobber.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .FirstOrDefault(m => m.Name == "SetCatch"
                            && m.GetParameters().Length == 1
                            && typeof(Fish).IsAssignableFrom(m.GetParameters()[0].ParameterType));
                    if (releaseMethod != null) releaseMethod.Invoke(_bobber, new object[] { null });
                }
                catch
                {
                }
            }

            // The heading depends on whether the direct pickup succeeded; the panel stays up for
            // 2.8 seconds, and EndSession still writes the saved stamina values back.
            _resultText = pickedUp ? "You caught:" : "Catch complete:";
            _resultTimer = 2.8f;
            EndSession();
        }

        /// <summary>
        /// Follows m_itemDrop, m_itemData, m_shared and m_name by reflection; any missing link or
        /// error falls through to the object-name fallback, then to "Fish".
        /// </summary>
        private string GetFishDisplayName(Fish fish)
        {
            if (fish == null) return "Fish";
            try
            {
                var itemDropField = fish.GetType().GetField("m_itemDrop", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                object itemDrop = itemDropField != null ? itemDropField.GetValue(fish) : null;
                if (itemDrop != null)
                {
                    var itemDataField = itemDrop.GetType().GetField("m_itemData", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    object itemData = itemDataField != null ? itemDataField.GetValue(itemDrop) : null;
                    if (itemData != null)
                    {
                        var sharedField = itemData.GetType().GetField("m_shared", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                        object shared = sharedField != null ? sharedField.GetValue(itemData) : null;
                        if (shared != null)
                        {
                            var nameField = shared.GetType().GetField("m_name", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                            string raw = nameField != null ? nameField.GetValue(shared) as string : null;
                            if (!string.IsNullOrEmpty(raw))
                            {
                                // Drops leading "$" signs and turns underscores into spaces, so
                                // "$abc_def" becomes "abc def"; a result that ends up empty also
                                // falls through.
                                string cleaned = raw.TrimStart('$').Replace("_", " ").Trim();
                                if (!string.IsNullOrEmpty(cleaned)) return cleaned;
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            try
            {
                // Uses the GameObject name with any "(Clone)" suffix cut off and underscores
                // replaced, so "Some_Fish(Clone)" becomes "Some Fish".
                string objectName = fish.gameObject.name;
                int cloneIndex = objectName.IndexOf("(Clone)", StringComparison.OrdinalIgnoreCase);
                if (cloneIndex >= 0) objectName = objectName.Substring(0, cloneIndex);
                objectName = objectName.Replace("_", " ").Trim();
                if (!string.IsNullOrEmpty(objectName)) return objectName;
            }
            catch
            {
            }

            return "Fish";
        }

        private bool TryPickupFish(Fish fish)
        {
            try
            {
                // Call the fish's Pickup method with the local player.
                Player player = Player.m_localPlayer;
                if (player == null || fish == null) return false;

                // Looks for a one-argument method named Pickup whose parameter type can take the
                // player object.
                var pickupMethod = fish.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == "Pickup"
                        && m.GetParameters().Length == 1
                        && m.GetParameters()[0].ParameterType.IsAssignableFrom(player.GetType()));

                if (pickupMethod == null) return false;
                object result = pickupMethod.Invoke(fish, new object[] { player });
                // A method that returns no bool counts as success; a bool result is used as
                // returned.
                return !(result is bool) || (bool)result;
            }
            catch (Exception ex)
            {
                Logger.LogWarning("Direct fish pickup failed; using reel-in fallback: " + ex.Message);
                return false;
            }
        }

        private void LoseFish()
        {
            try
            {
                if (_bobber != null)
                {
                    // Calls a one-argument SetCatch with null to clear the float's catch, the same
                    // lookup CatchFish uses on its fallback branch.
                    var releaseMethod = _bobber.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .FirstOrDefault(m => m.Name == "SetCatch"
                            && m.GetParameters().Length == 1
                            && typeof(Fish).IsAssignableFrom(m.GetParameters()[0].ParameterType));
                    if (releaseMethod != null) releaseMethod.Invoke(_bobber, new object[] { null });
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning("Could not release fish cleanly: " + ex.Message);
            }

            // The loss message is shown for 2 seconds, shorter than the 2.8 seconds used for a
            // catch.
            _resultText = "The fish got away!";
            _resultTimer = 2.0f;
            EndSession();
        }

        /// <summary>
        /// Safe to call at any time: with no session both references are null, and only the flag
        /// and saved values are reset.
        /// </summary>
        private void EndSession()
        {
            if (_bobber != null)
            {
                try
                {
                    // Only values that BeginSession actually saved, zero or above, are written
                    // back.
                    if (_oldHookedStamina >= 0f) _bobber.m_hookedStaminaPerSec = _oldHookedStamina;
                    if (_oldPullStamina >= 0f) _bobber.m_pullStaminaUse = _oldPullStamina;
                }
                catch
                {
                }
            }

            if (_fish != null)
            {
                try
                {
                    if (_oldFishStamina >= 0f) _fish.m_staminaUse = _oldFishStamina;
                    if (_oldFishEscapeStamina >= 0f) _fish.m_escapeStaminaUse = _oldFishEscapeStamina;
                }
                catch
                {
                }
            }

            // Resetting the saved values to -1 stops a later EndSession from writing them back
            // again onto a different float or fish.
            _active = false;
            _bobber = null;
            _fish = null;
            _oldHookedStamina = -1f;
            _oldPullStamina = -1f;
            _oldFishStamina = -1f;
            _oldFishEscapeStamina = -1f;
        }

        private void UpdateFishingAwareness()
        {
            // With no local player both counts go to zero at once, which also hides the nearby
            // panel.
            if (Player.m_localPlayer == null)
            {
                _nearbyFishCount = 0;
                _interestedFishCount = 0;
                return;
            }

            // Rescans at most every 0.35 seconds, since FindObjectsByType searches the whole
            // scene.
            _fishScanTimer -= Time.deltaTime;
            if (_fishScanTimer > 0f) return;
            _fishScanTimer = 0.35f;

            try
            {
                var fishes = FindObjectsByType<Fish>(FindObjectsSortMode.None);
                var playerPos = Player.m_localPlayer.transform.position;
                float radius = NearbyFishRadius.Value;

                // Counts every fish within Nearby Fish Radius of the player: with the default 20,
                // a fish 15 units away counts and one 25 away does not.
                _nearbyFishCount = fishes.Count(f => f != null && Vector3.Distance(f.transform.position, playerPos) <= radius);
                _interestedFishCount = 0;

                var floats = FindObjectsByType<FishingFloat>(FindObjectsSortMode.None).Where(f => f != null);
                // Considers any float in the scene, nearest first, not only one owned by the
                // player.
                var bait = floats.OrderBy(f => Vector3.Distance(f.transform.position, playerPos)).FirstOrDefault();

                // The "checking the bait" count is fish within 6 units of that nearest float, and
                // it stays zero when the float is more than 80 units away.
                if (bait != null && Vector3.Distance(bait.transform.position, playerPos) <= 80f)
                {
                    var baitPos = bait.transform.position;
                    _interestedFishCount = fishes.Count(f => f != null && Vector3.Distance(f.transform.position, baitPos) <= 6f);
                }
            }
            catch
            {
                _nearbyFishCount = 0;
                _interestedFishCount = 0;
            }
        }

        private bool TryShiftHookAssist()
        {
            // Runs only while idle and only on the frame the raise key goes down, not while it is
            // held.
            if (!ShiftHookAssist.Value || Player.m_localPlayer == null || _active) return false;
            if (!Input.GetKeyDown(RaiseKey.Value)) return false;

            try
            {
                var floats = FindObjectsByType<FishingFloat>(FindObjectsSortMode.None);
                var playerPos = Player.m_localPlayer.transform.position;
                // Picks the float nearest the player and ignores it when it is more than 80 units
                // away.
                var nearest = floats.Where(f => f != null).OrderBy(f => Vector3.Distance(f.transform.position, playerPos)).FirstOrDefault();
                if (nearest == null || Vector3.Distance(nearest.transform.position, playerPos) > 80f) return false;

                // Invokes the first parameterless method on the float whose name contains "hook",
                // "reel" or "pull"; which one matches depends on the method order reflection
                // returns.
                var hookMethod = nearest.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.GetParameters().Length == 0
                        && (m.Name.IndexOf("hook", StringComparison.OrdinalIgnoreCase) >= 0
                         || m.Name.IndexOf("reel", StringComparison.OrdinalIgnoreCase) >= 0
                         || m.Name.IndexOf("pull", StringComparison.OrdinalIgnoreCase) >= 0));
                if (hookMethod != null)
                {
                    hookMethod.Invoke(nearest, null);
                    // True means a method was invoked; Update does not read the result.
                    return true;
                }
            }
            catch
            {
            }

            return false;
        }


        /// <summary>
        /// Polls the game's environment manager every 0.35 seconds and keeps the last values it
        /// read when anything is missing.
        /// </summary>
        private void UpdateWorldClock()
        {
            _worldClockScanTimer -= Time.deltaTime;
            if (_worldClockScanTimer > 0f) return;
            _worldClockScanTimer = 0.35f;

            try
            {
                // Looks up EnvMan in the same assembly that defines Player, then its static
                // "instance" as a field, or as a property if the field gives nothing.
                System.Type envType = typeof(Player).Assembly.GetType("EnvMan");
                if (envType == null) return;

                object env = null;
                FieldInfo instField = envType.GetField("instance", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                if (instField != null) env = instField.GetValue(null);
                if (env == null)
                {
                    PropertyInfo instProp = envType.GetProperty("instance", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                    if (instProp != null) env = instProp.GetValue(null, null);
                }
                if (env == null) return;

                var dayFracMethod = envType.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.GetParameters().Length == 0
                        && (m.Name.Equals("GetDayFraction", StringComparison.OrdinalIgnoreCase) || m.Name.IndexOf("dayfraction", StringComparison.OrdinalIgnoreCase) >= 0));
                if (dayFracMethod != null)
                {
                    object v = dayFracMethod.Invoke(env, null);
                    // Mathf.Repeat wraps the fraction into 0..1, so 1.25 becomes 0.25.
                    if (v != null) _worldDayFraction = Mathf.Repeat(Convert.ToSingle(v), 1f);
                }

                // The day comes from a GetCurrentDay or GetDay method when one exists; otherwise
                // from the first int or long field whose name contains "day".
                var dayMethod = envType.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.GetParameters().Length == 0
                        && (m.Name.Equals("GetCurrentDay", StringComparison.OrdinalIgnoreCase) || m.Name.Equals("GetDay", StringComparison.OrdinalIgnoreCase)));
                if (dayMethod != null)
                {
                    object v = dayMethod.Invoke(env, null);
                    // Convert.ToInt32 throws when a value is outside the int range; the catch
                    // below then keeps the earlier day.
                    if (v != null) _worldDay = Convert.ToInt32(v);
                }
                else
                {
                    var dayField = envType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .FirstOrDefault(f => (f.FieldType == typeof(int) || f.FieldType == typeof(long)) && f.Name.IndexOf("day", StringComparison.OrdinalIgnoreCase) >= 0);
                    if (dayField != null)
                    {
                        object v = dayField.GetValue(env);
                        if (v != null) _worldDay = Convert.ToInt32(v);
                    }
                }
            }
            catch
            {
                // Leave the last known value in place. The clock must never break a game session.
            }
        }

        /// <summary>
        /// Four rays, each 20% of the icon long and at least 2 pixels thick, around a disc covering
        /// the middle 56%.
        /// </summary>
        private void DrawSunIcon(Rect r)
        {
            Color sun = new Color(1f, 0.72f, 0.16f, 1f);
            float t = Mathf.Max(2f, r.width * 0.07f);
            DrawRect(new Rect(r.center.x - t * 0.5f, r.y, t, r.height * 0.20f), sun);
            DrawRect(new Rect(r.center.x - t * 0.5f, r.yMax - r.height * 0.20f, t, r.height * 0.20f), sun);
            DrawRect(new Rect(r.x, r.center.y - t * 0.5f, r.width * 0.20f, t), sun);
            DrawRect(new Rect(r.xMax - r.width * 0.20f, r.center.y - t * 0.5f, r.width * 0.20f, t), sun);
            DrawEllipse(new Rect(r.x + r.width * 0.22f, r.y + r.height * 0.22f, r.width * 0.56f, r.height * 0.56f), sun);
        }

        /// <summary>
        /// Draws a crescent by covering part of a full disc with a second ellipse in the background
        /// colour; the clock passes its panel colour so the cut blends in.
        /// </summary>
        private void DrawMoonIcon(Rect r, Color cutout)
        {
            Color moon = new Color(0.78f, 0.88f, 1f, 1f);
            DrawEllipse(new Rect(r.x + r.width * 0.12f, r.y + r.height * 0.10f, r.width * 0.72f, r.height * 0.78f), moon);
            DrawEllipse(new Rect(r.x + r.width * 0.35f, r.y + r.height * 0.02f, r.width * 0.65f, r.height * 0.72f), cutout);
        }

        /// <summary>
        /// Draws the clock panel at the top centre in scaled GUI units.
        /// </summary>
        private void DrawWorldClockGUI()
        {
            if (!ShowWorldClock.Value) return;
            if (Player.m_localPlayer == null) return;

            float uiScale = Mathf.Clamp(UIScale.Value, 0.75f, 1.5f);
            // OnGUI has scaled the GUI matrix, so the width is divided by the scale to centre the
            // panel: a 1920-pixel screen at scale 1.25 gives 1536 units, and the panel's centre at
            // 768 units lands on pixel 960.
            float gw = Screen.width / uiScale;

            Color woodDark = new Color(0.105f, 0.055f, 0.020f, 0.96f);
            Color woodMid = new Color(0.300f, 0.155f, 0.055f, 0.96f);
            Color woodLight = new Color(0.730f, 0.430f, 0.160f, 1f);
            Color cream = new Color(0.98f, 0.89f, 0.69f, 1f);

            Rect panel = new Rect(gw * 0.5f - 118f, 14f, 236f, 48f);
            DrawWoodPanel(panel, woodDark, woodMid, woodLight);

            // Before the first read the fraction is treated as 0, which selects the night icon
            // while the time text still shows "--:--".
            float dayFraction = _worldDayFraction >= 0f ? _worldDayFraction : 0f;
            // A fraction of 0.5 gives 720 minutes, 12:00; 0.999 gives 1438, 23:58; the % 24 keeps
            // the hour below 24.
            int minutes = Mathf.FloorToInt(dayFraction * 24f * 60f);
            int hour = (minutes / 60) % 24;
            int minute = minutes % 60;
            // Daylight runs from 0.19 to 0.79 of the day, about 04:33 to 18:57 on the clock.
            bool daylight = dayFraction >= 0.19f && dayFraction < 0.79f;

            Rect iconRect = new Rect(panel.x + 12f, panel.y + 8f, 32f, 32f);
            if (daylight) DrawSunIcon(iconRect); else DrawMoonIcon(iconRect, woodMid);

            string daysLabel = _worldDay >= 0 ? "DAY " + _worldDay.ToString() : "WORLD";
            string timeLabel = _worldDayFraction >= 0f ? hour.ToString("00") + ":" + minute.ToString("00") : "--:--";

            GUIStyle labelStyle = MakeStyle(11, TextAnchor.MiddleCenter, FontStyle.Bold, cream);
            labelStyle.wordWrap = false;
            GUIStyle timeStyle = MakeStyle(19, TextAnchor.MiddleCenter, FontStyle.Bold, Color.white);
            timeStyle.wordWrap = false;

            GUI.Label(new Rect(panel.x + 50f, panel.y + 4f, 78f, 18f), daysLabel, labelStyle);
            GUI.Label(new Rect(panel.x + 48f, panel.y + 20f, 82f, 24f), timeLabel, timeStyle);

            string phaseLabel = daylight ? "DAYLIGHT" : "NIGHT";
            GUIStyle phaseStyle = MakeStyle(10, TextAnchor.MiddleCenter, FontStyle.Bold, daylight ? new Color(1f, 0.76f, 0.24f, 1f) : new Color(0.72f, 0.84f, 1f, 1f));
            phaseStyle.wordWrap = false;
            GUI.Label(new Rect(panel.x + 136f, panel.y + 13f, 88f, 22f), phaseLabel, phaseStyle);
        }

        /// <summary>
        /// Builds a white disc with an antialiased edge about one pixel wide; being white, it takes
        /// whatever GUI.color tints it.
        /// </summary>
        private Texture2D CreateCircleTexture(int size)
        {
            Texture2D tex = new Texture2D(size, size, TextureFormat.ARGB32, false);
            tex.wrapMode = TextureWrapMode.Clamp;
            tex.filterMode = FilterMode.Bilinear;
            Color[] pixels = new Color[size * size];
            float center = (size - 1) * 0.5f;
            float r = center - 1f;
            for (int y = 0; y < size; y++)
            {
                for (int x = 0; x < size; x++)
                {
                    float dx = x - center;
                    float dy = y - center;
                    float d = Mathf.Sqrt(dx * dx + dy * dy);
                    // For size 64 the centre is 31.5 and the radius 30.5, so alpha is 1 at
                    // distance 30.5, 0.5 at 31 and 0 from 31.5 outward.
                    float a = Mathf.Clamp01((r - d) + 1f);
                    pixels[y * size + x] = new Color(1f, 1f, 1f, a);
                }
            }
            tex.SetPixels(pixels);
            tex.Apply();
            return tex;
        }

        private void DrawEllipse(Rect r, Color color)
        {
            if (_circleTex == null) return;
            // GUI.color is put back afterwards so later drawing is not tinted.
            Color oldColor = GUI.color;
            GUI.color = color;
            GUI.DrawTexture(r, _circleTex, ScaleMode.StretchToFill, true);
            GUI.color = oldColor;
        }

        private void DrawStud(Rect area, float xNorm, float yNorm, Color metal)
        {
            // Stud diameter is 4.5% of the area's shorter side, clamped to 5..10 pixels; the
            // 48-pixel-high clock panel gives 2.16, so its studs are 5 pixels.
            float d = Mathf.Min(area.width, area.height) * 0.045f;
            d = Mathf.Clamp(d, 5f, 10f);
            Rect r = new Rect(area.x + area.width * xNorm - d * 0.5f, area.y + area.height * yNorm - d * 0.5f, d, d);
            DrawEllipse(r, new Color(0.05f, 0.04f, 0.025f, 1f));
            // A dark disc with a metal disc inset by one pixel leaves a thin dark ring.
            Rect inner = new Rect(r.x + 1f, r.y + 1f, r.width - 2f, r.height - 2f);
            DrawEllipse(inner, metal);
        }


        /// <summary>
        /// Shapes are drawn back to front, each overdrawing the ones before, so reordering these
        /// calls changes which parts show.
        /// </summary>
        private void DrawPeaVikingIcon(Rect r)
        {
            Color peaGreen = new Color(0.18f, 0.46f, 0.12f, 1f);
            Color peaDark = new Color(0.08f, 0.24f, 0.06f, 1f);
            Color peaLight = new Color(0.42f, 0.86f, 0.10f, 1f);
            Color peaDeep = new Color(0.12f, 0.30f, 0.04f, 1f);
            Color woodDark = new Color(0.45f, 0.24f, 0.09f, 1f);
            Color woodLight = new Color(0.68f, 0.39f, 0.15f, 1f);
            Color cream = new Color(0.93f, 0.90f, 0.80f, 1f);
            float centerX = r.x + r.width * 0.5f;
            float headY = r.y + r.height * 0.57f;

            // Pea body.
            DrawEllipse(new Rect(r.x + r.width * 0.02f, headY - r.height * 0.08f, r.width * 0.30f, r.height * 0.16f), peaDark);
            DrawEllipse(new Rect(r.x + r.width * 0.68f, headY - r.height * 0.08f, r.width * 0.30f, r.height * 0.16f), peaDark);
            DrawEllipse(new Rect(r.x + r.width * 0.10f, headY + r.height * 0.06f, r.width * 0.28f, r.height * 0.14f), peaGreen);
            DrawEllipse(new Rect(r.x + r.width * 0.62f, headY + r.height * 0.06f, r.width * 0.28f, r.height * 0.14f), peaGreen);

            // Arms.
            DrawEllipse(new Rect(r.x + r.width * 0.05f, r.y + r.height * 0.13f, r.width * 0.28f, r.height * 0.26f), cream);
            DrawEllipse(new Rect(r.x + r.width * 0.67f, r.y + r.height * 0.13f, r.width * 0.28f, r.height * 0.26f), cream);
            DrawEllipse(new Rect(r.x + r.width * 0.10f, r.y + r.height * 0.18f, r.width * 0.24f, r.height * 0.24f), new Color(0.20f, 0.12f, 0.06f, 1f));
            DrawEllipse(new Rect(r.x + r.width * 0.66f, r.y + r.height * 0.18f, r.width * 0.24f, r.height * 0.24f), new Color(0.20f, 0.12f, 0.06f, 1f));

            // Face.
            Rect head = new Rect(r.x + r.width * 0.19f, r.y + r.height * 0.34f, r.width * 0.62f, r.height * 0.55f);
            // A darker ellipse 2 pixels larger, offset downward, sits behind the face as its
            // outline.
            DrawEllipse(new Rect(head.x - 2f, head.y + 2f, head.width + 4f, head.height + 4f), peaDeep);
            DrawEllipse(head, peaLight);

            // Stardew-style wood viking hat.
            DrawEllipse(new Rect(r.x + r.width * 0.2f, r.y + r.height * 0.12f, r.width * 0.6f, r.height * 0.48f), woodDark);
            DrawRect(new Rect(r.x + r.width * 0.18f, r.y + r.height * 0.38f, r.width * 0.64f, r.height * 0.09f), woodLight);
            DrawRect(new Rect(centerX - r.width * 0.055f, r.y + r.height * 0.12f, r.width * 0.11f, r.height * 0.35f), woodLight);

            // Eyes are at least 2 pixels wide; the mouth is a text glyph whose font size is
            // clamped to 10..24.
            float eye = Mathf.Max(2f, r.width * 0.045f);
            DrawEllipse(new Rect(centerX - r.width * 0.14f - eye * 0.5f, headY - r.height * 0.01f, eye, eye), Color.black);
            DrawEllipse(new Rect(centerX + r.width * 0.14f - eye * 0.5f, headY - r.height * 0.01f, eye, eye), Color.black);
            GUIStyle mouth = MakeStyle(Mathf.RoundToInt(Mathf.Clamp(r.width * 0.16f, 10f, 24f)), TextAnchor.MiddleCenter, FontStyle.Bold, Color.black);
            GUI.Label(new Rect(centerX - r.width * 0.13f, headY + r.height * 0.035f, r.width * 0.26f, r.height * 0.16f), "⌣", mouth);
        }

        /// <summary>
        /// Draws a fish shape from an outline ellipse, a body ellipse, a triangle glyph as the
        /// tail, an eye dot and a pale highlight strip.
        /// </summary>
        private void DrawFishIcon(Rect r, Color body)
        {
            Color outline = new Color(0.03f, 0.08f, 0.11f, 1f);
            Rect bodyRect = new Rect(r.x + r.width * 0.22f, r.y + r.height * 0.24f, r.width * 0.58f, r.height * 0.52f);
            DrawEllipse(new Rect(bodyRect.x - 2f, bodyRect.y - 2f, bodyRect.width + 4f, bodyRect.height + 4f), outline);
            DrawEllipse(bodyRect, body);
            // The tail glyph takes the body colour, and its font size is clamped to 12..32 so
            // small and large icons both stay readable.
            GUIStyle tail = MakeStyle(Mathf.RoundToInt(Mathf.Clamp(r.height * 0.48f, 12f, 32f)), TextAnchor.MiddleCenter, FontStyle.Bold, body);
            GUI.Label(new Rect(r.x, r.y + r.height * 0.15f, r.width * 0.34f, r.height * 0.70f), "◀", tail);
            float eye = Mathf.Max(2f, r.height * 0.075f);
            DrawEllipse(new Rect(bodyRect.xMax - bodyRect.width * 0.20f, bodyRect.y + bodyRect.height * 0.28f, eye, eye), Color.black);
            DrawRect(new Rect(bodyRect.x + bodyRect.width * 0.28f, bodyRect.y + bodyRect.height * 0.46f, bodyRect.width * 0.26f, Mathf.Max(1f, bodyRect.height * 0.05f)), new Color(1f, 1f, 1f, 0.55f));
        }

        /// <summary>
        /// Layers a dark base, a mid-tone inset by 5 pixels, a 3-pixel light border, three faint
        /// grain lines at the quarter heights and four corner studs.
        /// </summary>
        private void DrawWoodPanel(Rect r, Color woodDark, Color woodMid, Color woodLight)
        {
            DrawRect(r, woodDark);
            DrawRect(new Rect(r.x + 5f, r.y + 5f, r.width - 10f, r.height - 10f), woodMid);
            DrawBorder(r, 3f, woodLight);

            for (int i = 1; i <= 3; i++)
            {
                float y = r.y + r.height * i * 0.25f;
                DrawRect(new Rect(r.x + 7f, y, r.width - 14f, 1f), new Color(0.08f, 0.04f, 0.015f, 0.35f));
            }

            Color metal = new Color(0.48f, 0.40f, 0.29f, 1f);
            DrawStud(r, 0.035f, 0.12f, metal);
            DrawStud(r, 0.965f, 0.12f, metal);
            DrawStud(r, 0.035f, 0.88f, metal);
            DrawStud(r, 0.965f, 0.88f, metal);
        }

        /// <summary>
        /// Tints Unity's built-in white texture to draw a solid rectangle, then restores GUI.color.
        /// </summary>
        private static void DrawRect(Rect r, Color color)
        {
            Color old = GUI.color;
            GUI.color = color;
            GUI.DrawTexture(r, Texture2D.whiteTexture);
            GUI.color = old;
        }

        private static void DrawBorder(Rect r, float thickness, Color color)
        {
            DrawRect(new Rect(r.x, r.y, r.width, thickness), color);
            DrawRect(new Rect(r.x, r.yMax - thickness, r.width, thickness), color);
            DrawRect(new Rect(r.x, r.y, thickness, r.height), color);
            DrawRect(new Rect(r.xMax - thickness, r.y, thickness, r.height), color);
        }

        /// <summary>
        /// Builds a new style from a copy of the skin's label style on every call; GUI.skin is only
        /// available inside OnGUI, so callers run from there.
        /// </summary>
        private static GUIStyle MakeStyle(int size, TextAnchor alignment, FontStyle fontStyle, Color color)
        {
            return new GUIStyle(GUI.skin.label)
            {
                fontSize = size,
                alignment = alignment,
                fontStyle = fontStyle,
                normal = { textColor = color },
                wordWrap = true
            };
        }

        /// <summary>
        /// Unity may call this several times a frame, once per GUI event; every path out resets
        /// GUI.matrix to identity.
        /// </summary>
        private void OnGUI()
        {
            float uiScale = Mathf.Clamp(UIScale.Value, 0.75f, 1.5f);
            // All layout below is in scaled units: positions are multiplied by uiScale on screen,
            // which is why widths and heights are divided by it.
            GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(uiScale, uiScale, 1f));

            // The clock is drawn before the Show UI check, so it stays visible with the minigame
            // UI turned off.
            DrawWorldClockGUI();
            GUI.matrix = Matrix4x4.identity;

            if (!ShowUI.Value) return;

            // The nearby panel appears only when at least one fish is within range or near the
            // bait.
            bool showNearbyOnly = Player.m_localPlayer != null && (_nearbyFishCount > 0 || _interestedFishCount > 0);
            // With no session, no result and nothing nearby, there is nothing else to draw.
            if (!_active && string.IsNullOrEmpty(_resultText) && !showNearbyOnly) return;

            GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(uiScale, uiScale, 1f));

            float gw = Screen.width / uiScale;
            float gh = Screen.height / uiScale;

            // Stardew/Valheim wilderness palette.
            Color woodDark = new Color(0.105f, 0.055f, 0.020f, 0.985f);
            Color woodMid = new Color(0.300f, 0.155f, 0.055f, 0.985f);
            Color woodLight = new Color(0.730f, 0.430f, 0.160f, 1f);
            Color ocean = new Color(0.025f, 0.033f, 0.040f, 0.955f);
            Color oceanBorder = new Color(0.440f, 0.280f, 0.120f, 1f);
            Color water = new Color(0.035f, 0.200f, 0.310f, 0.985f);
            Color ripple = new Color(0.055f, 0.310f, 0.450f, 0.680f);
            Color green = new Color(0.370f, 0.940f, 0.180f, 1f);
            Color greenDark = new Color(0.070f, 0.280f, 0.035f, 1f);
            Color cream = new Color(0.980f, 0.890f, 0.690f, 1f);
            Color gold = new Color(1f, 0.700f, 0.190f, 1f);
            Color fishColor = new Color(0.680f, 0.860f, 0.980f, 1f);

            GUIStyle label = MakeStyle(14, TextAnchor.MiddleLeft, FontStyle.Bold, cream);

            // The result panel can share the screen with the nearby panel, since the nearby panel
            // only needs an idle state.
            if (!string.IsNullOrEmpty(_resultText))
            {
                Rect resultPanel = new Rect(gw * 0.5f - 225f, gh * 0.70f, 450f, 116f);
                DrawWoodPanel(resultPanel, woodDark, woodMid, woodLight);
                Rect resultPea = new Rect(resultPanel.x + 18f, resultPanel.y + 13f, 88f, 88f);
                DrawPeaVikingIcon(resultPea);
                Rect resultFish = new Rect(resultPanel.x + resultPanel.width - 105f, resultPanel.y + 21f, 78f, 70f);
                DrawFishIcon(resultFish, fishColor);
                GUI.Label(new Rect(resultPanel.x + 118f, resultPanel.y + 13f, resultPanel.width - 230f, 25f), _resultText, MakeStyle(14, TextAnchor.MiddleCenter, FontStyle.Normal, cream));
                GUI.Label(new Rect(resultPanel.x + 112f, resultPanel.y + 36f, resultPanel.width - 220f, 42f), string.IsNullOrEmpty(_caughtName) ? "Fish" : _caughtName, MakeStyle(25, TextAnchor.MiddleCenter, FontStyle.Bold, gold));
                Rect tag = new Rect(resultPanel.x + 144f, resultPanel.y + 82f, 162f, 24f);
                DrawRect(tag, new Color(0.120f, 0.065f, 0.025f, 0.92f));
                DrawBorder(tag, 1f, woodLight);
                GUI.Label(tag, "RIVER WARDENS", MakeStyle(11, TextAnchor.MiddleCenter, FontStyle.Bold, cream));
            }

            if (!_active && showNearbyOnly)
            {
                Rect nearby = new Rect(gw * 0.5f - 155f, gh * 0.78f, 310f, 76f);
                DrawWoodPanel(nearby, woodDark, new Color(0.430f, 0.300f, 0.150f, 0.98f), woodLight);
                Rect nearbyPea = new Rect(nearby.x + 10f, nearby.y + 8f, 58f, 58f);
                DrawPeaVikingIcon(nearbyPea);
                Rect nearbyFish = new Rect(nearby.x + 74f, nearby.y + 17f, 42f, 38f);
                DrawFishIcon(nearbyFish, fishColor);
                GUI.Label(new Rect(nearby.x + 118f, nearby.y + 8f, nearby.width - 128f, 24f), "FISH NEARBY  " + _nearbyFishCount.ToString(), MakeStyle(14, TextAnchor.MiddleLeft, FontStyle.Bold, cream));
                string bite = _interestedFishCount > 0 ? (_interestedFishCount == 1 ? "A fish is checking the bait..." : _interestedFishCount.ToString() + " fish are checking the bait...") : "Waiting for interest...";
                GUI.Label(new Rect(nearby.x + 118f, nearby.y + 32f, nearby.width - 128f, 34f), bite, MakeStyle(12, TextAnchor.MiddleLeft, FontStyle.Normal, _interestedFishCount > 0 ? gold : Color.white));
            }

            // Without a session, only the panels above are drawn.
            if (!_active)
            {
                GUI.matrix = Matrix4x4.identity;
                return;
            }

            float barAreaW = 88f;
            // The track height is 62% of the scaled screen height, capped at 545: a 1080-pixel
            // screen at scale 1.25 gives 864 × 0.62 ≈ 536.
            float barAreaH = Mathf.Min(545f, gh * 0.62f);
            float padding = 10f;
            float progressW = 19f;
            float gap = 10f;
            float totalW = barAreaW + progressW + gap + padding * 2f;
            float barX = gw * 0.715f;
            float barY = (gh - barAreaH) * 0.5f;

            // The container extends 52 units above the track to leave room for the title plaque.
            Rect container = new Rect(barX - padding, barY - padding - 52f, totalW, barAreaH + padding * 2f + 52f);
            DrawWoodPanel(container, woodDark, woodMid, woodLight);

            // The icon sits above the container, 62 units over its top edge.
            Rect minigamePea = new Rect(container.x + container.width * 0.5f - 29f, container.y - 62f, 58f, 58f);
            DrawPeaVikingIcon(minigamePea);

            float titleW = 166f;
            Rect titlePlaque = new Rect(container.center.x - titleW * 0.5f, container.y + 7f, titleW, 28f);
            DrawRect(titlePlaque, new Color(0.120f, 0.065f, 0.025f, 0.97f));
            DrawBorder(titlePlaque, 2f, woodLight);
            GUIStyle plaqueStyle = MakeStyle(13, TextAnchor.MiddleCenter, FontStyle.Bold, cream);
            plaqueStyle.wordWrap = false;
            GUI.Label(titlePlaque, "PEAS FISHING", plaqueStyle);

            // Main wilderness meter.
            Rect track = new Rect(barX - 5f, barY - 5f, barAreaW + 10f, barAreaH + 10f);
            DrawRect(track, new Color(0.10f, 0.055f, 0.022f, 1f));
            DrawBorder(track, 2f, woodLight);

            Rect waterArea = new Rect(barX, barY, barAreaW, barAreaH);
            DrawRect(waterArea, water);
            DrawBorder(waterArea, 2f, new Color(0.360f, 0.230f, 0.100f, 1f));

            // Water bands in a night-water palette.
            for (int i = 0; i < 10; i++)
            {
                // Ten bands of equal height, with alternating alpha, stripe the water.
                float y = barY + (barAreaH / 10f) * i;
                float alpha = i % 2 == 0 ? 0.12f : 0.17f;
                DrawRect(new Rect(barX + 4f, y, barAreaW - 8f, barAreaH / 10f), new Color(ripple.r, ripple.g, ripple.b, alpha));
            }

            // Soft bioluminescent sparks.
            for (int i = 0; i < 7; i++)
            {
                // Spark positions come from fixed modulo steps, so they stay in place from frame
                // to frame: with an 88-unit track, i = 3 sits 51 units in from the left margin.
                float x = barX + 12f + ((i * 17f) % (barAreaW - 24f));
                float y = barY + 22f + ((i * 67f) % (barAreaH - 44f));
                DrawEllipse(new Rect(x, y, 4f + i % 3, 4f + i % 3), new Color(0.75f, 0.93f, 1f, 0.20f));
            }

            // The bar's pixel height uses the same Bar Size fraction as the overlap test in
            // Update.
            float barPixelH = barAreaH * BarSize.Value;
            // Visual smoothing only, once a frame on the repaint event, since OnGUI runs for
            // several events a frame. _barY still controls the real catch detection.
            if (Event.current.type == EventType.Repaint) _barVisualY = Mathf.Lerp(_barVisualY, _barY, 1f - Mathf.Exp(-14f * Time.deltaTime));
            // The drawn position is clamped to the same range UpdateBar allows _barY, so the
            // smoothed bar never goes past the track ends.
            float visualBarY = Mathf.Clamp(_barVisualY, Mathf.Clamp(BarSize.Value * 0.5f, 0.02f, 0.48f), 1f - Mathf.Clamp(BarSize.Value * 0.5f, 0.02f, 0.48f));
            // Subtracting from 1 flips the value because GUI y grows downward, so 1 draws at the
            // top of the track.
            float barDrawY = barY + (1f - visualBarY) * barAreaH;

            // Soft glow behind the bar.
            DrawRect(new Rect(barX + 9f, barDrawY - barPixelH / 2f - 3f, barAreaW - 18f, barPixelH + 6f), new Color(0.40f, 1f, 0.18f, 0.15f));
            Rect greenBar = new Rect(barX + 13f, barDrawY - barPixelH / 2f, barAreaW - 26f, barPixelH);
            DrawRect(greenBar, greenDark);
            DrawBorder(greenBar, 2f, new Color(0.025f, 0.120f, 0.010f, 1f));
            Rect glossy = new Rect(greenBar.x + 4f, greenBar.y + 4f, greenBar.width - 8f, Mathf.Max(1f, greenBar.height - 8f));
            DrawRect(glossy, green);
            DrawRect(new Rect(glossy.x + 3f, glossy.y + 3f, 4f, Mathf.Max(1f, glossy.height - 6f)), new Color(1f, 1f, 1f, 0.34f));

            // The fish and its glow.
            float fishDrawY = barY + (1f - _fishY) * barAreaH;
            Rect fishAura = new Rect(barX + 11f, fishDrawY - 27f, barAreaW - 22f, 54f);
            DrawEllipse(fishAura, new Color(1f, 0.660f, 0.200f, 0.14f));
            Rect fishRect = new Rect(barX + 13f, fishDrawY - 24f, barAreaW - 26f, 48f);
            DrawFishIcon(fishRect, fishColor);

            float progressX = barX + barAreaW + gap;
            Rect progressTrack = new Rect(progressX, barY, progressW, barAreaH);
            DrawRect(progressTrack, new Color(0.035f, 0.040f, 0.045f, 0.98f));
            DrawBorder(progressTrack, 2f, woodLight);
            // The meter fills from the bottom, inset by 3 pixels; Max(0) avoids a negative height
            // when the fill is under 6 pixels.
            float fillH = barAreaH * _progress;
            DrawRect(new Rect(progressX + 3f, barY + barAreaH - fillH + 3f, progressW - 6f, Mathf.Max(0f, fillH - 6f)), new Color(0.63f, 0.86f, 0.98f, 1f));

            // Right-side explanation cards.
            float infoX = container.xMax + 18f;
            // The cards are at most 230 units wide and shrink to fit the space left on the right.
            float infoW = Mathf.Min(230f, gw - infoX - 12f);

            Rect fishInfo = new Rect(infoX, barY + 20f, infoW, 70f);
            DrawRect(fishInfo, ocean);
            DrawBorder(fishInfo, 2f, oceanBorder);
            Rect panelFish = new Rect(fishInfo.x + 7f, fishInfo.y + 13f, 44f, 42f);
            DrawFishIcon(panelFish, fishColor);
            GUI.Label(new Rect(fishInfo.x + 57f, fishInfo.y + 7f, infoW - 64f, 22f), "FISH", label);
            GUI.Label(new Rect(fishInfo.x + 57f, fishInfo.y + 28f, infoW - 64f, 36f), "Keep it inside your green bar.", MakeStyle(12, TextAnchor.MiddleLeft, FontStyle.Normal, Color.white));

            Rect barInfo = new Rect(infoX, barY + barAreaH * 0.43f, infoW, 86f);
            DrawRect(barInfo, ocean);
            DrawBorder(barInfo, 2f, oceanBorder);
            Rect samplePanelBar = new Rect(barInfo.x + 13f, barInfo.y + 17f, 24f, 52f);
            DrawRect(samplePanelBar, greenDark);
            DrawRect(new Rect(samplePanelBar.x + 3f, samplePanelBar.y + 3f, samplePanelBar.width - 6f, samplePanelBar.height - 6f), green);
            GUI.Label(new Rect(barInfo.x + 50f, barInfo.y + 7f, infoW - 58f, 22f), "YOUR BAR", label);
            GUI.Label(new Rect(barInfo.x + 50f, barInfo.y + 28f, infoW - 58f, 52f), "Hold " + RaiseKey.Value.ToString() + " to raise.\nRelease to let it fall.", MakeStyle(12, TextAnchor.MiddleLeft, FontStyle.Normal, Color.white));

            Rect catchInfo = new Rect(infoX, barY + barAreaH - 82f, infoW, 74f);
            DrawRect(catchInfo, ocean);
            DrawBorder(catchInfo, 2f, oceanBorder);
            Rect panelMeter = new Rect(catchInfo.x + 15f, catchInfo.y + 12f, 17f, 50f);
            DrawRect(panelMeter, new Color(0.080f, 0.090f, 0.100f, 1f));
            // The small meter in the card is 44 units tall when full and fills upward from its
            // bottom.
            float panelFill = 44f * _progress;
            DrawRect(new Rect(panelMeter.x + 3f, panelMeter.y + 47f - panelFill, 11f, panelFill), new Color(0.63f, 0.86f, 0.98f, 1f));
            // The percentage is the meter rounded to a whole number, so 0.255 shows as 26%.
            GUI.Label(new Rect(catchInfo.x + 45f, catchInfo.y + 7f, infoW - 53f, 22f), "CATCH  " + Mathf.RoundToInt(_progress * 100f).ToString() + "%", label);
            GUI.Label(new Rect(catchInfo.x + 45f, catchInfo.y + 29f, infoW - 53f, 36f), "Fill the meter to land it.", MakeStyle(12, TextAnchor.MiddleLeft, FontStyle.Normal, Color.white));

            Rect holdPanel = new Rect(container.x - 22f, container.yMax + 10f, 205f, 54f);
            DrawRect(holdPanel, ocean);
            DrawBorder(holdPanel, 2f, oceanBorder);
            GUI.Label(new Rect(holdPanel.x + 8f, holdPanel.y + 5f, holdPanel.width - 16f, 20f), "HOLD " + RaiseKey.Value.ToString() + "  •  RAISE", MakeStyle(12, TextAnchor.MiddleCenter, FontStyle.Bold, cream));
            GUI.Label(new Rect(holdPanel.x + 8f, holdPanel.y + 27f, holdPanel.width - 16f, 18f), "RELEASE  •  DROP", MakeStyle(11, TextAnchor.MiddleCenter, FontStyle.Normal, Color.white));

            if (_biteFlashTimer > 0f)
            {
                // Alpha is remaining time divided by 0.35, clamped, so the text stays opaque until
                // the last 0.35 seconds of the 1.15-second flash.
                float biteAlpha = Mathf.Clamp01(_biteFlashTimer / 0.35f);
                Color biteColor = gold; biteColor.a = biteAlpha;
                GUI.Label(new Rect(gw * 0.5f - 120f, gh * 0.18f, 240f, 56f), "BITE!", MakeStyle(32, TextAnchor.MiddleCenter, FontStyle.Bold, biteColor));
            }

            GUI.matrix = Matrix4x4.identity;
        }
    }
}
