/*
 * Tournament mission data that adds an icon and a localized description.
 */
using UnityEngine;

public class TournamentMissionData : MissionData
{
    public tk2dSpriteData icon;
    public LocalizedTextData descriptionKey;
}
