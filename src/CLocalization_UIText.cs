/*
 * Fills a UI Text with the localized string at the stringId path on start, on enable and when
 * LanguageChanged is called.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class CLocalization_UIText : MonoBehaviour {
	public Text text;
	public string[] stringId;

	public void Reset(){
		text = GetComponent<Text> ();
	}

	void Start () {
		text.text = CLocalizationManager.GetString (stringId);
	}

	void OnEnable(){
		text.text = CLocalizationManager.GetString (stringId);
	}

	public void LanguageChanged()
	{
		Start();
	}
}
