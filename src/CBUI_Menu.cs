/*
 * In-battle menu. Start fills the stage, chapter, wave and objective labels for the current level,
 * restores each setting control from CPlayerSetting or the audio manager and binds it to write
 * changes back, then wires the give-up, open/close, tab and back buttons before hiding the menu.
 * Inside the menu, the button list and the content panel swap places: a tab hides the list and
 * shows the content at its own index, and a back button returns to the list.
 */
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;

public class CBUI_Menu : CSingleton<CBUI_Menu>
{
    public CUI_Button[] Tabs;
    public Transform[] Contents;
    public CUI_Button MenuToogleBtn;
    public CUI_Button GiveupBtn;
    public CUI_Button QuitBtn;
    public CUI_Button[] PanelBackBtn;
    public GameObject BtnsPanel;
    public GameObject Panel;

    [TitleAttribute("Main")]
    public Text StageName;
    public Text ChapterName;
    public Text WaveNumber;


    [TitleAttribute("StageInfo")]
    public Text StageInfo_StageName;
    public Text StageInfo_ChapterName;
    public Text StageInfo_WaveNumber;
    public Text Win;
    public Text Lose;
    public Text[] ExtraTarget;

    [TitleAttribute("GameSetting")]
    public Toggle AutoMoveConfirm;
    public Toggle ShowWeaponInfoInControl;

    [TitleAttribute("Language")]
    public Button ZhTw;
    public Button En;
    public Button Jp;

    [TitleAttribute("Audio")]
    public Slider musicVolume;
    public Slider voiceVolume;
    public Slider sfxVolume;

    [TitleAttribute("Speed")]
    public CUI_Button Speed1Btn;
    public CUI_Button Speed2Btn;
    public CUI_Button Speed3Btn;

    bool IsShow = false;

    void OnMouseDown()
    {
    }

    /// <summary>
    /// The wave label appears on the main header and on the stage info page, so both are written
    /// together.
    /// </summary>
    public void SetProgress(string text)
    {
        WaveNumber.text = text;
        StageInfo_WaveNumber.text = text;
    }


