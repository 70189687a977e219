using System.Collections.Generic;
using UnityEngine;

public abstract class Interacable : MonoBehaviour
{
    /// <summary>
    /// Determines if the ui of the gameobject or it's children should be displayed on focus
    /// </summary>
    public bool hideUI = true;
    /// <summary>
    /// Determines if the camera should follow the position of the unit when this unit is in focus
    /// </summary>
    public bool cameraTarget = false;

    [HideInInspector] public Player player;

    private List<GameObject> ui = new List<GameObject>();
    protected bool inFocus = false;

    /// <summary>
    /// Only direct children that have a Canvas are treated as UI. Registration uses
    /// GameManager.instance, so it must already be set when any interactable wakes.
    /// </summary>
    private void Awake()
    {
        foreach (Transform child in transform)
        {
            if (child.GetComponent<Canvas>() != null)
                ui.Add(child.gameObject);
        }
        ShowUI(false);
        GameManager.instance.AddCallback(this);
    }

    protected void ShowUI(bool b)
    {
        if (ui.Count > 0)
        {
            foreach (GameObject g in ui)
            {
                g.SetActive(b);
            }
        }
    }

    public virtual void StartTurn() { }

    public virtual void OnFocus()
    {
        inFocus = true;
        ShowUI(true);
    }

    public virtual void OnUnfocus()
    {
        inFocus = false;
        if (ui.Count > 0)
            ShowUI(false);
        // Clears every highlight on the map, not only the ones from this object.
        GameManager.instance.map.DeleteHighlights();
    }

    private void OnDestroy()
    {
        // Removes the StartTurn handler that was added in Awake.
        GameManager.instance.OnStartTurn -= StartTurn;
    }
}
