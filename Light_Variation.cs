/*
 * Ramps the attached light's intensity up and down by variationSpeed per second, reversing at
 * maxIntensity and minIntensity, and turns the light off at the lowest quality level.
 */
using UnityEngine;

[System.Serializable]
public partial class Light_Variation : MonoBehaviour
{
    public Light_Variation()
    {
        minIntensity = 1.0f;
        maxIntensity = 2.0f;
        variationSpeed = 1.0f;
        enableVariation = true;
        increase = true;
    }
    
    void Awake()
    {
        if (QualitySettings.GetQualityLevel() == 0)
        {
            // Only the light is disabled; Update still changes its intensity.
            light.enabled = false;
        }
    }
    
    void Update()
    {
        // decrease always mirrors increase, so each frame moves in exactly one direction.
        if (increase == true)
            decrease = false;
        else
            decrease = true;
        
        if (enableVariation == true)
        {
            if (increase == true)
                 light.intensity += variationSpeed * Time.deltaTime;

            if (decrease == true)
                 light.intensity -= variationSpeed * Time.deltaTime;
        }

        // Direction is only flipped after a bound is crossed, so intensity can overshoot by one
        // frame's step.
        if (light.intensity >= maxIntensity)
        {
                 increase = false;
        }

        if (light.intensity <= minIntensity)
        {
                 increase = true;
        }
    }
}
