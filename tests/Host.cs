using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The tests share static state: the live objects, the local player, input, time and the drawn text.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PeasFishing.Tests
{
    /// <summary>
    /// Plays the host's part as the example does: a fresh world with the local player at the
    /// origin, the config file a user wrote, the plug-in loaded as the loader does, and frames at
    /// a fixed step.
    /// </summary>
    internal sealed class Host
    {
        public const float Step = 0.02f;
        public static readonly string ConfigPath = Path.Combine("BepInEx", "config", PeasFishingPlugin.PluginGuid + ".cfg");
        private PeasFishingPlugin _plugin;

        public Host(string config = "")
        {
            foreach (GameObject old in UnityEngine.Object.FindObjectsByType<GameObject>(FindObjectsSortMode.None)) UnityEngine.Object.Destroy(old);
            EnvMan.instance = null;
            Player = new GameObject("Player").AddComponent<Player>();
            Player.m_localPlayer = Player;
            Input.SetHeldKeys();
            UnityEngine.Random.InitState(1);
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
            File.WriteAllText(ConfigPath, config);
        }

        public Player Player { get; }

        public GameObject Plugin { get; private set; }

        public List<string> Labels
        {
            get { return GUI.labels; }
        }

        /// <summary>
        /// A float z metres ahead of the player, with the game's stamina costs 4 and 8.
        /// </summary>
        public FishingFloat AddFloat(float z, Character owner)
        {
            FishingFloat bobber = new GameObject("FishingFloat").AddComponent<FishingFloat>();
            bobber.transform.position = new Vector3(0f, 0f, z);
            bobber.m_owner = owner;
            bobber.m_hookedStaminaPerSec = 4f;
            bobber.m_pullStaminaUse = 8f;
            return bobber;
        }

        /// <summary>
        /// A perch z metres ahead of the player, with the game's stamina costs 7 and 9.
        /// </summary>
        public Fish AddFish(float z)
        {
            Fish fish = new GameObject("Fish_Perch(Clone)").AddComponent<Fish>();
            fish.transform.position = new Vector3(0f, 0f, z);
            fish.m_staminaUse = 7f;
            fish.m_escapeStaminaUse = 9f;
            fish.m_itemDrop.m_itemData.m_shared.m_name = "$fish_perch";
            return fish;
        }

        public void AddEnvMan(int day, float dayFraction)
        {
            EnvMan.instance = new GameObject("EnvMan").AddComponent<EnvMan>();
            EnvMan.instance.m_day = day;
            EnvMan.instance.m_dayFraction = dayFraction;
        }

        public void Load()
        {
            Plugin = new GameObject("PeasFishing");
            _plugin = Plugin.AddComponent<PeasFishingPlugin>();
        }

        /// <summary>
        /// Runs frames for the given time, or until done holds after one; hold decides each frame
        /// whether the key is down. Returns whether done came to hold.
        /// </summary>
        public bool Run(float seconds, Func<bool> hold = null, Func<bool> done = null, KeyCode key = KeyCode.LeftShift)
        {
            for (int frame = 0; frame < Math.Round(seconds / Step); frame++)
            {
                Time.deltaTime = Step;
                Input.SetHeldKeys(hold != null && hold() ? new[] { key } : new KeyCode[0]);
                GUI.labels.Clear();
                Plugin.SendMessage("Update");
                Plugin.SendMessage("OnGUI");
                if (done != null && done()) return true;
            }
            return false;
        }

        /// <summary>
        /// Reads the fish's or the bar's position on the track, to decide when to hold the key.
        /// </summary>
        public float Read(string field)
        {
            return (float)typeof(PeasFishingPlugin).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_plugin);
        }

        public static float[] Stamina(FishingFloat bobber, Fish fish)
        {
            return new[] { bobber.m_hookedStaminaPerSec, bobber.m_pullStaminaUse, fish.m_staminaUse, fish.m_escapeStaminaUse };
        }
    }
}
