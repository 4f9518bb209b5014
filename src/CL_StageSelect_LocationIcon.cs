/*
 * On press, asks the stage select page to go to the chapter named by ChapterName.
 */
using UnityEngine;

public class CL_StageSelect_LocationIcon : MonoBehaviour {
	
    public CUI_Button Btn;
    public string ChapterName;

    public CL_StageSelectPage stage;
	void Start () {
        Btn.OnPressed += (btn) =>
            {
                stage.GoToChapter(ChapterName);
            };
	}
	
	// Update is called once per frame
	void Update () {
	}
}
