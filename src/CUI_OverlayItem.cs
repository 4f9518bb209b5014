/*
 * Base for items stacked by the overlay manager, which calls SetUp when adding them and spaces
 * them by ZHeight, 100 by default.
 */
using UnityEngine;

public abstract class CUI_OverlayItem : MonoBehaviour  {

    public abstract void Dismiss();
    public virtual float ZHeight()
    {
        return 100f;
    }
    protected CUI_OverlayManager UIOverlayManager;
    public void SetUp(CUI_OverlayManager manager)
    {
        UIOverlayManager = manager;
    }
}
