/*
 * Holds Unity components for a title screen and for turn-based battle playback. The title
 * component fetches a remote JSON flag before it loads the lobby or the first stage. Several small
 * visual helpers face a sprite toward the camera, destroy an object after a delay, scale a shield,
 * and spawn a unit prefab. Action classes resolve targets and damage against the live turn data,
 * clone that data before and after the effects, and queue a DoAnimation call that receives both
 * snapshots. Animation components read units from those snapshots, drive the camera, projectiles
 * and weapon attachments, and then destroy their own GameObject. Before each step, QueuePhase is
 * set to BEFORE, ACTION or AFTER and QueueSubAction is incremented.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using IxriTro.Discription.Standard;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Rendering;
using TMPro;
using System.Linq.Expressions;
using CMath;
/// <summary>
/// On the first mouse click, hides the start object, polls the server flag, and then loads a scene
/// or shows an error box that restores the start object.
/// </summary>
public class CTitleManager : MonoBehaviour
{
	void Start ()
	{
	}

	void Update ()
	{
		// The pressed flag keeps repeated clicks from starting a second Enter coroutine. It is
		// cleared only when an attempt ends without loading a scene.
		if (!pressed && Input.GetMouseButtonDown (0)) {
			pressed = true;
			StartCoroutine (Enter ());
		}
	}

	/// <summary>
	/// Loops until a request succeeds, or until the user declines to retry after a network or HTTP
	/// error.
	/// </summary>
	private IEnumerator Enter ()
	{
		start.gameObject.SetActive(false);
		connecting.gameObject.SetActive(true);

		for (;;) {
			// Appending the current tick count makes every request URL distinct, so a cached
			// response is not reused.
			string url = "http://assets.example/Zoldout/zocb2.json?r=" + System.DateTime.Now.Ticks;
			UnityWebRequest webrequest = UnityWebRequest.Get (url);
			yield return webrequest.SendWebRequest ();

			if (webrequest.isNetworkError || webrequest.isHttpError) {
				Debug.Log (webrequest.error);

				// r stays null until the message box callback sets it, and the loop below polls it
				// once per frame.
				bool? r = null;

				CGlobalManager.Instance.UIUtility.MessageBox (
					CLocalizationManager.GetString ("TitleError", "NetworkError"),
					CUI_MessageBox.MessageBoxType.YES_NO,
					(mb, yes) => {
					mb.Dismiss();
					// A result that is neither YES nor NO leaves r null, so the coroutine keeps
					// waiting.
					if (yes == CUI_MessageBox.Result.YES) {
						r = true;
					} else if (yes == CUI_MessageBox.Result.NO) {
						r = false;
					}
				});
				while (r == null) {
					yield return 0;
				}

				// YES repeats the request. Any other answer restores the start screen and ends the
				// coroutine.
				if (r == true) {
					continue;
				}

				start.gameObject.SetActive(true);
				connecting.gameObject.SetActive(false);
				pressed = false;
				yield break;
			}

			// A parse exception or a false cb2period flag leaves ok false, which shows the CBOver
			// message instead of loading.
			bool ok = false;
			try {
				ServerData data = UnityEngine.JsonUtility.FromJson<ServerData>(webrequest.downloadHandler.text.Trim());
				if (data.cb2period)
					ok = true;
			} catch (System.Exception) {
			}

			if (ok) {
				// An existing team formation save goes to the lobby. Without one, the first battle
				// stage loads directly.
				if (CGlobalManager.Instance.PlayerInfo.TeamFormation.SaveExist ()) {
					CGlobalManager.Lobby.load ();
				} else {
					CGlobalManager.Battle.load ("_Stage_c00s01n");
				}
			} else {
				// pressed stays true until the OK button is handled, so clicks are ignored while
				// this box is open.
				CGlobalManager.Instance.UIUtility.MessageBox (
					CLocalizationManager.GetString ("TitleError", "CBOver"),
					CUI_MessageBox.MessageBoxType.OK,
					(mb, yes) => {
					pressed = false;
					start.gameObject.SetActive(true);
					connecting.gameObject.SetActive(false);
					mb.Dismiss();
				});
			}
			// Only the network-error path with a YES answer continues the loop. Every other path
			// ends here.
			break;
		}
	}

	public GameObject start;
	public GameObject connecting;
	private bool pressed;

	/// <summary>
	/// JsonUtility fills cb2period from a key of the same name. A missing key leaves it false.
	/// </summary>
	public class ServerData {
		public bool cb2period;
	}
}
/// <summary>
/// When the referenced unit view exists and its unit params name a GeneratePrefabId asset,
/// instantiates that prefab as a child of this object.
/// </summary>
public class CB_UnitView_EmptyHelper : MonoBehaviour
{
	public CB_UnitViewRef UnitViewRef;


	// Use this for initialization
	void Start ()
	{
		if (UnitViewRef.unitView)
		{
			var generateId = UnitViewRef.unitView.unitObject.unitData.m_param.GetAsset<GameObject>("GeneratePrefabId");

			if (generateId)
			{
				var g = GameObject.Instantiate (generateId);
				g.transform.parent = this.transform;
				g.transform.Reset ();
			}
		}
	}
}
/// <summary>
/// Registers coroutines on two animation sequences: one spawns a shield that grows from zero, the
/// other swells it briefly and then hides it.
/// </summary>
public class CB_AnimationSequence_MagicShield : MonoBehaviour {

	private void Awake()
	{
		OnAttach.m_runEvent.Add (AttachRun);
		OnDetach.m_runEvent.Add (DetachRun);
	}

	private void Update()
	{
		if (shieldTransform)
		{
			// Lerp with t = animationSpeed * deltaTime closes a fixed fraction of the gap each
			// frame. At 60 fps and speed 5, t is about 0.083, so roughly 8% of the remaining
			// difference is covered per frame. Vector3.Lerp clamps t, so t of 1 or more snaps
			// straight to the target.
			shieldTransform.localScale = Vector3.Lerp(shieldTransform.localScale, new Vector3(TargetSize, TargetSize, TargetSize), animationSpeed * Time.deltaTime);
		}
	}

	private IEnumerator AttachRun(IB_AnimationSequenceDriver actionAniamtion)
	{
		var instance = GameObject.Instantiate(rawEffectToSpawn, this.transform);
		shieldTransform = instance.transform;
		// Starting at zero scale makes the shield grow toward TargetSize 1 through Update.
		shieldTransform.localScale = Vector3.zero;
		animationSpeed = 5;
		TargetSize = 1;
		yield break;
	}

	private IEnumerator DetachRun(IB_AnimationSequenceDriver actionAniamtion)
	{
		// A faster speed toward 1.25 gives a quick swell. At 60 fps, 0.1 s is about 6 frames at t
		// of about 0.167, which leaves the scale near 1.17 when the shield is hidden.
		animationSpeed = 10;
		TargetSize = 1.25f;
		yield return new WaitForSeconds(0.1f);

		// shieldTransform is only assigned in AttachRun, so AttachRun must run before DetachRun.
		// The shield is deactivated, not destroyed.
		shieldTransform.gameObject.SetActive(false);
	}

	public CB_AnimationSequence OnAttach;
	public CB_AnimationSequence OnDetach;

	public GameObject rawEffectToSpawn;
	private Transform shieldTransform;

	float TargetSize;
	float animationSpeed = 5;
}
/// <summary>
/// Turns this object to face the main camera, using the camera's up vector. It does this once at
/// Start and again every LateUpdate, after Update-phase movement.
/// </summary>
public class CBE_BillBoard : MonoBehaviour
{
	void Start ()
	{
		transform.LookAt (CSingleton<CB_Camera>.Instance.mainCamera.transform, CSingleton<CB_Camera>.Instance.mainCamera.transform.up);
	}

	void LateUpdate ()
	{
		transform.LookAt (CSingleton<CB_Camera>.Instance.mainCamera.transform, CSingleton<CB_Camera>.Instance.mainCamera.transform.up);
	}
}
/// <summary>
/// Records the start time, then destroys the GameObject once timer seconds have elapsed (1.5 by
/// default).
/// </summary>
public class CBE_DestoryTimer : MonoBehaviour
{
	float t;
	public float timer = 1.5f;
	void Start ()
	{
		t = Time.time;
	}

	void Update ()
	{
		if (Time.time - t >= timer) {
			DestroyImmediate (gameObject);
		}
	}
}
/// <summary>
/// Works like the hit action but runs EffectOnSelf before the targets. After damaging each target,
/// it moves that target to the nearest free nearby point.
/// </summary>
public class CB_Action_BasicMove : CB_Action_Hit
{
	public override IEnumerator OnAction (CB_UnitObject self, CB_ActionNode actionNode)
	{
		QueuePhase = EQueuePhase.BEFORE;
		QueueSubAction += 1;
		List<CB_UnitObject> targets = GetTarget (self, actionNode);
		AttachBuff (CBuffDescData.BuffTiming.BEFORE, self, targets, actionNode);

		// The before and after clones bracket all effects, so the queued animation can read unit
		// state on both sides of the action.
		CB_TurnData before = CSingleton<CB_Manager>.Instance.m_currentTurnData.Clone ();
		EffectOnSelf (self, actionNode);
		for (int i = 0; i < targets.Count; i++) 
		{
			EffectOn (self, targets [i], actionNode);
		}
		CB_TurnData after = CSingleton<CB_Manager>.Instance.m_currentTurnData.Clone ();

		// Only target ids are passed on. The animation looks units up again in the snapshots.
		List<int> idOf = targets.ConvertAll<int> ((CB_UnitObject un) => {	return un.m_id;} );
		QueuePhase = EQueuePhase.ACTION;
		QueueSubAction += 1;
		QueueNext (DoAnimation (self.m_id, idOf, actionNode ,before, after));
		QueuePhase = EQueuePhase.AFTER;
		QueueSubAction += 1;
		AttachBuff (CBuffDescData.BuffTiming.AFTER, self, targets, actionNode);
		yield break;
	}

	public override void EffectOn (CB_UnitObject self, CB_UnitObject targetUnit, CB_ActionNode actionNode)
	{
		ActionData data = CSON.FromCSON<ActionData> (actionData.m_param);
		CActionEffectInfo info = CActionReader.ReadActionEffectInfo (actionData.m_param.GetObject ("Effect"));

		CB_Damage dmg = self.GetDamage (info);
		var fx = targetUnit.GetDamageOperation (new CB_DamageInfo (dmg, actionNode, EB_EffectSource.CARD));

		if (fx != null) 
		{
			QueuePhase = EQueuePhase.BEFORE;
			QueueSubAction += 1;

			var result = fx.BeforeDamage.Invoke ();
			SaveDamageInfo (targetUnit.m_id, result);

			QueuePhase = EQueuePhase.ACTION;
			QueueSubAction += 1;
			fx.Damage.Invoke ();

			QueuePhase = EQueuePhase.AFTER;
			QueueSubAction += 1;
			fx.AfterDamage.Invoke ();
		}


		// Candidate points around the target come from the field marker, using the target's radius
		// and the two radii combined plus a 0.03 grid-unit margin.
		var occupiedList = CSingleton<CBS_Manager>.Instance.m_fieldMarker.GetAllPoints (targetUnit.m_position, targetUnit.m_radius, targetUnit.m_radius + self.m_radius + new CGridUnit(0.03f));
		List<CGridVector> lis = new List<CGridVector>(occupiedList);
		Dictionary<CGridVector, CGridUnit> distance = new Dictionary<CGridVector, CGridUnit>();

		for (int i = 0; i < lis.Count; i++)
		{
			// Squared distance keeps the same ordering as true distance without a square root.
			// Offsets of (3,4) and (1,1) give 25 and 2.
			distance[lis[i]] = (lis[i] - targetUnit.m_position).sqrMagnitude;
		}
			
		// Sorting ascending means the first non-colliding point found below is the closest one.
		lis.Sort ((a, b) => {	var d = distance[a]; return d.unit.CompareTo (distance[b].unit);});

		for (int i = 0; i < lis.Count; i++)
		{
			// If every candidate collides, the target keeps its current position.
			if (CSingleton<CB_Manager>.Instance.Collision.IsObjectCollides (targetUnit.m_id, lis[i], targetUnit.m_radius.unit) == false) 
			{
				targetUnit.m_position = lis[i];
				break;
			}
		}

	}

	/// <summary>
	/// Collects every active targetable unit other than self whose circle overlaps self's collision
	/// shape. The shape is placed at the node's end position with self's rotation.
	/// </summary>
	public override List<CB_UnitObject> GetTarget (CB_UnitObject self, CB_ActionNode actionNode)
	{
		var alltu = CSingleton<CB_Manager>.Instance.WorldData.m_activeTargetableUnits;
		List<CB_UnitObject> lis = new List<CB_UnitObject> ();

		for (int i = 0; i < alltu.Length; i++) 
		{
			var u = alltu [i];

			if (u.m_id != self.m_id && self.m_Collision.Overlap (actionNode.m_posUnitEnd, self.m_rotation, u.m_position, u.m_radius)) 
			{
				lis.Add (u);
			}
		}

		return lis;
	}

	class ActionData 
	{}
}
/// <summary>
/// EffectOn does nothing, so the inherited OnAction still resolves targets, buffs, self effects and
/// the animation, but applies no damage.
/// </summary>
public class CB_Action_Channeling : CB_Action_Hit {
	public override void EffectOn (CB_UnitObject self, CB_UnitObject targetUnit, CB_ActionNode actionNode)
	{
	}
}
/// <summary>
/// Resolves targets, applies damage to each one through the damage operation's three stages, and
/// queues the animation with before and after turn snapshots.
/// </summary>
public class CB_Action_Hit : CB_Action_General
{
	public override void EffectOn (CB_UnitObject self, CB_UnitObject targetUnit, CB_ActionNode actionNode)
	{
		ActionData data = CSON.FromCSON<ActionData> (actionData.m_param);
		CActionEffectInfo info = CActionReader.ReadActionEffectInfo (actionData.m_param.GetObject ("Effect"));

		CB_Damage dmg = self.GetDamage (info);
		// A null operation skips every damage stage, and no damage info is saved for that target.
		var fx = targetUnit.GetDamageOperation (new CB_DamageInfo (dmg, actionNode, EB_EffectSource.CARD));

		if (fx != null) 
		{
			QueuePhase = EQueuePhase.BEFORE;
			QueueSubAction += 1;

			// The BeforeDamage result is stored per target id before Damage and AfterDamage run.
			var result = fx.BeforeDamage.Invoke ();
			SaveDamageInfo (targetUnit.m_id, result);

			QueuePhase = EQueuePhase.ACTION;
			QueueSubAction += 1;
			fx.Damage.Invoke ();

			QueuePhase = EQueuePhase.AFTER;
			QueueSubAction += 1;
			fx.AfterDamage.Invoke ();
		}
	}

	public override IEnumerator OnAction (CB_UnitObject self, CB_ActionNode actionNode)
	{
		QueuePhase = EQueuePhase.BEFORE;
		QueueSubAction += 1;
		List<CB_UnitObject> targets = GetTarget (self, actionNode);
		AttachBuff (CBuffDescData.BuffTiming.BEFORE, self, targets, actionNode);

		CB_TurnData before = CSingleton<CB_Manager>.Instance.m_currentTurnData.Clone ();
		for (int i = 0; i < targets.Count; i++) 
		{
			EffectOn (self, targets [i], actionNode);
		}
		// Here the self effect comes after the target effects, which is the reverse of the basic
		// move.
		EffectOnSelf (self, actionNode);
		CB_TurnData after = CSingleton<CB_Manager>.Instance.m_currentTurnData.Clone ();

		List<int> idOf = targets.ConvertAll<int> ((CB_UnitObject un) => {	return un.m_id;} );
		QueuePhase = EQueuePhase.ACTION;
		QueueSubAction += 1;
		QueueNext (DoAnimation (self.m_id, idOf, actionNode ,before, after));
		QueuePhase = EQueuePhase.AFTER;
		QueueSubAction += 1;
		AttachBuff (CBuffDescData.BuffTiming.AFTER, self, targets, actionNode);
		yield break;
	}


	class ActionData {
	}
}
/// <summary>
/// Applies only the self effect. It picks no targets, queues no animation, and is always valid.
/// </summary>
public class CB_Action_Wait : CB_Action_General {
	public override IEnumerator OnAction (CB_UnitObject self, CB_ActionNode actionNode)
	{
		EffectOnSelf (self, actionNode);
		yield break;
	}

	public override void EffectOn (CB_UnitObject self, CB_UnitObject targetUnit, CB_ActionNode actionNode)
	{
	}

	public override bool Valid (CB_UnitObject self, CB_ActionNode actionNode)
	{
		return true;
	}
}
/// <summary>
/// Flies a projectile prefab from the unit's end position to the area's end point. Update moves it,
/// and the coroutine waits until the flight ends.
/// </summary>
public class CB_AA_Projectile : CB_ActionAnimation {
	public const string ProjectileAssetId = "Projectile";
	public const string OnHitAssetId = "OnHit";
    public const string Speed = "Speed";
	Vector3 locF;
	Vector3 locT;
	Transform projectileTfm;
	float time;
	float timeNow;
	bool animtime;

	void Update()
	{
		if (animtime) {
			timeNow += Time.deltaTime;
			// Clamp01 makes p reach exactly 1, so the equality check can end the flight. With time
			// 2 and timeNow 2.01, p becomes 1.
			float p = Mathf.Clamp01 (timeNow / time);
			projectileTfm.position = Vector3.Lerp (locF, locT, p);
			if (p == 1.0f) {
				animtime = false;
			}
		}
	}
	public override IEnumerator DoAnimation (int unitId, List<int> targetIds, Dictionary<int, List<CB_DamageInfo>> damageInfos, CB_ActionNode actionNode, CB_TurnData before, CB_TurnData after)
	{
		CB_UnitObject unit = before.m_worldData.GetUnitObject (unitId);
		// Both the Animation and Area keys are required. Without them, the component only destroys
		// itself.
		if (actionNode.actionContainer.m_actionData.m_param.ContainsKey ("Animation", "Area") ) {
			CSON anim = actionNode.actionContainer.m_actionData.m_param.GetObject ("Animation");
            float speed = anim.GetFloat(Speed, 1f);
			GameObject projectile = anim.GetAsset<GameObject> (ProjectileAssetId);
			GameObject onHit = anim.GetAsset<GameObject>(OnHitAssetId);

			CSON area = actionNode.actionContainer.m_actionData.m_param.GetObject ("Area");
			var areaInfo = new CAreaInfo();
			areaInfo = CActionReader.ReadAreaInfo (area);

			// move projectile to position  
			locF = actionNode.m_posUnitEnd.ToVector3 ();

			if ( areaInfo.areaType == CAreaInfo.EAreaType.LINE) {
				CLineInfo lineInfo;
				lineInfo = new CLineInfo ();
				CActionReader.ReadLineInfo (ref lineInfo, area);

				// A LINE area ends at the unit position plus the normalized direction times the
				// line length. A length of 3 gives a point 3 units away.
				locT = actionNode.m_posUnitEnd.ToVector3 () + Vector3.Normalize (actionNode.m_direction.ToVector3 ())* lineInfo.length.unityUnit;

			}
			else if (areaInfo.areaType == CAreaInfo.EAreaType.CIRCLE) {

				// A CIRCLE area ends at the action position. Any other area type leaves locT at
				// its previous value.
				locT = actionNode.m_actionPosition.ToVector3 ();
			}

			// animation for projectile  
			GameObject go = Instantiate (projectile);
			projectileTfm = go.transform;
			// Flight time is distance divided by speed. A distance of 6 at the default speed 1
			// takes 6 seconds.
			time = Vector3.Distance(locF , locT) / speed;
			animtime = true;

			// focus on start position 
			yield return StartCoroutine (CSingleton<CB_Camera>.Instance.FocusCenterPointCoroutine (actionNode.m_posUnitEnd.ToVector3 ()));

			// focus on end position  
			CSingleton<CB_Camera>.Instance.FocusCenterPoint (locT);

			// The camera is sent toward locT while Update moves the projectile. This loop waits
			// until Update clears animtime.
			while (animtime) {
				yield return 0;
			}

			Destroy (projectileTfm.gameObject);

			Destroy (this.gameObject);

		} else { 
			Destroy (this.gameObject);
			yield break;
		}
	}

}
/// <summary>
/// Turns the unit, focuses the camera, attaches the configured weapons, turns targets to face the
/// unit, spawns the START sequence and waits for the END phase.
/// </summary>
public class CB_AA_Simple: CB_AA_General
{
	const float CamMaxDistance = 2.3f;
	public class Param
	{
		public GameObject WeaponL;
		public GameObject WeaponR;
		public GameObject Weapon;
	}

	public override IEnumerator DoAnimation (int unitId, List<int> targetIds, Dictionary<int, List<CB_DamageInfo>> damageInfos, CB_ActionNode actionNode, CB_TurnData before, CB_TurnData after)
	{
		CB_UnitObject u = after.m_worldData.GetUnitObject (unitId);
		// Rotates the unit view to its final rotation over 0.2 seconds, running alongside the
		// setup below.
		iTween.RotateTo (u.unitView.gameObject, u.m_rotation.ToEuler (), 0.2f);

		// The setup runs inline before UnitBefore, UnitAfter and TargetsAfter are read below.
		var corSetup = CB_Coroutine.StartSeamlessCoroutine (Setup_AA_General (unitId, targetIds, damageInfos, actionNode, before, after));
		while (corSetup.MoveNext ()) {
			yield return corSetup.Current;
		}

		bool cameraset = false;
		Vector3 originCam = Vector3.zero;
		// For teams other than Player1, the camera moves only if it is more than 2.3 units from
		// the action position. Otherwise it focuses on the unit's start position.
		if (UnitBefore.m_team != EB_Team.Player1) {
			if ((CSingleton<CB_Camera>.Instance.transform.position - actionNode.m_actionPosition.ToVector3 ()).magnitude > CamMaxDistance) {
				// An unmoved unit gets the midpoint between itself and the action. With a start of
				// (0,0,0) and an action at (4,0,0), the camera focuses on (2,0,0).
				if (actionNode.m_posUnitStart == actionNode.m_posUnitEnd) {
					CB_Coroutine.StartNewCoroutine (CSingleton<CB_Camera>.Instance.FocusCenterPointCoroutine (0.5f * actionNode.m_posUnitStart.ToVector3 () + 0.5f * actionNode.m_actionPosition.ToVector3 () ));
				} else {
					CB_Coroutine.StartNewCoroutine (CSingleton<CB_Camera>.Instance.FocusCenterPointCoroutine (actionNode.m_actionPosition.ToVector3 ()));
				}
			} else {
				CB_Coroutine.StartNewCoroutine (CSingleton<CB_Camera>.Instance.FocusCenterPointCoroutine (actionNode.m_posUnitStart.ToVector3()));
			}

		} else if (CSingleton<CB_Manager>.Instance.m_currentUnit.m_id == unitId && (CSingleton<CB_Camera>.Instance.transform.position - actionNode.m_actionPosition.ToVector3 ()).magnitude > CamMaxDistance) {
			originCam = CSingleton<CB_Camera>.Instance.transform.position;
			cameraset = true;
			if (actionNode.m_posUnitStart == actionNode.m_posUnitEnd) {
				CB_Coroutine.StartNewCoroutine (CSingleton<CB_Camera>.Instance.FocusCenterPointCoroutine ( 0.5f * actionNode.m_posUnitStart.ToVector3 () + 0.5f * actionNode.m_actionPosition.ToVector3 ()));
			} else {
				CB_Coroutine.StartNewCoroutine (CSingleton<CB_Camera>.Instance.FocusCenterPointCoroutine (actionNode.m_actionPosition.ToVector3 ()));
			}
		}

		CSON ani = actionNode.actionContainer.m_actionData.m_param;
		var param = CSON.FromCSON<Param>(ani);
		var faceId = new Dictionary<int,int>();
		// faceId keeps the index returned by FaceTarget for each target, so UnFaceTarget can undo
		// that exact facing later. The acting unit is skipped.
		foreach (CB_UnitObject ut in TargetsAfter) {
			if (UnitAfter.m_id != ut.m_id) {
				int faceIndex = ut.unitView.reference.animationHelper.FaceTarget (UnitAfter);
				faceId [ut.m_id] = faceIndex;
			}
		}
		if (param.Weapon != null) {
			UnitAfter.unitView.reference.animationHelper.AttachToPart (CB_HierarchyHelper.Part.Mesh_Root, param.Weapon);
		}
		if (param.WeaponL != null) {
			UnitAfter.unitView.reference.animationHelper.AttachToPart (CB_HierarchyHelper.Part.Weapon_L, param.WeaponL);
		}
		if (param.WeaponR != null) {
			UnitAfter.unitView.reference.animationHelper.AttachToPart (CB_HierarchyHelper.Part.Weapon_R, param.WeaponR);
		}
		yield return 0;

		SpawnSequence ("START");

		// Waits until the END time phase before restoring the targets' facing and checking whether
		// they died.
		var cor = CB_Coroutine.StartSeamlessCoroutine (WaitForTimePhase ("END"));
		while (cor.MoveNext ()) {
			yield return cor.Current;
		}

		foreach (CB_UnitObject ut in TargetsAfter) {
			if (UnitAfter.m_id != ut.m_id) {
				ut.unitView.reference.animationHelper.UnFaceTarget (faceId [ut.m_id]);
			}
			ut.unitView.reference.animationHelper.CheckDeadly ();
		}

		// The camera returns to the unit's end position only for the current Player1 unit, when
		// the camera was moved earlier and the unit changed position.
		if (UnitBefore.m_team == EB_Team.Player1 && CSingleton<CB_Manager>.Instance.m_currentUnit.m_id == unitId && cameraset) {
			if (actionNode.m_posUnitStart == actionNode.m_posUnitEnd) {

			} else {
				CB_Coroutine.StartNewCoroutine (CSingleton<CB_Camera>.Instance.FocusCenterPointCoroutine (actionNode.m_posUnitEnd.ToVector3 ()));
			}
		}

		Destroy (this.gameObject);
	}
}
/// <summary>
/// Plays a throw animation, launches the weapon along an arc at the first target, and then shows an
/// effect at the action position.
/// </summary>
public class CB_AA_Throw : CB_AA_General
{

	public class AnimationData
	{
		public string AssetId;
		public AnimationClip AnimationId;
		public GameObject SelfEffectId;
		public GameObject ActionPositionEffectId;

	}
	public class Param
	{

		public AnimationData Animation;

		public GameObject Weapon;
	}
	public AnimationClip actionac ;

	GameObject weaToRot ;
	/// <summary>
	/// The spin axis starts as world up and is replaced by a perpendicular axis when the weapon is
	/// thrown.
	/// </summary>
	Vector3 axis = new Vector3 (0, 1, 0);

	void Update()
	{
		if (weaToRot != null) {
			// Spins the thrown weapon at 1000 degrees per second while weaToRot is set.
			weaToRot.transform.Rotate (axis, 1000 * Time.deltaTime);
		}
	}

	public override IEnumerator DoAnimation (int unitId, List<int> targetIds, Dictionary<int, List<CB_DamageInfo>> damageInfos, CB_ActionNode actionNode, CB_TurnData before, CB_TurnData after)
	{
		yield return StartCoroutine (Setup_AA_General (unitId, targetIds, damageInfos, actionNode, before, after));

		CB_UnitObject unit = before.m_worldData.GetUnitObject (unitId);

		CSON ani = actionNode.actionContainer.m_actionData.m_param;
		var param = CSON.FromCSON<Param>(ani);

		AnimationData ad = param.Animation;

		// A clip in the params overrides the inspector clip only when it is non-null.
		if (ad.AnimationId != null) {
			actionac = ad.AnimationId;
		}

		// The right-hand attachment is hidden during the throw and shown again after the flight
		// wait.
		GameObject originalAttachment = unit.unitView.reference.animationHelper.GetAttachment (CB_HierarchyHelper.Part.Weapon_R);
		if (originalAttachment != null) {
			originalAttachment.SetActive (false);
		}
		if (param.Weapon != null) {
			unit.unitView.reference.animationHelper.AttachToPart (CB_HierarchyHelper.Part.Weapon_L, param.Weapon);
		}

		List<CB_UnitObject> tarlist = targetIds.ConvertAll<CB_UnitObject> ((int id) => {
			return before.m_worldData.GetUnitObject (id);
		});

		foreach (CB_UnitObject u in tarlist) {
			if (unit.m_id != u.m_id) {
				u.unitView.reference.animationHelper.FaceTarget (unit);
			}
		}

		if (ad.SelfEffectId != null) {
			GameObject eff = Instantiate (ad.SelfEffectId);
			eff.transform.position = unit.unitView.transform.position;
			eff.transform.rotation = unit.unitView.transform.rotation;
		}

		CB_ActionNodeView cnv = null;
		// Units outside Player1 show an action node view, which is destroyed near the end.
		if (unit.m_team != EB_Team.Player1) {
			cnv = actionNode.actionContainer.m_actionData.m_action.CreateActionNodeView ();
		}

		// The action clip starts without waiting. The coroutine waits only for the Throw animation
		// event.
		CB_Coroutine.StartNewCoroutine ( unit.unitView.reference.animationHelper.PlayAction (actionac, null));
		yield return CB_Coroutine.StartNewCoroutine (unit.unitView.reference.animationHelper.WaitAnimationEventCall ("Throw"));
		// The wait stays at 0.2 seconds when there is no weapon or no target.
		float time = 0.2f;
		if (param.Weapon != null) {
			// Detaching and unparenting the weapon lets it move in world space. Only the first
			// target is aimed at.
			GameObject w = unit.unitView.reference.animationHelper.RemoveAttachment (CB_HierarchyHelper.Part.Weapon_L);
			weaToRot = w;
			w.transform.parent = null;
			if (targetIds.Count > 0) {
				CB_UnitObject r = before.m_worldData.GetUnitObject (targetIds [0]);
				Vector3 unitPos = r.m_position.ToVector3 () + new Vector3 (0, 0.5f, 0);
		
				// rotation 
				axis = Vector3.Cross (Vector3.up, w.transform.position - unitPos).normalized; 

				// Dividing by 6 gives a speed of 6 units per second, so 3 units takes 0.5 seconds.
				// The path arcs through the midpoint raised by 0.4.
				time = Vector3.Distance (w.transform.position ,unitPos) / 6 ;
				iTween.MoveTo (w, iTween.Hash ("path", new Vector3[] { 
				w.transform.position, 
				w.transform.position * 0.5f + unitPos * 0.5f + new Vector3(0,0.4f,0) , 
				unitPos
				}, "easetype", "linear", "time", time));
				
			}

		}

		// wait 
		yield return new WaitForSeconds (time);
		if (originalAttachment != null) {
			originalAttachment.SetActive (true);
		}

		// The weapon is destroyed after the wait, which matches the iTween time.
		Destroy (weaToRot);
		weaToRot = null;

		// show effect on point  / hit receiver 

		if ( ad.ActionPositionEffectId != null ) 
		{
			// Waits for the position effect before the node view is cleared and the unit returns
			// to idle.
			yield return StartCoroutine (SpawnEffect ( ad.ActionPositionEffectId, actionNode.m_actionPosition.ToVector3(), Vector3.zero, targetIds ));
		}

		if (unit.m_team != EB_Team.Player1 && cnv != null && cnv.gameObject != null) {
			Destroy (cnv.gameObject);
		}

		foreach (CB_UnitObject u in tarlist) {
			
		}

		unit.unitView.reference.animationHelper.PlayIdle ();

		Destroy (this.gameObject);
	}


}
