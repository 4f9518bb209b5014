/*
 * Lays out one team's unit cards in a row and handles picking a unit or weapon to edit. SetTeam
 * clones the first card until there is one per team slot, hides extra cards, and binds each card's
 * unit and edit callbacks. The callbacks pass the chosen slot to the formation page, slide the
 * other cards off to x=-500 and move the chosen one to x=0. Show slides cards into their row
 * positions or off screen with iTween, and SetPage switches every card and the captions between
 * the unit and weapon views.
 */
using System.Collections.Generic;
using UnityEngine;

public class CL_TeamFormation_TeamItem : MonoBehaviour
{
    public Transform UnitListTrs;
    public List<CL_TeamFormation_UnitItem> Units;
    public CWeaponSelectPage weaponSelectPage;
    public CL_TeamFormation_ControlBoard controlBorad;
    public GameObject UnitCaption;
    public GameObject WeaponCaption; 

    private CPlayerInfo.CTeamFormation.Team _teaminfo;
    public CPlayerInfo.CTeamFormation.Team Teaminfo
    {
        get
        {
            return _teaminfo;
        }
    }

    /// <summary>
    /// The page most recently applied through SetPage.
    /// </summary>
    private CL_TeamFormation_UnitItem.Page _Page;
    public CL_TeamFormation_UnitItem.Page Page
    {
        get
        {
            return _Page;
        }
    }

    private CL_TeamFormationPage _teamPage;

    public void SetPage( CL_TeamFormation_UnitItem.Page page, bool anim )
    {
        _Page = page;
        for ( int i = 0; i < Units.Count; i++ )
        {
            Units[ i ].SetPage( _Page, anim );
        }

        // The caption names the other page: the UNIT page shows the weapon caption and the WEAPON
        // page shows the unit caption. Any other page value leaves both captions as they are.
        if ( page == CL_TeamFormation_UnitItem.Page.UNIT )
        {
            UnitCaption.gameObject.SetActive( false );
            WeaponCaption.gameObject.SetActive( true );
        }   
        else if ( page == CL_TeamFormation_UnitItem.Page.WEAPON )
        {
            UnitCaption.gameObject.SetActive( true );
            WeaponCaption.gameObject.SetActive( false );
        }
    }

    public void Show( bool show, bool anim )
    {
        if ( show )
        {
            gameObject.SetActive( true );

            if ( anim )
            {
                // Only cards for existing team slots are shown; before any SetTeam, every card is
                // shown.
                for ( int i = 0; i < Units.Count && ( _teaminfo == null || i < _teaminfo.Units.Count ); i++ )
                {
                    Units[ i ].gameObject.SetActive( true );

                    Vector3 loc = GetLoc( i );
                    Units[ i ].SetDeckEditMode( true );
                    // Staggered timing, where earlier cards take longer: card 0 moves in 0.8s,
                    // card 1 in 0.65s and card 3 in 0.35s.
                    iTween.MoveTo( Units[ i ].gameObject, iTween.Hash( "position", loc, "time", 0.8f - i * 0.15f, "islocal", true ) );
                }
            }
            else
            {
                for ( int i = 0; i < Units.Count && ( _teaminfo == null || i < _teaminfo.Units.Count ); i++ )
                {
                    Units[ i ].gameObject.SetActive( true );
                }
            }
        }
        else
        {
            // Hiding always resets every card to the UNIT page first.
            SetPage( CL_TeamFormation_UnitItem.Page.UNIT, anim );

            if ( anim )
            {
                for ( int i = 0; i < Units.Count; i++ )
                {
                    // x=-500 is the parking spot for cards moved out of view; the animated hide
                    // leaves the cards active.
                    Vector3 loc = new Vector3( -500, 0, 0 );
                    iTween.MoveTo( Units[ i ].gameObject, iTween.Hash( "position", loc, "time", 0.8f - i * 0.15f, "islocal", true ) );
                }
            }
            else
            {
                for ( int i = 0; i < Units.Count; i++ )
                {
                    Units[ i ].gameObject.SetActive( false );
                }
            }
        }
    }

    private Vector3 GetLoc( int index )
    {
        // Cards are spaced 365 units apart along x, so index 2 sits at x=730.
        return new Vector3( 365 * index, 0, 0 );
    }

