/*
 * Runs one auto-battler match: gold buys units from a shop, the player places them on a board, and
 * each round they fight generated enemies. Update advances currentTime against stateTimes and
 * calls UpdateState, which moves Prepare to Ready to Round to EndRound and back to Prepare;
 * OnStart jumps from Prepare straight to Round. Input arrives through static events wired in
 * Awake. Every handler edits the shared unit lists, gold, exp, level and health, then pushes the
 * new values to GameUI. A round ends in OnUnitDie when a side is wiped out, in StartRound when the
 * board is empty, or as a draw on timeout.
 */
using System.Collections.Generic;
using System.Linq;
using AutoChess.Model;
using AutoChess.UI;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace AutoChess
{
    public class Game : MonoBehaviour
    {
        /// <summary>
        /// Supplies the unit catalogue and the price table; every price lookup here finds the entry
        /// whose unitRarity matches the def's.
        /// </summary>
        [SerializeField] private UnitsInfo unitsInfo;
        /// <summary>
        /// Def used for every enemy while the player level is 0 or 1; see GenerateEnemies.
        /// </summary>
        [SerializeField] private UnitDef kripInfo;
        [SerializeField] private Field         field;
        /// <summary>
        /// Selection marker. SelectUnit parents it to the chosen unit, so it must be moved back
        /// under this object before that unit is destroyed, or it is destroyed along with it.
        /// </summary>
        [SerializeField] private GameObject    selection;
        [SerializeField] private GameObject    artefactPrefab;

        /// <summary>
        /// Assigned in Awake to the Game that woke last.
        /// </summary>
        public static Game Instance;
        

        /// <summary>
        /// Player units on the board and in slots. Dead units stay in this list and are revived
        /// when EndRound gives way to Prepare.
        /// </summary>
        private List<UnitBase> playerUnits = new List<UnitBase>();
        /// <summary>
        /// Enemies of the current round; OnUnitDie removes each one as it dies.
        /// </summary>
        private List<UnitBase> enemyUnits  = new List<UnitBase>();

        private UnitBase selectedUnit = null;

        private const float selectionOffset = 0.1f;

        private GameState currentState         = GameState.Prepare;
        /// <summary>
        /// Seconds spent in the current state; reset to zero on each state change.
        /// </summary>
        private float      currentTime          = 0.0f;
        /// <summary>
        /// Seconds since Restart, passed to GameUI.UpdateTime along with the countdown.
        /// </summary>
        private float      timer                = 0.0f;
        private int        round                = 0;
        /// <summary>
        /// Index of the highest levelByExp threshold reached; the board holds level + 1 units.
        /// </summary>
        private int        level                = 0;
        private float      exp                  = 0;
        private int        gold                 = 1;
        private int        health               = maxHealth;
        private ArtefactManager artefactManager = null;
        

        /// <summary>
        /// Seconds each state lasts before UpdateState runs. Lose has no entry, but Update returns
        /// before the lookup in that state, so the indexer never sees it.
        /// </summary>
        private static Dictionary<GameState, float> stateTimes = new Dictionary<GameState, float>()
        {
            { GameState.Prepare, 20.0f },
            { GameState.Ready, 3.0f },
            { GameState.Round, 60.0f },
            { GameState.EndRound, 5.0f }
        };

        /// <summary>
        /// Gold paid at each EndRound, indexed by round. Rounds past the list reuse the last entry,
        /// so round 0 pays 1 and every later round pays 2.
        /// </summary>
        private static List<int> goldForRound = new List<int>()
        {
            1, 2, 2, 2
        };

        /// <summary>
        /// Experience threshold for each level. Level is the last index whose value exp has
        /// reached, so 80 exp gives level 2, and ten entries cap the level at 9.
        /// </summary>
        private static List<float> levelByExp = new List<float>()
        {
            0, 30, 80, 150, 400, 600, 800, 1000, 2000, 3000
        };

        /// <summary>
        /// Granted by every EndRound, whether the round was won, lost or drawn.
        /// </summary>
        private const float expForRound       = 50.0f;
        private const int   maxHealth         = 100;
        /// <summary>
        /// OnClickCell ignores cells whose Y is at or above this value.
        /// </summary>
        private const int   fieldMaxY         = 4;
        private const int   rollPrice         = 2;
        private const int   rollSlotsCount    = 3;
        private const int   buyExpCost        = 5;
        private const float expForBuy         = 50.0f;
        /// <summary>
        /// Chance that a dying enemy drops an artefact.
        /// </summary>
        private const float dropProbability   = 0.05f;


        /// <summary>
        /// Asks the ads singleton to play a video; the gold reward is granted by the separate
        /// ApplyReward.
        /// </summary>
        public void ShowRewardAds()
        {
            APPTUTTiAds.getInstance().videoAds();
        }

        public void ApplyReward()
        {
            gold++;
            GameUI.instance.UpdateGold(gold);
        }

        /// <summary>
        /// Returns the match to its opening state: round 0, level 0, one gold, full health, no
        /// units, a fresh shop and the start button shown.
        /// </summary>
        public void Restart()
        {
            // Units of an earlier match leave the scene before the board is rebuilt.
            Unselect();
            DeleteEnimies();
            foreach (UnitBase unit in playerUnits)
            {
                Destroy(unit.gameObject);
            }
            playerUnits.Clear();
            field.Init();
            currentState = GameState.Prepare;
            currentTime  = 0.0f;
            health       = maxHealth;
            timer        = 0.0f;
            gold         = 1;
            round        = 0;
            level        = 0;
            exp          = 0.0f;
            GameUI.instance.UpdateChess(GetActiveChessCount(), GetMaxChessCount());
            GameUI.instance.UpdateBottomPanel(GetUnitInfo());
            GameUI.instance.UpdateGold(gold);
            GameUI.instance.UpdateRoundNum(round + 1);
            GameUI.instance.ShowStartButton(true);
            // Fills the shop at no cost; only OnTryRoll charges rollPrice.
            Roll();
        }

        /// <summary>
        /// Buys only in Prepare, and only when the unit count is under GetMaxChessCount() plus
        /// field.GetWight(), the rarity price is affordable and a slot is free. Any failed check
        /// leaves gold and units unchanged.
        /// </summary>
        private void OnBuyUnit(UnitDef unitDef)
        {
            if (currentState != GameState.Prepare)
            {
                return;
            }

            if (playerUnits.Count >= GetMaxChessCount() + field.GetWight())
            {
                return;
            }

            int price = unitsInfo.prices.Find(x => x.unitRarity == unitDef.unitRarity).price;
            if (price > gold)
            {
                return;
            }

            List<Cell> emptySlots = field.GetEmptySlots();
            if (emptySlots.Count == 0)
            {
                return;
            }

            gold -= price;
            GameUI.instance.UpdateGold(gold);
            GameUI.instance.UpdateChess(GetActiveChessCount(), GetMaxChessCount());
            GameUI.instance.HideLastUnit();
            // New units start at level 0 in the first free slot and are selected, so the next
            // empty-cell click moves them.
            UnitBase unit = CreateUnit(unitDef, 0);
            unit.PutToCell(emptySlots[0]);
            playerUnits.Add(unit);
            // The hint is cleared once the first unit is owned.
            if (playerUnits.Count == 1)
            {
                GameUI.instance.ShowHint(string.Empty);
            }
            SelectUnit(unit);
        }

        /// <summary>
        /// Builds the bottom panel: the selected unit's stats, or the hero's level, health and
        /// artefacts when nothing is selected. The hero branch reads artefactManager, so Awake must
        /// have run first.
        /// </summary>
        private BottomPanelInfo GetUnitInfo()
        {
            BottomPanelInfo info = new BottomPanelInfo();

            if (selectedUnit != null)
            {
                info.name      = selectedUnit.GetDef().unitId;
                info.def       = selectedUnit.GetDef();
                info.level     = selectedUnit.GetLevel();
                // Levels past the last paramsPerLevel entry reuse it, as in UnitBase.Init. The
                // panel shows full health, not current health.
                int levelParams = Mathf.Min(info.level, selectedUnit.GetDef().paramsPerLevel.Count - 1);
                info.maxHealth = selectedUnit.GetDef().paramsPerLevel[levelParams].health;
                info.health    = info.maxHealth;
                info.damage    = selectedUnit.GetDef().paramsPerLevel[levelParams].damage;
                string race    = Managers.Localization.LocalizationManager.Instance.Translate(selectedUnit.GetDef().unitRace.ToString());
                string type    = Managers.Localization.LocalizationManager.Instance.Translate(selectedUnit.GetDef().unitType.ToString());
                info.descr     = race + " " + type;
            }
            else
            {
                info.name      = "Player";
                info.level     = level;
                info.health    = health;
                info.maxHealth = maxHealth;
                info.artefacts = artefactManager.GetHeroArtifacts();
            }

            return info;
        }

        /// <summary>
        /// The prefab index is clamped to the last entry, so with two prefabs a level 2 unit uses
        /// index 1; Init still receives the real level.
        /// </summary>
        private UnitBase CreateUnit(UnitDef def, int level, bool isEnemy = false)
        {
            int levelPrefab = Mathf.Min(level, def.prefabsPerLevel.Count - 1);
            UnitBase unit = Instantiate(def.prefabsPerLevel[levelPrefab]).GetComponent<UnitBase>();
            unit.Init(def, level, field, isEnemy);
            return unit;
        }

        /// <summary>
        /// Paid reroll, allowed only in Prepare and only with at least rollPrice gold.
        /// </summary>
        private void OnTryRoll()
        {
            if (currentState != GameState.Prepare)
            {
                return;
            }

            if (rollPrice > gold)
            {
                return;
            }

            gold -= rollPrice;
            GameUI.instance.UpdateGold(gold);
            Roll();
        }

        /// <summary>
        /// Draws rollSlotsCount offers. Each slot tries Rare at 30% from level 3, then Legendary at
        /// 20% from level 4, but only if the Rare roll failed; otherwise it gives Normal. At level
        /// 4 with both pools filled, that is 30% Rare, 14% Legendary (0.7 x 0.2) and 56% Normal.
        /// </summary>
        public void Roll()
        {
            List<ShopItemInfo> itemInfos = new List<ShopItemInfo>();
            List<UnitDef> commonItems    = unitsInfo.units.FindAll(x => x.unitRarity == UnitRarity.Normal);
            List<UnitDef> epicItems      = unitsInfo.units.FindAll(x => x.unitRarity == UnitRarity.Rare);
            List<UnitDef> legendaryItems = unitsInfo.units.FindAll(x => x.unitRarity == UnitRarity.Legendary);
            for (int i = 0; i < rollSlotsCount; i ++)
            {
                UnitDef newDef;
                if (level > 2 && Random.value < 0.3f && epicItems.Count > 0)
                {
                    newDef = epicItems[Random.Range(0, epicItems.Count)];
                }
                else if (level > 3 && Random.value < 0.2f && legendaryItems.Count > 0)
                {
                    newDef = legendaryItems[Random.Range(0, legendaryItems.Count)];
                }
                else
                {
                    newDef = commonItems[Random.Range(0, commonItems.Count)];
                }
                // Each offer is priced from the rarity price table.
                itemInfos.Add(new ShopItemInfo()
                {
                    def = newDef,
                    price = unitsInfo.prices.Find(x => x.unitRarity == newDef.unitRarity).price,
                });
            }
            GameUI.instance.ShowRoll(itemInfos);
        }
        
        /// <summary>
        /// Start button path. It skips the Ready countdown, spawning enemies and starting the fight
        /// at once, and resets currentTime so Update measures the 60 second Round limit from now.
        /// </summary>
        public void OnStart()
        {
            if (currentState != GameState.Prepare)
            {
                return;
            }

            currentState = GameState.Round;
            currentTime = 0.0f;
            GameUI.instance.ShowStartButton(false);
            GameUI.instance.UpdateStatus(currentState);
            GenerateEnemies();
            StartRound();
        }

        /// <summary>
        /// Board capacity: one unit at level 0, ten at level 9.
        /// </summary>
        private int GetMaxChessCount()
        {
            return level + 1;
        }

        /// <summary>
        /// Counts the player units whose IsOnField is true.
        /// </summary>
        private int GetActiveChessCount()
        {
            return playerUnits.FindAll(x => x.IsOnField()).Count;
        }

        /// <summary>
        /// The refund is the base price times numberToLevelUp to the power of level, which is the
        /// number of level-0 copies merged into the unit. With numberToLevelUp 3 and price 2, a
        /// level 1 unit returns 6 and a level 2 unit returns 18.
        /// </summary>
        private void OnSellUnit()
        {
            if (selectedUnit == null)
            {
                return;
            }

            UnitDef def        = selectedUnit.GetDef();
            int     priceCoef  = (int)Mathf.Pow(def.numberToLevelUp, selectedUnit.GetLevel());
            int     price      = priceCoef * unitsInfo.prices.Find(x => x.unitRarity == def.unitRarity).price;
            gold += price;

            // The marker is reparented before the Destroy below so it outlives the sold unit.
            selection.transform.SetParent(transform);
            selection.SetActive(false);
            field.ReleaseCell(selectedUnit.GetCell());
            playerUnits.Remove(selectedUnit);
            Destroy(selectedUnit.gameObject);
            selectedUnit = null;
            GameUI.instance.UpdateChess(GetActiveChessCount(), GetMaxChessCount());
            GameUI.instance.UpdateGold(gold);
            GameUI.instance.UpdateBottomPanel(GetUnitInfo());
        }

        /// <summary>
        /// Subscribes to nine static events. OnDestroy removes the same nine, because static events
        /// would otherwise keep invoking this object after it is destroyed.
        /// </summary>
        private void Awake()
        {
            Instance = this;
            artefactManager = GetComponent<ArtefactManager>();
            // Restores normal time, so the deltaTime-driven state timers run at real speed.
            Time.timeScale = 1.0f;
            Cell.OnClick += OnClickCell;
            UnitBase.OnDie += OnUnitDie;
            Hero.OnClick += OnHeroClick;
            Artefact.OnClick += OnArtefactClick;
            GameUI.OnBuyUnit += OnBuyUnit;
            GameUI.OnTryRoll += OnTryRoll;
            GameUI.OnStartImmidiatly += OnStart;
            GameUI.OnAddExperience += OnAddExp;
            GameUI.OnSell += OnSellUnit;
        }

        /// <summary>
        /// Restart runs here rather than in Awake, so artefactManager is already set when
        /// GetUnitInfo reads it.
        /// </summary>
        private void Start()
        {
            Restart();
        }

        /// <summary>
        /// Advances both clocks and calls UpdateState when the current state's limit is reached. In
        /// Lose nothing moves until Restart.
        /// </summary>
        private void Update()
        {
            if (currentState == GameState.Lose)
            {
                return;
            }
            
            currentTime += Time.deltaTime;
            timer       += Time.deltaTime;
            float timeLimit = stateTimes[currentState];
            // The very first Prepare lasts 240 seconds instead of 20.
            if (round == 0 && currentState == GameState.Prepare)
            {
                timeLimit = 240.0f;
            }

            if (currentTime >= timeLimit)
            {
                UpdateState();
            }

            GameUI.instance.UpdateTime(timeLimit - currentTime, timer);
        }

        private void OnDestroy()
        {
            Cell.OnClick -= OnClickCell;
            UnitBase.OnDie -= OnUnitDie;
            GameUI.OnBuyUnit -= OnBuyUnit;
            GameUI.OnTryRoll -= OnTryRoll;
            GameUI.OnStartImmidiatly -= OnStart;
            GameUI.OnAddExperience -= OnAddExp;
            GameUI.OnSell -= OnSellUnit;
            Hero.OnClick -= OnHeroClick;
            Artefact.OnClick -= OnArtefactClick;
        }

        private void OnHeroClick()
        {
            Unselect();
        }

        private void OnArtefactClick()
        {
            // Any artefact click gives the hero a random artefact and refreshes the panel.
            artefactManager.AddRandomArtifactToHero();
            GameUI.instance.UpdateBottomPanel(GetUnitInfo());
        }

        /// <summary>
        /// Buys expForBuy experience for buyExpCost gold in any state, refused at the top level.
        /// Level is then recomputed from the thresholds: at 50 exp (level 1), one purchase reaches
        /// 100 exp, which passes 80 and gives level 2.
        /// </summary>
        private void OnAddExp()
        {
            if (buyExpCost > gold)
            {
                return;
            }

            // level + 1 reaching the list length means the level is already 9, the last index.
            if (level + 1 >= levelByExp.Count)
            {
                return;
            }
            gold -= buyExpCost;
            exp += expForBuy;
            for (int i = 0; i < levelByExp.Count; i ++)
            {
                if (exp >= levelByExp[i])
                {
                    level = i;
                }
            }
            GameUI.instance.UpdateChess(GetActiveChessCount(), GetMaxChessCount());
             GameUI.instance.UpdateGold(gold);
             GameUI.instance.UpdateBottomPanel(GetUnitInfo());
        }

        /// <summary>
        /// Runs on timeout. Prepare hides the start button and spawns enemies for the Ready
        /// countdown; Ready starts the fight; Round ends as a draw; EndRound clears enemies,
        /// revives player units and rerolls the shop for the next Prepare.
        /// </summary>
        private void UpdateState()
        {
            if (currentState == GameState.Prepare)
            {
                GameUI.instance.ShowStartButton(false);
                currentState = GameState.Ready;
                GenerateEnemies();
            }
            else if (currentState == GameState.Ready)
            {
                currentState = GameState.Round;
                StartRound();
            }
            else if (currentState == GameState.Round)
            {
                // A draw still pays gold and experience but costs no health.
                EndRound(EndRoundResult.Draw);
            }
            else if (currentState == GameState.EndRound)
            {
                GameUI.instance.ShowStartButton(true);
                currentState = GameState.Prepare;
                GameUI.instance.RemoveHealthDisplays();
                DeleteEnimies();
                foreach (UnitBase unit in playerUnits)
                {
                    unit.Ressurect();
                }
                Roll();
            }
            // This repeats the reset done inside EndRound, so every branch starts its new state at
            // zero seconds.
            currentTime = 0.0f;
            GameUI.instance.UpdateStatus(currentState);
            GameUI.instance.UpdateChess(GetActiveChessCount(), GetMaxChessCount());
        }

        /// <summary>
        /// Saves each unit's cell, returns surplus board units to slots, builds health displays,
        /// assigns targets and hides the shop.
        /// </summary>
        private void StartRound()
        {
            Unselect();

            foreach (UnitBase unit in playerUnits)
            {
                // Saved for every player unit, including those in slots.
                unit.SaveInitialCell();
            }

            // Example: level 1 allows 2 units, so 4 units on the board gives a surplus of 2 to
            // move.
            int tooMuchChessCount = GetActiveChessCount() - GetMaxChessCount();
            if (tooMuchChessCount > 0)
            {
                for (int i = 0; i < tooMuchChessCount; i ++)
                {
                    // FindLast takes the latest on-board unit in playerUnits order. If no slot is
                    // free, that unit stays on the board.
                    UnitBase chess = playerUnits.FindLast(x => x.IsOnField());
                    List<Cell> emptyCells = field.GetEmptySlots();
                    if (chess != null && emptyCells.Count > 0)
                    {
                        chess.MoveTo(emptyCells[0], UnitBase.State.Idle);
                    }
                }
                GameUI.instance.UpdateChess(GetActiveChessCount(), GetMaxChessCount());
            }

            List<UnitBase> unitsInField = playerUnits.FindAll(x => x.IsOnField());
            unitsInField.AddRange(enemyUnits);
            GameUI.instance.CreateHealthDisplays(unitsInField);

            UpdateUnitTargets();
            GameUI.instance.ShowShop(false);
            // With no unit on the board the round is lost at once, costing one health per enemy.
            if (!playerUnits.Exists(x => x.IsOnField()))
            {
                EndRound(result: EndRoundResult.Lose);
            }
            
        }

        /// <summary>
        /// Pays round gold and expForRound experience, advances round and recomputes level, then
        /// applies the result. Lose costs one health per enemy still listed and plays the enemies'
        /// victory; Win plays the player units' victory.
        /// </summary>
        private void EndRound(EndRoundResult result)
        {
            currentState = GameState.EndRound;
            currentTime  = 0.0f;
            exp          += expForRound;
           
            // round is read before the increment, so the first EndRound pays goldForRound[0] = 1.
            gold += round >= goldForRound.Count ? goldForRound[goldForRound.Count - 1] : goldForRound[round];
            round ++;
            for (int i = 0; i < levelByExp.Count; i ++)
            {
                if (exp >= levelByExp[i])
                {
                    level = i;
                }
            }

            if (result == EndRoundResult.Lose)
            {
                // Counts the enemies listed now. A loss from OnUnitDie with 3 enemies alive at 5
                // health leaves 2.
                health -= enemyUnits.Count;
                if (health <= 0)
                {
                    health = 0;
                    // Lose stops Update; only Restart leaves this state.
                    currentState = GameState.Lose;
                    GameUI.instance.ShowGameOver();
                }
                foreach (UnitBase unit in enemyUnits)
                {
                    unit.SetVictory();
                }
            }
            else if (result == EndRoundResult.Win)
            {
                foreach (UnitBase unit in playerUnits)
                {
                    unit.SetVictory();
                }
            }
            
            GameUI.instance.UpdateChess(GetActiveChessCount(), GetMaxChessCount());
            GameUI.instance.UpdateGold(gold);
            GameUI.instance.UpdateRoundNum(round + 1);
            GameUI.instance.UpdateBottomPanel(GetUnitInfo());
            GameUI.instance.UpdateStatus(currentState);
        }

        /// <summary>
        /// Releases each enemy's cell, destroys the enemy, then empties the list. With no enemies
        /// it does nothing.
        /// </summary>
        private void DeleteEnimies()
        {
            for (int i = 0; i < enemyUnits.Count; i ++)
            {
                field.ReleaseCell(enemyUnits[i].GetCell());
                Destroy(enemyUnits[i].gameObject);
            }
            enemyUnits.Clear();
        }

        /// <summary>
        /// Spawns GetMaxChessCount() enemies, each on a cell from field.GetRandomEmptySlot(true);
        /// if none is found it logs an error and stops with fewer enemies. Enemy levels mirror the
        /// player's merged units, and the def depends on player level.
        /// </summary>
        private void GenerateEnemies()
        {
            DeleteEnimies();
            List<UnitDef> commonUnits = unitsInfo.units.FindAll(x => x.unitRarity == UnitRarity.Normal);
            List<UnitDef> epicUnits = unitsInfo.units.FindAll(x => x.unitRarity == UnitRarity.Rare);
            // Each player unit at level 1 or 2 is a counter that lets one enemy be upgraded.
            int lvl1Count = playerUnits.Count(x => x.GetLevel() == 1);
            int lvl2Count = playerUnits.Count(x => x.GetLevel() == 2);
            for (int i = 0; i < GetMaxChessCount(); i ++)
            {
                Cell randomSlot = field.GetRandomEmptySlot(true);
                if (randomSlot == null)
                {
                    Debug.LogError("Can not find empty cell!");
                    return;
                }
                UnitDef newDef;
                int unitLevel = 0;
                // Each level 2 counter yields one enemy at level 2 (50%, or 80% after round 30),
                // otherwise level 1. From round 40 the counter is no longer spent, so every enemy
                // takes this branch.
                if (lvl2Count > 0)
                {
                    if (round > 30)
                    {
                        unitLevel = Random.value > 0.2f ? 2 : 1;
                    }
                    else
                    {
                        unitLevel = Random.value > 0.5f ? 2 : 1;
                    }
                    if (round < 40)
                    {
                        lvl2Count --;
                    }
                }
                else if (lvl1Count > 0)
                {
                    // Level 1 counters: after round 20 the enemy is level 1, otherwise 50% level 1
                    // or level 0. From round 25 the counter is no longer spent.
                    if (round > 20)
                    {
                        unitLevel = 1;
                    }
                    else
                    {
                        unitLevel = Random.value > 0.5f ? 1 : 0;
                    }
                    if (round < 25)
                    {
                        lvl1Count --;
                    }
                }
                // From player level 3, a 30% roll picks Rare; at level 0 or 1 kripInfo is always
                // used; otherwise a random Normal def. A failed Rare roll at level 3 or more falls
                // through to Normal, since level <= 1 is false.
                if (level > 2 && Random.value < 0.3f && epicUnits.Count > 0)
                {
                    newDef = epicUnits[Random.Range(0, epicUnits.Count)];
                }
                else if (level <= 1)
                {
                    newDef = kripInfo;
                }
                else
                {
                    newDef = commonUnits[Random.Range(0, commonUnits.Count)];
                }
                UnitBase enemyUnit = CreateUnit(newDef, unitLevel, true);
                enemyUnits.Add(enemyUnit);
                enemyUnit.PutToCell(randomSlot);
            }
        }

        /// <summary>
        /// Gives every living enemy the living on-board player units as candidates, and every
        /// living on-board player unit the living enemies. Each candidate list is built once per
        /// call.
        /// </summary>
        private void UpdateUnitTargets()
        {
            var playerUnitsToSearch = playerUnits.FindAll(x => !x.IsDead() && x.IsOnField());
            foreach (UnitBase unit in enemyUnits)
            {
                if (!unit.IsDead())
                {
                    unit.SelectTarget(playerUnitsToSearch);
                }
            }
            var enemyUnitsToSearch = enemyUnits.FindAll(x => !x.IsDead());
            foreach (UnitBase unit in playerUnits)
            {
                if (!unit.IsDead() && unit.IsOnField())
                {
                    unit.SelectTarget(enemyUnitsToSearch);
                }
            }
        }

        /// <summary>
        /// Handles each death during Round. A dead enemy may drop an artefact and is removed, and
        /// the round is won when none remain. Otherwise the round is lost when no living player
        /// unit is on the board. If neither happens, all targets are reassigned.
        /// </summary>
        private void OnUnitDie(UnitBase unit)
        {
            if (currentState != GameState.Round)
            {
                Debug.LogWarning("Unit can not die in not round state!");
                return;
            }
            if (unit.IsEnemy())
            {
                if (Random.value < dropProbability)
                {
                    GameObject artefact = Instantiate(artefactPrefab);
                    artefact.transform.position = unit.transform.position;
                }
                // Only enemies leave their list here; dead player units stay in playerUnits.
                enemyUnits.Remove(unit);
                if (enemyUnits.Count == 0)
                {
                    EndRound(EndRoundResult.Win);
                    return;
                }
            }
            if (playerUnits.Count(x => !x.IsDead() && x.IsOnField()) == 0)
            {
                EndRound(EndRoundResult.Lose);
                return;
            }
            UpdateUnitTargets();
        }

        /// <summary>
        /// Outside Round, clicking an occupied cell selects its unit, and clicking an empty cell
        /// moves the selected unit there. No capacity check happens here; StartRound sends surplus
        /// units back to slots.
        /// </summary>
        private void OnClickCell(Cell cell)
        {
            if (currentState == GameState.Round)
            {
                return;
            }
            if (cell.GetY() >= fieldMaxY)
            {
                return;
            }
            
            /// Для проверки клетка занята или нет
            if (field.IsCellOccuped(cell))
            {
                UnitBase unit = field.GetUnitByCell(cell);
                SelectUnit(unit);
            }
            else if (selectedUnit != null && selectedUnit.GetCell() != cell)
            {
                selectedUnit.MoveTo(cell, UnitBase.State.Idle);
               
                // Merges are checked only when the destination is not a slot.
                if (!field.IsSlot(cell))
                {
                    GameUI.instance.HideHint();
                    CheckLevelUp(unit: selectedUnit);
                }
                GameUI.instance.UpdateChess(GetActiveChessCount(), GetMaxChessCount());
                
            }
        }

        /// <summary>
        /// Clears the selection, parks the marker under this object and shows the hero panel.
        /// Restart and CheckLevelUp call this before destroying units, so the marker is not
        /// destroyed with its parent.
        /// </summary>
        private void Unselect()
        {
            selectedUnit = null;
            if (selection == null)
            {
                Debug.LogError("Can not find selection!");
                return;
            }

            if (selection.transform == null)
            {
                Debug.LogError("WTF!!!");
                return;
            }
            selection.transform.SetParent(transform);
            selection.SetActive(false);
            GameUI.instance.UpdateBottomPanel(GetUnitInfo());
        }

        /// <summary>
        /// Lifts the marker 0.1 above the unit and parents it there, so it follows the unit's
        /// moves.
        /// </summary>
        private void SelectUnit(UnitBase unit)
        {
            selectedUnit = unit;
            selection.SetActive(true);
            selection.transform.position = unit.transform.position + Vector3.up * selectionOffset;
            selection.transform.SetParent(unit.transform);
            GameUI.instance.UpdateBottomPanel(GetUnitInfo());
        }

        /// <summary>
        /// Merges on-board copies. When at least numberToLevelUp units share this unit's id and
        /// level, all of them are removed, and one unit a level higher takes the first match's
        /// cell. Level 2 is the cap. The call recurses, so three level 0 copies can make a level 1
        /// that completes three level 1 copies and becomes level 2.
        /// </summary>
        private void CheckLevelUp(UnitBase unit)
        {
            if (unit.GetLevel() >= 2)
            {
                return;
            }
            List<UnitBase> units = playerUnits.FindAll(
                x => x.GetDef().unitId == unit.GetDef().unitId && x.IsOnField() && x.GetLevel() == unit.GetLevel()
            );
            if (units.Count >= unit.GetDef().numberToLevelUp)
            {
                Unselect();
                UnitBase newUnit = CreateUnit(unit.GetDef(), unit.GetLevel() + 1);
                // units[0] is the earliest match in playerUnits order, not necessarily the unit
                // just moved.
                Cell     cell    = units[0].GetCell();
                for (int i = 0; i < units.Count; i ++)
                {
                    field.ReleaseCell(units[i].GetCell());
                    playerUnits.Remove(units[i]);
                    Destroy(units[i].gameObject);
                }
                playerUnits.Add(newUnit);
                newUnit.PutToCell(cell);
                SelectUnit(newUnit);
                CheckLevelUp(newUnit);
            }
            GameUI.instance.UpdateChess(GetActiveChessCount(), GetMaxChessCount());
        }
    }
}
