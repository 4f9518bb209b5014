/*
 * Shows a class shield for each unit slot of a team. Set builds four shields under ShieldTrs on
 * its first call. It then gives each slot the first class of the unit found by inventory id, or an
 * empty class when the slot or its unit is missing.
 */
using System.Collections.Generic;
using UnityEngine;

public class CL_TeamFormation_TeamBoard : MonoBehaviour
{
    public GameObject ClassShieldPerfab;
    public Transform[] ShieldTrs;
    [SerializeField, HideInInspector]
    private List<CClassShield> ClassShield;

    public void Set( CPlayerInfo.CTeamFormation.Team team )
    {
        // Shields are built only once and need at least four ShieldTrs entries.
        if ( ClassShield.Count == 0 )
        {
            for ( int i = 0; i < 4; i++ )
            {
                CClassShield shield = GameObject.Instantiate( ClassShieldPerfab ).GetComponent<CClassShield>();
                ClassShield.Add( shield );
                shield.transform.parent = ShieldTrs[ i ];
                shield.transform.Reset();
            }
        }

        // The loop runs over the team's slots, so the team must have at most four units to stay
        // within the four shields.
        for ( int i = 0; i < team.Units.Count; i++ )
        {
            if ( team.Units[ i ] != null )
            {
                CPlayerInfo.CUnitInventory.Unit unit = CGlobalManager.Instance.PlayerInfo.UnitInventory.GetUnitByInvId( team.Units[ i ].UnitInvId );
                if ( unit != null )
                {
                    CB_Database_UnitData data = CDatabase.getUnitData( unit.UnitId );
                    ClassShield[ i ].Set( data.m_class[ 0 ] );
                    continue;
                }
            }
            ClassShield[ i ].Set( string.Empty );
        }
    }
}
