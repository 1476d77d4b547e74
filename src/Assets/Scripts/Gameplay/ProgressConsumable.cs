/*
 * A pickup that adds progressAmount toward unlocking targetBreed, then runs the base consumable
 * effects.
 */
using UnityEngine;

public class ProgressConsumable : Consumable
{
    public ZooidInfo.ZooidBreed targetBreed;
    public int progressAmount = 1;

    public override void Consume(Siphonophore consumer)
    {
        // Only the main siphonophore earns breed progress; others just consume it.
        if (consumer == MainSiphonophore.Instance)
        {
            int breedProgress = LongtermProgress.GetProgressTowards(targetBreed);
            LongtermProgress.AddBreedUnlockProgress(targetBreed, progressAmount); //The actual progress award
        }

        base.Consume(consumer);
    }

    public override bool CanConsume(Siphonophore consumer)
    {
        return true;
    }
}
