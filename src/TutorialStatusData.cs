/*
 * Serializable tutorial progress: a finished flag stored as an int, and the next step.
 */
using System;

[Serializable]
public class TutorialStatusData
{
	public TutorialStatusDataEntry tutorialStatus;
}

[Serializable]
public class TutorialStatusDataEntry
{
	public int hasFinished;

	public int nextStep;
}
