/*
 * Animates the first child: it bobs between -verticalOffset and +verticalOffset, each leg taking 1
 * / verticalSpeed seconds, and spins a full turn every 1 / rotationSpeed seconds, both looping.
 */
using UnityEngine;

public class InfoSignHandler : MonoBehaviour
{
    public float verticalSpeed, verticalOffset, rotationSpeed;
    Transform parent;
    // Start is called before the first frame update
    void Start()
    {
        parent = transform.GetChild(0);
        parent.localPosition = new Vector3(0, -verticalOffset, 0);

        LeanTween.moveLocalY(parent.gameObject, verticalOffset, 1 / verticalSpeed).setEaseInOutCubic().setLoopPingPong();
        LeanTween.rotateAround(parent.gameObject, Vector3.up, 360, 1 / rotationSpeed).setLoopClamp();
    }
}
