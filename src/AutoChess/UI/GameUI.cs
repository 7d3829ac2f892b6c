/*
 * Drives the in-game HUD. Awake publishes the component as a static instance so ShopUI can reach
 * it, and button handlers raise static events (roll, buy, start, add experience, sell) for game
 * logic to handle. The Update and Show methods push state back into texts, sliders, icons and
 * panels. Every visible string goes through LocalizationManager, and each assignment re-applies
 * the current language's font. BuyUnit records the clicked shop slot so that HideLastUnit can
 * later hide it. Health bars created per unit stay tracked in a list until RemoveHealthDisplays
 * destroys them.
 */
using AutoChess.Model;
using Managers.Localization;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Color = UnityEngine.Color;

namespace AutoChess.UI
{
    /// <summary>
    /// Snapshot of a selected unit for the bottom panel; a null def means nothing is selected, and
    /// only name, description, level and health are then shown.
    /// </summary>
    public class BottomPanelInfo
    {
        public UnitDef def;
        public string name;
        public string descr;
        public int level;
        public int health;
        public int maxHealth;
        public int damage;
        public List<ArtefactType> artefacts = new List<ArtefactType>();
    }

    public class GameUI : MonoBehaviour
    {
        public static GameUI instance;
        [SerializeField]
        private Transform displaysParent;
        [SerializeField]
        private UnitHealthDisplay healthDisplayPrefab;

        [SerializeField]
        private Text timeCurrentText;
        [SerializeField]
        private Text timeTotalText;
        [SerializeField]
        private Text gameStatusText;
        [SerializeField]
        private Text roundStatusText;
        [SerializeField]
        private Text roundNumText;
        [SerializeField]
        private Text goldText;
        [SerializeField]
        private Text chessCountgoldText;

        [SerializeField]
        private Text levelText;
        [SerializeField]
        private Text nameText;
        [SerializeField]
        private Text descrText;
        [SerializeField]
        private Text damageText;
        [SerializeField]
        private Image iconRace;
        [SerializeField]
        private Image iconSpec;


        [SerializeField]
        private Text healthText;
        [SerializeField]
        private Slider healthProgress;

        [SerializeField]
        private ShopUI shop;
        [SerializeField]
        private Text hint;
        [SerializeField]
        private GameObject startButton;
        [SerializeField]
        private GameObject gameOverPanel;
        [SerializeField]
        private GameObject pauseButton;
        [SerializeField]
        private Text pauseText;
        private bool isPause;

        /// <summary>
        /// Bars spawned by CreateHealthDisplays; entries can become destroyed objects when their
        /// unit dies, because each bar destroys itself.
        /// </summary>
        private List<UnitHealthDisplay> healthDisplays = new List<UnitHealthDisplay>();

        /// <summary>
        /// Inspector lookup tables that map enum values to colors and sprites; each is searched
        /// with Find, so the first entry for a value wins.
        /// </summary>
        [SerializeField]
        private List<RoundUIInfo> roundInfos = new List<RoundUIInfo>();
        [SerializeField]
        private List<UnitsUIInfo> unitInfos = new List<UnitsUIInfo>();

        [SerializeField]
        private List<UnitsSpecUIInfo> unitSpecInfos = new List<UnitsSpecUIInfo>();
        [SerializeField]
        private List<UnitsRaceUIInfo> unitRaceInfos = new List<UnitsRaceUIInfo>();

        [SerializeField]
        private List<Image> artefactIcons = new List<Image>();
        [SerializeField]
        private List<ArtefactInfo> artefactsInfo = new List<ArtefactInfo>();

        #region Actions

        /// <summary>
        /// Each event starts with an empty handler, so raising it before any game logic subscribes
        /// does nothing.
        /// </summary>
        public static event Action OnTryRoll = delegate () { };
        public static event Action<UnitDef> OnBuyUnit = delegate (UnitDef x) { };
        public static event Action OnStartImmidiatly = delegate () { };
        public static event Action OnAddExperience = delegate () { };
        public static event Action OnSell = delegate () { };
        #endregion

        [Serializable]
        public class RoundUIInfo
        {
            public GameState state;
            public string comment;
            public Color color;
        }
        [Serializable]
        public class UnitsUIInfo
        {
            public UnitRarity rarity;
            public Color color;
        }

        [Serializable]
        public class UnitsSpecUIInfo
        {
            public UnitType unitType;
            public Sprite icon;
        }

