/*
 * Body part choices: none, head, left hand or right hand.
 */
using UnityEngine;

public enum EAA_BodyParts
{
    NONE,
    HEAD,
    LEFT_HAND,
    RIGHT_HAND,
}
