/*
 * Instantiates the debugger prefab from the shared graphics resources, whose load throws unless
 * exactly one such asset exists.
 */
using UnityEngine;

public class C4_AddGraphicsSettingDebuggerToScene
{
public static GameObject InstantiateGraphicsSettingDebugger ()
{
var prefab = C4_GeneralSharedGraphicsResources.ResorucesLoadSelf ().GraphicsSettingDebugger;
return GameObject.Instantiate (prefab);
}
}
