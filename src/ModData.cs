/*
 * Serializable wrapper for mod metadata that carries only a version id.
 */
using System;

[Serializable]
public class ModData
{
	public ModDataEntry mod;
}

[Serializable]
public class ModDataEntry
{
	public int versionID;
}
