using UnityEngine;

/// <summary>
/// Sounds that are shared by many views.
/// </summary>
public class SoundLibrary : MonoBehaviour
{
    public static SoundLibrary instance = null;

    public AudioClip constructionSound;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }
}
