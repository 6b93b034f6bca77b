/*
 * Drives the in-game HUD and the five action buttons for the game controller in GC. Awake binds
 * each tk2d button to a handler on this object by method name, localizes the labels, shifts the
 * anchors for some screen heights, and sets up the initial button look. UpdateUI redraws hearts,
 * depth and the kill chain from GC, and UpdateButtonUI refreshes the leap label and the throw
 * label's opacity. Each Toggle handler runs only while GC.canTap is set and the game is not
 * paused. It sets GC.activeAction and then calls ToggleActiveButton, which resets all buttons and
 * draws the active one as pressed with pooled particles. In tutorial mode only certain tutorial
 * steps let a handler act, and some steps advance the tutorial.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;

public class UIController : MonoBehaviour {

    public GameController GC;

    public tk2dUIItem restartButton;

    public tk2dUIItem shieldButton;
    public tk2dUIItem hookButton;
    public tk2dUIItem throwButton;
    public tk2dUIItem dashButton;
    public tk2dUIItem leapButton;
    public tk2dTextMesh shieldButtonText;
    public tk2dTextMesh hookButtonText;
    public tk2dTextMesh throwButtonText;
    public tk2dTextMesh dashButtonText;
    public tk2dTextMesh leapButtonText;
    public tk2dSlicedSprite shieldButtonSprite;
    public tk2dSlicedSprite hookButtonSprite;
    public tk2dSlicedSprite throwButtonSprite;
    public tk2dSlicedSprite dashButtonSprite;
    public tk2dSlicedSprite leapButtonSprite;

    public tk2dTextMesh depthText;
    public tk2dTextMesh killText;

    public tk2dSprite depthIcon;

    /// <summary>
    /// Kill-chain display slots. UpdateUI indexes them up to GC.killChain, so the list needs at
    /// least that many entries.
    /// </summary>
    public System.Collections.Generic.List<tk2dSprite> skullIcons = new System.Collections.Generic.List<tk2dSprite>();

    /// <summary>
    /// Health display slots. UpdateUI indexes them up to GC.playerHealth, so the list needs at
    /// least that many entries.
    /// </summary>
    public System.Collections.Generic.List<tk2dSprite> heartIcons = new System.Collections.Generic.List<tk2dSprite>();

    public Transform buttonAnchor;
    public Transform boardAnchor;

    public GameObject buttonParticlesPrefab;



    /// <summary>
    /// The click targets are set as method-name strings, so the private handlers below are reached
    /// only through these names, and renaming one breaks its button without a compile error.
    /// </summary>
    void Awake()
    {
        restartButton.sendMessageTarget = this.gameObject;
        restartButton.SendMessageOnClickMethodName = "Pause";

        shieldButton.sendMessageTarget = this.gameObject;
        shieldButton.SendMessageOnClickMethodName = "ToggleShield";

        hookButton.sendMessageTarget = this.gameObject;
        hookButton.SendMessageOnClickMethodName = "ToggleHook";

        throwButton.sendMessageTarget = this.gameObject;
        throwButton.SendMessageOnClickMethodName = "ToggleThrow";

        dashButton.sendMessageTarget = this.gameObject;
        dashButton.SendMessageOnClickMethodName = "ToggleDash";

        leapButton.sendMessageTarget = this.gameObject;
        leapButton.SendMessageOnClickMethodName = "ToggleLeap";



        shieldButtonText.SetText(LanguageManager.GetText("button.shield"));
        hookButtonText.SetText(LanguageManager.GetText("button.hook"));
        throwButtonText.SetText(LanguageManager.GetText("button.throw"));
        dashButtonText.SetText(LanguageManager.GetText("button.dash"));
        leapButtonText.SetText(LanguageManager.GetText("button.leap"));

        UpdateButtonUI();

        // Both anchors move down together for specific screen heights: 120 units when the height
        // is 2272, and 48 when it is 2048 or 1024. Any other height keeps the scene layout.
        if (UIUtility.GetScreenHeight() == 2272)
        {
            buttonAnchor.transform.localPosition = new Vector3(buttonAnchor.transform.localPosition.x, buttonAnchor.transform.localPosition.y - 120, buttonAnchor.transform.localPosition.z);
            boardAnchor.transform.localPosition = new Vector3(boardAnchor.transform.localPosition.x, boardAnchor.transform.localPosition.y - 120, boardAnchor.transform.localPosition.z);
        }
        else if (UIUtility.GetScreenHeight() == 2048 || UIUtility.GetScreenHeight() == 1024)
        {
            buttonAnchor.transform.localPosition = new Vector3(buttonAnchor.transform.localPosition.x, buttonAnchor.transform.localPosition.y - 48, buttonAnchor.transform.localPosition.z);
            boardAnchor.transform.localPosition = new Vector3(boardAnchor.transform.localPosition.x, boardAnchor.transform.localPosition.y - 48, boardAnchor.transform.localPosition.z);
        }

        // Tutorial mode hides the depth counter and its icon.
        if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("gameMode") == "tutorial")
        {
            depthText.gameObject.SetActive(false);
            depthIcon.gameObject.SetActive(false);
        }


        // Draws the initial pressed state from GC.activeAction. This comes after UpdateButtonUI so
        // that the throw label's dimmed alpha is already set and kept.
        ToggleActiveButton();
    }


    /// <summary>
    /// The pause menu is taken from the "Pool" pool and placed under GC.gameAnchor at (0, 1600,
    /// -3). Tapping is ignored while input is blocked or a pause is already active.
    /// </summary>
    public void Pause()
    {
        if (GC.canTap && !GC.isPause)
        {
            GameObject pauseObject = PoolManager.Pools["Pool"].Spawn("PauseMenu").gameObject;
            PauseMenuController pauseMenu = pauseObject.GetComponent<PauseMenuController>();
            pauseMenu.transform.parent = GC.gameAnchor;
            pauseMenu.transform.localPosition = new Vector3(0, 1600, -3);
            pauseMenu.name = "PauseMenu";
            pauseMenu.Display();
        }
    }






    /// <summary>
    /// Every heart is set empty first, then the first playerHealth are filled. For example, health
    /// 2 with three icons gives full, full, empty. This removes hearts lost since the last call.
    /// </summary>
    public void UpdateUI()
    {
        foreach (tk2dSprite item in heartIcons)
        {
            item.SetSprite("heartEmpty");
        }

        for(int i = 0; i< GC.playerHealth; i++)
        {
            heartIcons[i].SetSprite("heartFull");
        }


        int dispDepth = GC.depth;
        // Expert mode shows depth offset by 6, so a GC.depth of 9 displays as "3/10".
        if(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("gameMode") == "expert")
        {
            dispDepth -= 6;
        }

        depthText.text = dispDepth + "/10";
        depthText.Commit();

        foreach (tk2dSprite item in skullIcons)
        {
            item.SetSprite("skullEmpty");
        }

        // All filled skulls turn gold only when the chain is exactly 3; a chain of 2 shows two
        // normal skulls and one empty. killText shows the best chain, not the current one.
        for (int i = 0; i < GC.killChain; i++)
        {
            if(GC.killChain == 3)
            {
                skullIcons[i].SetSprite("skullGold");
            }
            else
            {
                skullIcons[i].SetSprite("skullNormal");
            }            
        }

        killText.text = GC.maxChainedKill.ToString();
        killText.Commit();

    }



    /// <summary>
    /// Refreshes the leap label and the throw label's opacity from game state.
    /// </summary>
    public void UpdateButtonUI()
    {
        if(GC.canLeapStun)
        {
            leapButtonText.SetText(LanguageManager.GetText("button.leap.stun"));
        }
        else
        {
            leapButtonText.SetText(LanguageManager.GetText("button.leap"));
        }

        // The throw label is dimmed to alpha 0.2 only when a player exists and has no shield. With
        // no player it stays at full opacity.
        if(GC.player && !GC.player.hasShield)
        {
            throwButtonText.color = new Color(throwButtonText.color.r, throwButtonText.color.g, throwButtonText.color.b, 0.2f);
        }
        else
        {
            throwButtonText.color = new Color(throwButtonText.color.r, throwButtonText.color.g, throwButtonText.color.b, 1);
        }
    }



    /// <summary>
    /// Dash and shield share one slot at x = -384, with y taken from the hook button. The button
    /// not in use is moved out to x = -3000, so only one of the pair shows.
    /// </summary>
    public void ToggleDashButton(bool isActive)
    {
        if(isActive)
        {
            dashButton.transform.localPosition = new Vector3(-384, hookButton.transform.localPosition.y, dashButton.transform.localPosition.z);
            shieldButton.transform.localPosition = new Vector3(-3000, shieldButton.transform.localPosition.y, shieldButton.transform.localPosition.z);

        }
        else
        {
            dashButton.transform.localPosition = new Vector3(-3000, dashButton.transform.localPosition.y, dashButton.transform.localPosition.z);
            shieldButton.transform.localPosition = new Vector3(-384, hookButton.transform.localPosition.y, shieldButton.transform.localPosition.z);
        }
    }





    /// <summary>
    /// Redraws all five buttons in two passes. First every button is set to its raised look, then
    /// only the button for GC.activeAction gets the pressed look. A button that was pressed earlier
    /// is therefore always released. The two arrays must keep the same shield, hook, throw, dash,
    /// leap order, because the switch below picks sprites by index.
    /// </summary>
    public void ToggleActiveButton()
    {

        tk2dSlicedSprite[] buttonSprites = { shieldButtonSprite, hookButtonSprite, throwButtonSprite, dashButtonSprite, leapButtonSprite };
        tk2dTextMesh[] buttonTexts = { shieldButtonText, hookButtonText, throwButtonText, dashButtonText, leapButtonText };



        foreach (tk2dTextMesh item in buttonTexts)
        {
            item.transform.localPosition = new Vector3(0, 30, 0);

            // The label colour comes from bytes and is converted to 0–1 floats. Alpha is copied
            // from the current colour so the throw label's dimming from UpdateButtonUI survives
            // the reset.
            Color32 newColor = new Color32(231, 207, 175, 255);
            Color convertedColor = newColor;
            item.color = new Color(convertedColor.r, convertedColor.g, convertedColor.b, item.color.a);
        }


        for (int i = 0; i < buttonSprites.Length; i++)
        {
            string spriteToDisplay = "buttonGameUp";

            // Shield and dash use the same raised sprite, and hook, throw and leap each have their
            // own variant. The pressed sprites in the second switch follow the same pattern.
            switch(i){

                case 0:
                    spriteToDisplay = "buttonGameUp";
                    break;
                case 1:
                    spriteToDisplay = "buttonGameUp1";
                    break;
                case 2:
                    spriteToDisplay = "buttonGameUp2";
                    break;
                case 3:
                    spriteToDisplay = "buttonGameUp";
                    break;
                case 4:
                    spriteToDisplay = "buttonGameUp3";
                    break;

            
            }


            buttonSprites[i].SetSprite(spriteToDisplay);
            // The raised state is y -10 and size 295×220, with the label at y 30. The pressed
            // state below is y -26 and 295×188, with the label at y 6, so a press drops the sprite
            // by 16 units, shortens it by 32 and moves the label down by 24.
            buttonSprites[i].transform.localPosition = new Vector3(buttonSprites[i].transform.localPosition.x, -10, 0);

            buttonSprites[i].dimensions = new Vector2(295, 220);
        }
        
        switch (GC.activeAction)
        {
            case GameController.ActiveAction.shield:

                shieldButtonSprite.SetSprite("buttonGamePressed");
                shieldButtonSprite.transform.localPosition = new Vector3(shieldButtonSprite.transform.localPosition.x, -26, 0);
                shieldButtonSprite.dimensions = new Vector2(295, 188);
                shieldButtonText.transform.localPosition = new Vector3(0, 6, 0);

                Color32 shieldTextColor = new Color32(255, 208, 65, 255);
                // Assigning the Color32 sets alpha to 1, so a pressed button's label is always
                // fully opaque, even if it was dimmed before.
                shieldButtonText.color = shieldTextColor;

                StartCoroutine(DisplayButtonParticles(shieldButtonSprite));


                break;

            case GameController.ActiveAction.hook:

                hookButtonSprite.SetSprite("buttonGamePressed1");
                hookButtonSprite.transform.localPosition = new Vector3(hookButtonSprite.transform.localPosition.x, -26, 0);
                hookButtonSprite.dimensions = new Vector2(295, 188);
                hookButtonText.transform.localPosition = new Vector3(0, 6, 0);

                Color32 hookTextColor = new Color32(255, 208, 65, 255);
                hookButtonText.color = hookTextColor;

                StartCoroutine(DisplayButtonParticles(hookButtonSprite));


                break;

            case GameController.ActiveAction.throwShield:

                throwButtonSprite.SetSprite("buttonGamePressed2");
                throwButtonSprite.transform.localPosition = new Vector3(throwButtonSprite.transform.localPosition.x, -26, 0);
                throwButtonSprite.dimensions = new Vector2(295, 188);
                throwButtonText.transform.localPosition = new Vector3(0, 6, 0);
                
                Color32 throwTextColor = new Color32(255, 208, 65, 255);
                throwButtonText.color = throwTextColor;

                StartCoroutine(DisplayButtonParticles(throwButtonSprite));


                break;

            case GameController.ActiveAction.leap:

                leapButtonSprite.SetSprite("buttonGamePressed3");
                leapButtonSprite.transform.localPosition = new Vector3(leapButtonSprite.transform.localPosition.x, -26, 0);
                leapButtonSprite.dimensions = new Vector2(295, 188);
                leapButtonText.transform.localPosition = new Vector3(0, 6, 0);

                Color32 leapTextColor = new Color32(255, 208, 65, 255);
                leapButtonText.color = leapTextColor;

                StartCoroutine(DisplayButtonParticles(leapButtonSprite));


                break;

            case GameController.ActiveAction.dash:

                dashButtonSprite.SetSprite("buttonGamePressed");
                dashButtonSprite.transform.localPosition = new Vector3(dashButtonSprite.transform.localPosition.x, -26, 0);
                dashButtonSprite.dimensions = new Vector2(295, 188);
                dashButtonText.transform.localPosition = new Vector3(0, 6, 0);

                Color32 dashTextColor = new Color32(255, 208, 65, 255);
                dashButtonText.color = dashTextColor;

                StartCoroutine(DisplayButtonParticles(dashButtonSprite));

                break;
        }
        
        

    }



    /// <summary>
    /// Spawns a pooled particle burst over the pressed button and returns it to the pool after one
    /// second. Each press starts its own coroutine, so quick presses can leave several bursts live
    /// at once.
    /// </summary>
    IEnumerator DisplayButtonParticles(tk2dSlicedSprite buttonSprite)
    {
        ParticleSystem buttonParticles = PoolManager.Pools["Pool"].Spawn("ButtonParticles").GetComponent<ParticleSystem>();


        buttonParticles.transform.position = buttonSprite.transform.position;
        buttonParticles.startColor = new Color32( 71 , 57, 51 , 255 );
        // The emitter box matches the button's rendered size in world units (twice the bounds
        // extents), so particles cover the whole button.
        Vector3 boxSize = new Vector3(buttonSprite.GetComponent<Renderer>().bounds.extents.x * 2, buttonSprite.GetComponent<Renderer>().bounds.extents.y * 2, 0);
        ParticleSystem.ShapeModule shape = buttonParticles.shape;
        shape.box = boxSize;

        // Sorting order is set 5 above the button so the particles draw over it.
        buttonParticles.GetComponent<SortingLayerExposed>().UpdateOrder(buttonSprite.SortingOrder + 5);

        // A new random seed, followed by Clear and Play, keeps a reused pooled system from
        // replaying the previous pattern or old particles.
        buttonParticles.randomSeed = (uint)(Random.Range(0, 999999));
        buttonParticles.Clear();
        buttonParticles.Play();

        yield return new WaitForSeconds(1f);


        PoolManager.Pools["Pool"].Despawn(buttonParticles.transform, PoolManager.Pools["Pool"].transform);
    }




    /// <summary>
    /// Switches to shield when it is not already active and the player has a shield.
    /// </summary>
    void ToggleShield(){

        if (GC.canTap && !GC.isPause)
        {
            // Leaving leap mode hides the leap positions first, except at tutorial step 22, where
            // they stay shown. ToggleHook follows the same rule.
            if(GC.activeAction == GameController.ActiveAction.leap)
            {
                if(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("gameMode") == "tutorial")
                {
                    if(GC.tutorialController.tutorialStep != 22)
                    {
                        GC.interactionController.ToggleLeapPositions(false);
                    }
                }
                else
                {
                    GC.interactionController.ToggleLeapPositions(false);
                }
            }


            if(GC.activeAction != GameController.ActiveAction.shield && GC.player.hasShield)
            {
                if(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("gameMode") == "tutorial")
                {
                    // At step 2 the shield press advances the tutorial. Steps 18, 19, 23 and 26
                    // allow the switch without advancing, and every other tutorial step ignores
                    // the tap.
                    if(GC.tutorialController.tutorialStep == 2)
                    {
                        GC.tutorialController.tutorialStep++;
                        StartCoroutine(GC.tutorialController.CoNextTutorialStep());

                        GC.activeAction = GameController.ActiveAction.shield;
                        ToggleActiveButton();
                        StartCoroutine(GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.shield, 99));
                        AudioController.Play("drawShield");
                    }
                    else if(GC.tutorialController.tutorialStep == 18 || GC.tutorialController.tutorialStep == 19 || GC.tutorialController.tutorialStep == 23 || GC.tutorialController.tutorialStep == 26)
                    {
                        GC.activeAction = GameController.ActiveAction.shield;
                        ToggleActiveButton();
                        StartCoroutine(GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.shield, 99));
                        AudioController.Play("drawShield");
                    }
                }
                else
                {
                    GC.activeAction = GameController.ActiveAction.shield;
                    ToggleActiveButton();
                    StartCoroutine(GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.shield, 99));
                    AudioController.Play("drawShield");
                }


                
            }


        }
    }




    /// <summary>
    /// Switches to hook when it is not already active. Unlike shield, it does not require the
    /// player to have a shield.
    /// </summary>
    void ToggleHook()
    {
        if (GC.canTap && !GC.isPause)
        {
            if (GC.activeAction == GameController.ActiveAction.leap)
            {

                if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("gameMode") == "tutorial")
                {
                    if (GC.tutorialController.tutorialStep != 22)
                    {
                        GC.interactionController.ToggleLeapPositions(false);
                    }
                }
                else
                {
                    GC.interactionController.ToggleLeapPositions(false);
                }
            }

            if (GC.activeAction != GameController.ActiveAction.hook)
            {

                if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("gameMode") == "tutorial")
                {
                    // At step 12 tapping is blocked and text bubbles are cleared before the
                    // tutorial advances. Steps 18, 19 and 30 allow the switch without advancing,
                    // and other steps ignore it.
                    if (GC.tutorialController.tutorialStep == 12)
                    {
                        GC.canTap = false;
                        GC.tutorialController.RemoveAllTextBubbles();

                        GC.tutorialController.tutorialStep++;
                        StartCoroutine(GC.tutorialController.CoNextTutorialStep());

                        GC.activeAction = GameController.ActiveAction.hook;
                        ToggleActiveButton();
                        StartCoroutine(GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.hook, 99));
                        AudioController.Play("drawHook");
                    }
                    else if (GC.tutorialController.tutorialStep == 18 || GC.tutorialController.tutorialStep == 19 || GC.tutorialController.tutorialStep == 30)
                    {
                        GC.activeAction = GameController.ActiveAction.hook;
                        ToggleActiveButton();
                        StartCoroutine(GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.hook, 99));
                        AudioController.Play("drawHook");
                    }
                }
                else
                {
                    GC.activeAction = GameController.ActiveAction.hook;
                    ToggleActiveButton();
                    StartCoroutine(GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.hook, 99));
                    AudioController.Play("drawHook");
                }



            }


        }
    }


    /// <summary>
    /// The hasShield check in the outer guard means that without a shield nothing happens, not even
    /// leaving leap mode. Leap positions are hidden without the tutorial step 22 exception that
    /// shield and hook apply.
    /// </summary>
    void ToggleThrow()
    {
        if (GC.canTap && !GC.isPause && GC.player.hasShield)
        {
            
            if (GC.activeAction == GameController.ActiveAction.leap)
            {
                GC.interactionController.ToggleLeapPositions(false);
            }


            if (GC.activeAction != GameController.ActiveAction.throwShield && GC.player.hasShield)
            {
                if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("gameMode") == "tutorial")
                {
                    // In the tutorial only step 28 allows a throw. It clears bubbles and arrows,
                    // then advances the tutorial.
                    if (GC.tutorialController.tutorialStep == 28)
                    {
                        GC.tutorialController.RemoveAllTextBubbles();
                        GC.tutorialController.RemoveAllTutorialArrows();

                        GC.tutorialController.tutorialStep++;
                        StartCoroutine(GC.tutorialController.CoNextTutorialStep());

                        GC.activeAction = GameController.ActiveAction.throwShield;
                        ToggleActiveButton();
                        // Throw reuses the shield animation and the "drawShield" sound.
                        StartCoroutine(GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.shield, 99));
                        AudioController.Play("drawShield");
                    }
                }
                else
                {
                    GC.activeAction = GameController.ActiveAction.throwShield;
                    ToggleActiveButton();
                    StartCoroutine(GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.shield, 99));
                    AudioController.Play("drawShield");
                }



            }


        }
    }


    /// <summary>
    /// Dash is ignored during the whole tutorial. Outside it, selecting dash switches the player to
    /// the idle animation and plays no sound.
    /// </summary>
    void ToggleDash()
    {
        if (GC.canTap && !GC.isPause)
        {
            if(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("gameMode") != "tutorial")
            {
                if (GC.activeAction == GameController.ActiveAction.leap)
                {
                    GC.interactionController.ToggleLeapPositions(false);
                }

                if (GC.activeAction != GameController.ActiveAction.dash)
                {
                    GC.activeAction = GameController.ActiveAction.dash;
                    ToggleActiveButton();
                    StartCoroutine(GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.idle, 99));
                }

            }



        }
    }


    /// <summary>
    /// Leap positions are shown before ToggleActiveButton runs. Tapping leap while leap is already
    /// active does nothing, so the positions stay shown.
    /// </summary>
    void ToggleLeap()
    {
        if (GC.canTap && !GC.isPause)
        {
            if (GC.activeAction != GameController.ActiveAction.leap)
            {
                if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("gameMode") == "tutorial")
                {
                    // At step 20 tapping is blocked and bubbles are cleared before the tutorial
                    // advances. Step 26 allows leap without advancing, and other steps ignore it.
                    if (GC.tutorialController.tutorialStep == 20)
                    {
                        GC.canTap = false;
                        GC.tutorialController.RemoveAllTextBubbles();

                        GC.tutorialController.tutorialStep++;
                        StartCoroutine(GC.tutorialController.CoNextTutorialStep());

                        GC.activeAction = GameController.ActiveAction.leap;
                        GC.interactionController.ToggleLeapPositions(true);
                        ToggleActiveButton();
                        StartCoroutine(GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.leap, 99));
                        AudioController.Play("leap");
                    }
                    else if (GC.tutorialController.tutorialStep == 26)
                    {
                        GC.activeAction = GameController.ActiveAction.leap;
                        GC.interactionController.ToggleLeapPositions(true);
                        ToggleActiveButton();
                        StartCoroutine(GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.leap, 99));
                        AudioController.Play("leap");
                    }
                }
                else
                {
                    GC.activeAction = GameController.ActiveAction.leap;
                    GC.interactionController.ToggleLeapPositions(true);
                    ToggleActiveButton();
                    StartCoroutine(GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.leap, 99));
                    AudioController.Play("leap");
                }


            }
        }
    }





}
