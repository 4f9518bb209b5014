/*
 * Runs one turn-based battle as a singleton MonoBehaviour. Start creates the collision and
 * extra-target helpers and launches setup, which loads assets, copies team data, attaches field
 * buffs, deals opening cards, preloads animation prefabs, orders the unit queue and then hands
 * control to gameLoop. Each loop pass sorts units by delay and lowers every delay by one; once the
 * front unit reaches zero, the loop builds new turn data and runs turn-start buffs, the unit
 * view's turn and turn-end buffs. Cards exist as action containers in m_actionContainers, while
 * each team's deck, per-class deck lists and hand hold only container ids. Once the phase is ENDED
 * it cannot change, which stops the loop; Win, Lose and GoToResult then take over.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CMath;

public class CB_Manager : CSingleton<CB_Manager>
{
    public string FormationSet;
    /// <summary>
    /// Registry of every card instance built for a deck, keyed by container id. Team decks, class
    /// lists and hands store only these ids, and GetCardsInHand resolves them through this map.
    /// </summary>
    public Dictionary<int, CB_ActionContainer> m_actionContainers = new Dictionary<int, CB_ActionContainer>();
    /// <summary>
    /// Unit views keyed by unit id. gameLoop reads the front unit's view from here, and CleanUpUnit
    /// removes an entry and destroys its GameObject.
    /// </summary>
    public Dictionary<int, CB_UnitView> m_unitView = new Dictionary<int, CB_UnitView>();
    public CGlobalID m_gobalID = new CGlobalID();
    public CB_Manager_Collision Collision;
    public CB_Manager_ExtraTarget ExtraTarget;
    
    /// <summary>
    /// Forwards to the global battle scene. setup and GoToResultInner read team data and the level
    /// id from it.
    /// </summary>
    public CGlobalManager.CBattleScene.CBattleParam BattleParam { get { return CGlobalManager.Battle.BattleParam; } }

    [SerializeField]
    private CB_WorldData_True _trueWorldData = new CB_WorldData_True();
        
    /// <summary>
    /// TrueWorldData and WorldData return the same object: the first as the concrete true type, the
    /// second as the base CB_WorldData.
    /// </summary>
    public CB_WorldData_True TrueWorldData { get { return _trueWorldData; } }

    public CB_WorldData WorldData { get { return _trueWorldData; } }
    
    /// <summary>
    /// Exposes the current CB_TurnData_True as its base type. gameLoop replaces it with a new
    /// object on each unit turn.
    /// </summary>
    public CB_TurnData m_currentTurnData { get { return m_currentTurnDataTrue; } }
    private CB_TurnData_True m_currentTurnDataTrue;
    
    /// <summary>
    /// Handed to the result screen parameters in GoToResultInner.
    /// </summary>
    public CB_RewardBox RewardBox = new CB_RewardBox();

    /// <summary>
    /// Drives Unity's Time.timeScale from three factors. While unlocked, the effective scale is
    /// timeScale × gameTimeScale; for example, 0.5 × game speed 2 gives 1. While LockTimeScale is
    /// true, writes to either of those two factors only store the value and apply trueTimeScale
    /// instead.
    /// </summary>
    public class GameTime
    {
        private static float _timeScale = 1f;
        private static float _gameTimeScale = 1f;
        private static float _trueTimeScale = 1f;

        public static bool LockTimeScale = false;

        /// <summary>
        /// Restores the defaults: lock off, both factors at 1, and gameTimeScale taken from the
        /// player's game speed setting. It then applies the unlocked product.
        /// </summary>
        public static void ResetAll()
        {
            _timeScale = 1f;
            LockTimeScale = false;
            _trueTimeScale = 1f;
            _gameTimeScale = CPlayerSetting.GameSetting.GameSpeed;
            Time.timeScale = _timeScale * _gameTimeScale;
        }

        public static float timeScale
        {
            get { return _timeScale; }
            set
            {
                _timeScale = value;
                if (!LockTimeScale)
                {
                    Time.timeScale = _timeScale * _gameTimeScale;
                }
                else
                {
                    Time.timeScale = _trueTimeScale;
                }
            }
        }
        public static float gameTimeScale
        {
            get { return _gameTimeScale; }
            set
            {
                _gameTimeScale = value;
                if (!LockTimeScale)
                {
                    Time.timeScale = _timeScale * _gameTimeScale;
                }
                else
                {
                    Time.timeScale = _trueTimeScale;
                }
            }
        }
        public static float trueTimeScale
        {
            get { return _trueTimeScale; }
            set
            {
                _trueTimeScale = value;
                // Applies directly whether or not the lock is set. A later unlocked timeScale or
                // gameTimeScale write overrides it, so LoseCor sets LockTimeScale before writing
                // this.
                Time.timeScale = _trueTimeScale;
            }
        }
    }
  
    /// <summary>
    /// Input bundle for SpawnUnit. teamIndex defaults to -1 and level defaults to 1.
    /// </summary>
    public class SpawnUnitParameter
    {
        public CGridVector position = CGridVector.zero;
        public CRotation rotation = default(CRotation);
        public string unitId;
        public EB_Team team;
        public int teamIndex = -1;
        public CB_UnitView.BehaviourType behaviour;
        public CSON behaviourParam = new CSON();
        public CSON unitParam = new CSON();
        public int level = 1;
    }

    /// <summary>
    /// Shared by all card draws in RemoveRandomCardFromDeck. ResetCardRandom reseeds it so a given
    /// seed replays the same sequence of random numbers.
    /// </summary>
    System.Random random = new System.Random();
    
    /// <summary>
    /// Listed in the order gameLoop moves through them in each pass. ENDED is terminal.
    /// </summary>
    public enum EGamePhase
    {
        SETUP,
        QUEUE_PROCESSION,
        ON_TICK,
        TURN_START_BUFF,
        UNIT_TURN,
        TURN_END_BUFF,

        ENDED,
    }

    private EGamePhase __gamePhase;
    /// <summary>
    /// Once ENDED is stored, any further write is ignored. A gameLoop pass that is still running
    /// therefore cannot move the phase back out of ENDED, and checkEndGame stops the loop at its
    /// next test.
    /// </summary>
    private EGamePhase _gamePhase
    {
        get { return __gamePhase; }
        set
        {
            if (__gamePhase != EGamePhase.ENDED)
            {
                __gamePhase = value;
            }
        }
    }

    public EGamePhase gamePhase
    {
        get { return _gamePhase; }
    }
    
    public CB_UnitObject m_currentUnit { get { return WorldData.m_currentUnit; } }

    /// <summary>
    /// Set just before gameLoop starts. WaitUntilSetup polls it once per frame.
    /// </summary>
    private bool setupend;
    /// <summary>
    /// Makes GoToResult start GoToResultInner only once.
    /// </summary>
    private bool goingToResult;
    
    void Start()
    {
        // The helpers must exist before setup runs, because setup calls
        // ExtraTarget.SetExtraTarget.
        Collision = new CB_Manager_Collision(this);
        ExtraTarget = new CB_Manager_ExtraTarget(this);

        Application.targetFrameRate = 60;

        StartCoroutine(setup());
    }
    
    /// <summary>
    /// Yields at end of frame until setupend becomes true. setup queues it through
    /// CB_Coroutine_Utility.Next.
    /// </summary>
    private IEnumerator WaitUntilSetup()
    {
        WaitForEndOfFrame weof = new WaitForEndOfFrame();
        while (!setupend)
        {
            yield return weof;
        }
        yield break;
    }

    private IEnumerator setup()
    {
        CB_Coroutine_Utility.Next(WaitUntilSetup());
        CB_Coroutine_Utility.SubAction++;

        GameTime.ResetAll();

        CAssetPreloader assetLoader = GetComponent<CAssetPreloader>();
        if (assetLoader != null)
        {
            yield return StartCoroutine(assetLoader.Load());
        }

        // Waits one frame after asset loading before battle state is touched.
        yield return 0;

        _gamePhase = EGamePhase.SETUP;

        // Copies each team's data onto its status entry, keyed by team name. This relies on
        // m_teamStatus already holding an entry for every team listed in the battle parameters.
        foreach (var tpd in CGlobalManager.Battle.BattleParam.teamData)
        {
            _trueWorldData.m_teamStatus[tpd.teamData.m_teamName].teamData = tpd.teamData;
        }

        CB_LevelData level = CDatabase.getLevelData(BattleParam.levelId);
        
        // A level field buff is attached only when level data exists for the level id.
        if (level != null)
        {
            _trueWorldData.AttachFieldBuff(level.m_type, level.m_param);
        }

        CB_ChapterStageData stageData = CDatabase.Chapter.getChapterStageData(BattleParam.levelId);
        if (stageData != null)
        {
            ExtraTarget.SetExtraTarget(stageData.m_extraTarget);
        }

        // When another object is the registered singleton, that object is reparented under this
        // one.
        if (CSingleton<CB_Manager>.Instance != this)
        {
            CSingleton<CB_Manager>.Instance.gameObject.transform.parent = transform;
        }

        // Iterating over a copy lets a BaseOnSpawnUnitPhase handler change m_fieldBuffs without
        // breaking the loop.
        CB_FieldBuff[] buffArray = _trueWorldData.m_fieldBuffs.ToArray();
        foreach (var buff in buffArray)
        {
            buff.BaseOnSpawnUnitPhase();
        }

        // Team diversity is the number of distinct first classes among Player1's units. For
        // example, Sword, Sword and Bow give 2. FillGauge adds this number to the hand cap.
        Dictionary<string, int> classcount = new Dictionary<string, int>();
        CB_TeamStatus player1 = _trueWorldData.m_teamStatus[EB_Team.Player1];
        for (int i = 0; i < player1.teamData.m_unit.Count; i++)
        {
            var data = CDatabase.getUnitData(player1.teamData.m_unit[i].m_unitId);
            classcount[data.m_class[0]] = 0;
        }
        player1.m_teamDiversity = classcount.Count;


        CSingleton<CBUI_Manager>.Instance.reference.DeckCount.SetTeam();

        yield return new WaitForEndOfFrame();

        foreach (var team in _trueWorldData.m_teamStatus)
        {
            // Only Player1 and Player2 receive the starting gauge. showInUI is false because the
            // card bar is not refreshed during setup.
            if (team.Value.teamData.m_teamName == EB_Team.Player1 || team.Value.teamData.m_teamName == EB_Team.Player2)
            {
                FillGauge(team.Key, CB_Setting.CARD_GAUGE_TO_START, false);
            }
        }

        // Game-start buffs come from every card Player1 holds, whether in the deck or in the hand
        // after the opening draw.
        for (int i = 0; i < player1.m_cardInDeck.Count; i++)
        {
            AddGameStartBuff(player1.m_cardInDeck[i]);
        }
        for (int i = 0; i < player1.m_cardInHand.Count; i++)
        {
            AddGameStartBuff(player1.m_cardInHand[i]);
        }

        yield return StartCoroutine(PreloadAllAnimationAsset());

        var unitQueue = TrueWorldData.m_unitQueue;
        // Sorts the queue and stores it in world data. The front unit becomes the current unit
        // before the loop starts.
        ProcessUnitQueue( ref unitQueue,false,true);
        
        _trueWorldData.m_currentUnitId = unitQueue[0].m_id;

        StartCoroutine(CGlobalManager.Instance.Loading.FadeOut());

        // Set before gameLoop starts so the coroutine queued by WaitUntilSetup can finish.
        setupend = true;
        yield return CB_Coroutine.StartNewCoroutine(gameLoop());
    }
    
    /// <summary>
    /// Reads the card's "Buff" array. For each entry with GAME_START timing, a non-empty type and a
    /// SELF or TARGET target, it attaches the buff to the card's owning unit, which acts as both
    /// source and target. The owner is found by indexing the team's m_units list with the
    /// container's m_ownerTeamUnitIndex.
    /// </summary>
    void AddGameStartBuff( int actionContainerId )
    {
        CB_ActionContainer container = m_actionContainers[actionContainerId];
        if (container.m_actionData.m_param.ContainsKey("Buff"))
        {
            CSON array = container.m_actionData.m_param.GetArray("Buff");
            for (int b = 0; b < array.Count; b++)
            {
                var buffDesc = IxriTro.Discription.Standard.CActionReader.ReadBuffDescData(array[b].Object);

                if (buffDesc.time == IxriTro.Discription.Standard.CBuffDescData.BuffTiming.GAME_START)
                {
                    if (!string.IsNullOrEmpty(buffDesc.type))
                    {
                        if (buffDesc.target == IxriTro.Discription.Standard.CBuffDescData.Target.SELF
                            || buffDesc.target == IxriTro.Discription.Standard.CBuffDescData.Target.TARGET)
                        {
                            int unitId = TrueWorldData.m_teamStatus[container.m_ownerTeam].m_units[container.m_ownerTeamUnitIndex];
                            CB_UnitObject unit = TrueWorldData.GetUnitObject(unitId);
                            unit.AttachBuff(unit, buffDesc.type, buffDesc.param);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Warms up animation prefabs. Each distinct sequence, compared by name, is instantiated once
    /// under a temporary holder. The first pass covers Player1's card actions from team data; the
    /// second covers skills of Player1's spawned units. Actions with no animation or no sequence
    /// are skipped.
    /// </summary>
    IEnumerator PreloadAllAnimationAsset()
    {
        Debug.Log("Preloading Animation Sequence");
        // preload assets for performance
        WaitForEndOfFrame weof = new WaitForEndOfFrame();
        GameObject go = new GameObject();

        Dictionary<string, GameObject> seqPrefabs = new Dictionary<string, GameObject>();

        for (int i = 0; i < TrueWorldData.m_teamStatus[EB_Team.Player1].teamData.m_unit.Count; i++)
        {
            CB_TeamUnitData unit = TrueWorldData.m_teamStatus[EB_Team.Player1].teamData.m_unit[i];
            for (int j = 0; j < unit.m_card.Count; j++)
            {
                CB_ActionData data = CDatabase.getActionData(unit.m_card[j]);
                CB_AA_General.ActionData aadata =
                    CB_AA_General.LoadActionAnimationData(data.m_param);

                if (aadata.Animation == null || aadata.Animation.Sequence == null)
                {
                    continue;
                }

                for (int k = 0; k < aadata.Animation.Sequence.Length; k++)
                {
                    GameObject seq = aadata.Animation.Sequence[k];
                    if (!seqPrefabs.ContainsKey(seq.name))
                    {
                        seqPrefabs[seq.name] = Instantiate<GameObject>(seq, go.transform);
                        // Yields a frame after every tenth new instance, for example at the 10th
                        // and 20th, so the instantiation cost is spread over several frames.
                        if (seqPrefabs.Count % 10 == 0)
                        {
                            yield return weof;
                        }
                    }
                }
            }
        }

        var units= TrueWorldData.m_teamStatus[EB_Team.Player1].m_units;
        for (int i = 0; i < units.Count; i++)
        {
            var u = TrueWorldData.GetUnitObject(units[i]);
            for (int j = 0; j < u.m_skill.Count; j++)
            {
                CB_ActionData data = CDatabase.getActionData(u.m_skill[j].Actionid);
                CB_AA_General.ActionData aadata =
                    CB_AA_General.LoadActionAnimationData(data.m_param);

                if (aadata.Animation == null || aadata.Animation.Sequence == null)
                {
                    continue;
                }

                for (int k = 0; k < aadata.Animation.Sequence.Length; k++)
                {
                    GameObject seq = aadata.Animation.Sequence[k];
                    if (!seqPrefabs.ContainsKey(seq.name))
                    {
                        seqPrefabs[seq.name] = Instantiate<GameObject>(seq, go.transform);
                        if (seqPrefabs.Count % 10 == 0)
                        {
                            yield return weof;
                        }
                    }
                }
            }
        }
        yield return weof;
        Debug.Log("Preloaded Animation Sequence: " + seqPrefabs.Count);
        seqPrefabs.Clear();
        // Destroying the holder also removes every instance created under it, so only the warm-up
        // effect remains.
        Destroy(go);
    }

    /// <summary>
    /// Returns -1 and spawns nothing when no unit data exists for the id and level. Otherwise it
    /// creates the world unit, creates its view at the unit's grid position and rotation, notifies
    /// every field buff, and returns the new unit id.
    /// </summary>
    public int SpawnUnit(SpawnUnitParameter sud)
    {
        CB_UnitData unitData = CDatabase.getUnitDataWithLevel(sud.unitId, sud.level);
        
        if (unitData == null)
        {
            return -1;
        }

        CB_UnitObject unit = _trueWorldData.SpawnUnit(unitData, sud.unitParam, sud.position, sud.rotation, sud.team, sud.teamIndex);

        CB_UnitView unitView = CB_UnitView.Create(unit.m_id, sud.behaviour, sud.behaviourParam);
        unitView.transform.localPosition = unit.m_position.ToVector3();
        unitView.transform.eulerAngles = unit.m_rotation.ToEuler();
        for (int j = 0; j < TrueWorldData.m_fieldBuffs.Count; j++)
        {
            TrueWorldData.m_fieldBuffs[j].BaseOnUnitSpawn(unit);
        }


        return unit.m_id;
    }

    public void ResetCardRandom( int seed )
    {
        random = new System.Random(seed);
    }

    /// <summary>
    /// Draws one card id for the team and removes it from the deck lists. Empty decks are rebuilt
    /// first. A class is then picked by weight, unless className is given, and a card is picked
    /// uniformly within that class. Returns -1 only when no class list exists even after a rebuild.
    /// </summary>
    int RemoveRandomCardFromDeck( EB_Team team, string className = "" )
    {
        var pStatus = _trueWorldData.m_teamStatus[team];

        // With no class lists at all, it builds a full deck: a new container for every card of
        // every unit that has a slot in teamData.m_unit. Each container is registered in
        // m_actionContainers and filed under its unit's first class.
        if (pStatus.m_cardInDeckByClass.Count == 0)
        {
            for (int k = 0; k < pStatus.m_units.Count; k++)
            {
                CB_UnitObject unitObject = WorldData.GetUnitObject(pStatus.m_units[k]);
                // A unit whose teamIndex lies past the team data list contributes no cards.
                if (unitObject.m_teamIndex >= pStatus.teamData.m_unit.Count)
                {
                    continue;
                }
                CB_TeamUnitData unitData = pStatus.teamData.m_unit[unitObject.m_teamIndex];

                for (int l = 0; l < unitData.m_card.Count; l++)
                {
                    CB_ActionContainer container = CB_ActionContainer.Build(unitData.m_card[l]);
                    container.m_ownerTeam = team;
                    container.m_ownerTeamUnitIndex = unitObject.m_teamIndex;

                    pStatus.m_cardInDeck.Add(container.m_id);
                    if (!pStatus.m_cardInDeckByClass.ContainsKey(unitObject.unitData.m_class[0]))
                    {
                        pStatus.m_cardInDeckByClass[unitObject.unitData.m_class[0]] = new List<int>();
                    }
                    pStatus.m_cardInDeckByClass[unitObject.unitData.m_class[0]].Add(container.m_id);
                    m_actionContainers[container.m_id] = container;
                }
            }
        }

        // ToList iterates a copy because a refill may add new keys. When a class list is empty,
        // only units that ContainClass(key) rebuild their cards, and each card is filed under that
        // unit's first class, which can differ from the key.
        foreach (var kp in pStatus.m_cardInDeckByClass.ToList())
        {
            if (kp.Value.Count == 0)
            {
                for (int k = 0; k < pStatus.m_units.Count; k++)
                {
                    CB_UnitObject unitObject = WorldData.GetUnitObject(pStatus.m_units[k]);
                    if (unitObject.m_teamIndex >= pStatus.teamData.m_unit.Count)
                    {
                        continue;
                    }
                    if( !unitObject.unitData.ContainClass(kp.Key) )
                    {
                        continue;
                    }
                    CB_TeamUnitData unitData = pStatus.teamData.m_unit[unitObject.m_teamIndex];

                    for (int l = 0; l < unitData.m_card.Count; l++)
                    {
                        CB_ActionContainer container = CB_ActionContainer.Build(unitData.m_card[l]);
                        container.m_ownerTeam = team;
                        container.m_ownerTeamUnitIndex = unitObject.m_teamIndex;

                        pStatus.m_cardInDeck.Add(container.m_id);
                        if (!pStatus.m_cardInDeckByClass.ContainsKey(unitObject.unitData.m_class[0]))
                        {
                            pStatus.m_cardInDeckByClass[unitObject.unitData.m_class[0]] = new List<int>();
                        }
                        pStatus.m_cardInDeckByClass[unitObject.unitData.m_class[0]].Add(container.m_id);
                        m_actionContainers[container.m_id] = container;
                    }
                }
            }
        }

        if (pStatus.m_cardInDeckByClass.Count != 0)
        {
            // currentUnitId is set only while a Player1 unit is acting. nextUnitId is the first
            // queued unit of this team other than the current one.
            int currentUnitId = -1;
            int nextUnitId = -1;
            if (m_currentUnit != null && m_currentUnit.m_team == EB_Team.Player1)
            {
                currentUnitId = m_currentUnit.m_id;
            }
            var unitQueueId = WorldData.m_unitQueueId;
            for (int i = 0; i < unitQueueId.Count; i++)
            {
                if (unitQueueId[i] != currentUnitId && pStatus.m_units.Contains(unitQueueId[i]))
                {
                    nextUnitId = unitQueueId[i];
                    break;
                }
            }

			// Scores each class, lower meaning more wanted. A class starts at 0 for its first unit
			// and drops by 1 for each further unit. The acting and next units shift the score by
			// phase. Each hand card adds 1 for every class it lists. Scores are then shifted,
			// inverted, cubed and sampled.
			if (string.IsNullOrEmpty(className)) {
				float weightCount = 0f;
				Dictionary<string, float> rangeCards = new Dictionary<string, float>();
				CB_UnitView.EUnitPhase phase = CB_UnitView.EUnitPhase.NONE;
                if (m_currentUnit != null && m_currentUnit.m_team == EB_Team.Player1)
                {
                    phase = m_currentUnit.unitView.UnitPhase;
                }

				for (int i = 0; i < pStatus.m_units.Count; i++) {
					var unit = WorldData.GetUnitObject(pStatus.m_units [i]);

					// Gen card
					var classes = unit.unitData.m_class;
					if (classes [0] == "Sword" || classes [0] == "Wand" || classes [0] == "Book" || classes [0] == "Bow") {
						if (!rangeCards.ContainsKey (classes [0])) {
							rangeCards [classes [0]] = 0f;
						} else {
							rangeCards [classes [0]]--;
						}

                        // The acting unit scores -1 during ACTION and +1 at TURN_END.
                        if (pStatus.m_units[i] == currentUnitId)
                        {
                            // currently use this unit
                            if (phase == CB_UnitView.EUnitPhase.ACTION)
                            {
                                rangeCards[classes[0]]--;
                            }
                            else if (phase == CB_UnitView.EUnitPhase.TURN_END)
                            {
                                rangeCards[classes[0]]++;
                            }   
                        }
						// The next unit scores -1 during ACTION and -2 at TURN_END, so its class
						// is favoured right before it acts.
						if (pStatus.m_units[i] == nextUnitId) {
							if (phase == CB_UnitView.EUnitPhase.ACTION) {
								rangeCards [classes [0]]--;
							} else if (phase == CB_UnitView.EUnitPhase.TURN_END) {
								rangeCards [classes [0]]-= 2;
							}
						}
					}
				}

                // Deck lock
                for (int i = 0; i < pStatus.m_cardInHand.Count; i++)
                {
                    // Skips empty -1 slots and ids that are no longer registered.
                    if (pStatus.m_cardInHand[i] != -1 && m_actionContainers.ContainsKey( pStatus.m_cardInHand[i] ))
                    {
                        CB_ActionContainer action = m_actionContainers[pStatus.m_cardInHand[i]];
                        for (int j = 0; j < action.m_actionData.m_desc.m_unitClass.Length; j++)
                        {
                            if (!rangeCards.ContainsKey(action.m_actionData.m_desc.m_unitClass[j]))
                            {
                                rangeCards[action.m_actionData.m_desc.m_unitClass[j]] = 0;
                            }
                            rangeCards[action.m_actionData.m_desc.m_unitClass[j]]++;
                        }
                    }
                }

                List<string> cls = new List<string>(rangeCards.Keys);

                // minCard starts at 0, so the shift only happens when a score is negative.
                // Afterwards the smallest score is 0; for example, -1 and 1 become 0 and 2.
                float minCard = 0;
                for (int i = 0; i < cls.Count; i++)
                {
                    var key = cls[i];
                    if (rangeCards[key] < minCard)
                    {
                        minCard = rangeCards[key];
                    }
                }
                if (minCard < 0)
                {
                    for (int i = 0; i < cls.Count; i++)
                    {
                        var key = cls[i];
                        rangeCards[key] += -minCard;
                    }
                }

                for (int i = 0; i < cls.Count; i++)
                {
                    var key = cls[i];
                    weightCount += (float)rangeCards[key];
                }

                // Weight equals total minus score, so classes already well covered weigh less.
                // Example: Sword 2, Bow 0 gives total 2 and weights 0 and 2.
                for (int i = 0; i < cls.Count; i++)
                {
                    var key = cls[i];
                    rangeCards[key] = weightCount - rangeCards[key];
                }

                for (int i = 0; i < cls.Count; i++)
                {
                    var key = cls[i];
                    var val = rangeCards[key];
                    // Cubing widens the gaps: weights 0 and 2 become 0 and 8.
                    rangeCards[key] = Mathf.Pow(val, 3);
                }

                float gen = (float)random.NextDouble();
                float offset = 0f;
                for (int i = 0; i < cls.Count; i++)
                {
                    var key = cls[i];
                    // Turns weights into running totals, so offset ends as the overall sum. In the
                    // example, Sword becomes 0 and Bow 8, with offset 8.
                    rangeCards[key] += offset;
                    offset = rangeCards[key];
                }

                // With a single class, that class is taken directly and no weights are compared.
                if (cls.Count == 1)
                {
                    className = cls[0];
                }
                else
                {
                    for (int i = 0; i < cls.Count; i++)
                    {
                        var key = cls[i];
                        // gen lies in [0,1). In the example, Sword needs gen ≤ 0/8 and Bow needs
                        // gen ≤ 8/8, so Bow is drawn almost every time. When every weight is 0,
                        // the ratio is NaN, every comparison fails and className stays empty.
                        if (gen <= rangeCards[key]/ offset)
                        {
                            className = key;
                            break;
                        }

                    }
                }
			}

			if (!string.IsNullOrEmpty(className)) {
                // Picks uniformly within the chosen class, then removes the id from both the flat
                // deck and that class list.
                List<int> gotArray = new List<int>(pStatus.m_cardInDeckByClass[className]);
                int selectAtIndex = random.Next(0, gotArray.Count);
                int gotCardActionId = gotArray[selectAtIndex];
                pStatus.m_cardInDeck.Remove(gotCardActionId);
                pStatus.m_cardInDeckByClass[className].Remove(gotCardActionId);
                return gotCardActionId;
            }
            else
            {
                // Used when no class was chosen: picks uniformly from the whole deck, then removes
                // the id from whichever class list holds it.
                int selectAtIndex = random.Next(0, pStatus.m_cardInDeck.Count);
                int gotCardActionId = pStatus.m_cardInDeck[selectAtIndex];
                pStatus.m_cardInDeck.Remove(gotCardActionId);
                foreach (var pair in pStatus.m_cardInDeckByClass)
                {
                    if (pair.Value.Contains(gotCardActionId))
                    {
                        pair.Value.Remove(gotCardActionId);
                        break;
                    }
                }
                return gotCardActionId;
            }
        }

        Debug.Log("No?");
        return -1;
    }
    
    /// <summary>
    /// Adds cardGauge points. Each full 100 points draws one card. Example: gauge 80 + 50 = 130
    /// gives 1 card and leaves 30. The hand is capped at MAX_CARD - 4 + team diversity and raised
    /// to at least MIN_CARD; a call with cardGauge 0 tops it up to MIN_CARD and refreshes the UI.
    /// </summary>
    public void FillGauge(EB_Team team, int cardGauge, bool showInUI)
    {
        CB_TeamStatus pStatus = _trueWorldData.m_teamStatus[team];
        while (pStatus.m_cardInHand.Remove(-1));
        int max = CB_Setting.MAX_CARD - 4 + pStatus.m_teamDiversity;
        int min = CB_Setting.MIN_CARD;
        int newCard = 0;
        
        pStatus.m_cardGauge += cardGauge;
        newCard = pStatus.m_cardGauge / 100;
        pStatus.m_cardGauge = pStatus.m_cardGauge % 100; // Preserve gauge overflow

        // With no whole card earned from added points, this returns before the MIN_CARD floor.
        if (newCard == 0 && cardGauge > 0)
        {
            return;
        }

        int current = pStatus.m_cardInHand.Count;
        int newTotal = current + newCard;
        
        // Reaching the cap throws away the leftover gauge. Example: cap 6, hand 5, gauge 80 + 50
        // gives 1 card, total 6, and the gauge is reset to 0.
        if (newTotal >= max)
        {
            pStatus.m_cardGauge = 0;
            newTotal = max;
        }
        
        // The MIN_CARD floor is applied after the cap, so it wins if it is higher than the cap.
        newTotal = Mathf.Max(newTotal, min);
        
        // Makes newTotal minus the starting hand size draw attempts; a hand already above newTotal
        // is left untouched. A -1 result adds nothing, so the hand can end up smaller than
        // newTotal.
        for (int i = pStatus.m_cardInHand.Count; i < newTotal; ++i)
        {
            int cardToAdd = RemoveRandomCardFromDeck(team, string.Empty);
            if (cardToAdd != -1)
            {
                pStatus.m_cardInHand.Add(cardToAdd);
            }
        }

        if (showInUI)
        {
            CSingleton<CBUI_ActionSelection>.Instance.m_cardBar.SetCardUI(WorldData.m_currentUnit, GetCardsInHand(pStatus.teamData.m_teamName), false);
            CSingleton<CBUI_Manager>.Instance.reference.DeckCount.UpdateDeckNumber();
        }
    }

    /// <summary>
    /// Blanks the card's slot with -1 instead of removing it, so the other cards keep their
    /// positions. The card bar then shows an empty slot. Ids that are not registered or not in
    /// their owner's hand are ignored.
    /// </summary>
    public void RemoveCardInHand(int id)
    {
        if (m_actionContainers.ContainsKey(id))
        {
            EB_Team ownerTeam = m_actionContainers[id].m_ownerTeam;
            if (_trueWorldData.m_teamStatus[ownerTeam].m_cardInHand.Contains(id))
            {
                CB_TeamStatus status = _trueWorldData.m_teamStatus[ownerTeam];
                int index = status.m_cardInHand.IndexOf(id);
                status.m_cardInHand[index] = -1;
                CSingleton<CBUI_ActionSelection>.Instance.m_cardBar.SetCardUI(WorldData.m_currentUnit, GetCardsInHand(status.teamData.m_teamName), false);
                CSingleton<CBUI_Manager>.Instance.reference.DeckCount.UpdateDeckNumber();
            }
        }
    }

    /// <summary>
    /// Blanks the card's slot and refills that same index with a weighted draw. The discarded id is
    /// not put back into the deck. Nothing happens when the id is unknown or not in hand.
    /// </summary>
    public void DiscardAndReplaceCardInHard(int id)
    {
        int index = -1;
        EB_Team ownerTeam = EB_Team.Player1;
        if (m_actionContainers.ContainsKey(id))
        {
            ownerTeam = m_actionContainers[id].m_ownerTeam;
            if (_trueWorldData.m_teamStatus[ownerTeam].m_cardInHand.Contains(id))
            {
                CB_TeamStatus status = _trueWorldData.m_teamStatus[ownerTeam];
                index = status.m_cardInHand.IndexOf(id);
                status.m_cardInHand[index] = -1;
            }
        }
        if (index != -1)
        {
            ReplaceCardInHard(ownerTeam, index);
        }
    }

    public void ReplaceCardInHard(EB_Team team, int handIndex)
    {
        // Uses the class-weighted draw. The slot receives -1 when no card can be drawn, and the
        // card bar then shows it as empty.
        var cardId = RemoveRandomCardFromDeck(team);
        var status = _trueWorldData.m_teamStatus[team];
        status.m_cardInHand[handIndex] = cardId;

        CSingleton<CBUI_ActionSelection>.Instance.m_cardBar.SetCardUI(WorldData.m_currentUnit, GetCardsInHand(status.teamData.m_teamName), false);
        CSingleton<CBUI_Manager>.Instance.reference.DeckCount.UpdateDeckNumber();
    }

    /// <summary>
    /// Keeps slot positions by adding null for -1 entries. Ids missing from m_actionContainers are
    /// skipped entirely, which moves later cards one position earlier in the returned list.
    /// </summary>
    public List<CB_ActionContainer> GetCardsInHand(EB_Team team)
    {
        List<CB_ActionContainer> list = new List<CB_ActionContainer>();
        for (int i = 0; i < _trueWorldData.m_teamStatus[team].m_cardInHand.Count; i++)
        {
            if (_trueWorldData.m_teamStatus[team].m_cardInHand[i] == -1)
            {
                list.Add(null);
            }
            else if (m_actionContainers.ContainsKey(_trueWorldData.m_teamStatus[team].m_cardInHand[i]))
            {
                list.Add(m_actionContainers[_trueWorldData.m_teamStatus[team].m_cardInHand[i]]);
            }
        }
        return list;
    }

    /// <summary>
    /// Refreshes the HUD of each active targetable unit and copies the unit's grid position and
    /// rotation onto its view transform.
    /// </summary>
    public void UpdateUnitHuds()
    {
        foreach (CB_UnitObject unit in TrueWorldData.m_activeTargetableUnits)
        {
            unit.unitView.UpdateHud();
            unit.unitView.transform.eulerAngles = unit.m_rotation.ToEuler();
            unit.unitView.transform.localPosition = unit.m_position.ToVector3();
        }
    }

    /// <summary>
    /// Removes the unit from world data. For a Sword, Bow, Book or Wand unit, it also deletes every
    /// container owned by that team and teamIndex from the registry, deck, hand and class list,
    /// then tops the hand up with FillGauge(0, true). Units of other classes keep their cards.
    /// </summary>
    public void KillUnit(int unitId)
    {
        CB_UnitObject unit = _trueWorldData.GetUnitObject(unitId);
        if (unit == null)
        {
            return;
        }
        _trueWorldData.KillUnit(unit);

        List<int> idArray = new List<int>();
        foreach (KeyValuePair<int, CB_ActionContainer> pair in m_actionContainers)
        {
            if (pair.Value.m_ownerTeam == unit.m_team && pair.Value.m_ownerTeamUnitIndex == unit.m_teamIndex)
            {
                idArray.Add(pair.Key);
            }
        }
        if (unit.unitData.m_class[0] != "Sword" && unit.unitData.m_class[0] != "Bow" && unit.unitData.m_class[0] != "Book" && unit.unitData.m_class[0] != "Wand" )
        {
            return;
        }

        for (int i = 0; i < idArray.Count; i++)
        {
            m_actionContainers.Remove(idArray[i]);
            _trueWorldData.m_teamStatus[unit.m_team].m_cardInDeck.Remove(idArray[i]);
            _trueWorldData.m_teamStatus[unit.m_team].m_cardInHand.Remove(idArray[i]);
            // Indexes by the unit's first class, the same key its cards were filed under when the
            // deck was built.
            _trueWorldData.m_teamStatus[unit.m_team].m_cardInDeckByClass[unit.unitData.m_class[0]].Remove(idArray[i]);
        }

        FillGauge(unit.m_team, 0, true);
    }

    /// <summary>
    /// Does nothing when world data no longer knows the unit id. Otherwise it removes and destroys
    /// the unit's view, if one is registered.
    /// </summary>
    private void CleanUpUnit(int unitId)
    {
        CB_UnitObject unit = _trueWorldData.GetUnitObject(unitId);
        if (unit == null)
        {
            return;
        }

        if (m_unitView.ContainsKey(unitId))
        {
            CB_UnitView unitView = m_unitView[unitId];
            m_unitView.Remove(unitId);
            Destroy(unitView.gameObject);
        }
    }
    
    private IEnumerator gameLoop()
    {
        while(!checkEndGame())
        {
            // Each pass re-sorts the queue and makes its front unit current, even when that unit
            // does not act this pass.
            _gamePhase = EGamePhase.QUEUE_PROCESSION;

            var unitQueue = TrueWorldData.m_unitQueue;
            ProcessUnitQueue(ref unitQueue,false,true);
            
            _trueWorldData.m_currentUnitId = unitQueue[0].m_id;   
            CB_UnitObject unit = unitQueue[0];
            CB_UnitView unitView = m_unitView[unit.m_id];

            yield return CB_Coroutine.StartNewCoroutine(CSingleton<CBUI_UnitQueue>.Instance.SetWorldQueue(TrueWorldData));

            // Lowers every delay by one, never below 0. A front unit with delay 3 drops to 2 and
            // then 1, skipping those passes, and acts on the third pass when its delay reaches 0.
            foreach (CB_UnitObject u in unitQueue)
            {
                u.m_delay.m_delay--;
                u.m_delay.m_delay = Mathf.Max(u.m_delay.m_delay, 0);
            }

            yield return CB_Coroutine.StartNewCoroutine(CSingleton<CBUI_UnitQueue>.Instance.SetWorldQueue(TrueWorldData));
            CB_Coroutine_Utility.ResetPriority();
            
            _gamePhase = EGamePhase.ON_TICK;
            // The tick counter advances on every pass, whether or not a turn is taken.
            _trueWorldData._timeTick++;

            CSingleton<CBUI_Manager>.Instance.SetTurn(WorldData);
            yield return StartCoroutine(OnTick(_trueWorldData.m_activeTickableUnits));
            
            if ( unit.m_delay.m_delay > 0)
            {
                continue;
            }

            if (m_currentTurnDataTrue == null)
            {
                // The first turn is numbered 0 with tick 0. Each later turn takes the previous
                // number plus one.
                m_currentTurnDataTrue = new CB_TurnData_True(unit, _trueWorldData);
                m_currentTurnDataTrue._turnNumber = 0;
                m_currentTurnDataTrue._TimeTick = 0;
            }
            else
            {
                int turnNumber = m_currentTurnData.m_turnNumber;
                
                m_currentTurnDataTrue = new CB_TurnData_True(unit, _trueWorldData);
                m_currentTurnDataTrue._turnNumber = turnNumber + 1;
            }
            
            yield return CB_Coroutine.StartNewCoroutine(CSingleton<CBUI_UnitQueue>.Instance.SetTurnQueue(m_currentTurnData));
            
            _gamePhase = EGamePhase.TURN_START_BUFF;
            // Every queued unit, taken from a copy of the queue, runs its turn-start hook. The
            // current unit then also runs its self hook, so it receives both.
            yield return CB_Coroutine.StartNewCoroutine(OnTurnStartBuff(m_currentUnit, _trueWorldData.m_unitQueue.ToArray()));
            
            _gamePhase = EGamePhase.UNIT_TURN;            
            yield return CB_Coroutine.StartNewCoroutine( unitView._Turn( m_currentTurnData));

            _gamePhase = EGamePhase.TURN_END_BUFF;
            yield return CB_Coroutine.StartNewCoroutine(OnTurnEndBuff(m_currentUnit, _trueWorldData.m_unitQueue.ToArray()));

            // Waits one frame between passes.
            yield return 0;
        }

        yield break;
    }

    private bool checkEndGame()
    {
        return _gamePhase == EGamePhase.ENDED;
    }
	
    /// <summary>
    /// Sends FPS, graphics settings and battle results, including level, outcome, tick count and
    /// Player1's units, to Unity Analytics, then logs the outcome.
    /// </summary>
    void endGame(bool isWin)
    {
        CSingleton<C4CollectPlayDataFromUser>.Instance.SendAverageFpsAndUserGraphicsSettingToUnityAnalytic();
        C4CollectPlayDataFromUser.Send_StageID_WinLose_BattleRecord_ToUnityAnalytic(CGlobalManager.Battle.BattleParam.levelId, isWin, TrueWorldData.TimeTick, TrueWorldData.m_teamStatus[EB_Team.Player1].teamData.m_unit);
        Debug.Log("Battle End - " + ( isWin ? "Win":"Lose") );
    }

    public void Win()
    {
        // Runs only on the first transition to ENDED, so the win screen and analytics happen once.
        if (_gamePhase != EGamePhase.ENDED)
        {
            _gamePhase = EGamePhase.ENDED;
            CSingleton<CBUI_Manager>.Instance.ShowWin();
            endGame( true );
        }
    }
    
    public void Lose()
    {
        // The same guard makes the retry prompt appear only once. LoseCor is queued through
        // CB_Coroutine_Utility.Next while ActionNumber is raised by one, and SubAction is also
        // incremented.
        if (_gamePhase != EGamePhase.ENDED)
        {
            _gamePhase = EGamePhase.ENDED;
            CB_Coroutine_Utility.ActionNumber++;
            CB_Coroutine_Utility.SubAction++;
            CB_Coroutine_Utility.Next(LoseCor());
            CB_Coroutine_Utility.ActionNumber--;
        }
    }

    /// <summary>
    /// Shows a yes/no prompt. NO resets and locks the time scale at 1 and loads the lobby; YES
    /// reloads the same level. Either choice dismisses the box. endGame is called once MessageBox
    /// returns, while the choice itself is handled in the callback.
    /// </summary>
    private IEnumerator LoseCor()
    {
        CGlobalManager.Instance.UIUtility.MessageBox(CLocalizationManager.GetString(new string[] { "_Battle_Mess", "LoseAndRetry" }),
            CUI_MessageBox.MessageBoxType.YES_NO, (CUI_MessageBox mb, CUI_MessageBox.Result yes) =>
            {
                if (yes == CUI_MessageBox.Result.NO)
                {
                    GameTime.ResetAll();
                    GameTime.LockTimeScale = true;
                    GameTime.trueTimeScale = 1f;
                    CGlobalManager.Lobby.load();
                }
                else if (yes == CUI_MessageBox.Result.YES)
                {
                    CGlobalManager.Battle.load(CGlobalManager.Battle.BattleParam.levelId);
                }
                mb.Dismiss();
            });
        endGame(false);
        yield break;
    }

    public void GoToResult()
    {
        if (goingToResult)
        {
            return;
        }
        goingToResult = true;
        StartCoroutine(GoToResultInner());
    }

    /// <summary>
    /// Releases preloaded assets, then fills the result parameters before loading the result scene.
    /// The featured unit is the acting Player1 unit if there is one, otherwise the first unit in
    /// team data. Stars follow the extra-target order, and team ids follow the team data order.
    /// </summary>
    private IEnumerator GoToResultInner()
    {
        CAssetPreloader assetLoader = GetComponent<CAssetPreloader>();
        if (assetLoader != null)
        {
            yield return StartCoroutine(assetLoader.Clean());
        }

        CGlobalManager.BattleResult.param.LevelId = CGlobalManager.Battle.BattleParam.levelId;

        if (m_currentUnit != null && m_currentUnit.m_team == EB_Team.Player1)
        {
            CGlobalManager.BattleResult.param.UnitId = m_currentUnit.unitData.m_id;
        }
        else
        {
            CGlobalManager.BattleResult.param.UnitId =
                CSingleton<CB_Manager>.Instance.TrueWorldData.m_teamStatus[EB_Team.Player1].teamData.m_unit[0].m_unitId;
        }

        CGlobalManager.BattleResult.param.TeamUnitId.Clear();

        CGlobalManager.BattleResult.param.Stars.Clear();
        for (int j = 0; j < ExtraTarget.ExtraTargets.Count; j++)
        {
            CGlobalManager.BattleResult.param.Stars.Add(ExtraTarget.ExtraTargets[j].Status);
        }
        
        for (int i = 0; i < TrueWorldData.m_teamStatus[EB_Team.Player1].teamData.m_unit.Count; i++)
        {
            CGlobalManager.BattleResult.param.TeamUnitId.Add( TrueWorldData.m_teamStatus[EB_Team.Player1].teamData.m_unit[i].m_unitId );
        }

        CGlobalManager.BattleResult.param.RewardBox = RewardBox;
        CGlobalManager.BattleResult.load();
    }
    
    /// <summary>
    /// Sorts units by m_delay and stores each unit's rank in m_offset. With reduce1, every delay is
    /// lowered by the front unit's delay, or by at least 1, and floored at 0: delays 2 and 5 become
    /// 0 and 3, while 0 and 4 become 0 and 3. With assignToWorld, the sorted list is stored in
    /// world data through the singleton.
    /// </summary>
    public static void ProcessUnitQueue(ref List<CB_UnitObject> sortUnitQueue,bool reduce1, bool assignToWorld)
    {
        sortUnitQueue.Sort((CB_UnitObject a, CB_UnitObject b) =>
        {
            return a.m_delay.CompareTo(b.m_delay);
        });

        for (int i = 0; i < sortUnitQueue.Count; i++)
        {
            sortUnitQueue[i].m_delay.m_offset = i;
        }

        if (reduce1)
        {
            int action = sortUnitQueue[0].m_delay.m_delay;
            
            action = Mathf.Max(1, action);

            for (int i = 0; i < sortUnitQueue.Count; i++)
            {
                sortUnitQueue[i].m_delay.m_delay -= action;
                sortUnitQueue[i].m_delay.m_delay = Mathf.Max(sortUnitQueue[i].m_delay.m_delay, 0);
            }
        }
        if (assignToWorld)
        {
            CSingleton<CB_Manager>.Instance.TrueWorldData.SetUnitQueue( sortUnitQueue );
        }
    }

    
    /// <summary>
    /// Drains each unit's wrapped OnTick enumerator and passes on every yielded value. Units are
    /// therefore handled one after another inside the caller's coroutine.
    /// </summary>
    public IEnumerator OnTick(CB_UnitObject[] units)
    {
        foreach (CB_UnitObject unit in units)
        {
            IEnumerator c = CB_Coroutine.StartSeamlessCoroutine(unit.OnTick());
            while (c.MoveNext())
            {
                yield return c.Current;
            }
        }
        yield break;
    }

    /// <summary>
    /// Runs OnTurnStart for every given unit in order, then OnSelfTurnStart for the current unit,
    /// forwarding yields the same way as OnTick.
    /// </summary>
    public IEnumerator OnTurnStartBuff(CB_UnitObject currentUnit, CB_UnitObject[] units)
    {
        foreach (CB_UnitObject unitkp in units)
        {
            IEnumerator c = CB_Coroutine.StartSeamlessCoroutine(unitkp.OnTurnStart());
            while (c.MoveNext())
            {
                yield return c.Current;
            }
        }
        IEnumerator c1 = CB_Coroutine.StartSeamlessCoroutine(currentUnit.OnSelfTurnStart());
        while (c1.MoveNext())
        {
            yield return c1.Current;
        }
        yield break;
    }

    /// <summary>
    /// Mirrors OnTurnStartBuff for turn end: every unit's OnTurnEnd runs first, then the current
    /// unit's OnSelfTurnEnd.
    /// </summary>
    public IEnumerator OnTurnEndBuff(CB_UnitObject currentUnit, CB_UnitObject[] units)
    {
        foreach (CB_UnitObject unitkp in units)
        {
            IEnumerator c = CB_Coroutine.StartSeamlessCoroutine(unitkp.OnTurnEnd());
            while (c.MoveNext())
            {
                yield return c.Current;
            }
        }
        IEnumerator c1 = CB_Coroutine.StartSeamlessCoroutine(currentUnit.OnSelfTurnEnd());
        while (c1.MoveNext())
        {
            yield return c1.Current;
        }
        yield break;
    }

    public IEnumerator SendCustomMessage(string eventName, CSON cson, CB_UnitObject[] units = null)
    {
        // A null unit array means the event goes to every unit in m_allUnits.
        if (units == null)
        {
            var am = TrueWorldData.m_allUnits;
            units = new CB_UnitObject[am.Count];
            am.Values.CopyTo(units,0);
        }
        foreach (CB_UnitObject unit in units)
        {
            IEnumerator c1 = CB_Coroutine.StartSeamlessCoroutine(unit.OnCustomEvent(eventName, cson));
            while (c1.MoveNext())
            {
                yield return c1.Current;
            }
        }
        // Field buffs receive the event after all units.
        for (int i = 0; i < TrueWorldData.m_fieldBuffs.Count; i++)
        {
            IEnumerator c = CB_Coroutine.StartSeamlessCoroutine(TrueWorldData.m_fieldBuffs[i].BaseOnCustomEvent(eventName, cson));
            while (c.MoveNext())
            {
                yield return c.Current;
            }
        }

        yield break;
    }

    /// <summary>
    /// Collision queries for movement and placement. Blocking units are tested first, then the
    /// stage's CBS_Manager.
    /// </summary>
    public class CB_Manager_Collision
    {  
        public enum EUnitPassBlockMode
        {
            ENEMY,
            ALL
        }
        CB_Manager manager;

        public CB_Manager_Collision(CB_Manager man)
        {
            manager = man;
        }
        /// <summary>
        /// Returns true at the first overlap between a circle of the given radius at the location
        /// and another active blocking unit. With bypassSameTeam, the caller's teammates are
        /// ignored. Unless unitOnly is set, a location the stage marks unavailable also counts as a
        /// collision.
        /// </summary>
        public bool IsObjectCollides(int id, CGridVector location, float radius, bool unitOnly = false,
            bool bypassSameTeam = false)
        {
            CCollision2D_Circle circle = new CCollision2D_Circle(new CGridUnit(radius));
            CB_UnitObject sourceObj = null;
            if (bypassSameTeam)
            {
                sourceObj = manager.WorldData.GetUnitObject(id);
            }
            foreach (var unitId in manager.WorldData.m_activeBlockUnits)
            {
                if (unitId.m_id != id && unitId.m_block)
                {
                    if (!bypassSameTeam || unitId.m_team != sourceObj.m_team)
                    {
                        if (circle.Overlap(location, CRotation.zero, unitId.m_position, unitId.m_radius))
                        {
                            return true;
                        }
                    }
                }
            }

            if (!unitOnly && !CSingleton<CBS_Manager>.Instance.LocationAvailable(location, new CGridUnit(radius)))
            {
                return true;
            }

            return false;
        }

        public bool AnyUnitCrossLine(int id, CGridVector locationFrom, CGridVector locationTo,
            EUnitPassBlockMode blockMode)
        {
            // Same query with no filtered ids.
            return AnyUnitCrossLine( id, null, locationFrom, locationTo, blockMode );
        }

        /// <summary>
        /// Returns true when a segment from one location to another is blocked. An unknown source
        /// unit always counts as blocked. Filtered ids and non-blocking units are ignored. In ALL
        /// mode, every other blocking unit's shape can block; in ENEMY mode, only units on another
        /// team can. Last, the stage must allow passing between the two points.
        /// </summary>
        public bool AnyUnitCrossLine(int id, int[] filter, CGridVector locationFrom, CGridVector locationTo, EUnitPassBlockMode blockMode)
        {
            CB_UnitObject sourceUnit = manager.WorldData.GetUnitObject(id);
            if (sourceUnit == null)
            {
                return true;
            }
            foreach (CB_UnitObject unitId in manager.WorldData.m_activeBlockUnits)
            {
                bool isFiltered = false;
                if (filter != null)
                {
                    for (int i = 0; i < filter.Length; i++)
                    {
                        if (unitId.m_id == filter[i])
                        {
                            isFiltered = true;
                            break;
                        }
                    }
                }
                if (isFiltered)
                {
                    continue;
                }
                bool block = false;
                if (blockMode == EUnitPassBlockMode.ALL)
                {
                    block = true;
                }
                else if (blockMode == EUnitPassBlockMode.ENEMY)
                {
                    block = (unitId.m_team != sourceUnit.m_team);
                }

                if (unitId.m_id != id && block && unitId.m_block )
                {
                    if ( unitId.m_Collision.EdgeCross(unitId.m_position, unitId.m_rotation, locationFrom, locationTo))
                    {
                        return true;
                    }
                }
            }

            if (!CSingleton<CBS_Manager>.Instance.PassingLocationAvaliable(locationFrom, locationTo))
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Tracks the stage's extra targets, which GoToResultInner turns into stars.
    /// </summary>
    public class CB_Manager_ExtraTarget
    {
        CB_Manager manager;

        public List<CExtraTargets> ExtraTargets = new List<CExtraTargets>();

        public CB_Manager_ExtraTarget(CB_Manager manager)
        {
            this.manager = manager;
        }

        public class CExtraTargets
        {
            public string Target = string.Empty;

            public bool Status = false;
        }

        /// <summary>
        /// Replaces the target list. StageClear and NoTeammateDead start as met; every other target
        /// starts unmet.
        /// </summary>
        public void SetExtraTarget(List<string> targets)
        {
            ExtraTargets.Clear();

            for (int i = 0; i < targets.Count; i++)
            {
                CExtraTargets ext = new CExtraTargets();
                ext.Target = targets[i];
                if (ext.Target == "StageClear")
                {
                    ext.Status = true;
                }
                if (ext.Target == "NoTeammateDead")
                {
                    ext.Status = true;
                }
                ExtraTargets.Add(ext);
            }
        }

        /// <summary>
        /// A NoTeammateDead target becomes unmet when a dead Player1 unit's data id matches an id
        /// in the team data. Nothing in this class sets it back to met.
        /// </summary>
        public void OnUnitDead(CB_UnitObject unit)
        {
            for (int i = 0; i < ExtraTargets.Count; i++)
            {
                switch (ExtraTargets[i].Target)
                {
                    case "NoTeammateDead":
                        if (unit.m_team == EB_Team.Player1)
                        {
                            var unitData = manager.TrueWorldData.m_teamStatus[EB_Team.Player1].teamData.m_unit;
                            for (int j = 0; j < unitData.Count; j++)
                            {
                                if (unitData[j].m_unitId == unit.unitData.m_id)
                                {
                                    ExtraTargets[i].Status = false;
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
