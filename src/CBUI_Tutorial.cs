/*
 * Runs a paged tutorial panel with dot indicators and left/right arrows. Start clones the first
 * dot once per extra page, spaces all dots around the centre, wires the buttons and shows page 0.
 * SetIndex shows one page and one lit dot, hides the arrow at either end and reveals Exit on the
 * last page. It also disables the CBUI_ViewControl singleton, which only the Exit button turns
 * back on while hiding the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CBUI_Tutorial : MonoBehaviour
{
    public string stageId;
    public Button Exit;

    public GameObject[] Pages;
    public List<Image> PagesDot;
    public Sprite DotOn, DotOff;
    public Button Left, Right;

    private int _index;
    
    private void Start()
    {
        Exit.onClick.AddListener(() =>
        {
            gameObject.SetActive(false);
            CSingleton<CBUI_ViewControl>.Instance.enabled = true;
        });
        Exit.gameObject.SetActive(false);

        // PagesDot must start with one template dot. After this loop it holds one dot per page.
        for (int i = 1; i < Pages.Length; i++)
        {
            Image tmpImage = Instantiate(PagesDot[0].gameObject).GetComponent<Image>();
            tmpImage.transform.parent = PagesDot[0].transform.parent;
            tmpImage.transform.localScale = Vector3.one;
            PagesDot.Add(tmpImage);
        }

        for (int i = 0; i < Pages.Length; i++)
        {
            // Dots sit 50 units apart, centred on zero: with 3 pages, x is -50, 0 and 50.
            PagesDot[i].transform.localPosition = new Vector3(i * 50 - (Pages.Length - 1) / 2f * 50, 0, 0);
        }

        Left.onClick.AddListener(() =>
        {
            SetIndex(_index - 1);
        });
        
        Right.onClick.AddListener(() =>
        {
            SetIndex(_index + 1);
        });
        
        SetIndex(0);
    }

    private void Update()
    {
        // |sin(5t)| swings between 0 and 1, so each arrow bobs between 489 and 522 units from the
        // centre.
        var abs = Mathf.Abs(Mathf.Sin(Time.timeSinceLevelLoad * 5));
        Left.transform.localPosition = (Vector3.Lerp(new Vector3(-489, 0, 0), new Vector3(-522, 0, 0), abs));
        Right.transform.localPosition = (Vector3.Lerp(new Vector3(489, 0, 0), new Vector3(522, 0, 0), abs));

    }

    private void SetIndex(int index)
    {
        CSingleton<CBUI_ViewControl>.Instance.enabled = false;
        _index = index;
        _index = Mathf.Clamp(_index, 0, Pages.Length);
        
        Left.gameObject.SetActive(true);
        Right.gameObject.SetActive(true);
        if (_index == 0) Left.gameObject.SetActive(false);
        if (_index == Pages.Length - 1)
        {
            Right.gameObject.SetActive(false);
            Exit.gameObject.SetActive(true);
        }

        for (int i = 0; i < Pages.Length; i++)
        {
            PagesDot[i].sprite = DotOff;
            Pages[i].SetActive(false);
        }
        
        PagesDot[index].sprite = DotOn;
        Pages[index].SetActive(true);
    }
}
