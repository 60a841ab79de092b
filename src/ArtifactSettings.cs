/*
 * Asset wrapping an array of artifact set assets.
 */
using UnityEngine;

public class ArtifactSettings : ScriptableObject 
{
	public ArtifactSetData[] allArtifactSets;
}
