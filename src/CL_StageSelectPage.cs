/*
 * Lobby stage-select page made of a map and a stage-list panel. SetUp runs the panel's own setup
 * as a coroutine on the lobby manager. Show always hides the panel, then shows or hides the map
 * through a shared animator controller. Go sends "StagePanel" URLs to the panel with the map kept
 * visible; any other URL shows the page and starts the camera pause blur. GoToChapter opens the
 * panel sub page for a named chapter with animation.
 */
using System;
using System.Collections;
using UnityEngine;

public class CL_StageSelectPage : CLobbyPageBase, IUI_URL
{

    public Animator animator;

    private CUI_AnimatorController _UIAnimationController;
    /// <summary>
    /// Created on first use; it drives the "LobbyStageSelectOpen" state on layer 0 through the
    /// "ToogleOpenSpeed" parameter.
    /// </summary>
    private CUI_AnimatorController UIAnimationController
    {
        get
        {
            if ( _UIAnimationController == null )
            {
                _UIAnimationController = new CUI_AnimatorController( animator, 0, "ToogleOpenSpeed", "LobbyStageSelectOpen" );
            }
            return _UIAnimationController;
        }
    }

    public CL_StageSelect_StageList Panel;

    public const string URL = "StageSelect";

    public override System.Collections.IEnumerator SetUp()
    {
        yield return CSingleton<CLobbyManager>.Instance.StartCoroutine( Panel.SetUp() );
    }

    public override void Show( bool show, bool animated )
    {
        // Only showing activates the object; hiding leaves it active and just hides the panel and
        // map.
        if ( show ) gameObject.SetActive( true );

        Panel.Show( false, animated );
        MapShow( show, animated );
    }
    private void MapShow( bool show, bool animated )
    {
        // Showing uses direction -1, or location 0 without animation, and hiding uses 1; the team
        // formation control board follows the same convention.
        if ( show )
        {
            if ( animated )
            {
                UIAnimationController.Play( -1 );
            }
            else
            {
                UIAnimationController.SetLocation( 0 );
            }
        }
        else
        {
            if ( animated )
            {
                UIAnimationController.Play( 1 );
            }
            else
            {
                UIAnimationController.SetLocation( 1 );
            }
        }
    }
    public void GoToChapter( string chapterName )
    {
        CSON cson = new CSON();
        cson[ "Animated" ].Boolean = true;
        cson[ "Chapter" ].String = chapterName;
        GoToSubPage( "StagePanel", cson );
    }

    public class URLParam
    {
        public bool Animated;
    }

    public override void Go( string parent, string url, CSON cson )
    {
        base.Go( parent, url, cson );
        CL_StageSelectPage.URLParam param = (CSON.FromCSON<CL_StageSelectPage.URLParam>( cson ));

        string[] paths = CUI_URL.UrlBrokenDown( url );
        // The first URL segment picks the route; the "StagePanel" branch also reads the second
        // segment, so that URL must have one.
        switch ( paths[ 0 ] )
        {
            case "StagePanel":
                {
                    MapShow( true, param.Animated );
                    Panel.Go( CUI_URL.CombineUrl( parent, paths[ 0 ] ), paths[ 1 ], cson );
                    break;
                }
            default:
                {
                    Show( true, param.Animated );
                    C4CameraPauseBlurManager.StartPauseCameraAndBlur( 60, 0.25f );
                    break;
                }
        }
    }
}
