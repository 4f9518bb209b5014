/*
 * Holds a shared tension level that the lottery sequence resets and raises step by step,
 * announcing each assignment through an event, plus two tint colors that other code writes.
 */
using UnityEngine;

public class C4WeaponLotteryGraphicsEffectController : 
CSingleton<C4WeaponLotteryGraphicsEffectController>
{
    [System.NonSerialized]
    [Header("Public API")]
    public Color AllSpriteFinalTintColor = Color.white;
    [System.NonSerialized]
    public Color CarFinalTintColor = Color.white;
    
    public event System.Action<int> OnTensionLevelChange;

    private int _CurrentTensionLevel;

    public int CurrentTensionLevel
    {
        get { return _CurrentTensionLevel; }
        // Fires the event on every assignment, even when the value is unchanged, so a reset to
        // zero still notifies listeners.
        private set
        {
            _CurrentTensionLevel = value;
            if(OnTensionLevelChange != null)
                OnTensionLevelChange(_CurrentTensionLevel);
        }
    }

    public void increaseGraphicsTensionLevel() {
        CurrentTensionLevel ++;
    }
    
    public void ResetGraphicsTensionLevel() {
        CurrentTensionLevel = 0;
    }
    
    // Use this for initialization
    private void Start ()
    {
        CurrentTensionLevel = 0;
    }

}
