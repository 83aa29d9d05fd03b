/*
 * Handles one floor segment of a tower: it takes a colour and, once removed, fades, grows and
 * destroys itself over ten frames.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Floor : MonoBehaviour
{
    private bool fading;
    private Vector3 originScale;
    private Material material;

    private void Awake()
    {
        // Renderer.material gives this floor its own material instance, so colour and fade changes
        // do not touch other floors.
        material = transform.GetChild(0).GetComponent<Renderer>().material;
    }

    public void SetColor(Color color) {
        material.color = color;
    }

    public void ProcessFade(float yOffset) {
        // The flag makes repeated calls start only one fade.
        if (!fading) {
            fading = true;
            StartCoroutine(Fade(yOffset));
        }
    }

    private IEnumerator Fade(float yOffset) {
        // Tower lifts the floor by the same amount it then lowers the building, so the fading
        // floor stays where it was while the rest of the stack sinks.
        transform.position += Vector3.up * yOffset;
        // These settings switch the material to alpha blending, and render queue 3000 draws it
        // with transparent geometry.
        material.SetFloat("_Mode", 2);
        material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
        material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
        material.SetInt("_ZWrite", 0);
        material.DisableKeyword("_ALPHATEST_ON");
        material.EnableKeyword("_ALPHABLEND_ON");
        material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
        material.renderQueue = 3000;

        originScale = transform.localScale;

        for (int i = 0; i < 10; i++)
        {
            Color c = material.color;
            // At i = 9 the alpha is 0.62 and the scale is 1.45 times the original.
            c.a = 0.8f - i * 0.02f;
            material.color = c;
            transform.localScale = originScale * (i / 20f + 1);
            yield return null;
        }

        Destroy(gameObject);
    }
}
