using UnityEngine;

/// <summary>
/// One achievement: its text and image, and the progress value towards valueMax.
/// </summary>
[CreateAssetMenu(menuName="LandeLor/Data/AchievementData")]
public class AchievementData : ScriptableObject
{
	public	string	description;
	public	Sprite	image;
	public	int		value;
	public	int		valueMax;
	public	bool	bCompleted;
}
