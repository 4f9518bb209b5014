/*
 * Lays out one marker per page in a row and moves a dot onto the current page's marker, either at
 * once or by easing in Update. Markers are cloned from the first entry when more pages are needed
 * and hidden when fewer are.
 */
using UnityEngine;
using System.Collections.Generic;
using Sirenix.OdinInspector;

public class CUI_PageIndicator : MonoBehaviour
{
    public Transform Dot;

    public List<Transform> PageIndex;

    [TitleAttribute("Setting")]
    public float Width;
    [SerializeField]
    private int _PageCount = 1;
    public int PageCount
    {
        get { return _PageCount; }
    }
    [SerializeField]
    private int _Current;
    public int Current
    {
        get { return _Current; }
    }
    [SerializeField]
    private Align _Align;
    public bool Animated;

    // Use this for initialization
    void Start()
    {
        // Applies the serialized page count and index on start; PageIndex needs at least one
        // entry.
        Set(_Current, _PageCount);
    }

    // Update is called once per frame
    void Update()
    {
        if (Animated)
        {
            // Moves a fixed share of the remaining distance each frame, 20 times deltaTime, so the
            // dot slows as it nears the target.
            Dot.localPosition = Vector3.Lerp(Dot.localPosition, PageIndex[_Current].localPosition, 20 * Time.deltaTime);
        }
    }

    public void Set(int current, int max)
    {
        _PageCount = max;
        // An index past the last page becomes the last page, and a negative index becomes 0.
        _Current = Mathf.Clamp(current, 0, max - 1);

        for (int i = PageIndex.Count; i < _PageCount; i++)
        {
            Transform t = Instantiate(PageIndex[0].gameObject).transform;
            t.transform.SetParent(PageIndex[0].parent, false);
            PageIndex.Add(t);
        }
        for (int i = _PageCount; i < PageIndex.Count; i++)
        {
            PageIndex[i].gameObject.SetActive(false);
        }
        // Markers keep the first marker's y and z, and only x is laid out: with Width 10 and 3
        // pages, Right gives -20, -10, 0, Left gives 0, 10, 20 and Middle gives -10, 0, 10.
        Vector3 basePos = PageIndex[0].localPosition;
        for (int i = 0; i < _PageCount; i++)
        {
            PageIndex[i].gameObject.SetActive(true);
            switch (_Align)
            {
                case Align.Right:
                    PageIndex[i].localPosition = new Vector3(Width * (i - _PageCount + 1), basePos.y, basePos.z);
                    break;
                case Align.Left:
                    PageIndex[i].localPosition = new Vector3(Width * (i), basePos.y, basePos.z);
                    break;
                case Align.Middle:
                    PageIndex[i].localPosition = new Vector3(Width * (i - (_PageCount - 1) / 2f), basePos.y, basePos.z);
                    break;
            }
        }
        if (!Animated)
        {
            Dot.localPosition = PageIndex[_Current].localPosition;
        }
    }

    public enum Align
    {
        Right,
        Left,
        Middle
    }
}
