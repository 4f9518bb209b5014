/*
 * Two enums: a placement position and the kinds of tween.
 */
using UnityEngine;


public enum Position
{
    Middle = 0,
    Bottom =1,
    Bottom02 =2


}


public enum iTweenFSMType {
	all,
	move,
	rotate,
	scale,
	shake,
	position,
	value,
	look
};
