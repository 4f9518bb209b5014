/*
 * Singleton that routes every dialog line to the first CB_Dialog in Dialogs, so the list needs at
 * least one entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class CB_DialogManager : CSingleton<CB_DialogManager>
{
	public List<CB_Dialog> Dialogs;

	public void Show (Sprite iconsp, string line)
	{
		Dialogs [0].Show (iconsp, line);
	}
}