        [Serializable]
        public class UnitsRaceUIInfo
        {
            public UnitRace unitRace;
            public Sprite icon;
        }

        [Serializable]
        public class ArtefactInfo
        {
            public ArtefactType artefactType;
            public Sprite icon;
        }

        /// <summary>
        /// Toggles pause by freezing time-scaled updates; for example, from running, timeScale
        /// becomes 0, the label switches to "RESUME" and isPause becomes true.
        /// </summary>
        public void OnPause()
        {
            Time.timeScale = isPause ? 1 : 0;
            pauseText.text = LocalizationManager.Instance.Translate(!isPause ? "RESUME" : "PAUSE");
            pauseText.font = LocalizationManager.Instance.GetFontForCurrentLanguage();
            isPause = !isPause;
        }

        public void OnExit()
        {
            SceneManager.LoadScene("Menu");
        }

        public void ShowGameOver()
        {
            gameOverPanel.SetActive(true);
        }

        public void OnRestart()
        {
            SceneManager.LoadScene("AutoChessGame");
        }

        public void UpdateBottomPanel(BottomPanelInfo info)
        {
            // With no def, the race and spec icons and the damage line are cleared, but name,
            // description, level, health and artefacts are still written.
            var unset = info.def == null;
            if (unset)
            {
                iconRace.gameObject.SetActive(false);
                iconSpec.gameObject.SetActive(false);
                damageText.text = string.Empty;
            }
            else
            {
                var dmg = LocalizationManager.Instance.Translate("DMG:");
                damageText.text = dmg + info.damage.ToString();
                damageText.font = LocalizationManager.Instance.GetFontForCurrentLanguage();
                iconRace.gameObject.SetActive(true);
                iconSpec.gameObject.SetActive(true);
                iconRace.sprite = unitRaceInfos.Find(x => x.unitRace == info.def.unitRace).icon;
                iconSpec.sprite = unitSpecInfos.Find(x => x.unitType == info.def.unitType).icon;
            }

            descrText.text = info.descr;
            descrText.font = LocalizationManager.Instance.GetFontForCurrentLanguage();
            nameText.text = LocalizationManager.Instance.Translate(info.name);
            nameText.font = LocalizationManager.Instance.GetFontForCurrentLanguage();
            UpdateLevel(info.level);
            UpdateHealth(info.health, info.maxHealth);
            // Icon slot i shows artefact i, and unused slots are hidden; with 3 icons and 1
            // artefact, only the first icon is active, and artefacts beyond the icon count are not
            // displayed.
            for (int i = 0; i < artefactIcons.Count; i++)
            {
                if(i < info.artefacts.Count)
                {
                    artefactIcons[i].gameObject.SetActive(true);
                    artefactIcons[i].sprite = artefactsInfo.Find(x => x.artefactType == info.artefacts[i]).icon;
                }
                else
                {
                    artefactIcons[i].gameObject.SetActive(false);
                }
            }
        }

        public void ShowStartButton(bool show)
        {
            startButton.SetActive(show);
            pauseButton.SetActive(!show);
        }

        public void OnSellUnit()
        {
            OnSell?.Invoke();
        }

        public void OnAddExp()
        {
            OnAddExperience?.Invoke();
        }

        public void OnStart()
        {
            OnStartImmidiatly?.Invoke();

        }

        public void ShowShop(bool visible)
        {
            shop.gameObject.SetActive(visible);
        }

        public void ShowHint(string text)
        {
            hint.gameObject.SetActive(true);
            if (!string.IsNullOrEmpty(text))
            {
                hint.text = LocalizationManager.Instance.Translate(text);
                hint.font = LocalizationManager.Instance.GetFontForCurrentLanguage();
            }
        }

        public void HideHint()
        {
            hint.gameObject.SetActive(false);
        }

        /// <summary>
        /// Each unit gets its own bar instance, initialised with that unit, so the bar can follow
        /// it and react to its events.
        /// </summary>
        public void CreateHealthDisplays(List<UnitBase> units)
        {
            foreach (var item in units)
            {
                var display = Instantiate(healthDisplayPrefab);
                display.transform.SetParent(displaysParent);
                // Reset after parenting because SetParent keeps the world transform, which can
                // leave a scaled-canvas child at an odd local scale.
                display.transform.localScale = Vector3.one;
                display.Init(item);
                healthDisplays.Add(display);
            }
        }