    void Start()
    {
        CB_LevelData LevelData = CDatabase.getLevelData(CGlobalManager.Battle.BattleParam.levelId);
        StageName.text = LevelData.m_name;
        StageInfo_StageName.text = LevelData.m_name;
        // Without a Chapter parameter, the label reads "Chapter " followed by nothing.
        ChapterName.text = "Chapter " + LevelData.m_param.GetString("Chapter", string.Empty);
        StageInfo_ChapterName.text = ChapterName.text;

        CB_ChapterStageData CS_data = CDatabase.Chapter.getChapterStageData(CGlobalManager.Battle.BattleParam.levelId);

        if (CS_data != null)
        {
            // Only the first win and lose condition is shown; an empty list leaves that label as
            // it was in the scene.
            if (CS_data.m_win.Count > 0)
                Win.text = CLocalizationManager.GetString("StageTarget", CS_data.m_win[0]);
            if (CS_data.m_lose.Count > 0)
                Lose.text = CLocalizationManager.GetString("StageTarget", CS_data.m_lose[0]);

            // All slots are cleared first so that slots past the number of extra targets stay
            // blank; target i goes into slot i, so the list has to fit within ExtraTarget.
            for (int i = 0; i < ExtraTarget.Length; ++i)
            {
                ExtraTarget[i].text = string.Empty;
            }

            for (int i = 0; i < CS_data.m_extraTarget.Count; ++i)
            {
                ExtraTarget[i].text = CLocalizationManager.GetString("StageTarget", CS_data.m_extraTarget[i]);
            }
                
        }
        else
        {
            Win.text = string.Empty;
            Lose.text = string.Empty;
            for (int i = 0; i < ExtraTarget.Length; ++i)
            {
                ExtraTarget[i].text = string.Empty;
            }
        }



        // The three speed buttons form a cycle in which only the button for the current speed is
        // visible. Pressing it saves and applies the next speed, from 1.0 to 1.5 to 2.0 and back
        // to 1.0, and shows the next button.
        Speed1Btn.OnPressed += (CUI_Button btn) =>
        {
            Speed1Btn.gameObject.SetActive(false);
            Speed2Btn.gameObject.SetActive(true);
            Speed3Btn.gameObject.SetActive(false);
            float value = CPlayerSetting.GameSetting.GameSpeed;
            value = 1.5f;
            CPlayerSetting.GameSetting.GameSpeed = value;
            CB_Manager.GameTime.gameTimeScale = value;
        };

        Speed2Btn.OnPressed += (CUI_Button btn) =>
        {
            Speed1Btn.gameObject.SetActive(false);
            Speed2Btn.gameObject.SetActive(false);
            Speed3Btn.gameObject.SetActive(true);
            float value = CPlayerSetting.GameSetting.GameSpeed;
            value = 2.0f;
            CPlayerSetting.GameSetting.GameSpeed = value;
            CB_Manager.GameTime.gameTimeScale = value;
        };

        Speed3Btn.OnPressed += (CUI_Button btn) =>
        {
            Speed1Btn.gameObject.SetActive(true);
            Speed2Btn.gameObject.SetActive(false);
            Speed3Btn.gameObject.SetActive(false);
            float value = CPlayerSetting.GameSetting.GameSpeed;
            value = 1.0f;
            CPlayerSetting.GameSetting.GameSpeed = value;
            CB_Manager.GameTime.gameTimeScale = value;
        };

        float default_value = CPlayerSetting.GameSetting.GameSpeed;

        // A stored speed that is not one of the three exact values, for example 1.2, is reset to
        // 1.0, saved and applied, so exactly one button becomes visible below.
        if (default_value != 1.0f && default_value != 1.5f && default_value != 2.0f)
        {
            default_value = 1.0f;
            CPlayerSetting.GameSetting.GameSpeed = default_value;
            CB_Manager.GameTime.gameTimeScale = default_value;
        }
        Speed1Btn.gameObject.SetActive(default_value == 1.0f);
        Speed2Btn.gameObject.SetActive(default_value == 1.5f);
        Speed3Btn.gameObject.SetActive(default_value == 2.0f);



        // Each control gets its saved value before its listener is added, so restoring the value
        // does not write the setting back.
        AutoMoveConfirm.isOn = CPlayerSetting.GameSetting.AutoMoveConfirm;
        AutoMoveConfirm.onValueChanged.AddListener((v) =>
        {
            CPlayerSetting.GameSetting.AutoMoveConfirm = v;
        });

        ShowWeaponInfoInControl.isOn = CPlayerSetting.GameSetting.ShowWeaponInfoInControl;
        ShowWeaponInfoInControl.onValueChanged.AddListener((v) =>
        {
            CPlayerSetting.GameSetting.ShowWeaponInfoInControl = v;
        });

        // Each language button stores its code and then broadcasts LanguageChanged to the battle
        // manager's object and all its children.
        ZhTw.onClick.AddListener(() =>
        {
            CPlayerSetting.Language = "zh-tw";
            CSingleton<CB_Manager>.Instance.BroadcastMessage("LanguageChanged");
        });

        En.onClick.AddListener(() =>
        {
            CPlayerSetting.Language = "en";
            CSingleton<CB_Manager>.Instance.BroadcastMessage("LanguageChanged");
        });

        Jp.onClick.AddListener(() =>
        {
            CPlayerSetting.Language = "jp";
            CSingleton<CB_Manager>.Instance.BroadcastMessage("LanguageChanged");
        });

        musicVolume.value = CGlobalManager.Instance.AudioManager.GetMusicVolume();
        musicVolume.onValueChanged.AddListener((f) =>
        {
            CGlobalManager.Instance.AudioManager.SetMusicVolume(f);
        });

        voiceVolume.value = CGlobalManager.Instance.AudioManager.GetVoiceVolume();
        voiceVolume.onValueChanged.AddListener((f) =>
            {
                CGlobalManager.Instance.AudioManager.SetVoiceVolume(f);
            });

        sfxVolume.value = CGlobalManager.Instance.AudioManager.GetSFXVolume();
        sfxVolume.onValueChanged.AddListener((f) =>
            {
                CGlobalManager.Instance.AudioManager.SetSFXVolume(f);
            });



        GiveupBtn.OnPressed += (CUI_Button btn) =>
        {
            // On YES, time is reset and locked at scale 1 before the lobby loads; the box is
            // dismissed on either answer.
            CGlobalManager.Instance.UIUtility.MessageBox(CLocalizationManager.GetString("_Battle_Mess", "ConfrimGiveUp"), CUI_MessageBox.MessageBoxType.YES_NO,(mb,yes)=>{
                if (yes == CUI_MessageBox.Result.YES)
                {
                    CB_Manager.GameTime.ResetAll();
                    CB_Manager.GameTime.LockTimeScale = true;
                    CB_Manager.GameTime.trueTimeScale = 1.0f;
                    CGlobalManager.Lobby.load();
                }
                mb.Dismiss();
                
            });
        };
        MenuToogleBtn.OnPressed += (CUI_Button btn) =>
        {
            // Switches between open and closed using the tracked IsShow flag.
            Show(!IsShow, true);
        };
        QuitBtn.OnPressed += (CUI_Button btn) =>
        {
            Show(false, true);
        };

        // The menu starts hidden without animation and is then moved to the local origin.
        Show(false, false);
        transform.localPosition = Vector3.zero;

        // Every back button returns to the button list and hides all content pages.
        for (int i = 0; i < PanelBackBtn.Length; ++i)
        {
            PanelBackBtn[i].OnPressed += (CUI_Button btn) =>
            {
                BtnsPanel.SetActive(true);
                Panel.SetActive(false);
                for (int j = 0; j < Contents.Length; ++j)
                {
                    Contents[j].gameObject.SetActive(false);
                }
            };
        }

        for (int i = 0; i < Tabs.Length; ++i)
        {
            // A for loop shares one variable across iterations, so without this copy every handler
            // would read i after the loop ended, which equals Tabs.Length.
            int closerI = i;
            Tabs[i].OnPressed += (CUI_Button btn) =>
            {
                BtnsPanel.SetActive(false);
                Panel.SetActive(true);
                for (int j = 0; j < Contents.Length; ++j)
                {
                    Contents[j].gameObject.SetActive(false);
                }
                // Tab i opens Contents[i], so Contents needs at least as many entries as Tabs.
                Contents[closerI].gameObject.SetActive(true);
            };
        }
    }

    /// <summary>
    /// Showing pauses view control and resets to the button list with every page hidden. Hiding
    /// resumes view control and puts the list back, so the next open starts at the list.
    /// </summary>
    public void Show(bool show, bool anim)
    {
        IsShow = show;
        gameObject.SetActive(show);
        
        if (IsShow)
        {
            CSingleton<CBUI_ViewControl>.Instance.StopViewControl();
            Panel.SetActive(false);
            BtnsPanel.SetActive(true);
            for (int j = 0; j < Contents.Length; ++j)
            {
                Contents[j].gameObject.SetActive(false);
            }
        }
        else
        { 
            CSingleton<CBUI_ViewControl>.Instance.StartViewControl();
            Panel.SetActive(false);
            BtnsPanel.SetActive(true);
        }
    }
}
