/*
 * Builds the end-of-run results panel. Setup, called once with the run's outcome, sets the panel's
 * sort order and wires the buttons. In normal and expert modes it adds the run to a locally stored
 * top-ten table, submits the score and lists the table; in daily mode it encrypts the score,
 * uploads it and then lists the server's daily table. CoToggle slides the panel in and out, and it
 * also destroys the panel after Retry. Setup stores the run's outcome in fields that Share reads
 * later. Two flags let the upload coroutine wait for the connectivity check to finish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using System;
using DG.Tweening;

/// <summary>
/// Owns the results panel from Setup until CoToggle(false) destroys it or Quit loads another scene.
/// </summary>
public class ResultMenuController : MonoBehaviour
{
    /// <summary>
    /// The key and IV both go through ASCII encoding, so 32 characters give exactly the 256 bits
    /// that EncryptRJ256 sets as key size and block size.
    /// </summary>
    private const string sKy = "REPLACE_WITH_32_CHAR_SECRET_KEY!";
    private const string sIV = "REPLACE_WITH_32_CHAR_INIT_VECTOR";

    public tk2dSlicedSprite bg;
    public tk2dSlicedSprite highscoreBg;
    public tk2dUIItem closeButton;
    public tk2dTextMesh closeButtonText;
    public tk2dSlicedSprite closeBg;
    //retry buttons
    public tk2dUIItem retryButton;
    public tk2dTextMesh retryButtonText;
    public tk2dSlicedSprite retryBg;
    public tk2dUIItem shareButton;
    public tk2dTextMesh shareButtonText;
    public tk2dSlicedSprite shareBg;

    public tk2dTextMesh resultHeaderText;
    public tk2dTextMesh resultText;
    public tk2dSlicedSprite resultBg;
    public tk2dTextMesh errorText;

    public tk2dSprite deco0;
    public tk2dSprite deco1;
    public tk2dSprite deco2;

    //highscore
    public GameObject resultItemPrefab;
    /// <summary>
    /// The row for the run just finished. Setup hides its rank and fills in depth, score and
    /// outcome text; MoveToLayer keeps it level with bg.
    /// </summary>
    public ResultItemController resultItem;
    public tk2dUIScrollableArea scrollUI;
    public Transform content;

    public SortingLayerExposed shareParticle;
	/// <summary>
	/// Set in Setup in non-daily modes, from the stored JSON or as a new table. The display loop
	/// reads it after it has been sorted and trimmed.
	/// </summary>
	private Highscores highscores;

    /// <summary>
    /// Shared with CoCheckInternet: CoUploadDailyScore clears both flags, then polls
    /// internetCheckDone each frame, so every path in the check must set it or the upload waits
    /// forever.
    /// </summary>
    private bool internetCheckDone;
    private bool hasInternet;

    /// <summary>
    /// Copied from Setup's arguments so the share message and image can be rebuilt whenever the
    /// share button is pressed.
    /// </summary>
    private bool twitterWon;
    private int twitterDepth;
    private int twitterChain;
    private Unit.DeathType twitterDeathType;

    //login
    public GameObject LoginRequestMenuPrefab;

    public tk2dSlicedSprite overlay;

    public tk2dTiledSprite[] holderChains;
	
    /// <summary>
    /// Encrypts ASCII text with Rijndael using a 256-bit block in CBC mode. Zero padding fills the
    /// last 32-byte block with zero bytes. Returns Base64, which the daily upload then URL-escapes.
    /// Characters outside ASCII become '?' before encryption.
    /// </summary>
    private string EncryptRJ256(string prm_key, string prm_iv, string prm_text_to_encrypt)
    {
        string sToEncrypt = prm_text_to_encrypt;
        RijndaelManaged myRijndael = new RijndaelManaged()
        {
            Padding = PaddingMode.Zeros,
            Mode = CipherMode.CBC,
            KeySize = 256,
            BlockSize = 256
        };

        byte[] key = Encoding.ASCII.GetBytes(prm_key);
        byte[] IV = Encoding.ASCII.GetBytes(prm_iv);

        ICryptoTransform encryptor = myRijndael.CreateEncryptor(key, IV);

        MemoryStream msEncrypt = new MemoryStream();
        CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write);

        byte[] toEncrypt = Encoding.ASCII.GetBytes(sToEncrypt);

        csEncrypt.Write(toEncrypt, 0, toEncrypt.Length);
        // FlushFinalBlock writes the padded last block, so ToArray must come after it or the final
        // 32 bytes are lost.
        csEncrypt.FlushFinalBlock();

        byte[] encrypted = msEncrypt.ToArray();
        csEncrypt.Dispose();
        encryptor.Dispose();
        myRijndael.Dispose();

        return (System.Convert.ToBase64String(encrypted));
    }

    private void Share()
    {
        StartCoroutine(CoShare());
    }

    IEnumerator CoShare()
    {
        string message = "I ";
        if (twitterWon == true) {
            switch (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("gameMode")) {
                case "normal":
                    message += "found the golden fleece";
                    break;
                case "expert":
                    message += "found the apple of discord";
                    break;
                case "daily":
                    message += "found the shield of zeus";
                    break;
            }
        } else {
            switch (twitterDeathType) {
                case Unit.DeathType.lava:
                    message += "drowned in lava";
                    break;
                case Unit.DeathType.bomb:
                    message += "exploded";
                    break;
                case Unit.DeathType.melee:
                    message += "was stabbed";
                    break;
                case Unit.DeathType.ranged:
                    message += "was pierced by an arrow";
                    break;
                case Unit.DeathType.spike:
                    message += "was impaled by a spike";
                    break;
            }
            message += " on depth "+twitterDepth;
        }
        // Daily runs add this phrase after either the win or the death part, before the score.
        if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("gameMode") == "daily") {
            message += " in todays daily";
        }
        message += " and scored "+twitterChain;
        message += " in www.dungeon-game.example";

        string url = string.Empty;

        // Picks the image URL with the same branches as the message. An unknown mode or death type
        // leaves url empty, the request fails, and the text-only share is used.
        if (twitterWon == true) {
            switch (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("gameMode")) {
                case "normal":
                    url = "http://www.melnorix.example/ENYO/TwitterShare/winNormal.png";
                    break;
                case "expert":
                    url = "http://www.melnorix.example/ENYO/TwitterShare/winExpert.png";
                    break;
                case "daily":
                    url = "http://www.melnorix.example/ENYO/TwitterShare/winDaily.png";
                    break;
            }
        } else {
            switch (twitterDeathType) {
                case Unit.DeathType.lava:
                    url = "http://www.melnorix.example/ENYO/TwitterShare/deathLava.png";
                    break;
                case Unit.DeathType.bomb:
                    url = "http://www.melnorix.example/ENYO/TwitterShare/deathBomb.png";
                    break;
                case Unit.DeathType.melee:
                    // Random.Range with int arguments excludes the upper bound, so this picks
                    // deathMelee0 or deathMelee1 at random.
                    url = "http://www.melnorix.example/ENYO/TwitterShare/deathMelee"+UnityEngine.Random.Range(0,2)+".png";
                    break;
                case Unit.DeathType.ranged:
                    url = "http://www.melnorix.example/ENYO/TwitterShare/deathArrow.png";
                    break;
                case Unit.DeathType.spike:
                    url = "http://www.melnorix.example/ENYO/TwitterShare/deathSpike.png";
                    break;
            }
        }

        WWW www = new WWW(url);

        yield return www;

        // Subscribed before the intent starts and removed in OnShareIntentCallback, so each share
        // adds one handler and drops it when the callback fires.
        AndroidSocialGate.OnShareIntentCallback += OnShareIntentCallback;

        if (string.IsNullOrEmpty(www.error) == true) {

            int imgHeight = www.texture.height;
            int imgWidth = www.texture.width;

            // Unity returns an 8x8 placeholder texture when the downloaded bytes are not a
            // decodable image, so that size is treated like a failed load and only text is shared.
            if (imgHeight == 8 && imgWidth == 8) {
                Debug.Log("fall back image");
                AndroidSocialGate.StartShareIntent("ENYO", message, "twi");
            } else {
                AndroidSocialGate.StartShareIntent("ENYO", message, www.texture, "twi");
            }
        } else {
            Debug.Log("no image loaded");
            AndroidSocialGate.StartShareIntent("ENYO", message, "twi");
        }
    }

    /// <summary>
    /// Its only job is to unsubscribe itself; the success flag and message are ignored.
    /// </summary>
    private void OnShareIntentCallback(bool isSuccsess, string msg)
    {
        AndroidSocialGate.OnShareIntentCallback -= OnShareIntentCallback;
    }

    /// <summary>
    /// Counts finished runs in a persistent counter. At 30 or more, and only until the player rates
    /// or declines, it shows the rate dialog on every results screen.
    /// </summary>
    private void CheckAppRated()
    {
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("rateCounter",CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("rateCounter")+1);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();

        if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("hasRated") == false && CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("rateCounter") >= 30)
        {
                string appName = LanguageManager.GetText("game.rate.title");
                string appReviewMessage = LanguageManager.GetText("game.rate.message");
                string appURL = "market://details?id="+"com.melnorix.enyo";
                string ratebutton = LanguageManager.GetText("game.rate.rate");
                string remind = LanguageManager.GetText("game.rate.remind");
                string decline = LanguageManager.GetText("game.rate.decline");
                AndroidRateUsPopUp dialog = AndroidRateUsPopUp.Create(appName, appReviewMessage, appURL, ratebutton, remind, decline);
                dialog.ActionComplete += onRatePopUpCloseAndroid;
        }
    }

    /// <summary>
    /// RATED and DECLINED both set hasRated, so the dialog never appears again. REMIND resets the
    /// counter, so it returns after another 30 results.
    /// </summary>
    private void onRatePopUpCloseAndroid(AndroidDialogResult result)
    {
        switch(result)
        {
            case AndroidDialogResult.RATED:
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("rate:rate");

                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("hasRated",true);
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
                break;

            case AndroidDialogResult.REMIND:
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("rate:remind");

                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("rateCounter",0);
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
                break;

            case AndroidDialogResult.DECLINED:
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("rate:decline");

                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("hasRated",true);
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
                break;
        }
    }

	void Awake(){

	}
	
    /// <summary>
    /// Clears the saved game and retry flags and swaps the music. CoToggle(false) then slides the
    /// panel out and destroys it about 0.7 seconds later, while Restart runs at once.
    /// </summary>
    private void Retry()
    {
        SaveStateManager.Instance.DeleteGameState();
        GameController.Instance.hasRetried = false;
        GameController.Instance.retryJson = "empty";
        AudioController.Play("gameMusic");
        AudioController.Stop("resultMusic");
        StartCoroutine(CoToggle(false));
        GameController.Instance.Restart();
    }

    /// <summary>
    /// Runs from the close button by SendMessage. It deletes the save, then fades the screen before
    /// leaving.
    /// </summary>
    public void Quit()
    {
        SaveStateManager.Instance.DeleteGameState();
        StartCoroutine(CoQuit());
    }

    IEnumerator CoQuit()
    {
        // The overlay is placed 65 above the highest layer in use so it covers this panel, which
        // sits at that layer plus 25 plus the offset in MoveToLayer.
        GameController.Instance.overlayController.DisplayOverlay(GameController.Instance.layerManager.GetNextHighestSortingLayer()+65, new Color32(16, 10, 8, 255));
        yield return new WaitForSeconds(1.0f);
        LoadManager.LoadScene("MainScene");
    }

    /// <summary>
    /// Sets sort orders relative to one base. The overlay sits at base-2 under the chains at
    /// base-1, which sit under bg at the base. The panels are at +1 and +2, the buttons at +4 and
    /// +5, the decorations at +5, and the share particles are highest at +6.
    /// </summary>
    private void MoveToLayer(int layer)
    {
        //layer offset
        layer+=3;

        //holdChain is on 2
        for (int i = 0; i < holderChains.Length; i++) {
            holderChains[i].SortingOrder = layer-1;
        }
        overlay.SortingOrder = layer-2;
        bg.SortingOrder = layer;
        resultItem.MoveToLayer(layer);

        highscoreBg.SortingOrder = layer+1;

        retryBg.SortingOrder = layer+4;
        retryButtonText.SortingOrder = layer+5;

       shareBg.SortingOrder = layer+4;
        shareButtonText.SortingOrder =layer+5;

        closeBg.SortingOrder = layer+1;
        closeButtonText.SortingOrder = layer+2;

        resultText.SortingOrder = layer+1;
        resultHeaderText.SortingOrder = layer+1;
        errorText.SortingOrder = layer+2;

        deco0.SortingOrder = layer+5;
        deco1.SortingOrder = layer+5;
        deco2.SortingOrder = layer+5;

        shareParticle.UpdateOrder(layer+6);
    }

    //set score based on rule book takes first the result then deth then chains
    private string GetCombinedScore(bool win, int depth, int maxKillChain)
    {
        int resultInt = 1;
        if (win == true) {
            resultInt = 2;
        }

        string chainString = string.Empty;
        if (maxKillChain < 10) {
            chainString = "00"+maxKillChain;
        } else if (maxKillChain < 100) {
            chainString = "0"+maxKillChain;
        } else {
            chainString = maxKillChain.ToString();
        }

        string calcString = resultInt.ToString()+string.Empty+depth.ToString()+string.Empty+chainString;

        return calcString;
    }

    /// <summary>
    /// Entry point, called once after a run. The order matters: layers and buttons come first, then
    /// the stored share fields and texts, then the local table or daily upload, then the slide-in
    /// and the rate check.
    /// </summary>
    public void Setup(bool win, int depth, int maxKillChain, Unit.DeathType deathType)
    {
        this.name = "ResultMenu";
        // Placed 25 above the highest sorting layer in use so the panel draws over the game scene.
        MoveToLayer(GameController.Instance.layerManager.GetNextHighestSortingLayer()+25);

        closeButton.sendMessageTarget = this.gameObject;
        closeButton.SendMessageOnClickMethodName = "Quit";

		retryButton.sendMessageTarget = this.gameObject;
        retryButton.SendMessageOnClickMethodName = "Retry";
        retryButtonText.SetText(LanguageManager.GetText("button.retry"));

        // Retry is hidden for daily runs and for expert runs while isUnlocked is false. The share
        // button then moves to x 0 to sit centred alone.
        if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("gameMode") == "daily" || (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("isUnlocked") == false && CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("gameMode") == "expert")) {
            retryButton.gameObject.SetActive(false);
            shareButton.transform.localPosition = new Vector3(0f, shareButton.transform.localPosition.y, 0);
        }
		
        shareButton.sendMessageTarget = this.gameObject;
        shareButton.SendMessageOnClickMethodName = "Share";
        shareButtonText.SetText(LanguageManager.GetText("button.share"));

        twitterWon = win;
        twitterDepth = depth;
        twitterChain = maxKillChain;
        twitterDeathType = deathType;

        if (win == true)
        {
            resultHeaderText.SetText(LanguageManager.GetText("result.win"));

            // Localisation keys are built from the mode or the death type name, such as
            // "result.desc.lose.lava".
            resultText.SetText(LanguageManager.GetText("result.desc.win."+CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("gameMode")));

            resultItem.playerText.SetText(LanguageManager.GetText("result.item.win."+CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("gameMode")));

            if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("gameMode") == "normal") {
                HighscoreAchievementManager.Instance.ReportAchievement(HighscoreAchievementManager.AchievementType.completeNormal);
            }
            if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("gameMode") == "expert") {
                HighscoreAchievementManager.Instance.ReportAchievement(HighscoreAchievementManager.AchievementType.completeExpert);
            }
            if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("gameMode") == "daily") {
                HighscoreAchievementManager.Instance.ReportAchievement(HighscoreAchievementManager.AchievementType.completeDaily);
            }

        }else
        {
            resultHeaderText.SetText(LanguageManager.GetText("result.lose"));

            resultText.SetText(LanguageManager.GetText("result.desc.lose."+deathType.ToString()));

            resultItem.playerText.SetText(LanguageManager.GetText("result.desc.lose."+deathType.ToString()));
        }
		
        resultItem.rankText.gameObject.SetActive(false);
        resultItem.scoreText.SetText(maxKillChain.ToString());
        resultItem.depthText.SetText(depth.ToString());

        // Daily scores go to the server; every other mode keeps its own local table under
        // "highscores" plus the mode name.
        if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("gameMode") != "daily") {

            if (string.IsNullOrEmpty(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("highscores"+CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("gameMode"))) == false)
            {
                //load highscore from json to local instead
                highscores = Newtonsoft.Json.JsonConvert.DeserializeObject<Highscores>(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("highscores"+CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("gameMode")));

                int resultInt = 1;
                if (win == true) {
                    resultInt = 2;
                }

                //save result score
                highscores.scores.Add(new Score(resultInt,depth,maxKillChain,int.Parse(GetCombinedScore(win,depth,maxKillChain)),deathType.ToString()));

                // Selection sort, highest combinedScore first. Each pass takes the largest
                // remaining entry from tempScores; because the test is strict, the earlier entry
                // wins a tie. The outer loop runs once per entry, so every score is moved exactly
                // once.
                List<Score> tempScores = new List<Score>(highscores.scores);
                List<Score> newScores = new List<Score>();

                for (int i = 0; i < highscores.scores.Count; i++) {

                    int currStoredHighscore = 0;
                    int foundIndex = 0;
                    for (int j = 0; j < tempScores.Count; j++) {
                        if (currStoredHighscore < tempScores[j].combinedScore) {
                            currStoredHighscore = tempScores[j].combinedScore;
                            foundIndex = j;
                        }
                    }
                    newScores.Add(tempScores[foundIndex]);
                    tempScores.RemoveAt(foundIndex);
                }

                highscores.scores = new List<Score>(newScores);

                //delete all but top 10
                if (highscores.scores.Count > 10) {
                    // Only one entry is removed. Each call adds one score to a table this method
                    // saved at ten or fewer, so dropping index 10 removes the lowest and keeps
                    // ten.
                    highscores.scores.RemoveAt(10);
                }

            }else{
                //make new
                highscores = new Highscores();
                highscores.scores = new List<Score>();

                int resultInt = 1;
                if (win == true) {
                    resultInt = 2;
                }

                //save result score
                highscores.scores.Add(new Score(resultInt,depth,maxKillChain,int.Parse(GetCombinedScore(win,depth,maxKillChain)),deathType.ToString()));
            }

            //save highscore table in json
            string jsonSaveString = Newtonsoft.Json.JsonConvert.SerializeObject(highscores);
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString("highscores"+CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("gameMode"),jsonSaveString);
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();

            //check all
            bool readyToLogin = false;
            // Scores are submitted when already connected, or when auto-login is allowed and the
            // player has signed in before. If auto-login is allowed but they never signed in, the
            // login prompt gets the combined score instead and nothing is submitted here.
            if (GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED) {
                readyToLogin = true;
            } else if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("androidDisableAutoLogin") == false) {
                if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("authBefore") == true) {
                    readyToLogin = true;
                } else {
                    LoginRequestMenuController loginRequestMenuController = Instantiate(LoginRequestMenuPrefab).GetComponent<LoginRequestMenuController>();
                    loginRequestMenuController.transform.parent = GameController.Instance.gameAnchor;
                    // Starts 1500 units above the anchor, off the visible area.
                    loginRequestMenuController.transform.localPosition = new Vector3(0, 1500, 0);
                    loginRequestMenuController.Display(int.Parse(GetCombinedScore(win,depth,maxKillChain)));
                }
            } else {
                readyToLogin = false;
            }

            // Only normal and expert have leaderboard types; other modes pass readyToLogin without
            // submitting.
            if (readyToLogin == true) {
                if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("gameMode") == "normal") {
                    HighscoreAchievementManager.Instance.SubmitScore(int.Parse(GetCombinedScore(win,depth,maxKillChain)),HighscoreAchievementManager.ScoreType.normal);
                }
                if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("gameMode") == "expert") {
                    HighscoreAchievementManager.Instance.SubmitScore(int.Parse(GetCombinedScore(win,depth,maxKillChain)),HighscoreAchievementManager.ScoreType.expert);
                }
            }

            //local leader table
            int xPos = 640;
            int yPos = -100;
            //display from list
            for (int i = 0; i < highscores.scores.Count; i++)
            {
                ResultItemController highscoreItem = Instantiate(resultItemPrefab).GetComponent<ResultItemController>();
                highscoreItem.transform.parent = content;
                highscoreItem.transform.localPosition = new Vector3(xPos, yPos, 101);

                highscoreItem.MoveToLayer(bg.SortingOrder);

                highscoreItem.rankText.SetText((i+1)+".");
                highscoreItem.playerText.SetText(string.Empty);
                highscoreItem.scoreText.SetText(highscores.scores[i].score.ToString());
                highscoreItem.depthText.SetText(highscores.scores[i].depth.ToString());

                // Result 1 is a loss, shown by death type. Any other value shows the win text of
                // the current mode.
                if (highscores.scores[i].result == 1) {
                    highscoreItem.playerText.SetText(LanguageManager.GetText("result.desc.lose."+highscores.scores[i].deathtype.ToString()));
                } else {
                    highscoreItem.playerText.SetText(LanguageManager.GetText("result.item.win."+CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("gameMode")));
                }

                yPos -= 180;
            }

            if (highscores.scores.Count > 0) {
                // Only called once rows exist, so the scroll length is computed from real content.
                scrollUI.CalculateContentLength(20);
            }
            

        } else {

            // Builds the same combined string as GetCombinedScore, inline; a loss at depth 3 with
            // chain 40 gives 13040.
            int resultInt = 1;
            if (win == true) {
                resultInt = 2;
            }

            string chainString = string.Empty;
            if (maxKillChain < 10) {
                chainString = "00"+maxKillChain;
            } else if (maxKillChain < 100) {
                chainString = "0"+maxKillChain;
            } else {
                chainString = maxKillChain.ToString();
            }

            string combinScore = resultInt.ToString()+string.Empty+depth.ToString()+string.Empty+chainString;

            //upload to web
            StartCoroutine(CoUploadDailyScore(resultInt,depth,maxKillChain,int.Parse(combinScore), deathType.ToString()));
        }

        StartCoroutine(CoToggle(true));
        CheckAppRated();
    }

    /// <summary>
    /// Waits for the connectivity check, then sends the encrypted comma-separated record of ID,
    /// result, depth, score, combined score, death type, username and the daily date. After that
    /// request finishes, it loads the daily table.
    /// </summary>
    IEnumerator CoUploadDailyScore(int result, int depth, int score, int combindScore, string deathtype)
    {
        internetCheckDone = false;
        hasInternet = false;
        StartCoroutine(CoCheckInternet());
        // Yields a frame at a time until CoCheckInternet sets internetCheckDone, which it does on
        // every path.
        while (internetCheckDone == false) {
            yield return null;
        }

        if (hasInternet == true) {

            errorText.SetText(LanguageManager.GetText("error.upload"));
            DateTime fixedDailyTime = new DateTime();
            fixedDailyTime = Convert.ToDateTime(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("fixedDailyTime"));
            // The date is year-month-day with no zero padding, taken from the stored
            // fixedDailyTime rather than the device clock, so the upload and the later query use
            // the same day.
            string infoString = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("ID")+","+result+","+depth+","+score+","+combindScore+","+deathtype+","+CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("username")+","+fixedDailyTime.Year+"-"+fixedDailyTime.Month+"-"+fixedDailyTime.Day;
            string url = "http://www.melnorix.example/Hook/Daily/uploadDailyScore.php?info="+WWW.EscapeURL(EncryptRJ256(sKy, sIV, infoString));

            WWW www = new WWW(url);
            yield return www;

            // The upload response is never read; the table request starts once the upload request
            // has finished, whatever its outcome.
            StartCoroutine(CoDisplayDailyScores());

        } else {

            errorText.SetText(LanguageManager.GetText("error.nointernet"));
        }

        yield return null;
    }

    /// <summary>
    /// Requests the stored daily table as JSON and adds one row per entry. Server rows show the
    /// player name. errorText shows a status and is cleared only when at least one row is shown.
    /// </summary>
    IEnumerator CoDisplayDailyScores()
    {
        errorText.SetText(LanguageManager.GetText("error.loading"));
        DateTime fixedDailyTime = new DateTime();
        fixedDailyTime = Convert.ToDateTime(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("fixedDailyTime"));
        string url = "http://www.melnorix.example/Hook/Daily/displayDailyScores.php?year="+fixedDailyTime.Year+"&month="+fixedDailyTime.Month+"&day="+fixedDailyTime.Day;

        WWW www = new WWW(url);
        yield return www;

        if (www.error == null) {

			Highscores dailyHighscoreTable = Newtonsoft.Json.JsonConvert.DeserializeObject<Highscores>(www.text);

            // JsonConvert returns null for a "null" or blank body, which is reported as an empty
            // table.
            if (dailyHighscoreTable == null) {

                errorText.SetText(LanguageManager.GetText("error.highscores.empty"));

            } else {

                int xPos = 640;
                int yPos = -100;

                for (int i = 0; i < dailyHighscoreTable.scores.Count; i++)
                {
                    ResultItemController highscoreItem = Instantiate(resultItemPrefab).GetComponent<ResultItemController>();
                    highscoreItem.transform.parent = content;
                    highscoreItem.transform.localPosition = new Vector3(xPos, yPos, 101);

                    highscoreItem.MoveToLayer(bg.SortingOrder);

                    highscoreItem.rankText.SetText((i+1)+".");
                    highscoreItem.playerText.SetText(dailyHighscoreTable.scores[i].playername);
                    highscoreItem.scoreText.SetText(dailyHighscoreTable.scores[i].score.ToString());
                    highscoreItem.depthText.SetText(dailyHighscoreTable.scores[i].depth.ToString());

                    yPos -= 180;
                }

                if (dailyHighscoreTable.scores.Count > 0) {
                    scrollUI.CalculateContentLength(20);
                    errorText.SetText(string.Empty);
                } else {
                    errorText.SetText(LanguageManager.GetText("error.highscores.empty"));
                }
            }
        } else {
            errorText.SetText(LanguageManager.GetText("error.highscores.load"));
        }

        yield return null;
    }

    /// <summary>
    /// true: stops the game music, starts the results music and slides the panel to half a screen
    /// height down in 0.3s; after the slide it shakes the camera, spawns pooled particles and fades
    /// the overlay to half alpha. false: fades the overlay out, moves the panel up to y 2000 and
    /// destroys it.
    /// </summary>
    IEnumerator CoToggle(bool active)
    {
        if (active == true)
		{
            AudioController.Stop("gameMusic");
            AudioController.Play("resultMusic");
            transform.DOLocalMove(new Vector3(0.0f, -(UIUtility.GetScreenHeight()/2), -3.0f), 0.3f).SetEase(Ease.InQuad);
            // The wait matches the 0.3s tween, so the shake and particles start when the panel
            // lands.
            yield return new WaitForSeconds(0.3f);
            GameController.Instance.Shake(12.0f, 0.2f);
            SortingLayerExposed menuParitce = PathologicalGames.PoolManager.Pools["Pool"].Spawn("MenuParticles").GetComponent<SortingLayerExposed>();
            menuParitce.transform.parent = transform;
            menuParitce.transform.localPosition = Vector3.zero;
            // Particles draw 10 above bg so they appear over the panel contents.
            menuParitce.UpdateOrder(bg.SortingOrder + 10);
            Holoville.HOTween.HOTween.To(overlay,1.0f,"color",new Color(overlay.color.r,overlay.color.g,overlay.color.b,0.5f),false,Holoville.HOTween.EaseType.EaseOutSine,0.0f);
        }else{
            Holoville.HOTween.HOTween.To(overlay,0.2f,"color",new Color(overlay.color.r,overlay.color.g,overlay.color.b,0.0f),false,Holoville.HOTween.EaseType.EaseOutSine,0.0f);
            // Each wait matches the tween before it, so the panel is destroyed only after it is
            // off screen.
            yield return new WaitForSeconds(0.2f);
            transform.DOLocalMove(new Vector3(0.0f, 2000.0f, -3.0f), 0.5f).SetEase(Ease.OutSine);
            yield return new WaitForSeconds(0.5f);
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Sets hasInternet and always sets internetCheckDone. When the device reports no reachability
    /// it sets both flags without yielding; otherwise it loads a public page and treats any request
    /// error as offline.
    /// </summary>
    IEnumerator CoCheckInternet()
    {
        //check network reachability
        if(Application.internetReachability == NetworkReachability.NotReachable) {
            hasInternet = false;
            internetCheckDone = true;
            Debug.Log("no network");
        } else {
            //check server reachability and lag
            WWW www = new WWW("http://www.google.com");
            yield return www;
            // Every branch, including the catch, sets internetCheckDone so the waiting upload
            // coroutine can continue.
            try {
                if(string.IsNullOrEmpty(www.error) == false) {
                    hasInternet = false;
                    internetCheckDone = true;
                } else {
                    hasInternet = true;
                    internetCheckDone = true;
                }
            } catch {
                //www.error throwes exception when no reachability
                hasInternet = false;
                internetCheckDone = true;
            }
        }
    }
}
