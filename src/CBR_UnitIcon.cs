/*
 * Shows one unit's level and experience bar on a result screen and animates the experience gain.
 * Set stores the starting and final experience totals. It hides the wrapper when the unit id is
 * null or empty, and otherwise fills the thumbnail, level text and bar from the starting total.
 * Play arms a one-second timer, and Update then eases the displayed total from start to end,
 * recomputing level, bar offset and the "+" gain text each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class CBR_UnitIcon : MonoBehaviour
{

    public Text Lv;
    public Text Exp;
    public Transform ExpBar;
    public GameObject Wrap;

    public AudioClip sfx;

    public GameObject UnitThumbPrefab;
    public Transform UnitThumbPTrs;
    private CUnitThumbView _UnitThumb;
    /// <summary>
    /// Created from the prefab on first access and parented under UnitThumbPTrs, so a slot whose
    /// unit id is empty never builds a thumbnail.
    /// </summary>
    [SerializeField, HideInInspector]
    private CUnitThumbView UnitThumb
    {
        get
        {
            if ( _UnitThumb == null )
            {
                CUnitThumbView v = GameObject.Instantiate( UnitThumbPrefab ).GetComponent<CUnitThumbView>();
                v.transform.parent = UnitThumbPTrs;
                v.transform.Reset();

                _UnitThumb = v;
            }
            return _UnitThumb;
        }
    }

    private float expNow;
    private int expFrom;
    private int expTo;
    private int _index = -1;
    /// <summary>
    /// Negative means idle, and Update does nothing until Play makes it positive. It counts down,
    /// is clamped to zero and then stays there, which ends the animation.
    /// </summary>
    private float timer = -1;
    private float timerMax = 10;
    public void Set( int index, string unitId, int expfrom, int expAdd )
    {
        _index = index;

        expFrom = expfrom;
        expTo = expfrom + expAdd;

        if ( string.IsNullOrEmpty( unitId ) )
        {
            Wrap.SetActive( false );
        }
        else
        {
            Wrap.SetActive( true );

            CB_UnitData data = CDatabase.getUnitDataWithLevel( unitId, 1 );
            UnitThumb.Set( data );

            UnitThumb.SetType( CUnitThumbView.ThumbType.Normal );

            Exp.text = string.Empty;
            int lv = CPlayerInfo.GetUnitLevelFromTotalExp( expfrom );
            Lv.text = lv.ToString();
            float totalCurrentLevel = CPlayerInfo.GetTotalExplFromLevel( lv );
            float totalNextLevel = CPlayerInfo.GetTotalExplFromLevel( lv + 1 );
            // The bar slides left by 136 times the unfilled fraction of the current level. For
            // example, if the level spans totals 100 to 200 and expfrom is 150, the fraction is
            // 0.5 and x is -68; at the very start of a level x is -136.
            ExpBar.transform.localPosition = new Vector3( -136 * ( 1 - ( expfrom - totalCurrentLevel ) / ( totalNextLevel - totalCurrentLevel ) ), 0, 0 );
        }
    }

    void Update()
    {
        if ( timer > 0 )
        {
            timer -= Time.deltaTime;

            if ( timer < 0 ) timer = 0;

            float t = Mathf.Clamp01( 1 - ( timer / timerMax ) );

            // Ease-out curve 1-(1-t)^2: the gain is fast at first and slows near the end, so at
            // t=0.5 the shown total is already 75% of the way to expTo.
            expNow = Mathf.Lerp( expFrom, expTo, 1 - ( 1 - t ) * ( 1 - t ) );

            // Rounded up so the level lookup and the "+" text use whole numbers, and the last
            // frame (t=1) lands exactly on expTo.
            expNow = Mathf.CeilToInt( expNow );

            int lv = CPlayerInfo.GetUnitLevelFromTotalExp( ( int )expNow );
            Lv.text = lv.ToString();
            float totalCurrentLevel = CPlayerInfo.GetTotalExplFromLevel( lv );
            float totalNextLevel = CPlayerInfo.GetTotalExplFromLevel( lv + 1 );
            ExpBar.transform.localPosition = new Vector3( -136 * ( 1 - ( expNow - totalCurrentLevel ) / ( totalNextLevel - totalCurrentLevel ) ), 0, 0 );


            Exp.text = "+" + ( expNow - expFrom );

            // Only the icon with index 0 plays the tick sound. The frame modulus is 5*elapsed+1,
            // rising from 1 to 6 over the one-second run, so ticks grow sparser toward the end.
            if ( _index == 0 && sfx != null && (Time.frameCount % (int)(5 * (timerMax - timer) + 1 )) == 0 ) CGlobalManager.Instance.AudioManager.PlaySFX( sfx );
        }
    }

    public void Play()
    {
        timerMax = 1;
        timer = timerMax;
    }

}
