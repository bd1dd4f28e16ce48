/*
 * Sets up the global object. If no N5Application instance is registered it instantiates the global
 * prefab, optionally wipes all PlayerPrefs while showing a warning text, and then destroys its own
 * object.
 */
using UnityEngine;
using UnityEngine.UI;

public class N5SceneStarter : MonoBehaviour {
    public bool clearPlayerPref = false;
    public GameObject prefabGlobal;
    public Text textClearPrefabWarning;

	void Awake ()
	{
		if (N5Application.Static == null)
		{
			GameObject gameObj = GameObject.Instantiate(prefabGlobal);
			gameObj.name = "01.Global";
		}

        if (clearPlayerPref == true)
        {
            if (textClearPrefabWarning)
            {
                textClearPrefabWarning.gameObject.SetActive(true);
            }
            PlayerPrefs.DeleteAll();
            Debug.LogError("clearPlayerPref is on.. will delete player pref Data..");
        }

		// Removing itself keeps this setup from running again in the same scene; the
		// N5Application.Static check skips the prefab whenever an instance already exists.
		GameObject.Destroy(gameObject);
	}
}
