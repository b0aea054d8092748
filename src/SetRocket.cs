/*
 * A set-rocket firework using the base start logic; its coroutine waits particleActiveTime, then
 * stops the main particle system and every AudioSource under this object, doing nothing if no
 * particles were spawned.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SetRocket : Fireworks
{
    private void OnEnable()
    {
        base.OnEnable();
    }

    public override void StartFirework()
    {
        base.StartFirework();
    }

    IEnumerator WaitToComplete()
    {
        yield return new WaitForSeconds(fireworksConfig.particleActiveTime);

        if(fireworkParticleSystem != null)
        {
            fireworkParticleSystem.Stop();

            AudioSource[] audioSource = GetComponentsInChildren<AudioSource>();
            foreach (AudioSource audio in audioSource)
            {
                audio.Stop();
            }
        }
    }
}
