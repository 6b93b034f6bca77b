using System;
using System.Collections;
using UnityEngine;
using Heyzap;
using GameAnalyticsSDK;
using CodeStage.AntiCheat.ObscuredTypes;

public class AdMediationManager : MonoBehaviour {

    public OverlayController overlayController;

    public static AdMediationManager Instance { get; private set; }
    public InterstitialType currentAdType;

    public enum InterstitialType {
        game, start, retry
    }

    static HZInterstitialAd.AdDisplayListener app;

    // Use this for initialization

    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        Instance = this;

        bool unlocked = ObscuredPrefs.GetBool("isUnlocked");
        if (unlocked)
        {
            Destroy(this.gameObject);
        }
        else
        {
            DontDestroyOnLoad(this.gameObject);
        }
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    void Start () {

        HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS);
        HZIncentivizedAd.Fetch();
        SetupInterstitialListener();
        SetupVideoListener();
    }

    void SetupInterstitialListener() {

        HZInterstitialAd.AdDisplayListener listener = delegate(string adState, string adTag) {
            
            if (adState.Equals("show"))
            {
                print("AD STATE: " + adState);
            }

            if (adState.Equals("hide"))
            {
                print("AD STATE: " + adState);
                GameAnalytics.NewDesignEvent("Ads:Interstital:Completed");
                GameController.Instance.StartCoroutine(GameController.Instance.CoRestart());
            }

            if (adState.Equals("click"))
            {
                print("AD STATE: " + adState);
                GameAnalytics.NewDesignEvent("Ads:Interstital:Click");
            }

            if (adState.Equals("failed"))
            {
                print("AD STATE: " + adState);
                GameController.Instance.StartCoroutine(GameController.Instance.CoRestart());
            }

            if (adState.Equals("available"))
            {
                print("AD STATE: " + adState);
            }

            if (adState.Equals("fetch_failed"))
            {
                print("AD STATE: " + adState);
            }

            if (adState.Equals("audio_starting"))
            {
                print("AD STATE: " + adState);
            }

            if (adState.Equals("audio_finished"))
            {
                print("AD STATE: " + adState);
            }
        };
        HZInterstitialAd.SetDisplayListener(listener);
    }

    void SetupVideoListener()
    {
        HZIncentivizedAd.AdDisplayListener listener = delegate (string adState, string adTag) {

            if (adState.Equals("incentivized_result_complete"))
            {

                print("AD STATE: " + adState);
                HZIncentivizedAd.Fetch();

                GameAnalytics.NewDesignEvent("Ads:RewardVideo:Completed");

                ObscuredPrefs.SetInt("AdCounter", 0);
                ObscuredPrefs.Save();

                switch (currentAdType)
                {
                    case InterstitialType.start:
                        StartCoroutine(CoChangeScene());
                        break;
                    case InterstitialType.retry:
                        GameController.Instance.Retry();
                        break;
                }
            }

            if (adState.Equals("incentivized_result_incomplete"))
            {
                print("AD STATE: " + adState);
                HZIncentivizedAd.Fetch();

                switch (currentAdType)
                {
                    case InterstitialType.start:
                        UIUtility.ToggleButtons(true);
                        break;
                    case InterstitialType.retry:
                        GameController.Instance.DisplayResultMenu(false);
                        break;
                }
            }
        };
        HZIncentivizedAd.SetDisplayListener(listener);
    }

    public void ShowVideo(InterstitialType type) {
       
#if UNITY_EDITOR
        switch (type)
        {
            case InterstitialType.start:
                StartCoroutine(CoChangeScene());
                break;
            case InterstitialType.retry:
                GameController.Instance.Retry();
                break;
        }
#else

        UIUtility.ToggleButtons(false);

        print("Show Video - available: " + HZIncentivizedAd.IsAvailable());

        currentAdType = type;

        if (HZIncentivizedAd.IsAvailable())
        {
            HZIncentivizedAd.Show();
        }
        else {
            HZIncentivizedAd.Fetch();

            ObscuredPrefs.SetInt("AdCounter", 0);
            ObscuredPrefs.Save();

            switch (currentAdType)
            {
                case InterstitialType.start:
                    StartCoroutine(CoChangeScene());
                    break;
                case InterstitialType.retry:
                    GameController.Instance.Retry();
                    break;
            }
        }
#endif
    }

    public void ShowInterstitial(InterstitialType type) {

#if UNITY_EDITOR
        StartCoroutine(GameController.Instance.CoRestart());
#else
        print("Interstitial Ad - available: " + HZInterstitialAd.IsAvailable());

        UIUtility.ToggleButtons(false);

        if (HZInterstitialAd.IsAvailable())
        {
            HZInterstitialAd.Show();
        }
        else {
            HZInterstitialAd.Fetch();
            
            GameController.Instance.StartCoroutine(GameController.Instance.CoRestart());
        }
#endif
    }

    IEnumerator CoChangeScene() {

        StartAnimationController sac = GameObject.Find("MainController").GetComponent<MainController>().startAnimationController;

        sac.StartCoroutine(sac.CoDisplayOutro());
        yield return new WaitForSeconds(2.0f);
        LoadManager.LoadScene("GameScene");
    }
}
