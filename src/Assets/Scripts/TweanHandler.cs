/*
 * A button-style squeeze: it scales to a fraction of the starting scale over 0.1 s, then back over
 * 0.1 s.
 */
using UnityEngine;

public class TweanHandler : MonoBehaviour
{
    Vector3 initialScale;
    void Start()
    {
        // The scale is captured once, so InOut always returns to the scale the object had at
        // Start.
        initialScale = transform.localScale;
    }

    public void InOut(float factor = .95f)
    {
        Vector3 targetScale = initialScale*factor;

        LeanTween.scale(gameObject, targetScale,.1f).setOnComplete(() =>
        LeanTween.scale(gameObject, initialScale, .1f));
    }
}
