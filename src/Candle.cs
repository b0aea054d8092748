/*
 * A candle firework that uses the base start logic; its coroutine stops the main particle system
 * after particleActiveTime seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Candle : Fireworks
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
        fireworkParticleSystem.Stop();
    }
}
