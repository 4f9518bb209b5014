/*
 * One row in the unit info skill list, filled either as an active skill from action data or as a
 * passive with a given name and text. The cost view is created on first access from a prefab under
 * CostViewTrs and reused afterward. After the text is set and the canvas updated, the caller calls
 * UpdatePosition and then Height to stack the rows.
 */
using UnityEngine;
using UnityEngine.UI;

using Sirenix.OdinInspector;

public class CBUI_FullUnitInfo_SkillItem : MonoBehaviour
{
    public Sprite ActiveSkillType;

    public Sprite PassiveSkillType;

    public Sprite EnemyType;

    public GameObject CostViewPerfab;

    [TitleAttribute("Component")]
    public Image BaseType;

    public Text Title;

    public Text Discription;

    public Text Cooldown;

    public Transform CostViewTrs;

    [SerializeField]
    [HideInInspector]
    private CB_CostView _CostView;

    public CB_CostView CostView
    {
        get
        {
            if (_CostView == null)
            {
                _CostView = UnityEngine.Object.Instantiate(CostViewPerfab).GetComponent<CB_CostView>();
                _CostView.transform.SetParent(CostViewTrs, false);
                _CostView.transform.Reset();
            }
            return _CostView;
        }
    }

    /// <summary>
    /// Adds half the base image height, a quarter of the description height, half the description's
    /// vertical offset, and 5. The result depends on UpdatePosition having already placed the
    /// description.
    /// </summary>
    public float Height()
    {
        return BaseType.rectTransform.sizeDelta.y / 2f + Discription.rectTransform.sizeDelta.y / 4f + Mathf.Abs(Discription.rectTransform.anchoredPosition.y / 2f) + 5f;
    }

    public void SetActiveSkill(CB_UnitObject unit, CB_Skill skill)
    {
        if (unit.m_team == EB_Team.Player1)
        {
            BaseType.sprite = ActiveSkillType;
        }
        else
        {
            BaseType.sprite = EnemyType;
        }
        CB_ActionData actionData = CDatabase.getActionData(skill.Actionid);
        Title.text = actionData.m_desc.m_name;
        Discription.text = actionData.m_desc.m_desc;
        CostView.SetNumber(actionData.m_SP);
        if (actionData.m_bakedData.m_channel)
        {
            CostView.SetType(CB_CostView.ColorType.Delay);
        }
        else
        {
            CostView.SetType(CB_CostView.ColorType.Normal);
        }
        CostView.gameObject.SetActive(true);
        Cooldown.gameObject.SetActive(true);
        // Shows FullCoolDown minus CoolDown over FullCoolDown; FullCoolDown 5 with CoolDown 2
        // reads "3/5".
        Cooldown.text = skill.FullCoolDown - skill.CoolDown + "/" + skill.FullCoolDown;
    }

    public void SetPassiveSkill(CB_UnitObject unit, string name, string disc)
    {
        if (unit.m_team == EB_Team.Player1)
        {
            BaseType.sprite = PassiveSkillType;
        }
        else
        {
            BaseType.sprite = EnemyType;
        }
        Title.text = name;
        Discription.text = disc;
        CostView.gameObject.SetActive(false);
        Cooldown.gameObject.SetActive(false);
    }

    public void UpdatePosition()
    {
        // The offset grows with the description's height, so taller text is pushed further down.
        Discription.rectTransform.anchoredPosition = new Vector2(0f, -0.27972028f * Discription.rectTransform.rect.height - 68f);
    }
}
