/*
 * Skill provider that, on activation, spawns two clouds from poisonPrefab, owned by this zooid's
 * siphonophore, at random angles on either side of the zooid's facing. It also applies useDebuff
 * to its own zooid when one is set and plays a scale animation from sprayCurve. Each spawn
 * schedules the audio source with a random delay of up to 0.2 s.
 */
using UnityEngine;

public class PoisonSack : ZooidComponent, ISkillProvider {

    [SerializeField]
    private Skill skill;
    [SerializeField]
    private Buff useDebuff;

    [SerializeField]
    private Cloud poisonPrefab;
    [SerializeField]
    private AudioSource audioSource;

    [SerializeField]
    private AnimationCurve sprayCurve;

    protected override void OnEnable() {
        base.OnEnable();
    }

    public void ActivateSkill() {
        for(int i = 0; i < 1; i++) {
            // The int Random.Range excludes its maximum, so the angles fall in 0..59 and -60..-1.
            this.SpawnPoison(UnityEngine.Random.Range(-30, 30) + 30);
            this.SpawnPoison(UnityEngine.Random.Range(-30, 30) - 30);
        }
        if(this.useDebuff != null) {
            this.Zooid.BuffManager.AddBuff(this.useDebuff);
        }
        this.Zooid.Graphics.AnimateScale(this.sprayCurve, 0);
    }

    private void SpawnPoison(float angle) {
        // Adds the offset on top of the zooid's current rotation.
        var rotation = this.transform.rotation * Math2D.AngleToRotation(angle);
        // Passing the siphonophore as owner lets the cloud skip this colony's own zooids.
        this.poisonPrefab.Create(this.transform.position, rotation, this.siphonophore);
        this.audioSource.PlayDelayed(Random.Range(0, 0.2f));
    }

    public Skill GetSkill() {
        return this.skill;
    }
}
