/*
 * Lays out the title screen for the known screen heights and, when a pref asks for it, plays an
 * intro that starts each element off its place and glides it back. Start picks positions for
 * heights 1920, 2048 or 1024, and 2272; any other height keeps the positions set in the scene.
 * When the isUnlocked pref is true the buttons sit lower in each layout. Start clears showIntro
 * before running CoShowIntro, so the intro plays once each time that pref is set to true.
 */
using UnityEngine;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;

public class IntroController : MonoBehaviour
{
    public tk2dSprite logo;
    public tk2dSprite enyo;
    public tk2dSprite monstersMiddle;
    public tk2dSprite monstersFront;
    public Transform buttons;
    public tk2dSprite monstersFrontDesktop;
    public Transform desktop;

    void Start()
    {
        // GetScreenHeight is read again for each branch; heights 2048 and 1024 share one layout.
        if (UIUtility.GetScreenHeight() == 1920)
        {
            logo.transform.localPosition = new Vector3(0, -280, 0);
            enyo.transform.localPosition = new Vector3(-23, -554, 0);
            monstersFront.transform.localPosition = new Vector3(0, -1728, 0);
            monstersMiddle.transform.localPosition = new Vector3(49, -1545, 0);

            buttons.localPosition = new Vector3(0, 0, 0);

            // Unlocked players get the lower button row, e.g. y -211 instead of 0 at height 1920.
            if (ObscuredPrefs.GetBool("isUnlocked"))
            {
                buttons.localPosition = new Vector3(0, -211, 0);
            }
        }
        else if(UIUtility.GetScreenHeight() == 2048 || UIUtility.GetScreenHeight() == 1024)
        {
            logo.transform.localPosition = new Vector3(0, -280, 0);
            enyo.transform.localPosition = new Vector3(-23, -554, 0);
            monstersFront.transform.localPosition = new Vector3(0, -1728, 0);
            monstersMiddle.transform.localPosition = new Vector3(49, -1545, 0);

            buttons.localPosition = new Vector3(0, -118, 0);

            if (ObscuredPrefs.GetBool("isUnlocked"))
            {
                buttons.localPosition = new Vector3(0, -296, 0);
            }
        }
        else if (UIUtility.GetScreenHeight() == 2272)
        {
            logo.transform.localPosition = new Vector3(0, -372, 0);
            enyo.transform.localPosition = new Vector3(-23, -703, 0);
            monstersFront.transform.localPosition = new Vector3(0, -1765, 0);
            monstersMiddle.transform.localPosition = new Vector3(49, -1694, 0);

            buttons.localPosition = new Vector3(0, -353, 0);

            if (ObscuredPrefs.GetBool("isUnlocked"))
            {
                buttons.localPosition = new Vector3(0, -524, 0);
            }
        }
        if (ObscuredPrefs.GetBool("showIntro"))
        {
            ObscuredPrefs.SetBool("showIntro", false);
            StartCoroutine(CoShowIntro());
        }
    }

    IEnumerator CoShowIntro()
    {
        // The offset is applied in different amounts: logo 50 up, enyo 150 up, front monsters 100
        // down, middle monsters and buttons 150 down.
        int offset = 150;

        logo.transform.localPosition = new Vector3(logo.transform.localPosition.x, logo.transform.localPosition.y + (offset - 100), 0);
        enyo.transform.localPosition = new Vector3(enyo.transform.localPosition.x, enyo.transform.localPosition.y + offset, 0);
        monstersFront.transform.localPosition = new Vector3(monstersFront.transform.localPosition.x, monstersFront.transform.localPosition.y + (offset - 50) * -1, 0);
        monstersMiddle.transform.localPosition = new Vector3(monstersMiddle.transform.localPosition.x, monstersMiddle.transform.localPosition.y + offset * -1, 0);
        buttons.localPosition = new Vector3(buttons.localPosition.x, buttons.localPosition.y + offset * -1, 0);

        // Each target undoes its own shift, so after 3 seconds everything is back where Start put
        // it; at height 1920 the logo starts at -230 and ends at -280.
        logo.transform.DOLocalMove(new Vector3(logo.transform.localPosition.x, logo.transform.localPosition.y - (offset - 100), 0), 3f).SetEase(Ease.InOutSine);
        enyo.transform.DOLocalMove(new Vector3(enyo.transform.localPosition.x, enyo.transform.localPosition.y - offset, 0), 3f).SetEase(Ease.InOutSine);
        monstersMiddle.transform.DOLocalMove(new Vector3(monstersMiddle.transform.localPosition.x, monstersMiddle.transform.localPosition.y + offset, 0), 3f).SetEase(Ease.InOutSine);
        monstersFront.transform.DOLocalMove(new Vector3(monstersFront.transform.localPosition.x, monstersFront.transform.localPosition.y + (offset - 50), 0), 3f).SetEase(Ease.InOutSine);
        buttons.transform.DOLocalMove(new Vector3(buttons.transform.localPosition.x, buttons.transform.localPosition.y + offset, 0), 3f).SetEase(Ease.InOutSine);
        // The tweens run on their own; the coroutine only ends after one frame.
        yield return null;
    }
}