        public void RemoveHealthDisplays()
        {
            foreach (var item in healthDisplays)
            {
                // Destroyed bars compare equal to null under Unity's object equality, so this
                // skips bars whose unit already died.
                if (item != null)
                {
                    Destroy(item.gameObject);
                }            
            }
            healthDisplays.Clear();
        }
        private void UpdateHealth(int currHealth, int maxHealth)
        {
            var health = LocalizationManager.Instance.Translate("Health:");
            healthText.text = $"{health} {currHealth}";
            healthText.font = LocalizationManager.Instance.GetFontForCurrentLanguage();
            // The float cast avoids integer division; 30 of 120 health gives 0.25 rather than 0.
            healthProgress.value = (float)currHealth / maxHealth;
        }

        private void UpdateLevel(int level)
        {
            var lvl = LocalizationManager.Instance.Translate("Level:");
            // Levels are zero-based internally, so level 0 is shown as "Level: 1".
            levelText.text = lvl + " " + (level + 1);
            levelText.font = LocalizationManager.Instance.GetFontForCurrentLanguage();
        }

        /// <summary>
        /// secsCurrent is printed as two digits up to 60 and three digits above, so 45 shows "45"
        /// and 75 shows "075". timer is printed as minutes and seconds, so 125 shows "02:05".
        /// </summary>
        public void UpdateTime(float secsCurrent, float timer)
        {
            if (secsCurrent <= 60f)
            {
                timeCurrentText.text = (secsCurrent % 60f).ToString("00");
            }
            else
            {
                timeCurrentText.text = secsCurrent.ToString("000");
            }
            float minutes = Mathf.Floor(timer / 60f);
            string minutesStr = minutes.ToString("00");
            string seconds = (timer % 60f).ToString("00");
            timeTotalText.text = string.Format("{0}:{1}", minutesStr, seconds);
        }

        public void UpdateStatus(GameState status)
        {
            var info = roundInfos.Find(x => x.state == status);
            // The status text is set even when no table entry matches; only the color depends on
            // the lookup, and on a miss the previous color stays.
            gameStatusText.text = LocalizationManager.Instance.Translate(status.ToString());
            gameStatusText.font = LocalizationManager.Instance.GetFontForCurrentLanguage();
            if (info == null)
            {
                Debug.LogError("Can not find round info: " + status.ToString());
                return;
            }
            gameStatusText.color = info.color;
        }

        public void UpdateRoundNum(int value)
        {
            var text = LocalizationManager.Instance.Translate("Round");
            roundNumText.text = text + " " + value.ToString();
            roundNumText.font = LocalizationManager.Instance.GetFontForCurrentLanguage();
        }
        
        public void UpdateGold(int value)
        {
            goldText.text = value.ToString();
        }

        public void UpdateChess(int value, int maxValue)
        {
            chessCountgoldText.text = $"{value}/{maxValue}";
            // The count turns red once it exceeds the limit, for example 6/5, and is white at 5/5.
            chessCountgoldText.color = value <= maxValue ? Color.white : Color.red;
        }

        public void OnRoll()
        {
            OnTryRoll?.Invoke();
        }

        /// <summary>
        /// Colors each offered item by its rarity before the shop displays it; items whose rarity
        /// has no table entry keep their existing color.
        /// </summary>
        public void ShowRoll(List<ShopItemInfo> rollResult)
        {
            for (int i = 0; i < rollResult.Count; i++)
            {
                var color = unitInfos.Find(x => x.rarity == rollResult[i].def.unitRarity);
                if(color == null)
                {
                    continue;
                }
                rollResult[i].color = color.color;
            }
            shop.gameObject.SetActive(true);
            shop.ShowUnits(rollResult);
        }

        public void BuyUnit(UnitDef def, int index)
        {
            // The index is stored before raising the event, so subscribers that call HideLastUnit
            // during the event hide the slot just bought.
            lastUnitIntex = index;
            OnBuyUnit?.Invoke(def);
        }

        /// <summary>
        /// -1 means no purchase has been made yet, and HideLastUnit then does nothing.
        /// </summary>
        private int lastUnitIntex = -1;
        public void HideLastUnit()
        {
            if(lastUnitIntex >= 0)
            {
                shop.HideUnit(lastUnitIntex);
            }
        }

        /// <summary>
        /// Assigned in Awake so other objects can use the instance from their own Start.
        /// </summary>
        private void Awake()
        {
            instance = this;
        }

        private void Start()
        {
            // The pause button stays hidden until ShowStartButton(false) swaps it in for the start
            // button.
            pauseButton.SetActive(false);
        }
    }
}
