/*
 * MissionType subclass that can be created as an asset and adds no fields or behavior.
 */
using Match3Framework;
using UnityEngine;

[CreateAssetMenu(menuName = "Game/Data/MissionTypes/MissionType_GetScore")]
public class MissionType_GetScore : MissionType
{
}
