/*
 * A unit view type that adds nothing to CB_UnitViewBasic.
 */
using UnityEngine;

public class CB_UnitView_None : CB_UnitViewBasic
{
}
