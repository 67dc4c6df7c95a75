/*
 * Shows a particle effect that tracks a target transform for a set number of seconds, then stops
 * it and hides it.
 */
using UnityEngine;

public class LevelUpEffect : MonoBehaviour
{
    [SerializeField] private GameObject goEffect;
    [SerializeField] private Transform trfTarget;

    private ParticleSystem[] ptcEffects;
    private float fTimeLeft;

    // the level-up effect on the character for ftime seconds
    public void ShowLevelUp(float ftime)
    {
        // Particle systems are collected on the first call, inactive children included, and reused
        // after that.
        if (ptcEffects == null)
            ptcEffects = goEffect.GetComponentsInChildren<ParticleSystem>(true);

        fTimeLeft = ftime;
        goEffect.transform.position = trfTarget.position;
        goEffect.SetActive(true);
        for (int i = 0; i < ptcEffects.Length; i++)
            ptcEffects[i].Play();
    }

    private void Update()
    {
        // A call made while the effect plays restarts the countdown. With ftime at zero or less,
        // Update returns at once, so the effect keeps playing and is not hidden here.
        if (fTimeLeft <= 0f)
            return;

        goEffect.transform.position = trfTarget.position;
        fTimeLeft -= Time.deltaTime;
        if (fTimeLeft <= 0f)
        {
            for (int i = 0; i < ptcEffects.Length; i++)
                ptcEffects[i].Stop();
            goEffect.SetActive(false);
        }
    }
}
