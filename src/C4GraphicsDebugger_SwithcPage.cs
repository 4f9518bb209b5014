/*
 * Draws a screen button that cycles through groups of GameObjects, showing one group at a time.
 * Each press deactivates every object in every page, moves currentPageIndex to the next page with
 * wraparound, then activates that page's contents.
 */
using UnityEngine;

public class C4GraphicsDebugger_SwithcPage : MonoBehaviour {

    [System.Serializable]
    public class Page
    {
        public GameObject[] pageContents;
    }

    [SerializeField]
    public Page[] pages;

    int currentPageIndex;

    void OnGUI()
    {
        if (GUI.Button(new Rect(Screen.width - 400, 30, 150, 50), "SwitchPage"))
        {
            //close all pages
            foreach (var page in pages)
            {
                foreach (var content in page.pageContents)
                {
                    content.SetActive(false);
                }
            }

            //open latter one
            currentPageIndex += 1;
            // With three pages the index goes 1, 2, 0, so the first press after start shows the
            // second page, not the first.
            if (currentPageIndex >= pages.Length)
            {
                currentPageIndex = 0;
            }

            foreach (var content in pages[currentPageIndex].pageContents)
            {
                content.SetActive(true);
            }
        }
    }
}
