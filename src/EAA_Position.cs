/*
 * Placement choices: self, the action position, all targets, or none.
 */
using UnityEngine;

#region EAA_Position
public enum EAA_Position
{
    SELF,
    ACTION_POSITION,
    ALL_TARGETS,
    NONE
}
#endregion
