/*
 * Drives the scene side of a battle unit. A static factory builds the GameObject from a shared
 * root prefab plus the unit's own prefab, attaches the behaviour subclass chosen by BehaviourType,
 * and registers the view with CB_Manager by unit id. The view keeps only m_id and looks up its
 * CB_UnitObject from the manager's world data on each access. _Turn runs turn start, action and
 * turn end as nested coroutines that subclasses fill through virtual hooks. SetColor and Select
 * choose tint and outline targets that Update eases toward every frame, and the voice helpers play
 * clips from the unit asset's sound board through the HUD.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class CB_UnitView : MonoBehaviour {
    /// <summary>
    /// Chooses the subclass that Create attaches; NONE and any unlisted value get CB_UnitView_None.
    /// </summary>
    public enum BehaviourType {
        NONE = 0,
        MANUAL = 1,
        AI_BASIC = 2,
        AI_SIMPLE
    }

    public enum EUnitColorMode {
        None,
        InActive,
        Selectable,
    }

    CB_UnitViewRef _reference;
    /// <summary>
    /// The unit object must already exist in WorldData under id, because its data supplies the
    /// prefab and status. The root prefab is loaded once into a static field and reused after that.
    /// </summary>
    public static CB_UnitView Create(int id, BehaviourType behaviourType, CSON param) {
        if (_fieldUnitViewRoot == null)
            _fieldUnitViewRoot = CAssetLoader.GetAsset<GameObject>("_fi_FieldUnitRoot");

        CB_UnitObject unitOb = CSingleton<CB_Manager>.Instance.WorldData.GetUnitObject(id);

        GameObject gob = Instantiate(_fieldUnitViewRoot);
        GameObject gob2 = Instantiate(unitOb.unitData.Prefab);
        gob2.transform.parent = gob.transform;
        gob2.transform.localPosition = Vector3.zero;
        gob2.transform.localRotation = Quaternion.identity;

        // MeshSize from the unit's status multiplies the model's prefab scale and defaults to 1.
        // For example, 1.5 turns a scale of 2 into 3.
        float meshSize = unitOb.m_status.GetFloat("MeshSize", 1.0f);
        gob2.transform.localScale *= meshSize;

        gob.name = unitOb.m_id + " " + unitOb.unitData.m_id;
        
        CBFI_HUD hud = gob.GetComponent<CBFI_HUD>();

        CB_UnitView ret = null;
        switch (behaviourType) {
            case BehaviourType.MANUAL:
                ret = gob.AddComponent<CB_UnitView_Manual>();
                break;
            case BehaviourType.AI_BASIC:
                ret = gob.AddComponent<CB_UnitView_AI>();
                break;
            case BehaviourType.AI_SIMPLE:
                ret = gob.AddComponent<CB_UnitView_AI_Simple>();
                break;
            case BehaviourType.NONE:
            default:
                ret = gob.AddComponent<CB_UnitView_None>();
                break;
        }

        // The model prefab must carry CB_UnitViewRef and the root must carry CBFI_HUD. Both links
        // are set before setup so that the subclass's OnSetUp can use them.
        ret._reference = gob2.GetComponent<CB_UnitViewRef>();
        ret._hud = hud;
        ret._reference.unitView = ret;

        // Registering before _BaseSetUp lets CB_UnitObject.unitView resolve this view while the
        // setup buffs attach. Any existing entry for the same id is replaced.
        CSingleton<CB_Manager>.Instance.m_unitView[id] = ret;
        CSingleton<CB_Manager>.Instance.m_unitView[id].m_id = id;
        ret._BaseSetUp(id, behaviourType, param);

        hud.UpdateHud(unitOb);
        hud.SetUp(ret);
        
        return ret;
    }

    /// <summary>
    /// Looked up by m_id on every access rather than cached.
    /// </summary>
    public CB_UnitObject unitObject {
        get {
            return CSingleton<CB_Manager>.Instance.WorldData.GetUnitObject(m_id);
        }
    }
    public int m_id;

    private CBFI_HUD _hud;
    public CBFI_HUD hud { get { return _hud; } }
    public CB_UnitViewRef reference { get { return _reference; } }

    private CB_UnitAsset _unitAsset;
    public CB_UnitAsset UnitAsset {
        get {
            // Unity's implicit bool check also treats a destroyed asset as missing and reloads it
            // from the unit data.
            if (!_unitAsset)
                _unitAsset = unitObject.unitData.UnitAsset;

            return _unitAsset;
        }
        set {
            _unitAsset = value;
        }
    }
    public enum EUnitPhase {
        NONE,
        SETUP,
        TURN_START,
        TURN_END,
        ACTION,
    };

    private EUnitPhase _unitPhase;
    /// <summary>
    /// Phase as written by the phase methods below; each one sets it on entry and resets it to NONE
    /// on exit.
    /// </summary>
    public EUnitPhase UnitPhase = EUnitPhase.NONE;
    public EUnitPhase unitPhase {
        get {
            return _unitPhase;
        }
    }

    private static GameObject _fieldUnitViewRoot;

    protected abstract void OnSetUp(BehaviourType behaviourType, CSON param);
    protected virtual IEnumerator OnUnitTurnStart(CB_TurnData turnData) { yield break; }
    protected virtual IEnumerator OnUnitTurnEnd(CB_TurnData turnData) { yield break; }

    public virtual IEnumerator OnSingleAction(CB_TurnData turnData, int index) { yield break; }

    protected virtual IEnumerator OnAction(CB_TurnData turnData) { yield break; }

    /// <summary>
    /// Skips the whole turn for a dead unit. Each phase also checks Health itself, so a unit that
    /// dies during one phase skips the later hooks. Each phase finishes before the next one starts.
    /// </summary>
    public IEnumerator _Turn(CB_TurnData turnData) {
        if (unitObject.GetStatus("Health").String != "Dead") {
            yield return CB_Coroutine.StartNewCoroutine(_BaseUnitTurnStart(turnData));
            yield return CB_Coroutine.StartNewCoroutine(_BasicAction(turnData));
            yield return CB_Coroutine.StartNewCoroutine(_BaseUnitTurnEnd(turnData));
        }
    }

    public IEnumerator _BasicAction(CB_TurnData actionChain) {
        UnitPhase = EUnitPhase.ACTION;
        if (unitObject.GetStatus("Health").String != "Dead") {
            yield return CB_Coroutine.StartNewCoroutine(OnAction(actionChain));
        }
        UnitPhase = EUnitPhase.NONE;
    }

    /// <summary>
    /// Sets m_id before OnSetUp so that subclasses can reach unitObject. Afterwards it attaches the
    /// three standard effect buffs, with the unit as its own caster and empty params.
    /// </summary>
    public void _BaseSetUp(int id, BehaviourType behaviourType, CSON param) {
        UnitPhase = EUnitPhase.SETUP;
        m_id = id;
        OnSetUp(behaviourType, param);

        unitObject.AttachBuff(unitObject, CB_Buff.Create("Voice"), new CSON());
        unitObject.AttachBuff(unitObject, CB_Buff.Create("UnitSpawnEffect"), new CSON());
        unitObject.AttachBuff(unitObject, CB_Buff.Create("UnitDeadEffect"), new CSON());
        UnitPhase = EUnitPhase.NONE;
    }

    IEnumerator _BaseUnitTurnStart(CB_TurnData turnData) {
        UnitPhase = EUnitPhase.TURN_START;
        if (unitObject.GetStatus("Health").String != "Dead") {
            yield return CB_Coroutine.StartNewCoroutine(OnUnitTurnStart(turnData));
        }
        UnitPhase = EUnitPhase.NONE;
    }

    IEnumerator _BaseUnitTurnEnd(CB_TurnData turnData) {
        UnitPhase = EUnitPhase.TURN_END;
        if (unitObject.GetStatus("Health").String != "Dead") {
            yield return CB_Coroutine.StartNewCoroutine(OnUnitTurnEnd(turnData));
        }
        UnitPhase = EUnitPhase.NONE;
    }

    public enum ESelectionMode {
        None,
        Target,
        Highlight,
        Selectable
    }

    /// <summary>
    /// Player1 units also refresh the card bar.
    /// </summary>
    public void UpdateHud() {
        if (unitObject.m_team == EB_Team.Player1) {
            CSingleton<CBUI_CardBar>.Instance.ReFresh();
        }
        hud.UpdateHud(unitObject);
    }

    /// <summary>
    /// Same as above but for a given unit object instead of the one looked up by m_id.
    /// </summary>
    public void UpdateHud(CB_UnitObject unitobject) {
        if (unitobject.m_team == EB_Team.Player1) {
            CSingleton<CBUI_CardBar>.Instance.ReFresh();
        }
        hud.UpdateHud(unitobject);
    }

    private EUnitColorMode _colorMode = EUnitColorMode.None;

    public EUnitColorMode GetColorMode() {
        return _colorMode;
    }

    /// <summary>
    /// Acts only when the mode changes and a reference exists. Selectable clears _inSelect first,
    /// so Select's own change check does not skip re-applying the selectable outline.
    /// </summary>
    public void SetColor(EUnitColorMode color) {
        if (reference == null)
            return;

        if (_colorMode != color) {
            _colorMode = color;
            switch (_colorMode) {
                case EUnitColorMode.None:
                    charTargetMulColor = Color.white;
                    darkenSpeed = 6;
                    break;
                case EUnitColorMode.Selectable:
                    charTargetMulColor = Color.white;
                    darkenSpeed = 6;
                    _inSelect = ESelectionMode.None;
                    Select(ESelectionMode.Selectable);
                    break;
                case EUnitColorMode.InActive:
                    darkenSpeed = 3;
                    charTargetMulColor = new Color(0.35f, 0.35f, 0.35f);
                    break;
            }
        }
    }

    /// <summary>
    /// Targets that Update eases toward; darkenSpeed sets how fast it gets there.
    /// </summary>
    Color charTargetMulColor = Color.white;
    float darkenSpeed = 3;
    float charTargetIgnoreLightProbePercentage = 0;
    // Update is called once per frame
    void Update() {
        // Each frame moves the colour multiply and the light-probe weight a fraction
        // Time.deltaTime * darkenSpeed of the way to their targets. At 60 fps with speed 6 that
        // fraction is 0.1, so 10% of the remaining gap closes per frame. Unlike SetColor and
        // Select, this reads reference without checking it for null.
        reference.graphicController.shouldEnableColorMul = true;
        reference.graphicController.colorMultiply =
            Color.Lerp(reference.graphicController.colorMultiply, charTargetMulColor, Time.deltaTime * darkenSpeed);

        reference.graphicController.ignoreLightProbePercentage = Mathf.Lerp(
            reference.graphicController.ignoreLightProbePercentage, charTargetIgnoreLightProbePercentage, Time.deltaTime * darkenSpeed);
    }

    ESelectionMode _inSelect = ESelectionMode.None;
    /// <summary>
    /// Applies changes only when the mode changes. Selectable shows a green outline only while the
    /// colour mode is Selectable. Target adds a red outline and a red overlay, Highlight gives a
    /// wider red outline without an overlay, and None clears both.
    /// </summary>
    public void Select(ESelectionMode selectionmode) {
        if (reference == null)
            return;

        if (_inSelect != selectionmode) {
            _inSelect = selectionmode;
            switch (selectionmode) {
                case ESelectionMode.None:
                    charTargetIgnoreLightProbePercentage = 0;
                    darkenSpeed = 6;
                    reference.Select(false);
                    reference.ShowOverlayColor(false);
                    break;
                case ESelectionMode.Selectable:

                    darkenSpeed = 3;
                    if (_colorMode == EUnitColorMode.Selectable) {
                        charTargetIgnoreLightProbePercentage = 1;
                        reference.Select(true);
                        reference.SetSelectColor(new Color(0.1f, 0.8f, 0.1f));
                        reference.SetMaxSelectHighlightWidth(1, false);
                        reference.ShowOverlayColor(false);
                    }
                    else {
                        charTargetIgnoreLightProbePercentage = 0;
                        reference.Select(false);
                        reference.ShowOverlayColor(false);
                    }
                    break;
                case ESelectionMode.Target:
                    charTargetIgnoreLightProbePercentage = 1;
                    darkenSpeed = 3;
                    reference.Select(true);
                    reference.SetSelectColor(new Color(1, 0, 0));
                    reference.SetMaxSelectHighlightWidth(1.5f, true);
                    reference.ShowOverlayColor(true);
                    reference.SetOverlayColor(new Color(1, 0, 0), 0.8f);
                    break;
                case ESelectionMode.Highlight:
                    charTargetIgnoreLightProbePercentage = 0;
                    darkenSpeed = 6;
                    reference.Select(true);
                    reference.SetMaxSelectHighlightWidth(2, true);
                    reference.SetSelectColor(new Color(1, 0, 0));
                    reference.ShowOverlayColor(false);
                    break;
            }
        }
    }

    /// <summary>
    /// Does nothing without a unit asset and sound board. With forceStopCurrentIfStillPlaying
    /// false, a voice that is already playing is left alone.
    /// </summary>
    public void PlayRandomVoiceByID(string id, bool forceStopCurrentIfStillPlaying = true) {
        if (UnitAsset != null && UnitAsset.SoundBoard != null) {
            if (forceStopCurrentIfStillPlaying == false && hud.VoiceAudioSource.isPlaying) {
                return;
            }
            hud.PlayVoice(UnitAsset.SoundBoard.GetRandomClipById(id));
        }
    }

    /// <summary>
    /// Null clips are logged with the unit id instead of being played.
    /// </summary>
    public void PlayVoice(AudioClip ac) {
        if (UnitAsset != null && UnitAsset.SoundBoard != null) {
            if (ac) {
                hud.PlayVoice(ac);
            }
            else {
                Debug.LogWarning("Attemp to play a null AudioClip - " + m_id);
            }
        }
    }

    /// <summary>
    /// Returns null when the unit has no asset or sound board.
    /// </summary>
    public AudioClip GetVoiceById(string id) {
        if (UnitAsset != null && UnitAsset.SoundBoard != null) {
            return UnitAsset.SoundBoard.GetRandomClipById(id);
        }
        return null;
    }
}
