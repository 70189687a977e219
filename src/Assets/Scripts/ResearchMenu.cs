/*
 * The research menu closes by deactivating its own object when the Cancel input is pressed.
 */
using UnityEngine;

public class ResearchMenu : MonoBehaviour
{
    /// <summary>
    /// ResearchNodeHandler instantiates this prefab for each of its arrows.
    /// </summary>
    public GameObject arrowPrefab;

    private void Update()
    {
        if (Input.GetButtonDown("Cancel"))
        {
            gameObject.SetActive(false);
        }
    }

}
