/*
 * Drives the lobby's bottom menu: a collapsible bar with three tab pages of buttons. The open
 * state and the "new" badges persist in PlayerPrefs. SetPlayerDefaultState restores them and hooks
 * tab changes, which also move the lobby camera while the current URL is at the lobby entrance.
 * Start calls it, then wires each button: some clear the URL history, navigate with an animated
 * transition and hide their badge, and the rest show a not-released message. SetOpened plays one
 * toggle clip forwards or backwards to reach the requested state.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class CL_BottomMenu : CSingleton<CL_BottomMenu>
{

    private bool _IsOpened = false;

    [UnityEngine.SerializeField, Title( "Common" )]
    private CUI_Button ToogleOpen;
    [UnityEngine.SerializeField]
    private Animator animator;
    [UnityEngine.SerializeField]
    private CUI_Button _homeBtn;
    [UnityEngine.SerializeField]
    private CUI_Tab _tab;

    [UnityEngine.SerializeField, Title( "Page1" )]
    private CUI_Button _missionBtn;
    [UnityEngine.SerializeField]
    private CUI_Button _teamBtn;
    [UnityEngine.SerializeField]
    private CUI_Button _messageBtn;
    [UnityEngine.SerializeField]
    private CUI_Button _questBtn;
    [UnityEngine.SerializeField]
    private CUI_Button _weaponRoomBtn;
    [UnityEngine.SerializeField]
    private GameObject _missionNew;
    [UnityEngine.SerializeField]
    private GameObject _teamNew;

    [UnityEngine.SerializeField, Title( "Page2" )]
    private CUI_Button _forgeBtn;
    [UnityEngine.SerializeField]
    private CUI_Button _LibraryBtn;
    [UnityEngine.SerializeField]
    private CUI_Button _ItemBoxBtn;
    [UnityEngine.SerializeField]
    private GameObject _forgeNew;

    [UnityEngine.SerializeField, Title( "Page3" )]
    private CUI_Button _friendBtn;
    [UnityEngine.SerializeField]
    private CUI_Button _gachaBtn;
    [UnityEngine.SerializeField]
    private CUI_Button _shopBtn;
    [UnityEngine.SerializeField]
    private CUI_Button _settingBtn;
    [UnityEngine.SerializeField]
    private GameObject _gachaNew;

    [UnityEngine.SerializeField]
    private GameObject _Tab2New;
    [UnityEngine.SerializeField]
    private GameObject _Tab3New;

    [UnityEngine.HideInInspector]
    public CL_WeaponStoreCameraControl.EPageName CameraPage;

    public AudioClip ClickSFX;

    public bool IsOpened
    {
        get { return _IsOpened; }
        private set
        {
            _IsOpened = value;
        }
    }

    public void SetPlayerDefaultState( bool anim )
    {
        // The toggle handler stores 100 for open and 50 for closed; any stored value other than
        // 100 restores the closed state. With no key, the current IsOpened is reapplied so the
        // animator pose matches the field.
        if ( PlayerPrefs.HasKey( "CL_BottomMenu.Opened" ) )
        {
            int opentoggle = PlayerPrefs.GetInt( "CL_BottomMenu.Opened" );
            this.SetOpened( opentoggle == 100, anim );
        }
        else
        {
            this.SetOpened( IsOpened, anim );
        }

        // A tab's badge stays visible until its key exists; the stored value itself is never read.
        _Tab2New.gameObject.SetActive( !PlayerPrefs.HasKey( "Tab2Click" ) );
        _Tab3New.gameObject.SetActive( !PlayerPrefs.HasKey( "Tab3Click" ) );

        // A new handler is added on each call; Start calls this method once.
        _tab.onTabChanged += ( CUI_Tab tab, int index ) =>
        {
            string[] brokendown = CUI_URL.UrlBrokenDown( CGlobalManager.Lobby.UrlHistory.LastUrl.url );
            bool isentrance = false; ;
            // The page counts as the entrance when the last URL has fewer than two segments, or
            // its second segment is empty.
            if ( brokendown.Length >= 2 )
            {
                if ( string.IsNullOrEmpty( brokendown[ 1 ] ) ) isentrance = true;
            }
            else isentrance = true;

            if ( isentrance )
            {
                if ( index == 0 ) CameraPage = CL_WeaponStoreCameraControl.EPageName.Entrance;
                else if ( index == 1 ) CameraPage = CL_WeaponStoreCameraControl.EPageName.Studio;
                else if ( index == 2 ) CameraPage = CL_WeaponStoreCameraControl.EPageName.Boss;

                CSingleton<CL_WeaponStoreCameraControl>.Instance.CurrentPage = CameraPage;
            }

            if ( index == 1 )
            {
                PlayerPrefs.SetInt( "Tab2Click", 1 );
                _Tab2New.gameObject.SetActive( false );
            }

            if ( index == 2 )
            {
                PlayerPrefs.SetInt( "Tab3Click", 1 );
                _Tab3New.gameObject.SetActive( false );
            }

            // Tabs 1 and 2 hide their badge on first selection and record it so the badge stays
            // hidden in later sessions.
            return true;
        };
    }
    private void Start()
    {
        SetPlayerDefaultState( false );

        _homeBtn.OnPressed += ( btn ) =>
         {
             // Home empties the URL history before going to the lobby root with the Animated flag
             // set.
             CGlobalManager.Lobby.UrlHistory.Clear();
             CSON cson = new CSON();
             cson[ "Animated" ].Boolean = true;
             CUI_URL.Go( "Lobby", cson );
         };

        ToogleOpen.OnPressed += ( btn ) =>
        {
            // The toggle flips the state with animation, then persists it as 100 or 50 for
            // SetPlayerDefaultState.
            SetOpened( !IsOpened, true );

            if ( IsOpened ) PlayerPrefs.SetInt( "CL_BottomMenu.Opened", 100 );
            else PlayerPrefs.SetInt( "CL_BottomMenu.Opened", 50 );

            CGlobalManager.Instance.AudioManager.PlaySFX( ClickSFX );
        };
        _missionBtn.OnPressed += ( btn ) =>
        {
            CGlobalManager.Lobby.UrlHistory.Clear();
            CSON cson = new CSON();
            cson[ "Animated" ].Boolean = true;
            CUI_URL.Go( CUI_URL.CombineUrl( "Lobby", "StageSelect" ), cson );

            PlayerPrefs.SetInt( "MissionClick", 1 );
            _missionNew.gameObject.SetActive( false );
        };
        // Each badge shows until the first press of its button writes its key; mission, team,
        // forge and gacha follow the same pattern.
        _missionNew.gameObject.SetActive( !PlayerPrefs.HasKey( "MissionClick" ) );
        _teamBtn.OnPressed += ( btn ) =>
        {
            CGlobalManager.Lobby.UrlHistory.Clear();
            CSON cson = new CSON();
            cson[ "Animated" ].Boolean = true;
            CUI_URL.Go( CUI_URL.CombineUrl( "Lobby", "Team" ), cson );

            PlayerPrefs.SetInt( "TeamClick", 1 );
            _teamNew.gameObject.SetActive( false );
        };
        _teamNew.gameObject.SetActive( !PlayerPrefs.HasKey( "TeamClick" ) );
        _forgeBtn.OnPressed += ( btn ) =>
        {
            CGlobalManager.Lobby.UrlHistory.Clear();
            CSON cson = new CSON();
            cson[ "Animated" ].Boolean = true;
            // Forge navigates two levels deep, straight to its ForgeRequest sub page.
            CUI_URL.Go( CUI_URL.CombineUrl( CUI_URL.CombineUrl( "Lobby", "Forge" ), "ForgeRequest"), cson );

            PlayerPrefs.SetInt( "ForgeClick", 1 );
            _forgeNew.gameObject.SetActive( false );
        };
        _forgeNew.gameObject.SetActive( !PlayerPrefs.HasKey( "ForgeClick" ) );
        _messageBtn.OnPressed += ( btn ) =>
        {
            // These buttons only show the localized not-released message box and do not navigate.
            CGlobalManager.Instance.UIUtility.MessageBoxOk( CLocalizationManager.GetString( "_Lobby_Mess", "NotReleased" ) );
        };
        _weaponRoomBtn.OnPressed += ( btn ) =>
        {
            CGlobalManager.Instance.UIUtility.MessageBoxOk( CLocalizationManager.GetString( "_Lobby_Mess", "NotReleased" ) );
        };
        _questBtn.OnPressed += ( btn ) =>
        {
            CGlobalManager.Instance.UIUtility.MessageBoxOk( CLocalizationManager.GetString( "_Lobby_Mess", "NotReleased" ) );
        };

        _LibraryBtn.OnPressed += ( btn ) =>
        {
            CGlobalManager.Instance.UIUtility.MessageBoxOk( CLocalizationManager.GetString( "_Lobby_Mess", "NotReleased" ) );
        };
        _ItemBoxBtn.OnPressed += ( btn ) =>
        {
            CGlobalManager.Instance.UIUtility.MessageBoxOk( CLocalizationManager.GetString( "_Lobby_Mess", "NotReleased" ) );
        };

        _friendBtn.OnPressed += ( btn ) =>
        {
            CGlobalManager.Instance.UIUtility.MessageBoxOk( CLocalizationManager.GetString( "_Lobby_Mess", "NotReleased" ) );
        };
        _gachaBtn.OnPressed += ( btn ) =>
        {
            CGlobalManager.Lobby.UrlHistory.Clear();
            CSON cson = new CSON();
            cson[ "Animated" ].Boolean = true;
            CUI_URL.Go( CUI_URL.CombineUrl( "Lobby", "Lottery" ), cson );

            PlayerPrefs.SetInt( "GachaClick", 1 );
            _gachaNew.gameObject.SetActive( false );
        };
        _gachaNew.gameObject.SetActive( !PlayerPrefs.HasKey( "GachaClick" ) );
        _shopBtn.OnPressed += ( btn ) =>
        {
            CGlobalManager.Instance.UIUtility.MessageBoxOk( CLocalizationManager.GetString( "_Lobby_Mess", "NotReleased" ) );
        };
        _settingBtn.OnPressed += ( btn ) =>
        {
            CGlobalManager.Instance.UIUtility.MessageBoxOk( CLocalizationManager.GetString( "_Lobby_Mess", "NotReleased" ) );
        };
    }

    /// <summary>
    /// One clip serves both directions: speed -1 plays it backwards toward the open pose at time 0,
    /// and speed 1 plays it forwards toward the closed pose at time 1.
    /// </summary>
    public void SetOpened( bool open, bool animated )
    {
        IsOpened = open;
        if ( animated )
        {
            if ( IsOpened ) animator.SetFloat( "ToogleOpenSpeed", -1 );
            else animator.SetFloat( "ToogleOpenSpeed", 1 );

            // Restarting from the current normalized time, clamped to 0..1, lets a reversal
            // mid-animation continue from the present pose instead of jumping.
            animator.Play( "LobbyBottomMenuToggleOpen", 0, Mathf.Clamp01( animator.GetCurrentAnimatorStateInfo( 0 ).normalizedTime ) );
        }
        else
        {
            // Without animation the clip is placed directly on its end frame, with the speed still
            // set so a later animated toggle runs the right way.
            if ( IsOpened )
            {
                animator.SetFloat( "ToogleOpenSpeed", -1 );
                animator.Play( "LobbyBottomMenuToggleOpen", 0, 0 );
            }
            else
            {
                animator.SetFloat( "ToogleOpenSpeed", 1 );
                animator.Play( "LobbyBottomMenuToggleOpen", 0, 1 );
            }
        }
    }

    void Update()
    {

    }
}
