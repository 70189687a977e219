/*
 * Each physics step, the depth-of-field focus distance follows the main camera's height. It uses a
 * Volume on the same object whose profile contains a DepthOfField override.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

public class PostProcessHandler : MonoBehaviour
{
    Volume volume;
    DepthOfField dof;

    // Start is called before the first frame update
    void Start()
    {
        volume = GetComponent<Volume>();
        volume.profile.TryGet(out dof);
    }

    void FixedUpdate()
    {
        // Focus is 1.4 times the camera height, so a camera at y = 10 focuses at 14.
        dof.focusDistance.value = Camera.main.transform.position.y*1.4f;
    }
}
