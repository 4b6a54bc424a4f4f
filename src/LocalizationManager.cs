using UnityEngine;
using System;
using UnityEngine.Assertions;

[Serializable]
public class LocalizationData
{
    public LocalizationItem[] items;
}

[Serializable]
public class LocalizationItem
{
    public string key;
    public string value;
}


/// <summary>
/// Sets a UI Text's content from a key once at Start; later language changes do not update it.
/// </summary>
public class LocalizedText:MonoBehaviour
{
	public string key;

	void Start() {
		if(LocalizationManager.instance == null) {
			Debug.Log("LocalizationManager instance is null");
			return;
		}

		var text = GetComponent<UnityEngine.UI.Text>();
		if(text) {
			text.text = LocalizationManager.instance.GetLocalizedValue(key);
		} else {
			Debug.Log("LocalizedText with key: "+key+" doesn't have a Text component.");
		}
	}
}
