/*
 * Three serializable level difficulties, NORMAL being the default zero value.
 */
using UnityEngine;

[System.Serializable]
public enum LevelDifficulty { NORMAL, HARD, EXTREME}
