/*
 * Asks for a user name, keeps only its letters and digits, saves it and asks dailyController for
 * an ID. Setup slides the menu in; the OK button saves and slides it out, while the close button
 * stores an empty fixedDailyTime and slides the menu out with the main buttons turned back on.
 */
using UnityEngine;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Text.RegularExpressions;
using DG.Tweening;

public class UsernameMenuController : MonoBehaviour
{
	string usernameInput;

	public tk2dUITextInput textInput;
	public tk2dUIItem okButton;
	public tk2dUIItem closeButton;
	public tk2dTextMesh descText;
	public bool usernameInputDone;
	public GameObject MenuParticlePrefab;
	public DailyController dailyController;

	void Start()
	{
		textInput.SendMessageTarget = gameObject;
		textInput.SendMessageOnTextChangeMethodName = "UpdateInputText";

		okButton.sendMessageTarget = gameObject;
		okButton.SendMessageOnClickMethodName = "SaveUserName";

		closeButton.sendMessageTarget = gameObject;
		closeButton.SendMessageOnClickMethodName = "Close";

		descText.SetText(LanguageManager.GetText("daily.username.desc"));
	}

	void Close()
	{
		ObscuredPrefs.SetString("fixedDailyTime", string.Empty);
		ObscuredPrefs.Save();

		StartCoroutine(CoToggleMenu(false, true));
	}

	public void Setup()
	{
		StartCoroutine(CoToggleMenu(true));
	}

	void UpdateInputText()
	{
		// Kept in step with every text change, though SaveUserName reads the field again.
		usernameInput = textInput.Text;
	}

	void SaveUserName()
	{
		usernameInput = textInput.Text;
		if (!string.IsNullOrEmpty(usernameInput))
		{
			// Whitespace goes first, then everything outside the letters a to z, A to Z and
			// digits, so "Ana Lee_42!" becomes "AnaLee42".
			string withoutWhitespace = Regex.Replace(usernameInput, @"\s+", string.Empty);
			string regexStr = Regex.Replace(withoutWhitespace, @"[^0-9a-zA-Z]+", string.Empty);
			// A name that cleans to nothing is not taken; the menu stays open.
			if (string.IsNullOrEmpty(regexStr))
				return;
			ObscuredPrefs.SetString("username", regexStr);
			ObscuredPrefs.Save();
			usernameInputDone = true;
			// The ID request runs on dailyController because this menu is destroyed shortly after
			// and any coroutine it owned would stop with it.
			dailyController.StartCoroutine(dailyController.CoGetID());
			StartCoroutine(CoToggleMenu(false));
		}
	}

	IEnumerator CoToggleMenu(bool display, bool close = false)
	{
		if (display)
		{
			AudioController.Play("menuAppear");

			transform.DOLocalMove(new Vector3(0, -(UIUtility.GetScreenHeight() / 2), 0), 0.3f).SetEase(Ease.InQuad);

			yield return new WaitForSeconds(0.3f);

			SortingLayerExposed mP = Instantiate(MenuParticlePrefab).GetComponent<SortingLayerExposed>();
			mP.transform.parent = transform;
			mP.transform.localPosition = Vector3.zero;
			mP.UpdateOrder(101);
		}
		else
		{
			transform.DOLocalMove(new Vector3(0, 2000, 0), 0.4f).SetEase(Ease.OutBack);

			yield return new WaitForSeconds(0.5f);

			// Only the close path turns the buttons back on; after a save they stay off here.
			if (close)
			{
				UIUtility.ToggleButtons(true);
			}

			Destroy(gameObject);
		}
	}
}
