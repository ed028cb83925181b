/*
 * Plain data asset of terrain generation and game parameters, with no behavior of its own.
 */
using UnityEngine;

[CreateAssetMenu(menuName="Game/TerrainWizardData")]
public class TerrainWizardData : ScriptableObject
{
	// TERRAIN DATA
	public	LayerMask					layerMask;
	public	string						terrainTag;
	public	Vector3						terrainSize;
	public	int							heightmapResolution;

	public	Texture2D[]					textures;
	public	float[]						slopeStops;
	public	float[]						textureStops;
	public	Terrain.MaterialType		materialType;
	public	PhysicMaterial				physicMaterial;
	public	GameObject[]				treePrefabs;
	public	float						treeBendFactor;

	public	int count;
	public	float maxTime;

	/// <summary>
	/// Range only clamps values entered in the Inspector; values assigned from code are not limited
	/// to 0 to 1.
	/// </summary>
	[Range(0f,1f)]
	public	float	minWorldY;
	[Range(0f,1f)]
	public	float	maxWorldY;
	// game parameters
	public	float	minHeightScale;
	public	float	maxHeightScale;
	public	float	minSlope;
	public	float	maxSlope;
	public	float	minWidthScale;
	public	float	maxWidthScale;
}
