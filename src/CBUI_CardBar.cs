/*
 * Lays out the hand cards for the controlled unit from a pool that grows by cloning the first
 * card. SetCardUI blanks cards whose container left the hand, reuses a card through m_cardsUI when
 * it still holds the same container id, and otherwise fills the first BLANK card and moves it to
 * its slot, binding number keys as it goes. ReFresh rebuilds every card in place, and both paths
 * refresh the skill card on CBUI_BigThumbInfo.
 */
using UnityEngine;
using System.Collections.Generic;

public class CBUI_CardBar : CSingleton<CBUI_CardBar>
{
    public Transform CardSet;
    public GameObject CardSetLeft;
    public GameObject CardSetRight;

    public CBUI_Card.CCardRegion CardRegion;
    public Transform[] CardCountPos;

    Vector3 GetCardPos(float index)
    {
        // x = index × 180 + 720 − (pool size / 2) × 180, using m_cards.Count. Example: with 4
        // cards index 0 sits at 360, index 3 at 900, and GetCardPos(-0.5) puts the left end at
        // 270.
        return new Vector3(index * 180 + 720 - (float)(m_cards.Count / 2.0f * 180), 0f, 0f);
    }

    #region parameter
    /// <summary>
    /// Maps a container id to the card last given it; entries remain after that card is reused, so
    /// each is checked before use.
    /// </summary>
    Dictionary<int, CBUI_Card> m_cardsUI = new Dictionary<int, CBUI_Card>();

    public List<CBUI_Card> m_cards = new List<CBUI_Card>();
    #endregion

    // Update is called once per frame
    void Update()
    {
    }

    public void ReFresh()
    {
        foreach (var card in m_cards)
        {
            card.ReSetUp();
        }
        CBUI_BigThumbInfo.Instance.ResetSkillCard(false);
    }

    /// <summary>
    /// Set UICard by the incoming param cards and unitID
    /// </summary>
    /// <param name="unitObj">The unit who are controlling</param>
    /// <param name="incard">cards come from below</param>
    public void SetCardUI(CB_UnitObject unitObj, List<CB_ActionContainer> incard, bool movecards)
    {
        CBUI_BigThumbInfo.Instance.ResetSkillCard(true);

        // Indexed by hand size, so CardCountPos needs an entry for every count from 0 to the
        // largest hand.
        CardSet.localPosition = CardCountPos[incard.Count].localPosition;

        for (int i = m_cards.Count; i < incard.Count; i++)
        {
            // m_cards[0] is the template, so the list must start with at least one card.
            var obj = GameObject.Instantiate(m_cards[0].gameObject);
            obj.transform.parent = m_cards[0].transform.parent;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = Vector3.one;
            obj.transform.localRotation = Quaternion.identity;

            m_cards.Add(obj.GetComponent<CBUI_Card>());
            // The clone starts blank; it would otherwise keep the first card's action as a second
            // copy of it.
            m_cards[i].ReSetUp(unitObj, null);
        }
        for (int i = 0; i < incard.Count; i++)
        {
            m_cards[i].gameObject.SetActive(true);
        }
        for (int i = incard.Count; i < m_cards.Count; i++)
        {
            m_cards[i].gameObject.SetActive(false);
        }

        // Cards whose container id matches no incoming container are blanked and hidden; matching
        // cards stay up untouched.
        for (int i = 0; i < m_cards.Count; i++)
        {
            bool isremain = false;
            for (int j = 0; j < incard.Count; j++)
            {
                if (incard[j] != null)
                {
                    if (m_cards[i].actionContainer.m_id == incard[j].m_id)
                    {
                        isremain = true;
                        break;
                    }
                }
            }
            if (!isremain)
            {
                m_cards[i].ReSetUp(unitObj, null);
            }
            m_cards[i].gameObject.SetActive(isremain);

            m_cards[i].SetCardRegion(CardRegion);
        }

        for (int i = 0; i < incard.Count; i++)
        {
            CBUI_Card card = null;
            // A mapped card is reused only if it still holds this id, since cards are reassigned
            // to other containers below.
            if (incard[i] != null && m_cardsUI.ContainsKey(incard[i].m_id)
                && m_cardsUI[incard[i].m_id].actionContainer != null
                && m_cardsUI[incard[i].m_id].actionContainer.m_id == incard[i].m_id)
            {
                card = m_cardsUI[incard[i].m_id];
            }
            else
            {
                for (int j = 0; j < m_cards.Count; j++)
                {
                    if (m_cards[j].m_Mode == CBUI_Card.EMode.BLANK)
                    {
                        card = m_cards[j];
                        card.transform.localPosition = GetCardPos(i);
                        break;
                    }
                }
            }
            // With no BLANK card left the container gets no card.
            if (card == null)
            {
                continue;
            }

            card.gameObject.SetActive(true);
            card.ReSetUp(unitObj, incard[i]);
            if (incard[i] != null)
            {
                m_cardsUI[incard[i].m_id] = card;
            }

            // 49 is KeyCode.Alpha1, so slot 0 answers the 1 key, slot 1 the 2 key, and so on.
            card.keybind = (KeyCode)(49 + i);

            if (movecards)
            {
                iTween.MoveTo(card.gameObject, iTween.Hash("position", GetCardPos(i), "islocal", true, "time", 0.5f));
            }

            CardSetLeft.transform.localPosition = GetCardPos(-0.5f);
            CardSetRight.transform.localPosition = GetCardPos(incard.Count - 0.5f);
        }
    }

    public void OverPlayerInfo(bool show)
    {
        if (!show)
        {
            transform.localPosition = new Vector3(1706, 108, -300f);
        }
        else
        {
            transform.localPosition = new Vector3(1706, 108, -600f);
        }
    }

    /// <summary>
    /// The cards' shared parent and the skill card slide together: to local zero when shown, down
    /// 90 when hidden.
    /// </summary>
    public void showCardInAction(bool show)
    {
        CBUI_BigThumbInfo.Instance.showCardInAction(show);
        if (show)
        {
            iTween.MoveTo(m_cards[0].transform.parent.gameObject, iTween.Hash("position", Vector3.zero, "time", 0.3f, "isLocal", true));
        }
        else
        {
            iTween.MoveTo(m_cards[0].transform.parent.gameObject, iTween.Hash("position", new Vector3(0, -90, 0), "time", 0.3f, "isLocal", true));
        }
    }
}
