using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StorySceneController : MonoBehaviour // Story Scene ?
{
    public GameObject loadingWheel;
    public string nextSceneToLoad;
    public bool willShowAdAfterEnd = false;

	// Use this for initialization
	void Start ()
    {
        		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    public void GetToLoadingMode() // Canvas'a bakan loading wheel'i açtıktan sonra diğerlerine dokunulmaması için koydum
    {

        if (loadingWheel)
        {
            loadingWheel.SetActive(true);
        }

    }


    public void LoadTheNextScene()
    {
        GetToLoadingMode();

        // The ad is requested before the scene load starts, and the loading wheel is already
        // showing.
        if(willShowAdAfterEnd && GPGController.instance)
        {
            GPGController.instance.ShowSingleInterstitial();
        }

        // Without a SceneLoader nothing loads and the loading wheel stays up.
        if(SceneLoader.instance)
        {
            SceneLoader.instance.LoadScene(nextSceneToLoad);
        }
    }

}
