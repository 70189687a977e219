/*
 * Holds one player's state: the focused interactable, the interactables it owns and the
 * technologies it has researched. Changing focus notifies both the old and the new object, and
 * StartTurn resets the moves of every owned unit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Player : MonoBehaviour
{
    private Interacable _focus;
    public Interacable focus
    {
        get { return _focus; }
        set
        {
            // Setting the same object again does nothing; otherwise the old focus gets OnUnfocus
            // before the new one gets OnFocus.
            if (_focus != value)
            {
                if (_focus != null)
                    _focus.OnUnfocus();

                _focus = value;

                if (_focus != null)
                    _focus.OnFocus();
            }
        }
    }

    private List<Interacable> _interactables = new List<Interacable>();
    public List<Interacable> Interactables { get { return _interactables; } }
    private List<Technologies> researchedTech = new List<Technologies>();

    public void StartTurn()
    {
        ResetMoves();
    }

    public void ResetMoves()
    {
        for (int i = 0; i < _interactables.Count; i++)
        {
            // Non-unit interactables are skipped; each unit gets moves set to 0 and its reachable
            // cells recomputed.
            Unit unit = _interactables[i].GetComponent<Unit>();
            if (unit != null)
            {
                unit.moves = 0;
                unit.UpdateMoveablePos();
            }
        }
    }

    public void AddInteractable(Interacable i)
    {
        // Records this player as the owner, which highlight colouring compares against the current
        // player.
        i.player = this;
        _interactables.Add(i);
    }
    public void RemoveInteractable(Interacable i)
    {
        _interactables.Remove(i);
    }

    public override string ToString()
    {
        return base.ToString() + " [name: " + name + "]";
    }
    //research stuff
    public void Research(Technologies technologiy)
    {
        // Researching a technology twice has no further effect.
        if (!IsResearched(technologiy))
            researchedTech.Add(technologiy);
    }
    public bool IsResearched (Technologies technology) {
        return researchedTech.Contains(technology);
    }
}
