/*
 * Loads the language file for the chosen language when the scene starts.
 */
using UnityEngine;

public class LanguageController : MonoBehaviour {
	public Language currentLanguage;
	
	void Start () {
		LanguageManager.LoadLanguageFile(currentLanguage);
	}
}
