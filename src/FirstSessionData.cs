/*
 * Static first-session state; the tutorial completion time is stored as seconds since the
 * application started.
 */
using UnityEngine;

public static class FirstSessionData
{
    public static bool firstSession;
    static float tutorialCompletionLength;




    public static void OnTutorialCompleted()
    {
        tutorialCompletionLength = Time.realtimeSinceStartup;
    }

    public static float TutorialCompletionLength
    {
        get
        {
            return tutorialCompletionLength;
        }
    }

   

    
}
