/*
 * Runs the lottery result scene. On wake, the singleton manager reads the shared lottery
 * parameters, sets up either the character flow or the weapon flow, and fades the loading screen
 * out. Each flow subscribes to its master controller's finished event, builds one animation input
 * per drawn item, and clones the first result tile until there is one tile per item. It then lays
 * the tiles out in rows of five, hides them, waits a frame and starts the draw animation. When the
 * animation ends, the tiles, header and exit button scale in, and the exit button loads the lobby.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

/// <summary>
/// Result tile for a drawn unit; the thumbnail view is created on first use of UnitThumbView and
/// reused afterwards.
/// </summary>
public class CLotteryScene_UnitItem : MonoBehaviour {

    public GameObject UnitThumbViewPrefab;
    public Transform UnitThumbViewTrs;

    CUnitThumbView _UnitThumbView;
    public CUnitThumbView UnitThumbView {
        get {
            if (_UnitThumbView == null){
                // Instantiated once per tile, parented under UnitThumbViewTrs and reset, so
                // repeated SetUnit calls refill the same view.
                _UnitThumbView = Instantiate(UnitThumbViewPrefab).GetComponent<CUnitThumbView>();
                _UnitThumbView.transform.SetParent(UnitThumbViewTrs);
                _UnitThumbView.transform.Reset();
            }
            return _UnitThumbView;
        }
    }

    public void SetUnit(string unitId) {
        // Looks up the unit's data at level 1 and shows it as a normal thumbnail.
        CB_UnitData unit = CDatabase.getUnitDataWithLevel(unitId, 1);
        UnitThumbView.Set(unit);
        UnitThumbView.SetType(CUnitThumbView.ThumbType.Normal);
    }
}
/// <summary>
/// Result tile for a drawn weapon; it also keeps the action id so a press can open the shared
/// description panel.
/// </summary>
public class CLotteryScene_WeaponItem : MonoBehaviour {
    public GameObject WeaponViewPrefab;
    public Transform WeaponViewTrs;

    CB_WeaponView _WeaponView;
    public CB_WeaponView WeaponView {
        get {
            if (_WeaponView == null){
                _WeaponView = Instantiate(WeaponViewPrefab).GetComponent<CB_WeaponView>();
                _WeaponView.transform.SetParent(WeaponViewTrs);
                _WeaponView.transform.Reset();
            }
            return _WeaponView;
        }
    }

    string _actionId;
    public void SetUnit(string actionId) {
        // Kept for OnMouseDown, which reloads the action data from this id.
        _actionId = actionId;
        CB_ActionData ad = CDatabase.getActionData(actionId);

        WeaponView.GeneralSet(ad);
    }

    void OnMouseDown()
    {
        // A tile that was never filled has no id and ignores presses.
        if (!string.IsNullOrEmpty(_actionId))
        {
            CB_ActionData ad = CDatabase.getActionData(_actionId);
            // Uses the single description panel owned by the scene manager's weapon flow, so at
            // most one description is visible.
            CSingleton<CLotterySceneManager>.Instance.Weapon.WeaponDiscription.SetWeapon(ad);
            CSingleton<CLotterySceneManager>.Instance.Weapon.WeaponDiscription.gameObject.SetActive(true);
        }
    }
    void OnMouseUp()
    {
        if (!string.IsNullOrEmpty(_actionId))
        {
            // Releasing hides the panel again, so it is visible only while the pointer is held on
            // the tile.
            CSingleton<CLotterySceneManager>.Instance.Weapon.WeaponDiscription.gameObject.SetActive(false);
        }
    }
}
/// <summary>
/// Scene singleton holding both flows as serialized members; only the one matching the lottery type
/// is run.
/// </summary>
public class CLotterySceneManager : CSingleton<CLotterySceneManager> {

    public CharacterLottery Character = new CharacterLottery();
	public WeaponLottery Weapon = new WeaponLottery();

    void Awake()
    {
        StartCoroutine(SetUp());
    }

	IEnumerator SetUp() {
		CGlobalManager.CLotteryScene.Param param = CGlobalManager.Lottery.param;

		// Only CHARACTER and WEAPON are handled; any other type starts neither flow and only fades
		// out.
		if (param.LotteryType == CGlobalManager.CLotteryScene.Param.ELotteryType.CHARACTER){
			StartCoroutine(Character.SetUp());	
		}
		else if (param.LotteryType == CGlobalManager.CLotteryScene.Param.ELotteryType.WEAPON){
			StartCoroutine(Weapon.SetUp());	
		}
		// The flow's coroutine isn't awaited, so this fade-out starts while the flow is still
		// waiting for the end of the frame.
		yield return StartCoroutine(CGlobalManager.Instance.Loading.FadeOut());
	}
    /// <summary>
    /// Weapon draw flow; its fields are assigned in the inspector.
    /// </summary>
    [System.Serializable]
    public class WeaponLottery
    {
        public GameObject WeaponDiscPrefab;
        public Transform WeaponDiscTrs;

        CWeaponDiscription _WeaponDiscription;
        public CWeaponDiscription WeaponDiscription
        {
            get
            {
                // Created on first access under WeaponDiscTrs; the tiles' press handlers go
                // through this property.
                if (_WeaponDiscription == null)
                {
                    _WeaponDiscription = Instantiate(WeaponDiscPrefab).GetComponent<CWeaponDiscription>();
                    _WeaponDiscription.transform.parent = WeaponDiscTrs;
                    _WeaponDiscription.transform.Reset();
                }
                return _WeaponDiscription;
            }
        }




        public CUI_Button ExitButton;
        public Transform Header;
        public List<CLotteryScene_WeaponItem> UnitsItems = new List<CLotteryScene_WeaponItem>();

        public IEnumerator SetUp()
        {
            // Each call adds another handler; the button stays hidden until the animation
            // finishes.
            ExitButton.OnPressed += (CUI_Button btn) => {
                CGlobalManager.Lobby.load();
            };
            ExitButton.gameObject.SetActive(false);
            Header.gameObject.SetActive(false);

            CGlobalManager.CLotteryScene.Param param = CGlobalManager.Lottery.param;


            // Subscribed before the animation starts, so the reveal callback is attached before it
            // can fire.
            CSingleton<C4WeaponLotteryMasterController>.Instance.OnFullyFinished += ActionOnLotteryFullyFinished;

            List<C4WeaponLotteryMasterController.SingleLotteryResultInfo> allResultInput =
                new List<C4WeaponLotteryMasterController.SingleLotteryResultInfo>();

            // One animation input per drawn item, in the order of param.Items, carrying only the
            // action id.
            foreach (CGlobalManager.CLotteryScene.Param.LotteryItem lotteryItem in param.Items)
            {
                C4WeaponLotteryMasterController.SingleLotteryResultInfo aResultInput = new C4WeaponLotteryMasterController.SingleLotteryResultInfo();
                aResultInput.ActionID = lotteryItem.ItemId;
                allResultInput.Add(aResultInput);
            }

            // WeaponItem Generate
            for (int i = UnitsItems.Count; i < param.Items.Count; i++)
            {
                // Clones the first tile into the same parent until there is one tile per item, so
                // the inspector list needs at least one entry.
                CLotteryScene_WeaponItem unitItem = Instantiate(UnitsItems[0].gameObject).GetComponent<CLotteryScene_WeaponItem>();
                unitItem.transform.SetParent(UnitsItems[0].transform.parent);
                unitItem.transform.Reset();
                UnitsItems.Add(unitItem);
            }

            // Tiles go five per row, centered horizontally with 200-unit spacing and vertically
            // with 250-unit spacing, first row on top, and stay hidden until the reveal.
            for (int i = 0; i < param.Items.Count; i++)
            {
                UnitsItems[i].SetUnit(param.Items[i].ItemId);
                UnitsItems[i].gameObject.SetActive(false);
                int spinglength = 5;
                // Only the last, partial row is narrower: with 7 items, i = 5 and 6 give 7 / 5 ==
                // 1 == i / 5, so spinglength is 2. When the count is a multiple of 5, no index
                // reaches that row and every row keeps 5.
                if (param.Items.Count / 5 == i / 5)
                {
                    spinglength = param.Items.Count % 5;
                }
                // For 7 items: rows = (7 + 4) / 5 = 2. i = 0 gives x = (0 - 2) * 200 = -400 and y
                // = (0 - 0.5) * -250 = 125; i = 6 gives x = (1 - 0.5) * 200 = 100 and y = (1 -
                // 0.5) * -250 = -125.
                UnitsItems[i].transform.localPosition = new Vector3((i % 5 - 0.5f * (spinglength - 1)) * 200f, ((i / 5) - 0.5f * (((param.Items.Count + 4) / 5) - 1)) * -250f, 0f);
            }

            // More than five items means at least two rows, so the header and exit button move out
            // to ±333 instead of ±250 to clear them.
            if (param.Items.Count > 5)
            {
                ExitButton.transform.localPosition = new Vector3(0, -333, 0);
                Header.transform.localPosition = new Vector3(0, 333f, 0);
            }
            else
            {
                ExitButton.transform.localPosition = new Vector3(0, -250, 0);
                Header.transform.localPosition = new Vector3(0, 250f, 0);
            }

            // Now need to wait for a moment so that new variable values (above) have 
            // been refreshed and can be grapped (e.g. SlotItem's size)
            yield return new WaitForEndOfFrame();

            // Hands the inputs to the animation controller; the tiles are revealed only by the
            // finished callback.
            CSingleton<C4WeaponLotteryMasterController>.Instance.StartAnimationNow(allResultInput.ToArray());
            yield return CGlobalManager.Instance.StartCoroutine(CGlobalManager.Instance.Loading.FadeOut());
        }

        /// <summary>
        /// Called through the master controller's OnFullyFinished event once the whole draw
        /// animation ends.
        /// </summary>
        public void ActionOnLotteryFullyFinished()
        {
            Debug.Log("lottery animation finished! show all results & an exit button!");
            Debug.Log("User click exit! can switch scene back to lobby now!");
            // Each tile in the list grows from zero to full scale over 0.5 s, starting 0.1 s after
            // the previous one: tile 3 starts at 0.3 s and ends at 0.8 s.
            for (int i = 0; i < UnitsItems.Count; i++)
            {
                UnitsItems[i].gameObject.SetActive(true);
                UnitsItems[i].transform.localScale = new Vector3(0, 0, 0);
                iTween.ScaleTo(UnitsItems[i].gameObject, iTween.Hash("Scale", Vector3.one, "time", 0.5f, "delay", 0.1f * i, "isLocal", true));
            }

            // The header and exit button grow at once with no delay, so the exit is available as
            // soon as the results begin to appear.
            Header.gameObject.SetActive(true);
            Header.transform.localScale = new Vector3(0, 0, 0);
            iTween.ScaleTo(Header.gameObject, iTween.Hash("Scale", Vector3.one, "time", 0.5f, "isLocal", true));
            ExitButton.gameObject.SetActive(true);
            ExitButton.transform.localScale = new Vector3(0, 0, 0);
            iTween.ScaleTo(ExitButton.gameObject, iTween.Hash("Scale", Vector3.one, "time", 0.5f, "isLocal", true));
        }
    }

    /// <summary>
    /// Character draw flow; same steps as WeaponLottery, but with unit thumbnails and a new-unit
    /// flag per result.
    /// </summary>
    [System.Serializable]
    public class CharacterLottery {
        public List<CLotteryScene_UnitItem> UnitsItems = new List<CLotteryScene_UnitItem>();
        public CUI_Button ExitButton;
        public Transform Header;

        public IEnumerator SetUp(){
            ExitButton.OnPressed += (CUI_Button btn) => {
                CGlobalManager.Lobby.load();
            };
            ExitButton.gameObject.SetActive(false);
            Header.gameObject.SetActive(false);

            CGlobalManager.CLotteryScene.Param param = CGlobalManager.Lottery.param;
            // Subscribed before StartAnimationNow, so the reveal callback is attached before the
            // animation can finish.
            CSingleton<C4CharacterLotteryMasterController>.Instance.OnFullyFinished += ActionOnLotteryFullyFinished;
			List<C4CharacterLotteryMasterController.SingleLotteryResultInfo> allResultInput = 
				new  List<C4CharacterLotteryMasterController.SingleLotteryResultInfo>();
			
			// One animation input per drawn item, carrying its unit id and whether the unit is new
			// to the player.
			foreach (CGlobalManager.CLotteryScene.Param.LotteryItem lotteryItem in param.Items) {
				C4CharacterLotteryMasterController.SingleLotteryResultInfo aResultInput = new C4CharacterLotteryMasterController.SingleLotteryResultInfo();
				aResultInput.unitID = lotteryItem.ItemId;
				aResultInput.isNewUnit = lotteryItem.NewItem;
				allResultInput.Add(aResultInput);
			}

            // UnitItem Generate
            for (int i = UnitsItems.Count; i < param.Items.Count; i++){
                // The same cloning as the weapon flow: the first tile is the template, so the list
                // must not be empty.
                CLotteryScene_UnitItem unitItem = Instantiate(UnitsItems[0].gameObject).GetComponent<CLotteryScene_UnitItem>();
                unitItem.transform.SetParent(UnitsItems[0].transform.parent);
                unitItem.transform.Reset();
                UnitsItems.Add(unitItem);
            }

			// The same five-per-row centered layout as the weapon flow; see the worked numbers
			// there.
			for (int i = 0; i < param.Items.Count; i++){
                UnitsItems[i].SetUnit(param.Items[i].ItemId);
				UnitsItems[i].gameObject.SetActive(false);
				int spinglength = 5;
				if    (param.Items.Count / 5 == i / 5){
				    spinglength = param.Items.Count % 5;
				}
				UnitsItems[i].transform.localPosition = new Vector3((i % 5 - 0.5f * (spinglength-1)) * 200f, ((i / 5) - 0.5f * (((param.Items.Count + 4) / 5) - 1)) * -250f, 0f) ;
			}

			// Two or more rows push the header and exit button out to ±333.
			if (param.Items.Count > 5) {
                ExitButton.transform.localPosition = new Vector3(0, -333, 0);
                Header.transform.localPosition = new Vector3(0 , 333f, 0);
            }
			else {
                ExitButton.transform.localPosition = new Vector3(0, -250, 0);
                Header.transform.localPosition = new Vector3(0 , 250f, 0);
            }

            // Now need to wait for a moment so that new variable values (above) have 
            // been refreshed and can be grapped (e.g. SlotItem's size)
            yield return new WaitForEndOfFrame();

			// The results are revealed by ActionOnLotteryFullyFinished when this animation ends.
			CSingleton<C4CharacterLotteryMasterController>.Instance.StartAnimationNow(allResultInput.ToArray());
			Debug.Log("Start CharacterLottery animation now");
			yield return CGlobalManager.Instance.StartCoroutine(CGlobalManager.Instance.Loading.FadeOut());
		}

        /// <summary>
        /// The same staggered reveal as the weapon flow: 0.1 s between tiles and 0.5 s per
        /// scale-in.
        /// </summary>
        public void ActionOnLotteryFullyFinished() {
            Debug.Log("lottery animation finished! show all results & an exit button!");
            Debug.Log("User click exit! can switch scene back to lobby now!");
            for (int i = 0; i < UnitsItems.Count; i++) {
                UnitsItems[i].gameObject.SetActive(true);
                UnitsItems[i].transform.localScale = new Vector3(0, 0, 0);
                iTween.ScaleTo(UnitsItems[i].gameObject, iTween.Hash("Scale", Vector3.one, "time", 0.5f, "delay", 0.1f * i, "isLocal", true));
            }

            Header.gameObject.SetActive(true);
            Header.transform.localScale = new Vector3(0, 0, 0);
            iTween.ScaleTo(Header.gameObject, iTween.Hash("Scale", Vector3.one, "time", 0.5f, "isLocal", true));
            ExitButton.gameObject.SetActive(true);
            ExitButton.transform.localScale = new Vector3(0, 0, 0);
            iTween.ScaleTo(ExitButton.gameObject, iTween.Hash("Scale", Vector3.one, "time", 0.5f, "isLocal", true));
        }
    }
}
