/*
 * Error popup. Display names the object "DailyErrorMenu" so the back-button handler can find and
 * close it, wires the close button to Close, sets a localised message and slides the menu in.
 * Closing slides it off screen and then destroys it.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class DailyErrorController : MonoBehaviour {

    public enum DailyErrorType { nointernet, servererror }

    public tk2dUIItem closeButton;
    public tk2dTextMesh errorText;
    public GameObject MenuParticlePrefab;

    public void Close()
    {
        StartCoroutine(CoToggleMenu(false));
    }

    public void Display(DailyErrorType error)
    {
        this.name = "DailyErrorMenu";
        closeButton.sendMessageTarget = gameObject;
        closeButton.SendMessageOnClickMethodName = "Close";

        // The text key is built from the enum name, so servererror looks up
        // "daily.error.servererror".
        errorText.SetText(LanguageManager.GetText("daily.error." + error.ToString()));

        StartCoroutine(CoToggleMenu(true));
    }

    public IEnumerator CoToggleMenu(bool display)
    {
        if (display)
        {
            AudioController.Play("menuAppear");

            // Moves to a local y of minus half the screen height over 0.3 s. The particle effect
            // is added only once that move has finished.
            transform.DOLocalMove(new Vector3(0f, -(UIUtility.GetScreenHeight() / 2), 0f), 0.3f).SetEase(Ease.InQuad);

            yield return new WaitForSeconds(0.3f);

            SortingLayerExposed mP = Instantiate(MenuParticlePrefab).GetComponent<SortingLayerExposed>();
            // Parenting the particle to the menu means it is destroyed along with the menu.
            mP.transform.parent = transform;
            mP.transform.localPosition = Vector3.zero;
            mP.UpdateOrder(101);
        }
        else {

            transform.DOLocalMove(new Vector3(0f, 2000f, 0f), 0.4f).SetEase(Ease.OutBack);
            // The 0.5 s wait runs just past the 0.4 s slide, so the menu is off screen before it
            // is destroyed.
            yield return new WaitForSeconds(0.5f);
            Destroy(this.gameObject);
        }
    }
}
