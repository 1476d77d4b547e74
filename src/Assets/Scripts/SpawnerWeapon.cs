/*
 * Skill provider that instantiates a siphonophore prefab one unit along this zooid's right axis
 * when activated. The new siphonophore gets the owner's faction and is registered with the owner's
 * MinionMaster if there is one. The scale animation and sound play only when the spawn succeeds.
 */
using UnityEngine;

/// <summary>
/// Spits out slave siphonophores instantly in front of an owning siphonophore.
/// </summary>
public class SpawnerWeapon : ZooidComponent, ISkillProvider
{
    [SerializeField] private Skill skill;
    private AudioSource audio;
    [SerializeField] private AnimationCurve skilUseScaleCurve;
    [SerializeField] private Siphonophore siphonophorePrefab;
    MinionMaster minionMaster;

    #region Lifetime
    protected override void OnEnable()
    {
        base.OnEnable();
        audio = GetComponent<AudioSource>();
        minionMaster = siphonophore.GetComponent<MinionMaster>();
    }
    #endregion
    
    public void Spawn()
    {
        Vector3 pos = transform.position + transform.right;

        // If anything on the default layer overlaps a 0.5 radius circle at the spawn point,
        // nothing spawns. SkillGroup has already charged energy and nutrition by the time this
        // runs.
        if (Physics2D.OverlapCircle(pos, 0.5f, GameLayers.DefaultLayerMask))
            return;

        var spawnedSiphonophore = Instantiate(siphonophorePrefab, pos, transform.rotation);
        spawnedSiphonophore.Faction = siphonophore.Faction;
        if (minionMaster != null)
            minionMaster.AddMinion(spawnedSiphonophore);

        Zooid.Graphics.AnimateScale(skilUseScaleCurve, 0f);

        audio.Play();
    }

    #region ISkillProvider
    public void ActivateSkill()
    {
        Spawn();
    }

    public Skill GetSkill()
    {
        return skill;
    }
    #endregion
}
