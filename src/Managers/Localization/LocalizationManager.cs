using System.Collections.Generic;
using UnityEngine;

namespace Managers.Localization
{
    /// <summary>
    /// Translates the keys shown on screen into the current language, English; a key that the
    /// table lacks is shown as it is.
    /// </summary>
    public class LocalizationManager : MonoBehaviour
    {
        public static LocalizationManager Instance;

        [SerializeField]
        private Font font;

        private static Dictionary<string, string> texts = new Dictionary<string, string>()
        {
            { "Prepare", "Prepare" },
            { "Ready", "Ready" },
            { "Round", "Round" },
            { "EndRound", "Round over" },
            { "Lose", "Game over" },
            { "Level:", "Level:" },
            { "Health:", "Health:" },
            { "DMG:", "DMG:" },
            { "PAUSE", "PAUSE" },
            { "RESUME", "RESUME" },
            { "Player", "Player" },
            { "knight", "Knight" },
            { "archer", "Archer" },
            { "gunner", "Gunner" },
            { "orc", "Orc" },
            { "hunter", "Hunter" },
            { "dragon", "Dragon" },
            { "krip", "Krip" },
            { "Human", "Human" },
            { "Orc", "Orc" },
            { "Elf", "Elf" },
            { "Warrior", "Warrior" },
            { "Archer", "Archer" },
            { "Gunner", "Gunner" },
        };

        private void Awake()
        {
            Instance = this;
        }

        public string Translate(string key)
        {
            return texts.TryGetValue(key, out var text) ? text : key;
        }

        public Font GetFontForCurrentLanguage()
        {
            return font;
        }
    }
}
