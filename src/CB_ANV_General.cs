/*
 * Empty abstract subclass of CB_ActionNodeView that adds no members.
 */
using UnityEngine;

public abstract class CB_ANV_General : CB_ActionNodeView
{
}
