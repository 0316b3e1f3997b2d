/*
 * Animates a height-based fade by sliding two shader heights that stay Softness apart, from
 * Softness below FadeStartWorldY up to FadeEndWorldY, over about one second as Progress climbs
 * from 0 to 1.
 */
using UnityEngine;

public class SpawnFadeScript : MonoBehaviour 
{
	public float FadeStartWorldY;
    public float Progress;
    public float FadeEndWorldY = 1;

    public float Softness = 0.5f;

    private bool isIncreasing = true;

    /// <summary>
    /// Use this for initialization
    /// </summary>
    void Start()
    {
        Update();
    }

    /// <summary>
    /// Update is called once per frame
    /// </summary>
	void Update() 
    {
        if (isIncreasing)
        {
            Progress += Time.deltaTime;
            if (Progress > 1)
            {
                Progress = 1;
            }
        }
        else
        { 
            Progress -= Time.deltaTime;
            if (Progress < 0)
            {
                Progress = 0;
                isIncreasing = true;
            }
        }

        // Example: with start 0, end 1 and softness 0.5, the opaque and transparent heights are
        // -0.5 and 0 at Progress 0, and 1 and 1.5 at Progress 1.
        float fadeStart = FadeStartWorldY - Softness + (FadeEndWorldY - FadeStartWorldY + Softness) * Progress;

		renderer.material.SetFloat("_TransparentY", fadeStart + Softness);
        renderer.material.SetFloat("_OpaqueY", fadeStart);
	}
}
