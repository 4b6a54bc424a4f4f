/*
 * Maps keys to display strings loaded from a JSON list of key/value items in StreamingAssets.
 * LocalizationManager keeps one persistent instance, LoadLocalizedText fills its dictionary, and
 * GetLocalizedValue falls back to the key itself. Each LocalizedText writes its key's value into a
 * UI Text once, in Start, so the file must be loaded before those components start.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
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

/// <summary>
/// Made in the startup scene and kept across scenes. Loads one language file from StreamingAssets
/// synchronously, so it is ready as soon as LoadLocalizedText returns.
/// </summary>
public class LocalizationManager : MonoBehaviour
{
	public static LocalizationManager instance;

	private Dictionary<string, string> localizedText;
	private bool isReady = false;

	void Awake()
	{
		if(instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else if(instance != this)
		{
			Debug.Log("LocalizationManager already exists, removing the new one");
			// Destroy(this) removes only the duplicate component; its GameObject stays.
			Destroy(this);
		}
	}

	public void LoadLocalizedText(string fileName)
	{
		// Every call replaces the dictionary, dropping keys from any earlier file. Within one
		// file, a repeated key keeps its last value.
		localizedText = new Dictionary<string, string>();
		string filePath = Path.Combine(Application.streamingAssetsPath, fileName);

		if(File.Exists(filePath))
		{
			string dataAsJson = File.ReadAllText(filePath);
			LocalizationData loadedData = JsonUtility.FromJson<LocalizationData>(dataAsJson);
			for(int i = 0; i < loadedData.items.Length; i++)
			{
				localizedText[loadedData.items[i].key] = loadedData.items[i].value;
			}
			Debug.Log("Localized text loaded from " + fileName + ": " + localizedText.Count + " entries");
		}
		else
		{
			Debug.Log("Localized text file not found: " + filePath);
		}

		// Ready either way: a missing text shows its key.
		isReady = true;
	}

	public bool GetIsReady()
	{
		return isReady;
	}

	public string GetLocalizedValue(string key)
	{
		string value;
		if(key != null && localizedText != null && localizedText.TryGetValue(key, out value))
		{
			return value;
		}
		// A missing key comes back unchanged, and a null key returns null.
		return key;
	}
}
