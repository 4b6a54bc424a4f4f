using UnityEngine;

/// <summary>
/// A chapter of the story: its main map scene, its missions and the rewards of its repeatable gang
/// fights and parkour runs (start + done count * increase). Scene data held by SceneLoader.
/// </summary>
[System.Serializable]
public class Chapter
{
    public string nameKey = "";
    public string descriptionKey = "";
    public string sceneFileName = "";
    public Mission[] missions = new Mission[0];

    // Set by SceneLoader.MarkChaptersAndMissions from the save.
    public bool isCompleted;

    public int gangRewardAkceStart;
    public int gangRewardAkceIncrease;
    public int gangRewardExperStart;
    public int gangRewardExperIncrease;

    public int parkourRewardAkceStart;
    public int parkourRewardAkceIncrease;
    public int parkourRewardExperStart;
    public int parkourRewardExperIncrease;

    public int parkoursInThisChapter;
}
