/*
 * A debug panel that shows or hides itself and switches the stored cohort. It writes the new name
 * to PlayerPrefs, releases four manager singletons and reloads the Ready scene, so UI.Awake reads
 * the new cohort on load.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class UIABTest : MonoSingleton<UIABTest>
{
    public GameObject panel;

    public void OnOff()
    {
        panel.SetActive(!panel.activeSelf);
    }

    public void OnChangeABTest(string name)
    {
        PlayerPrefs.SetString("DalmevanSauce_Cohort", name);
        MonoSingleton<ObjectManager>.ReleaseInstance();
        MonoSingleton<StageManager>.ReleaseInstance();
        MonoSingleton<SkinManager>.ReleaseInstance();
        MonoSingleton<RoadManager>.ReleaseInstance();

        SceneManager.LoadScene("Ready");
    }
}
