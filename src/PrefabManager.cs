/*
 * Holds prefab references set in the scene and hands out new instances of them. Awake stores this
 * component in the static Instance, so Instance is null until the object wakes, and if several
 * exist it points to the last one to wake. Each Get method creates a fresh copy with Instantiate
 * and nothing is pooled, so callers own what they receive; ShadowImageController and
 * StarController destroy themselves.
 */
using UnityEngine;

public class PrefabManager : MonoBehaviour
{
    public static PrefabManager Instance;

    public GameObject BlockPrefab;
    public RepeatingGroupController RepeatingGroupPrefab;
    public RandomGroupController RandomGroupPrefab;
    public StarController StarPrefab;
    public BrokenBlockParticleController BrokenBlocksParticle;
    public HighscoreLineController HighscoreLinePrefab;
    public FireworksController FireworksPrefab;
    public ShadowImageController ShadowImagePrefab;

    private void Awake()
    {
        Instance = this;
    }

    public BlockController GetBlockPrefab()
    {
        // BlockPrefab is a GameObject, so the BlockController is fetched afterwards; GetComponent
        // returns null if the prefab has none.
        GameObject blockGo = Instantiate<GameObject>(BlockPrefab);
        return blockGo.GetComponent<BlockController>();
    }

    public RepeatingGroupController GetRepeatingGroupController()
    {
        RepeatingGroupController r = Instantiate<RepeatingGroupController>(RepeatingGroupPrefab);
        return r;
    }

    public RandomGroupController GetRandomGroupController()
    {
        RandomGroupController r = Instantiate<RandomGroupController>(RandomGroupPrefab);
        return r;
    }

    public StarController GetStarController()
    {
        StarController r = Instantiate<StarController>(StarPrefab);
        return r;
    }

    public BrokenBlockParticleController GetBrokenBlocksParticle()
    {
        BrokenBlockParticleController r = Instantiate<BrokenBlockParticleController>(BrokenBlocksParticle);
        return r;
    }

    public HighscoreLineController GetHighscoreLine()
    {
        return Instantiate<HighscoreLineController>(HighscoreLinePrefab);
    }

    public FireworksController GetFireworksController()
    {
        return Instantiate<FireworksController>(FireworksPrefab);
    }

    public ShadowImageController GetShadowImageController()
    {
        return Instantiate<ShadowImageController>(ShadowImagePrefab);
    }
}
