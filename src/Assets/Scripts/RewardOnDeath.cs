/*
 * Hands out rewards when the Siphonophore on the same object dies, subscribing to its onDeath in
 * Start. The rewards are a pickup for a random zooid the player doesn't own and a progress
 * consumable for the head's breed until that breed is unlocked. An optional achievement is also
 * granted.
 */
using UnityEngine;

[RequireComponent(typeof(Siphonophore))]
public class RewardOnDeath : MonoBehaviour {
    public ZooidPickupConsumable zooidPickup;

    public int progressAmount = 2;

    [SerializeField]
    private bool giveAchievement;

    [SerializeField]
    private LongtermProgress.AchievementID achievement;

    private Siphonophore sipho;

    private void Start() {
        sipho = GetComponent<Siphonophore>();
        sipho.onDeath += GiveRewards;
    }

    private void GiveRewards() {
        if (zooidPickup != null) {
            // Null once the player owns every non-head zooid, in which case no pickup spawns.
            Zooid randomUnownedZooid = ZooidRoster.GetRandomUnownedZooid(MainSiphonophore.Instance.GetInventory());
            if (randomUnownedZooid != null) {
                zooidPickup.Create(sipho.CenterOfMass, Quaternion.identity, randomUnownedZooid);
            }
        }

        ZooidInfo.ZooidBreed breed = sipho.Head.info.Breed;
        if (progressAmount > 0 && !LongtermProgress.IsUnlocked(breed)) {
            // Spawned within half a unit of this object, carrying the amount and the breed it
            // counts toward.
            ProgressConsumable progress = Instantiate(
                GameParameters.Instance.progressConsumable,
                (Vector2)transform.position + Random.insideUnitCircle * 0.5f,
                Quaternion.identity);
            progress.progressAmount = progressAmount;
            progress.targetBreed = breed;
        }

        if (giveAchievement) {
            LongtermProgress.UnlockAchievement(achievement);
        }
    }
}
