/*
 * Shows a class icon and a rarity frame on a shield sprite. Set picks the icon for a class name,
 * SetColor tints the base and the icons, and SetRarityBoard shows one frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class CClassShield : MonoBehaviour {

	public SpriteRenderer Base;

	private static int CLASS_ICON_BOOK = 0;
	private static int CLASS_ICON_BOW = 1;
	private static int CLASS_ICON_SWORD = 2;
	private static int CLASS_ICON_WAND = 3;

	public SpriteRenderer[] ClassIcon;

	/// <summary>
	/// Built lazily on first access. Its indices must match the order of ClassIcon in the
	/// inspector, with Book at 0 up to Wand at 3.
	/// </summary>
	private static Dictionary<string, int> _nameIndexMap;

	private static Dictionary<string, int> nameIndexMap{
		get{ 
			if (_nameIndexMap == null) {
				_nameIndexMap = new Dictionary<string, int>();
				_nameIndexMap.Add("Book", CLASS_ICON_BOOK);
				_nameIndexMap.Add("Bow", CLASS_ICON_BOW);
				_nameIndexMap.Add("Sword", CLASS_ICON_SWORD);
				_nameIndexMap.Add("Wand", CLASS_ICON_WAND);
			}
			return _nameIndexMap;
		}
	}

	public GameObject Rarity3Broad;
	public GameObject Rarity4Broad;
	public GameObject Rarity5Broad;


	public void Set(string className){
		if (string.IsNullOrEmpty (className)) {
			for (int i = 0; i < ClassIcon.Length; i++) {
				ClassIcon[i].gameObject.SetActive(false);
			}
			return;
		}
		int index; 
		// Example: "Bow" maps to 1, so only ClassIcon[1] stays active. An unknown or empty name
		// hides every icon, as does a mapped index past the end of ClassIcon.
		if(nameIndexMap.TryGetValue(className, out index)){
			for (int i = 0; i < ClassIcon.Length; i++) {
				if (i == index) {
					ClassIcon [i].gameObject.SetActive (true);
				} else {
					ClassIcon [i].gameObject.SetActive (false);
				}
			}
		} else {
			for(int i = 0 ; i < ClassIcon.Length; i ++){
				ClassIcon[i].gameObject.SetActive(false);
			}
		}
	}

	public void SetColor(Color color){
		Base.color = color;
		for (int i = 0; i < ClassIcon.Length; i++) {
			ClassIcon [i].color = color;
		}
	}

	public void SetRarityBoard(int rarity){
		// All frames are hidden first, so a rarity other than 3, 4 or 5 leaves no frame shown.
		Rarity3Broad.gameObject.SetActive (false);
		Rarity4Broad.gameObject.SetActive (false);
		Rarity5Broad.gameObject.SetActive (false);

		switch(rarity){
		case 3:
			Rarity3Broad.gameObject.SetActive (true);
			break;
		case 4:
			Rarity4Broad.gameObject.SetActive (true);
			break;
		case 5:
			Rarity5Broad.gameObject.SetActive (true);
			break;
		default:
			break;
		}
	}
}
