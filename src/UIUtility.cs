/*
 * Static UI helpers that enable button colliders by tag, pick a reference resolution from the
 * screen's aspect ratio and shake an object.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;

public class UIUtility : MonoBehaviour {

	public static bool canShake = true;
	public static void ToggleButtons(bool active){
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("button");
		foreach(GameObject button in buttons){
			button.GetComponent<BoxCollider>().enabled = active;
		}
	}

	public static int GetScreenWidth(){
		if(GetScreenHeight() == 2272 || GetScreenHeight() == 1920)
			return 1280;
		else
			return 1536;
	}

	public static Vector2 GetDesktopDimensions(){
		return new Vector2(Screen.width * 3f, Screen.height * 3f);
	}

	public static int GetScreenHeight(){
		float ratio = (float)Screen.height / (float)Screen.width;
		// Height over width, rounded to one decimal. A 768-wide, 1024-tall screen gives 1.3 and
		// picks 1920; a 1080-wide, 1920-tall screen gives 1.8 and picks 2272.
		ratio = Mathf.Round(ratio * 10) / 10;

		int height = 2272;
		//4:3
		if(ratio <= 1.5f)
			height = 1920;

		return height;
	}
	
	public static IEnumerator CoShake(float magnitude, float duration, GameObject anker){
		// The static flag lets only one shake run at a time; a call made during a shake ends at
		// once without moving anything.
		if(canShake)
		{
			canShake = false;
			float elapsed = 0.0f;
			Vector3 originalCamPos = anker.transform.localPosition;

			while(elapsed < duration){
				elapsed += Time.deltaTime;
				
				float percentComplete = elapsed / duration;
				// Full strength for the first 75% of the duration, then a linear fade: at 87.5%
				// the damper is 0.5, and at the end it is 0.
				float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);
				
				float x = Random.value * 2.0f - 1.0f;
				float y = Random.value * 2.0f - 1.0f;
				x *= magnitude * damper;
				y *= magnitude * damper;
				
				anker.transform.localPosition = new Vector3(originalCamPos.x + x, originalCamPos.y + y, originalCamPos.z);
				
				yield return null;
			}
			anker.transform.localPosition = originalCamPos;
			canShake = true;
		}
	}

}
