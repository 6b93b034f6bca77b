/*
 * Lives across scene loads and applies the saved sound and music settings once at startup. On each
 * release of the Escape (Android back) key, the ad SDK gets the first chance to handle the press.
 * Otherwise the key closes the topmost open menu of the current scene, quits from the main scene,
 * or pauses the game. Menus are located by GameObject name, so a menu must carry its expected
 * name, such as "DailyErrorMenu" or "ResultMenu", while it is shown.
 */
using UnityEngine;
using Heyzap;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class AndroidBackButtonController : MonoBehaviour {

    static Dictionary<string, int> aps;

    void Awake() {

        DontDestroyOnLoad(gameObject);

        // Made once at program start: sound and music (on until the player turns them off) are
        // applied as the pause menu applies them, and the title intro plays once per start.
        ObscuredPrefs.SetBool("sound", ObscuredPrefs.GetBool("sound", true));
        ObscuredPrefs.SetBool("music", ObscuredPrefs.GetBool("music", true));
        AudioController.SetCategoryVolume("Sound", ObscuredPrefs.GetBool("sound") ? 0.5f : 0.0f);
        AudioController.SetCategoryVolume("Music", ObscuredPrefs.GetBool("music") ? 0.5f : 0.0f);
        ObscuredPrefs.SetBool("showIntro", true);
    }

    void Update()
    {

        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // If the ad SDK reports that it handled the press, for example by closing a showing
            // ad, the game does nothing more with it.
            if (HeyzapAds.OnBackPressed())
                return;

            string scene = LoadManager.GetCurrentScene();

            // Any scene other than these two ignores the key.
            switch (scene)
            {
                case "MainScene":

                    // The error menu is checked before the result menu, so when both are open only
                    // the error menu closes on this press.
                    if (GameObject.Find("DailyErrorMenu"))
                    {
                        StartCoroutine(GameObject.Find("DailyErrorMenu").GetComponent<DailyErrorController>().CoToggleMenu(false));
                    }
                    else if (GameObject.Find("DailyResultMenu")) {

                        StartCoroutine(GameObject.Find("DailyResultMenu").GetComponent<DailyResultMenuController>().CoToggle(false));
                    }
                    else
                        Application.Quit();
                    break;

                case "GameScene":

                    // The pause menu has priority. With no menu open, the press pauses the game.
                    if (GameObject.Find("PauseMenu"))
                        StartCoroutine(GameObject.Find("PauseMenu").GetComponent<PauseMenuController>().ToggleMenu(false));
                    else if (GameObject.Find("ResultMenu")) {
                        GameObject.Find("ResultMenu").GetComponent<ResultMenuController>().Quit();
                    }
                    else
                        GameController.Instance.uiController.Pause();

                    break;
            }
        }
    }
}
