/*
 * Makes a Light flicker between a minimum and a maximum intensity by sampling Perlin noise over
 * time.
 */
using UnityEngine;

public class FireLightControl : MonoBehaviour
{
    [Range(0, 8)]
    public float minIntensity = 1.5f;
    [Range(0, 8)]
    public float maxIntensity = 2.5f;

    private Light fireLight;
    private float randomValue;

    void Start()
    {
        fireLight = GetComponent<Light>();
        // A random row in the noise field keeps separate lights from flickering in step.
        randomValue = Random.Range(0f, 65000f);
    }

    void Update()
    {
        float noise = Mathf.PerlinNoise(randomValue, Time.time);

        // Lerp clamps the noise, so intensity stays within the two bounds.
        fireLight.intensity = Mathf.Lerp(minIntensity, maxIntensity, noise);
    }
}
