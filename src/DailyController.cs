/*
 * Runs the daily-mode entry check and decides whether the player may start today's daily game.
 * Load disables the main buttons and starts CoGetServerTime, which confirms the connection,
 * fetches the server time and compares its local date with the date saved in ObscuredPrefs under
 * "fixedDailyTime". On a first play the flow goes to the username menu when no "ID" is stored, and
 * otherwise to StartDaily. On a new day it goes to StartDaily, and on the same day it shows the
 * result menu. Network or server failures re-enable the buttons and show the error menu. CoGetID
 * fetches and stores an ID, then starts the daily game.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Text.RegularExpressions;


public class DailyController : MonoBehaviour {
    public Transform mainAnchor;
    public GameObject UsernameMenuPrefab;
    public GameObject dailyResultMenuPrefab;
    public GameObject ErrorMenuPrefab;

    public OverlayController overlayController;
	
	/// <summary>
	/// Switches the BoxCollider of every object tagged "button" on or off, so each tagged object is
	/// expected to carry one. Load turns them off so that no second tap can start another check
	/// while the coroutine runs, and the error paths turn them back on.
	/// </summary>
	void ToggleMainUIInteraction(bool active)
    {
        GameObject[] buttonGameObjects = GameObject.FindGameObjectsWithTag("button");

        foreach (GameObject item in buttonGameObjects)
        {
            item.GetComponent<BoxCollider>().enabled = active;
        }
    }


    /// <summary>
    /// Buttons are locked and the activity indicator shown before the coroutine starts, because the
    /// coroutine yields on network requests for an unknown time.
    /// </summary>
    public void Load()
    {
        ToggleMainUIInteraction(false);
        Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
        Handheld.StartActivityIndicator();
        StartCoroutine(CoGetServerTime());
    }



    IEnumerator CoGetServerTime()
    {
        bool InternetConnectivity = false;
        Debug.Log("check network");
        // NotReachable only rules out any route at all, so the else branch also makes a real
        // request to a public site. An error string or an exception there counts as offline.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            InternetConnectivity = false;
            Debug.Log("no network");
        }
        else
        {
            Debug.Log("check google");
            WWW www = new WWW(Uri.EscapeUriString("http://www.google.com"));
            yield return www;
            try
            {
                if (!String.IsNullOrEmpty(www.error))
                {
                    InternetConnectivity = false;

                }
                else
                {
                    InternetConnectivity = true;
                }

            }
            catch
            {
                InternetConnectivity = false;
            }
        }
        if (InternetConnectivity)
        {
            Debug.Log("check time");
            string url = "http://dailyserver.example/time.php";
            WWW servertime = new WWW(url);
            yield return servertime;
            // The time request counts as successful only with no error and a non-empty body.
            if (servertime.error == null && !String.IsNullOrEmpty(servertime.text) )
            {
                // The body is read as fourteen digits: day, month, year, hour, minute, second. The
                // parsed value has no Kind, which ToLocalTime treats as UTC before converting it
                // to the device's zone.
                DateTime timeUTC = DateTime.ParseExact(servertime.text, "ddMMyyyyHHmmss", null);
                DateTime localtime = timeUTC.ToLocalTime();

                // An empty stored date means this device has no daily play yet. Today's date is
                // saved at once, before the ID check.
                if (String.IsNullOrEmpty(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("fixedDailyTime")))
                {
                    CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString("fixedDailyTime", localtime.ToString());
                    CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();

                    if (String.IsNullOrEmpty(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("ID")))
                    {
                        StartCoroutine(CoLoadUsernameMenu());
                    }
                    else
                    {
                        StartDaily();
                    }
                }
                else
                {
                    // The value is written with ToString and read back with Convert.ToDateTime,
                    // both in the current culture. Only the calendar dates are compared. For
                    // example, a stored 23:59 and a fetched 00:01 the next day differ by date, so
                    // a new daily is allowed.
                    DateTime fixedDailyTime = Convert.ToDateTime(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("fixedDailyTime"));
                    
                    if(fixedDailyTime.Date != localtime.Date)
                    {
                        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString("fixedDailyTime", localtime.ToString());
                        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
                        StartDaily();
                    }
                    else
                    {
                        // The same day means the daily was already played, so the result menu is
                        // shown for the current local time instead of starting a game.
                        Handheld.StopActivityIndicator();
                        
                        DailyResultMenuController dailyResultMenu = Instantiate(dailyResultMenuPrefab).GetComponent<DailyResultMenuController>();
                        dailyResultMenu.transform.parent = mainAnchor;
                        dailyResultMenu.transform.localPosition = new Vector3(0, 3000, 0);
                        dailyResultMenu.Display(localtime);
                        
                    }
                }
            }
            else
            {
                ToggleMainUIInteraction(true);
                DisplayError(DailyErrorController.DailyErrorType.servererror);
            }
        }
        else
        {
            Debug.Log("no network");
            ToggleMainUIInteraction(true);
            DisplayError(DailyErrorController.DailyErrorType.nointernet);
        }
    }


    /// <summary>
    /// Stops the indicator, then spawns the error menu under mainAnchor at local y 3000 and lets it
    /// display the given error type.
    /// </summary>
    public void DisplayError(DailyErrorController.DailyErrorType type)
    {
        Handheld.StopActivityIndicator();

        DailyErrorController dailyError = Instantiate(ErrorMenuPrefab).GetComponent<DailyErrorController>();
        dailyError.transform.parent = mainAnchor;
        dailyError.transform.localPosition = new Vector3(0, 3000, 0);
        dailyError.Display(type);
    }


    /// <summary>
    /// The "daily" mode and the dailyDone flag are saved before the scene change so that they
    /// persist into the next scene.
    /// </summary>
    public void StartDaily()
    {
        Handheld.StopActivityIndicator();
        
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString("gameMode", "daily");
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("dailyDone", true);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
        StartCoroutine(CoStartDaily());
    }


    /// <summary>
    /// Starts the start animation's outro and waits 2 seconds so it can play before GameScene is
    /// loaded.
    /// </summary>
    IEnumerator CoStartDaily()
    {

        StartAnimationController startAnimationController = GameObject.Find("MainController").GetComponent<MainController>().startAnimationController;
        startAnimationController.StartCoroutine(startAnimationController.CoDisplayOutro());
        yield return new WaitForSeconds(2);
        LoadManager.LoadScene("GameScene");
    }

    /// <summary>
    /// The menu gets a fresh usernameInputDone flag and a reference back to this controller before
    /// Setup runs.
    /// </summary>
    IEnumerator CoLoadUsernameMenu()
    {

        Handheld.StopActivityIndicator();
        UsernameMenuController usernameMenu = Instantiate(UsernameMenuPrefab).GetComponent<UsernameMenuController>();
        usernameMenu.transform.parent = mainAnchor;
        usernameMenu.transform.localPosition = new Vector3(0, 3000, 0);
        usernameMenu.usernameInputDone = false;
        usernameMenu.dailyController = this;
        usernameMenu.Setup();
        yield return null;

    }


    /// <summary>
    /// Whitespace is stripped from the reply, so " 42\n" is stored as "42". On failure the saved
    /// date is cleared, so the next Load takes the first-play path again instead of showing the
    /// same-day result.
    /// </summary>
    public IEnumerator CoGetID()
    {
        Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
        Handheld.StartActivityIndicator();

        string url = "http://dailyserver.example/Matchagon/Daily/getID.php";
        WWW www = new WWW(url);
        yield return www;
        if (www.error == null)
        {
            string idString = www.text;
            string newIdString = Regex.Replace(idString, @"\s+", string.Empty);
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString("ID", newIdString);
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();

            StartDaily();
        }
        else
        {
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString("fixedDailyTime", string.Empty);
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
            ToggleMainUIInteraction(true);
            DisplayError(DailyErrorController.DailyErrorType.servererror);
        }
    }


    
}
