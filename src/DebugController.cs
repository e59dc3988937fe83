/*
 * Keeps one scene-persistent debug switch: it can wipe all local PlayerPrefs on startup and
 * reports whether the game scene is being run directly for single-player debugging.
 */
using UnityEngine;

public class DebugController : MonoBehaviour {

    private static DebugController _instance = null;

    [SerializeField][Tooltip("Set this to true if you are in the game scene.")]private bool isGameScene = false;
    [SerializeField][Tooltip("Set this to true if you want to delete all locally stored data at the start.")]private bool cleanStart = false;

    public static DebugController Instance
    {
        get
        {

            return _instance;
        }
    }
	
    // Use this for initialization
    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(this.gameObject);
            // Runs once, in the surviving instance's Awake.
            if (this.cleanStart)
            {
                

                //ATTENTION: this only has local effect
                PlayerPrefs.DeleteAll();
            }
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public bool IsSinglePlayerDebugMode()
    {
        return this.isGameScene;
    }
}
