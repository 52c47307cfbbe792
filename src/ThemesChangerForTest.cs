/*
 * Sets the keyboard's theme index and rebuilds it, then shows the index-4 child of only the chosen
 * theme entry as its selection mark.
 */
using UnityEngine;

public class ThemesChangerForTest : MonoBehaviour
{
    public KeyboardManager keyboardManager;

    public void SelectTheme(int target)
    {
        keyboardManager.currentTheme=target;
        keyboardManager.InitKeyboard();

        // unselect all theme
        for (int i = 0; i < transform.childCount; i++){ transform.GetChild(i).GetChild (4).gameObject.SetActive(false); }
        
        transform.GetChild(target).GetChild (4).gameObject.SetActive(true);
    }
}
