/*
 * Holds one set of terrain rendering settings, and Apply copies them all onto a given Terrain, so
 * applying a different asset switches every setting at once.
 */
using UnityEngine;

[CreateAssetMenu(menuName="LandeLor/Misc/TerrainQualityData")]
public class TerrainQualityData : ScriptableObject
{
	public	bool		bDrawDetail;
	public	float		DetailDistance;
	public	float		DetailDensity;
	public	float		TreeDistance;
	public	float		BillboardStart;
	public	int			MaxMeshTrees;
	public	float		PixelError;
	public	float		BaseMapDist;
	public	bool		bCastShadows;

	public void Apply( Terrain terrain )
	{
		// bDrawDetail drives drawTreesAndFoliage, so it turns off trees as well as detail objects.
		terrain.drawTreesAndFoliage				= bDrawDetail;
		terrain.detailObjectDistance			= DetailDistance;
		terrain.detailObjectDensity				= DetailDensity;
		terrain.treeDistance					= TreeDistance;
		terrain.treeBillboardDistance			= BillboardStart;
		terrain.treeMaximumFullLODCount			= MaxMeshTrees;
		terrain.heightmapPixelError				= PixelError;
		terrain.basemapDistance					= BaseMapDist;
		terrain.castShadows						= bCastShadows;
	}
}
