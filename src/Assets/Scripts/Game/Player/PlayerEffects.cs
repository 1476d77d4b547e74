/*
 * Plays feedback for whichever siphonophore is currently the main one. When its head dies, time
 * slows and a sound plays; when its head is damaged, a hit sound plays with a small screen shake.
 * On each change of main siphonophore the handlers move from the old one to the new one, and they
 * are detached on disable.
 */
using UnityEngine;

public class PlayerEffects : MonoBehaviour
{
    private Siphonophore siphonophore;

    [SerializeField]
    private AudioSource slowMotionFX;

    [SerializeField]
    private AudioSource damagedFX;

    private void OnEnable()
    {
        MainSiphonophore.onMainSiphonophoreChanged += MainSiphonophoreChanged;
        RegisterSiphonophore(MainSiphonophore.Instance);
    }

    private void OnDisable()
    {
        MainSiphonophore.onMainSiphonophoreChanged -= MainSiphonophoreChanged;
        UnregisterSiphonophore();
    }

    private void MainSiphonophoreChanged(Siphonophore newSiphonophore)
    {
        UnregisterSiphonophore();
        RegisterSiphonophore(newSiphonophore);
    }

    private void RegisterSiphonophore(Siphonophore newSiphonophore)
    {
        // Stored even when null, so Unregister then has nothing to detach.
        siphonophore = newSiphonophore;
        if (newSiphonophore == null)
            return;
        newSiphonophore.onKilled += KillEffect;
        newSiphonophore.onHeadDamaged += DamagedEffect;
    }

    private void UnregisterSiphonophore()
    {
        if (!siphonophore)
            return;
        siphonophore.onKilled -= KillEffect;
        siphonophore.onHeadDamaged -= DamagedEffect;
    }

    private void KillEffect(IDamageable victim)
    {
        var victimZooid = victim as Zooid;
        //death of a zooid should only result in death of head
        if (victimZooid == null || victimZooid.zooidType != ZooidType.Head)
            return;
        TimeMaster.DoSlowMotionOneShot();
        slowMotionFX.Play();
    }

    private void DamagedEffect()
    {
        // A hit that leaves the head dead stops the damage sound instead of playing it, and skips
        // the shake.
        if (!siphonophore.Head.Alive)
        {
            damagedFX.Stop();
            return;
        }
        damagedFX.Play();
        CameraFollow.Instance.ScreenShake(0.1f, 0.05f);
    }
}
