/*
 * This is one clickable node in the research tree. At Start it draws an arrow from its prefab to
 * each following node. Clicking the node asks the current player to research its technology. In
 * the editor, a blank label takes the object's name.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ResearchNodeHandler : MonoBehaviour
{
    public List<ResearchNodeHandler> following;
    public Technologies technology;

    private List<GameObject> arrows = new List<GameObject>();

    TextMeshProUGUI label;
    // Start is called before the first frame update
    void Start()
    {
        for (int i = 0;i<following.Count;i++)
        {
            // The prefab comes from the nearest ResearchMenu parent. The arrow is parented to this
            // node, so it moves with it.
            GameObject arrow = Instantiate(GetComponentInParent<ResearchMenu>().arrowPrefab, transform);
            
            float distance = Vector3.Distance(transform.position, following[i].transform.position);
            RectTransform rect = arrow.GetComponent<RectTransform>();
            // Each arrow's width is half the world distance to its target. For a target offset of
            // (3,4), the distance is 5 and the width is 2.5.
            rect.sizeDelta = new Vector2(distance*.5f, rect.sizeDelta.y);

            // The arrow is placed at half of the world-space offset, applied as a local position.
            arrow.transform.localPosition = (following[i].transform.position - transform.position) * .5f;

            Vector3 vectorToTarget = following[i].transform.position - transform.position;
            // The Z rotation points the arrow at its target. The offset (3,4) gives about 53.13°.
            float angle = Mathf.Atan2(vectorToTarget.y, vectorToTarget.x) * Mathf.Rad2Deg;
            Quaternion q = Quaternion.AngleAxis(angle, Vector3.forward);
            arrow.transform.rotation = q;

            arrows.Add(arrow);
        }

        GetComponent<Button>().onClick.AddListener(()=>Research());
    }

    public void Research()
    {
        // A node set to None does nothing when clicked.
        if (technology != Technologies.None) GameManager.instance.currentPlayer.Research(technology);
    }

    private void OnValidate()
    {
        // This runs in the editor on validation and needs a TextMeshProUGUI child. It only fills
        // in the label when the label is empty.
        label = GetComponentInChildren<TextMeshProUGUI>();

        if (label.text == string.Empty)
        {
            label.text = transform.name;
        }
    }

    private void OnDestroy()
    {
        for (int i = 0; i < arrows.Count; i++) Destroy(arrows[i]);
    }
}
