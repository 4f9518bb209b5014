/*
 * Fills a weapon detail panel from a CB_ActionData. It shows name and description text, base
 * damage, a Str or Int bonus grade, the damage-type cap, weapon-class icons, who the action
 * targets, its area size and its action distance. SetWeapon reads the Effect and Area objects of
 * the action's parameters, switches the matching indicator objects on, and builds the Target line
 * from localized strings joined with "|". The nested weapon card is created lazily through the
 * WeaponView property and filled with its unit-less GeneralSet.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;

public class CWeaponDiscription : MonoBehaviour {

    [SerializeField][FoldoutGroup("Ref")]Text WeaponName;
	[SerializeField][FoldoutGroup("Ref")]Text Discription;
	[SerializeField][FoldoutGroup("Ref")]Text Damage, Bonus, Target;
	
	[SerializeField][FoldoutGroup("Ref")]GameObject PhyDamageCap;
	[SerializeField][FoldoutGroup("Ref")]GameObject MagDamageCap;
	[SerializeField][FoldoutGroup("Ref")]GameObject HealDamageCap;
	
	[SerializeField][FoldoutGroup("Ref")]GameObject StrBonusCap;
	[SerializeField][FoldoutGroup("Ref")]GameObject IntBonusCap;
	
	[SerializeField][FoldoutGroup("Ref")]GameObject SwordIcon;
	[SerializeField][FoldoutGroup("Ref")]GameObject WandIcon;
	[SerializeField][FoldoutGroup("Ref")]GameObject BookIcon;
	[SerializeField][FoldoutGroup("Ref")]GameObject BowIcon;

	[Title("Target - Team")]
    public GameObject[] TargetAlly;
    public GameObject[] TargetEnemy;
    
    [Title("Target - Area")]
    public GameObject[] TargetAreaSmall;
    public GameObject[] TargetAreaMedium;
    public GameObject[] TargetAreaLarge;
	
	[Title("Target - ActionDistance")]
	public GameObject[] TargetActionDistance;

    [SerializeField] [FoldoutGroup("Ref")] private Transform WeaponViewTrs;
    public GameObject WeaponViewPrefab;

	[SerializeField][HideInInspector]
    private CB_WeaponView _weaponView;
	/// <summary>
	/// Instantiated from WeaponViewPrefab under WeaponViewTrs on first access. It is placed at the
	/// parent's origin with unit scale and no rotation.
	/// </summary>
	public CB_WeaponView WeaponView
	{
		get
		{
			if (_weaponView == null)
			{
				_weaponView = Instantiate(WeaponViewPrefab).GetComponent<CB_WeaponView>();
				_weaponView.transform.parent = WeaponViewTrs;
				_weaponView.transform.localPosition = Vector3.zero;
				_weaponView.transform.localScale = Vector3.one;
				_weaponView.transform.localRotation = Quaternion.identity;
			}
			return _weaponView;
		}
	}
	public void SetWeapon(CB_ActionData ad)
	{
		// The effect info supplies the base damage, the bonus grades and the damage type.
		IxriTro.Discription.Standard.CActionEffectInfo effect = IxriTro.Discription.Standard.CActionReader.ReadActionEffectInfo(ad.m_param.GetObject("Effect"));

		WeaponName.text = ad.m_desc.m_name;
        Discription.text = ad.m_desc.m_desc;
        
        // Damage shows the effect's base stat, not a unit-specific value.
        Damage.text = effect.BaseStat.ToString();
	
		var StrGrade = effect.GetMultipleGrade("Str");
		var IntGrade = effect.GetMultipleGrade("Int");
		
		// A grade of "N" is skipped. Str wins when both have a grade, and when neither does, the
		// Str cap is shown beside "/".
		if(StrGrade != "N")
		{
			StrBonusCap.SetActive(true);
			IntBonusCap.SetActive(false);
			
			Bonus.text = StrGrade;
		}
		else if(IntGrade != "N")
		{
			StrBonusCap.SetActive(false);
			IntBonusCap.SetActive(true);	

			Bonus.text = IntGrade;		
		}
		else
		{
			StrBonusCap.SetActive(true);
			IntBonusCap.SetActive(false);
			
			Bonus.text = "/";	
		}

		PhyDamageCap.gameObject.SetActive(false);
		MagDamageCap.gameObject.SetActive(false);
		HealDamageCap.gameObject.SetActive(false);
		// Real damage shows no cap, and NONE shares the heal cap.
		switch (effect.GetDamageType())
		{
			case EB_DamageType.REAL_DAMAGE:
				break;
			case EB_DamageType.PHYISCAL_DAMAGE:
				PhyDamageCap.gameObject.SetActive(true);
				break;
			case EB_DamageType.MAGICAL_DAMAGE:
				MagDamageCap.gameObject.SetActive(true);
				break;
			case EB_DamageType.HEAL:
			case EB_DamageType.NONE:
				HealDamageCap.gameObject.SetActive(true);
				break;
		}
        
        // The weapon card is filled without a unit, so its damage number stays hidden.
        WeaponView.GeneralSet(ad);
		
		SwordIcon.SetActive(false);
        WandIcon.SetActive(false);
        BowIcon.SetActive(false);
        BookIcon.SetActive(false);
		// Several class icons can be lit at once if the action lists several classes.
		var classes = new List<string>(ad.m_desc.m_unitClass);
		
		if (classes.Contains("Sword"))
        {
			SwordIcon.SetActive(true);
        }
		if (classes.Contains("Wand"))
        {
			WandIcon.SetActive(true);
        }
		if (classes.Contains("Bow"))
        {
			BowIcon.SetActive(true);
        }
		if (classes.Contains("Book"))
        {
			BookIcon.SetActive(true);
        }

		
		// Collects the parts of the Target line in order: target team, circle radius when there is
		// one, then action distance.
		var All = new List<string>();
		

        var areaInfo = IxriTro.Discription.Standard.CActionReader.ReadAreaInfo(ad.m_param.GetObject("Area"));
        // The first entry is the localized name of the target type.
        All.Add(CLocalizationManager.GetString("WeaponDesc", "Target", areaInfo.targetType.ToString()));
		
        // Each team has two indicator objects, and each listed target type switches on one per
        // team. For example, ENEMY shows TargetAlly[0] and TargetEnemy[1]. An unlisted type leaves
        // all four off.
        TargetAlly[0].SetActive(false);
		TargetAlly[1].SetActive(false);
		TargetEnemy[0].SetActive(false);
		TargetEnemy[1].SetActive(false);
		
		switch (areaInfo.targetType)
		{
			case IxriTro.Discription.Standard.CAreaInfo.ETargetType.ENEMY:
				TargetAlly[0].SetActive(true);
				TargetEnemy[1].SetActive(true);
				break;
			case IxriTro.Discription.Standard.CAreaInfo.ETargetType.SELF:
				TargetAlly[0].SetActive(true);
				TargetEnemy[0].SetActive(true);
				break;
			case IxriTro.Discription.Standard.CAreaInfo.ETargetType.ALLY:
				TargetAlly[1].SetActive(true);
				TargetEnemy[0].SetActive(true);
				break;
			case IxriTro.Discription.Standard.CAreaInfo.ETargetType.ALL:
				TargetAlly[1].SetActive(true);
				TargetEnemy[1].SetActive(true);
				break;
			case IxriTro.Discription.Standard.CAreaInfo.ETargetType.ALL_NO_SELF:
				TargetAlly[1].SetActive(true);
				TargetEnemy[1].SetActive(true);
				break;
			case IxriTro.Discription.Standard.CAreaInfo.ETargetType.ALLY_NO_SELF:
				TargetAlly[1].SetActive(true);
				TargetEnemy[0].SetActive(true);
				break;
			case IxriTro.Discription.Standard.CAreaInfo.ETargetType.NONE:
				TargetAlly[0].SetActive(true);
				TargetEnemy[0].SetActive(true);
				break;
		}
		
		TargetAreaSmall[0].SetActive(false);
		TargetAreaSmall[1].SetActive(false);
		
		TargetAreaMedium[0].SetActive(false);
		TargetAreaMedium[1].SetActive(false);
		TargetAreaLarge[0].SetActive(false);
		TargetAreaLarge[1].SetActive(false);
		
		// Radius grades light the area markers cumulatively: SMALL turns on Small[1], MEDIUM also
		// turns on Medium[1], and LARGE lights all three index-1 markers. NONE or an unknown grade
		// show the index-0 markers, and an area type not listed leaves all six off.
		switch (areaInfo.areaType)
		{
			case IxriTro.Discription.Standard.CAreaInfo.EAreaType.NONE:
				TargetAreaSmall[0].SetActive(true);
				TargetAreaMedium[0].SetActive(true);
				TargetAreaLarge[0].SetActive(true);
				break;
			case IxriTro.Discription.Standard.CAreaInfo.EAreaType.CIRCLE:
			case IxriTro.Discription.Standard.CAreaInfo.EAreaType.SINGLE:
             	// Area is read a second time as circle info, and the radius grade also feeds the
             	// Target line.
             	var circleInfo = IxriTro.Discription.Standard.CActionReader.ReadCircleInfo(ad.m_param.GetObject("Area"));
                All.Add(CLocalizationManager.GetString("WeaponDesc", "CircleRadius", circleInfo.GetRadiusGrade()));
                switch (circleInfo.GetRadiusGrade())
                {
                    case "SMALL":
                        TargetAreaSmall[1].SetActive(true);
						TargetAreaMedium[0].SetActive(true);
						TargetAreaLarge[0].SetActive(true);
                        break;
                    case "MEDIUM":
                        TargetAreaSmall[1].SetActive(true);
						TargetAreaMedium[1].SetActive(true);
						TargetAreaLarge[0].SetActive(true);
                        break;
                    case "LARGE":
                        TargetAreaSmall[1].SetActive(true);
						TargetAreaMedium[1].SetActive(true);
						TargetAreaLarge[1].SetActive(true);
                        break;
                    default:
                        TargetAreaSmall[0].SetActive(true);
						TargetAreaMedium[0].SetActive(true);
						TargetAreaLarge[0].SetActive(true);
                        break;
                }
				break;			
		}
		
		
		
		var actionRange = areaInfo.GetActionDistanceGrade();
		var actionRangeMin = areaInfo.GetActionDistanceMinGrade();
		var actionMaxIndex = 0;
		var actionMinIndex = 0;
		
		// Distance grades map to slot indices, CLOSE 0 through VLONG 4. ZERO or anything else
		// gives -1.
		switch(actionRange)
		{
			case "CLOSE":
				actionMaxIndex = 0;
				break;
			case "SHORT":
				actionMaxIndex = 1;
				break;
			case "MEDIUM":
				actionMaxIndex = 2;
				break;
			case "LONG":
				actionMaxIndex = 3;
				break;
			case "VLONG":
				actionMaxIndex = 4;
				break;
			case "ZERO":
				actionMaxIndex = -1;
				break;
			default:		
				actionMaxIndex = -1;
				break;	
		}
		
		switch(actionRangeMin)
		{
			case "CLOSE":
				actionMinIndex = 0;
				break;
			case "SHORT":
				actionMinIndex = 1;
				break;
			case "MEDIUM":
				actionMinIndex = 2;
				break;
			case "LONG":
				actionMinIndex = 3;
				break;
			case "VLONG":
				actionMinIndex = 4;
				break;
			case "ZERO":
				actionMinIndex = -1;
				break;
			default:		
				actionMinIndex = -1;
				break;	
		}

		// Slots from the minimum index up to the maximum stay on. A max of LONG (3) with a min of
		// SHORT (1) lights slots 1, 2 and 3, and a max of -1 lights none. VLONG needs at least
		// five slots.
		for(int i = 0; i < TargetActionDistance.Length; i++)
		{
			TargetActionDistance[i].SetActive(false);
		}
		
		for(int i = 0; i <= actionMaxIndex; i++)
		{
			TargetActionDistance[i].SetActive(true);
		}
		
		for(int i = 0; i < actionMinIndex; i++)
		{
			TargetActionDistance[i].SetActive(false);
		}
		

		// With no minimum grade, the line is just the localized maximum. Otherwise it reads
		// maximum~minimum.
		if(string.IsNullOrEmpty(actionRangeMin))
			actionRange = CLocalizationManager.GetString("WeaponDesc", "ActionDistance", actionRange);
        else
			actionRange =  CLocalizationManager.GetString("WeaponDesc", "ActionDistance", actionRange)
				+ "~" + CLocalizationManager.GetString("WeaponDesc", "ActionDistance", actionRangeMin);
		
		All.Add(actionRange);

		// Empty entries are skipped, and the rest are joined with "|" separators.
		Target.text = string.Empty;
		for (int i = 0; i < All.Count; i++)
		{
			if (string.IsNullOrEmpty(All[i])) continue;
			if (i == 0) Target.text += All[i];
			else Target.text += "|" + All[i];;
		}
	}
}