    public void SetTeam( CL_TeamFormationPage teamPage, CPlayerInfo.CTeamFormation.Team teaminfo )
    {
        _teamPage = teamPage;

        _teaminfo = teaminfo;

        // Units[0] is the template and must exist. Each clone is positioned at its row slot, then
        // parked at x=-500 so Show can slide it in.
        for ( int i = Units.Count; i < teaminfo.Units.Count; i++ )
        {
            CL_TeamFormation_UnitItem unit = GameObject.Instantiate( Units[ 0 ].gameObject ).GetComponent<CL_TeamFormation_UnitItem>();
            unit.transform.SetParent( UnitListTrs, false );
            unit.transform.localPosition = GetLoc( i );
            unit.transform.localScale = Vector3.one;
            unit.transform.localRotation = Quaternion.identity;

            Units.Add( unit );

            Units[ i ].transform.localPosition = new Vector3( -500, 0, 0 );
            // Inside the loop, this resets every card, including the new clone, to the UNIT page
            // without animation.
            SetPage( CL_TeamFormation_UnitItem.Page.UNIT, false );
        }

        // Cards beyond the team size are deactivated but kept for reuse by a later, larger team.
        for ( int i = teaminfo.Units.Count; i < Units.Count; i++)
        {
            Units[ i ].gameObject.SetActive( false );
        }

        for ( int i = 0; i < teaminfo.Units.Count; i++ )
        {
            Units[ i ].SetUnit( teaminfo.Units[ i ] );
            Units[ i ].SetPage( CL_TeamFormation_UnitItem.Page.UNIT, false );
            // Both callbacks route back through this item, which knows the formation page and can
            // move every card.
            Units[ i ].SetUnitEditCallback( ( CL_TeamFormation_UnitItem item, CPlayerInfo.CTeamFormation.TeamUnit unit ) =>
            {
                this.SelectUnit( unit );
            } );
            Units[ i ].SetWeaponEditCallback( ( CL_TeamFormation_UnitItem item, CPlayerInfo.CTeamFormation.TeamUnit unit ) =>
            {
                this.SelectWeapon( item, unit );
            } );
        }
    }

    private void SelectUnit( CPlayerInfo.CTeamFormation.TeamUnit teamunit )
    {
        _teamPage.EditUnit( teamunit );

        for ( int i = 0; i < Units.Count; i++ )
        {
            // IndexInTeam is matched against the card index, which relies on SetTeam binding card
            // i to team slot i.
            if ( i != teamunit.IndexInTeam )
            {
                Vector3 loc = Units[ i ].transform.localPosition;
                loc.x = -500;
                iTween.MoveTo( Units[ i ].gameObject, iTween.Hash( "position", loc, "time", 0.5f, "islocal", true ) );
            }
            else
            {
                Vector3 loc = Units[ i ].transform.localPosition;
                // The chosen card is set to z=-30 at once, then slides to x=0, keeping its y and z
                // values.
                loc.z = -30;
                Units[ i ].transform.localPosition = loc;
                loc.x = 0;
                iTween.MoveTo( Units[ i ].gameObject, iTween.Hash( "position", loc, "time", 0.5f, "islocal", true ) );
            }
        }
    }

    private void SelectWeapon( CL_TeamFormation_UnitItem item, CPlayerInfo.CTeamFormation.TeamUnit teamunit )
    {
        CPlayerInfo.CUnitInventory.Unit unitinfo = CGlobalManager.Instance.PlayerInfo.UnitInventory.GetUnitByInvId( teamunit.UnitInvId );

        // When the slot's inventory id finds no unit, weapon editing is skipped entirely and no
        // card moves; SelectUnit has no such check.
        if ( unitinfo == null ) return;

        _teamPage.EditWeaponUnit( teamunit );

        for ( int i = 0; i < Units.Count; i++ )
        {
            if ( i != teamunit.IndexInTeam )
            {
                Vector3 loc = Units[ i ].transform.localPosition;
                loc.x = -500;
                iTween.MoveTo( Units[ i ].gameObject, iTween.Hash( "position", loc, "time", 0.5f, "islocal", true ) );
            }
            else
            {
                Vector3 loc = Units[ i ].transform.localPosition;
                loc.z = -30;
                Units[ i ].transform.localPosition = loc;
                loc.x = 0;
                iTween.MoveTo( Units[ i ].gameObject, iTween.Hash( "position", loc, "time", 0.5f, "islocal", true ) );
            }
        }
    }
}
