/*
 * Battle tuning values live in a ScriptableObject asset and are exposed through static properties.
 * Each static getter reads its serialized field through Instance. Instance loads the asset named
 * _st_battle from Resources on first use and caches it, so the values come from that asset.
 */
using System.Collections.Generic;
using UnityEngine;

public class CB_Setting : CScriptableObject
{
    static CB_Setting _instance;

    //Card 
    [Header("Card")]
    [SerializeField]
    int m_MIN_CARD;
    public static int MIN_CARD
    {
        get
        {
            return Instance.m_MIN_CARD;
        }
    }
    [SerializeField]
    int m_MAX_CARD = 7;
    public static int MAX_CARD
    {
        get
        {
            return Instance.m_MAX_CARD;
        }
    }

    [SerializeField]
    int m_CARD_GAUGE_TURN_ENDED = 100;
    public static int CARD_GAUGE_TURN_ENDED
    {
        get
        {
            return Instance.m_CARD_GAUGE_TURN_ENDED;
        }
    }

    [SerializeField]
    int m_CARD_GAUGE_TO_START = 300;
    public static int CARD_GAUGE_TO_START
    {
        get
        {
            return Instance.m_CARD_GAUGE_TO_START;
        }
    }

    [Space(10)]
    //Game Setting
    [Header("UserSetting")]
    [SerializeField]
    public bool m_autoEndTurn = false;

    //Status
    [Space(10)]
    [Header("Character Status")]
    [SerializeField]
    int m_MAX_SP = 12;
    public static int MAX_SP
    {
        get
        {
            return Instance.m_MAX_SP;
        }
    }

    //Battle
    [Space(10)]
    [Header("View")]
    [SerializeField]
    float m_gameToWorldUnit = 0.5f;
    public static float GAME_TO_WORLD_UNIT
    {
        get
        {
            return Instance.m_gameToWorldUnit;
        }
    }

    [SerializeField]
    public bool m_snapGrid = true;

    //Instance
    public static CB_Setting Instance
    {
        get
        {
            // If no asset loads, _instance stays null, so each later call tries again and the
            // static getters dereference null.
            if (_instance == null)
                _instance = (CB_Setting)Resources.Load("_st_battle");
            return _instance;
        }
    }
    public override List<Object> getSubObject()
    {
        // Returns null, not an empty list, so callers must handle null.
        return null;
    }
}
