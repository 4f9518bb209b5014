/*
 * Runs the lobby's draw page, where the player picks a character or weapon pool and confirms a
 * single or ten-fold draw. A confirmed draw checks and deducts an inventory item, picks ids from
 * the chosen pool by cumulative weights, and adds the results to the player's units or weapons. It
 * then saves the three inventories in a coroutine and fills CGlobalManager.Lottery's param with
 * the results before calling its load. The chosen pool lives in a static field, so it outlasts a
 * page instance, and all button handlers are wired once in Start. SetUp loads the same three
 * inventories that Save writes, in the same order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CALDAREX;

public class CL_LotteryPage : CLobbyPageBase
{
    /// <summary>
    /// Created lazily by AnimationController; go through that property so the Animator is wrapped
    /// only once.
    /// </summary>
    private CUI_AnimatorController _anim;
    public Animator Animator;
    public GameObject CharacterPic;
    public GameObject WeaponPic;
    public CUI_Button CharacterLotteryBtn;
    public CUI_Button WeaponLotteryBtn;
    public CUI_Button SingleBtn;
    public CUI_Button MultiBtn;

    public const string URL = "Lottery";

    /// <summary>
    /// Builds the wrapper on first use, after the inspector has assigned Animator; Show drives
    /// every page transition through it.
    /// </summary>
    private CUI_AnimatorController AnimationController
    {
        get
        {
            if (_anim == null)
            {
                _anim = new CUI_AnimatorController(Animator,
                    0,
                    "Speed",
                    "Play");
            }
            return _anim;
        }
    }

    /// <summary>
    /// Weights are relative: an entry's Chance divided by the pool's sum is its draw probability,
    /// so a weight of 5 out of this pool's total of 51 gives about 9.8 percent.
    /// </summary>
    private LotteryItem[] CharacterPool = new LotteryItem[]
    {
        new LotteryItem(){ItemId="_Unit_c0007",Chance=5},
        new LotteryItem(){ItemId="_Unit_c0010",Chance=5},
        new LotteryItem(){ItemId="_Unit_c0029",Chance=2},
        new LotteryItem(){ItemId="_Unit_c0009",Chance=5},
        new LotteryItem(){ItemId="_Unit_c0012",Chance=5},
        new LotteryItem(){ItemId="_Unit_c0020",Chance=2},
        new LotteryItem(){ItemId="_Unit_c0011",Chance=5},
        new LotteryItem(){ItemId="_Unit_c0014",Chance=5},
        new LotteryItem(){ItemId="_Unit_c0018",Chance=5},
        new LotteryItem(){ItemId="_Unit_c0008",Chance=5},
        new LotteryItem(){ItemId="_Unit_c0017",Chance=5},
        new LotteryItem(){ItemId="_Unit_c0021",Chance=2},
    };

    /// <summary>
    /// Same weighting rule as CharacterPool; an id listed twice gets the combined weight of both
    /// entries, since GetLotteryResult treats every entry as its own slot.
    /// </summary>
    private LotteryItem[] WeaponPool = new LotteryItem[]
    {
        new LotteryItem(){ItemId="_Card_sw002v3",Chance=8},
        new LotteryItem(){ItemId="_Card_sw007v2",Chance=8},
        new LotteryItem(){ItemId="_Card_sw012v1",Chance=8},
        new LotteryItem(){ItemId="_Card_sw011v1",Chance=8},
        new LotteryItem(){ItemId="_Card_sw013v1",Chance=8},
        new LotteryItem(){ItemId="_Card_sw013v1",Chance=8},
        new LotteryItem(){ItemId="_Card_sw012v2",Chance=3},
        new LotteryItem(){ItemId="_Card_sw011v2",Chance=3},
        new LotteryItem(){ItemId="_Card_sw013v2",Chance=3},
        new LotteryItem(){ItemId="_Card_sw012v3",Chance=1},
        new LotteryItem(){ItemId="_Card_sw011v3",Chance=1},
        new LotteryItem(){ItemId="_Card_sw013v3",Chance=1},

        new LotteryItem(){ItemId="_Card_bw001v3",Chance=8},
        new LotteryItem(){ItemId="_Card_bw002v2",Chance=8},
        new LotteryItem(){ItemId="_Card_bw006v2",Chance=8},
        new LotteryItem(){ItemId="_Card_bw007v2",Chance=8},
        new LotteryItem(){ItemId="_Card_bw008v1",Chance=8},
        new LotteryItem(){ItemId="_Card_bw001v4",Chance=3},
        new LotteryItem(){ItemId="_Card_bw008v2",Chance=3},
        new LotteryItem(){ItemId="_Card_bw002v3",Chance=1},
        new LotteryItem(){ItemId="_Card_bw003v2",Chance=1},
        new LotteryItem(){ItemId="_Card_bw007v3",Chance=1},

        new LotteryItem(){ItemId="_Card_bk001v3",Chance=8},
        new LotteryItem(){ItemId="_Card_bk005v1",Chance=8},
        new LotteryItem(){ItemId="_Card_bk006v1",Chance=8},
        new LotteryItem(){ItemId="_Card_bk007v2",Chance=8},
        new LotteryItem(){ItemId="_Card_bk008v2",Chance=8},
        new LotteryItem(){ItemId="_Card_bk009v1",Chance=8},
        new LotteryItem(){ItemId="_Card_bk010v1",Chance=8},
        new LotteryItem(){ItemId="_Card_bk003v2",Chance=3},
        new LotteryItem(){ItemId="_Card_bk004v2",Chance=3},
        new LotteryItem(){ItemId="_Card_bk008v3",Chance=3},
        new LotteryItem(){ItemId="_Card_bk007v3",Chance=1},
        new LotteryItem(){ItemId="_Card_bk019v1",Chance=1},

        new LotteryItem(){ItemId="_Card_wd001v3",Chance=8},
        new LotteryItem(){ItemId="_Card_wd002v2",Chance=8},
        new LotteryItem(){ItemId="_Card_wd003v2",Chance=8},
        new LotteryItem(){ItemId="_Card_wd005v2",Chance=8},
        new LotteryItem(){ItemId="_Card_wd009v1",Chance=8},
        new LotteryItem(){ItemId="_Card_wd011v1",Chance=8},
        new LotteryItem(){ItemId="_Card_wd017v1",Chance=8},
        new LotteryItem(){ItemId="_Card_wd002v3",Chance=3},
        new LotteryItem(){ItemId="_Card_wd006v2",Chance=3},
        new LotteryItem(){ItemId="_Card_wd009v2",Chance=3},
        new LotteryItem(){ItemId="_Card_wd003v3",Chance=1},
        new LotteryItem(){ItemId="_Card_wd005v3",Chance=1},
    };


    /// <summary>
    /// Pool entry pairing an item id with an integer weight; GetLotteryResult also reuses it to
    /// hold cumulative upper bounds.
    /// </summary>
    class LotteryItem
    {
        public string ItemId = string.Empty;
        public int Chance = 1;
    }

    /// <summary>
    /// Draws times ids from list with probability proportional to each Chance, throwing away and
    /// redrawing any pick equal to the previous result; returns exactly times ids.
    /// </summary>
    private string[] GetLotteryResult(LotteryItem[] list, int times)
    {
        //累積機率
        List<LotteryItem> range = new List<LotteryItem>();
        int total = 0;
        for (int i = 0; i < list.Length; i++)
        {
            // Stores the running sum including this entry, so range[i].Chance is the exclusive
            // upper bound of entry i's slot; weights 5, 5, 2 give bounds 5, 10, 12 and total ends
            // at 12.
            range.Add(new LotteryItem() { ItemId = list[i].ItemId, Chance = list[i].Chance + total });
            total += list[i].Chance;
        }


        //抽獎
        List<string> result = new List<string>();
        for (int i = 0; i < times; i++)
        {
            // The integer overload of Random.Range excludes the maximum, so value lies in
            // 0..total-1 and falls in exactly one slot.
            int value = UnityEngine.Random.Range(0, total);

            LotteryItem lottery = null;
            // Entry j+1 owns the values from bound j up to but not including bound j+1; with
            // bounds 5, 10, 12, value 11 passes 10 <= 11 < 12 and picks entry 2.
            for (int j = 0; j < range.Count - 1; j++)
            {
                int from = range[j].Chance;
                int to = range[j + 1].Chance;
                if (from <= value && to > value)
                {
                    lottery = range[j + 1];
                }
            }

            //特別狀況
            if (lottery == null)
            {
                // Values below the first bound match no pair in the loop above, so they belong to
                // entry 0; with bounds 5, 10, 12, values 0 to 4 land here.
                lottery = range[0];
            }

            //禁止連續出現同樣卡片
            if (result.Count > 0 && result[result.Count - 1] == lottery.ItemId)
            {
                // Undoing the increment makes the loop redraw for the same position, so a repeat
                // never enters the result and the output length stays times.
                i--;
                continue;//不加入
            }

            result.Add(lottery.ItemId);
        }

        return result.ToArray();
    }

    /// <summary>
    /// Static, so the last chosen pool persists across instances of this page.
    /// </summary>
    private static CGlobalManager.CLotteryScene.Param.ELotteryType _LotteryType = CGlobalManager.CLotteryScene.Param.ELotteryType.CHARACTER;
    private CGlobalManager.CLotteryScene.Param.ELotteryType LotteryType
    {
        get
        {
            return _LotteryType;
        }
        // Besides storing the value, shows the picture for that pool and hides the other; any
        // other enum value is stored but leaves both pictures as they were.
        set
        {
            _LotteryType = value;
            if (_LotteryType == CGlobalManager.CLotteryScene.Param.ELotteryType.CHARACTER)
            {
                WeaponPic.gameObject.SetActive(false);
                CharacterPic.gameObject.SetActive(true);

            }
            else if (_LotteryType == CGlobalManager.CLotteryScene.Param.ELotteryType.WEAPON)
            {
                WeaponPic.gameObject.SetActive(true);
                CharacterPic.gameObject.SetActive(false);
            }
        }
    }

    void Start()
    {
        // Reassigns the stored static value through the setter only to bring the two pictures in
        // line with it.
        LotteryType = _LotteryType;
        CharacterLotteryBtn.OnPressed += (btn) =>
        {
            LotteryType = CGlobalManager.CLotteryScene.Param.ELotteryType.CHARACTER;
        };
        WeaponLotteryBtn.OnPressed += (btn) =>
        {
            LotteryType = CGlobalManager.CLotteryScene.Param.ELotteryType.WEAPON;
        };

        // Both draw buttons ask for confirmation first; the box is dismissed on either answer, and
        // only YES starts the draw.
        SingleBtn.OnPressed += (btn) =>
        {
            CGlobalManager.Instance.UIUtility.MessageBox(CLocalizationManager.GetString(URL, "Confrim"), CUI_MessageBox.MessageBoxType.YES_NO, (mb, yes) =>
            {
                mb.Dismiss();
                if (yes == CUI_MessageBox.Result.YES)
                    Lottery(1);
            });
        };

        MultiBtn.OnPressed += (btn) =>
        {
            CGlobalManager.Instance.UIUtility.MessageBox(CLocalizationManager.GetString(URL, "Confrim"), CUI_MessageBox.MessageBoxType.YES_NO, (mb, yes) =>
            {
                mb.Dismiss();
                if(yes == CUI_MessageBox.Result.YES)
                    Lottery(10);
            });
        };
    }

    /// <summary>
    /// Runs one confirmed draw of count ids from the current pool; the cost is 5 for 1 draw, 50 for
    /// 10, and 10 for any other count.
    /// </summary>
    void Lottery(int count)
    {
        //檢查資源足夠
        int need = 10;
        if (count == 1) need = 5;
        else if (count == 10) need = 50;

        // The cost is paid in the inventory item with this id; if the item is missing or its
        // quantity is below the cost, a message is shown and nothing is deducted or drawn.
        CPlayerInfo.CInventroy.Item magicCircle = CGlobalManager.Instance.PlayerInfo.Inventroy.GetAItemByItemId("_Item_Bar_Magic001");
        if (magicCircle == null ||
            magicCircle.Quantity < need)
        {
            CGlobalManager.Instance.UIUtility.MessageBoxOk(CLocalizationManager.GetString(URL, "NotEnough"));
            return;
        }

        //扣資源
        magicCircle.Quantity -= need;
        // The deduction is written back before the results are computed, and nothing later in this
        // method refunds it.
        CGlobalManager.Instance.PlayerInfo.Inventroy.SetItem(magicCircle);

        //運算
        string[] results = null;
        if (LotteryType == CGlobalManager.CLotteryScene.Param.ELotteryType.CHARACTER)
        {
            results = GetLotteryResult(CharacterPool, count);
        }
        else if (LotteryType == CGlobalManager.CLotteryScene.Param.ELotteryType.WEAPON)
        {
            results = GetLotteryResult(WeaponPool, count);
        }
        

        //抽獎清單傳遞
        CGlobalManager.Lottery.param.Items.Clear();                     //清空
        // The shared param is cleared and refilled with one entry per result, in draw order, each
        // marked NewItem false; load is called on the same Lottery object once the player data is
        // updated.
        CGlobalManager.Lottery.param.LotteryType = LotteryType;         //類別
        for (int i = 0; i < results.Length; i++)
        {
            CGlobalManager.CLotteryScene.Param.LotteryItem socket = new CGlobalManager.CLotteryScene.Param.LotteryItem();    //獎勵
            socket.ItemId = results[i];                                 //編號
            socket.NewItem = false;                                     //新獲得
            CGlobalManager.Lottery.param.Items.Add(socket);
        }


        // A drawn character id the player already owns adds nothing; a new one is created with the
        // total experience for level 5 and stored with SetUnit.
        if (LotteryType == CGlobalManager.CLotteryScene.Param.ELotteryType.CHARACTER)
        {
            //加入玩家資料
            for (int i = 0; i < results.Length; i++)
            {
                CPlayerInfo.CUnitInventory.Unit u = CGlobalManager.Instance.PlayerInfo.UnitInventory.GetUnitByUnitId(results[i]);
                if (u == null)
                {
                    u = CGlobalManager.Instance.PlayerInfo.UnitInventory.AddUnit(results[i]);
                    u.TotalExp = CPlayerInfo.GetTotalExplFromLevel(5);  //5等
                    CGlobalManager.Instance.PlayerInfo.UnitInventory.SetUnit(u);
                }
            }
        }
        else if (LotteryType == CGlobalManager.CLotteryScene.Param.ELotteryType.WEAPON)
        {
            //加入玩家資料
            for (int i = 0; i < results.Length; i++)
            {
                // AddWeapon is called for every result, including ids drawn more than once.
                CGlobalManager.Instance.PlayerInfo.WeaponInventory.AddWeapon(results[i]);
            }
        }
        

        //回存
        CGlobalManager.Instance.StartCoroutine(Save());
        

        //刷新數量
        CL_ResourcesBar.Instance.UpdateResourcesCount();

        //刷新
        CGlobalManager.Lottery.load();
    }


    /// <summary>
    /// Saves inventory, units and weapons in turn, each waiting for the previous save coroutine;
    /// Lottery starts it on CGlobalManager without waiting on it.
    /// </summary>
    public IEnumerator Save()
    {
        yield return CLobbyManager.Instance.StartCoroutine(CGlobalManager.Instance.PlayerInfo.Inventroy.Save());
        yield return CLobbyManager.Instance.StartCoroutine(CGlobalManager.Instance.PlayerInfo.UnitInventory.Save());
        yield return CLobbyManager.Instance.StartCoroutine(CGlobalManager.Instance.PlayerInfo.WeaponInventory.Save());
    }

    /// <summary>
    /// Loads the same three stores in the same order as Save, each finishing before the next
    /// starts.
    /// </summary>
    public override IEnumerator SetUp()
    {
        yield return CLobbyManager.Instance.StartCoroutine(CGlobalManager.Instance.PlayerInfo.Inventroy.Load());
        yield return CLobbyManager.Instance.StartCoroutine(CGlobalManager.Instance.PlayerInfo.UnitInventory.Load());
        yield return CLobbyManager.Instance.StartCoroutine(CGlobalManager.Instance.PlayerInfo.WeaponInventory.Load());
    }

    /// <summary>
    /// The object is activated in both branches so its Animator can also run the hide animation;
    /// the non-animated branches show that location 0 is the shown pose and 1 the hidden one.
    /// </summary>
    public override void Show(bool show, bool animated)
    {

        gameObject.SetActive(true);
        if (show)
        {
            if(animated)
                AnimationController.Play(-1);
            else
                AnimationController.SetLocation(0);
        }
        else
        {
            if (animated)
                AnimationController.Play(1.5f);
            else
                AnimationController.SetLocation(1);
        }
    }

    /// <summary>
    /// Route parameters parsed from the CSON passed to Go.
    /// </summary>
    public class URLParam
    {
        public bool Animated = false;
        public int LotteryMachineIndex = 0;
    }
    public override void Go(string parent, string url, CSON cson)
    {
        base.Go(parent, url, cson);

        URLParam urlparam = CSON.FromCSON<URLParam>(cson);
        
        string[] urls = CUI_URL.UrlBrokenDown(url);
        // Every first URL segment falls to the default case, which shows the page with the
        // requested animation.
        switch (urls[0])
        {
            default:
                Show(true, urlparam.Animated);
                break;
        }

        // Starts the camera pause and blur after the page is shown, on every navigation to this
        // page.
        C4CameraPauseBlurManager.StartPauseCameraAndBlur();
    }
}
