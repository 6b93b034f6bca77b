/*
 * Shows a sliding menu with the time left until the end of the day and a list of the daily high
 * scores. Display fills the countdown text and starts CoToggle(true), which slides the menu in,
 * adds particles and then starts CoDisplayDailyScores to fetch and lay out one row per score. The
 * close button sends "Close", which hides the list and runs CoToggle(false) to slide the menu out,
 * turn the main menu's button colliders back on and destroy the menu.
 */
using UnityEngine;
using System;
using System.Text;
using Newtonsoft.Json;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;

public class DailyResultMenuController : MonoBehaviour
{
	public tk2dTextMesh descText;
	public tk2dUIItem closeButton;
	public tk2dTextMesh errorText;
	public tk2dUIScrollableArea scrollUI;
	public Transform content;
	public GameObject resultItemPrefab;
	public GameObject MenuParticlePrefab;

	public void Display(DateTime time)
	{
		name = "DailyResultMenu";

		// The click is delivered by method name, so renaming Close breaks the button.
		closeButton.sendMessageTarget = gameObject;
		closeButton.SendMessageOnClickMethodName = "Close";

		errorText.SetText(LanguageManager.GetText("error.loading.highscores"));

		string desc = LanguageManager.GetText("error.done");
		desc += "\n";

		TimeSpan diff = new TimeSpan();
		// Counts down to 23:59:59 of the same day as time; for 18:30:00 the text reads "5h 29m
		// 59s".
		DateTime endTime = new DateTime(time.Year, time.Month, time.Day, 23, 59, 59);
		diff = endTime - time;

		desc += diff.Hours + "h " + diff.Minutes + "m " + diff.Seconds + "s";

		descText.SetText(desc);

		StartCoroutine(CoToggle(true));
	}

	IEnumerator CoDisplayDailyScores()
	{
		errorText.SetText(LanguageManager.GetText("error.loading"));

		DateTime fixedDailyTime = new DateTime();
		// The day comes from the stored fixedDailyTime string, so scores are requested for that
		// saved day and not for today.
		fixedDailyTime = Convert.ToDateTime(ObscuredPrefs.GetString("fixedDailyTime"));
		string url = "http://www.scores.example/Hook/Daily/displayDailyScores.php?year=" + fixedDailyTime.Year + "&month=" + fixedDailyTime.Month + "&day=" + fixedDailyTime.Day;

		WWW www = new WWW(url);
		yield return www;

		if (www.error == null)
		{
			Highscores dailyHighscoreTable = JsonConvert.DeserializeObject<Highscores>(www.text);
			if (dailyHighscoreTable != null)
			{
				// Rows start at x 640, y -100 and step down 180 each, so the third row sits at y
				// -460.
				int x = 640;
				int y = -100;

				for (int i = 0; i < dailyHighscoreTable.scores.Count; i++)
				{
					ResultItemController highscoreItem = Instantiate(resultItemPrefab).GetComponent<ResultItemController>();
					highscoreItem.transform.parent = content;
					highscoreItem.transform.localPosition = new Vector3(x, y, 12);
					// Rows take the description's sorting order so they draw in the same layer as
					// the menu.
					highscoreItem.MoveToLayer(descText.SortingOrder);

					highscoreItem.rankText.SetText((i + 1) + ".");
					highscoreItem.playerText.SetText(dailyHighscoreTable.scores[i].playername);
					highscoreItem.scoreText.SetText(dailyHighscoreTable.scores[i].score.ToString());
					highscoreItem.depthText.SetText(dailyHighscoreTable.scores[i].depth.ToString());

					y -= 180;
				}

				if (dailyHighscoreTable.scores.Count > 0)
				{
					// The scroll area is measured only after all rows exist, so its length covers
					// every row.
					scrollUI.CalculateContentLength();
					errorText.SetText(string.Empty);
				}
				else
				{
					errorText.SetText(LanguageManager.GetText("error.highscores.empty"));
				}
			}
			else
			{
				errorText.SetText(LanguageManager.GetText("error.highscores.empty"));
			}
		}
		else
		{
			errorText.SetText(LanguageManager.GetText("error.highscores.load"));
		}
		yield return null;
	}

	void Close()
	{
		content.gameObject.SetActive(false);
		StartCoroutine(CoToggle(false));
	}

	public IEnumerator CoToggle(bool display)
	{
		if (display)
		{
			AudioController.Play("menuAppear");

			// Slides to minus half the screen height, e.g. -960 on a 1920 high screen, then waits
			// the same 0.3 seconds before adding particles and loading scores.
			transform.DOLocalMove(new Vector3(0, -(UIUtility.GetScreenHeight() / 2), 0), 0.3f).SetEase(Ease.InQuad);

			yield return new WaitForSeconds(0.3f);

			SortingLayerExposed mP = Instantiate(MenuParticlePrefab).GetComponent<SortingLayerExposed>();
			mP.transform.parent = transform;
			mP.transform.localPosition = Vector3.zero;
			mP.UpdateOrder(101);

			StartCoroutine(CoDisplayDailyScores());
		}
		else
		{
			transform.DOLocalMove(new Vector3(0, 3000, 0), 0.3f).SetEase(Ease.InOutSine);

			// Waits a little longer than the 0.3 second slide so the menu is off screen before it
			// is destroyed.
			yield return new WaitForSeconds(0.4f);

			ToggleMainUIInteraction(true);
			Destroy(gameObject);
		}
	}

	void ToggleMainUIInteraction(bool active)
	{
		// Each object tagged "button" needs a BoxCollider, and the flag switches its clicks on or
		// off.
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("button");

		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i].GetComponent<BoxCollider>().enabled = active;
		}
	}
}
