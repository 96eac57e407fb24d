using System;
using System.Linq;
using PeasFishing;
using UnityEngine;

namespace PeasFishing.Example
{
    /// <summary>
    /// Plays the host's part: builds a small world, loads the plug-in as the loader does and runs
    /// its frames, printing the text drawn on screen every half second of game time.
    /// </summary>
    public static class Program
    {
        private const float Step = 0.02f;

        public static void Main()
        {
            UnityEngine.Random.InitState(7);

            Player.m_localPlayer = new GameObject("Player").AddComponent<Player>();
            EnvMan.instance = new GameObject("EnvMan").AddComponent<EnvMan>();
            EnvMan.instance.m_day = 12;
            EnvMan.instance.m_dayFraction = 0.6f;

            FishingFloat bobber = new GameObject("FishingFloat").AddComponent<FishingFloat>();
            bobber.transform.position = new Vector3(0f, 0f, 8f);
            bobber.m_owner = Player.m_localPlayer;
            bobber.m_hookedStaminaPerSec = 4f;
            bobber.m_pullStaminaUse = 8f;
            AddFish("$fish_perch", new Vector3(1f, 0f, 9f));
            AddFish("$fish_pike", new Vector3(-2f, 0f, 11f));
            AddFish("$fish_trout", new Vector3(0f, 0f, 40f));

            GameObject plugin = new GameObject("PeasFishing");
            plugin.AddComponent<PeasFishingPlugin>();

            // The raise key goes down once at 1 s to hook the nearest fish, then is held for
            // 0.2 s of every 0.6 s from 2 s on.
            for (int frame = 1; frame <= 1500; frame++)
            {
                int tick = frame % 30;
                bool hold = frame == 50 || (frame >= 100 && tick < 10);
                Time.deltaTime = Step;
                Input.SetHeldKeys(hold ? new[] { KeyCode.LeftShift } : new KeyCode[0]);
                GUI.labels.Clear();
                plugin.SendMessage("Update");
                plugin.SendMessage("OnGUI");

                // The one-character icon glyphs are left out.
                string[] text = GUI.labels.Where(l => l.Length > 1).Select(l => l.Replace("\n", " ")).ToArray();
                bool result = text.Any(l => l.StartsWith("You caught:") || l.StartsWith("Catch complete:") || l.StartsWith("The fish got away!"));
                if (frame % 25 == 0 || result) Console.WriteLine((frame * Step).ToString("0.00") + "s  " + string.Join(" | ", text));
                if (result) return;
            }
            Console.WriteLine("No result within 30 s.");
        }

        private static void AddFish(string itemName, Vector3 position)
        {
            Fish fish = new GameObject(itemName).AddComponent<Fish>();
            fish.transform.position = position;
            fish.m_staminaUse = 7f;
            fish.m_escapeStaminaUse = 9f;
            fish.m_itemDrop.m_itemData.m_shared.m_name = itemName;
        }
    }
}
