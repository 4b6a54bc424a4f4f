using UnityEngine;

/// <summary>
/// A mission of a chapter: its scene, its entry requirements and its base rewards. Scene data held
/// by SceneLoader through Chapter.missions.
/// </summary>
[System.Serializable]
public class Mission
{
    public string nameKey = "";
    public string descriptionKey = "";
    public string sceneFile = "";

    // Set by SceneLoader.MarkChaptersAndMissions from the save.
    public bool isCompleted;

    public int requiredGangsCleared;
    public int requiredParkoursDone;
    public int requiredIntel;

    public int rewardAkce;
    public int rewardExper;
}
