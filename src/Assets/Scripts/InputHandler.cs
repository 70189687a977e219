/*
 * Turns a left click on an object tagged Tile into a move or a selection for the current player,
 * and makes the camera follow that player's focus. A click moves the focused unit when it belongs
 * to the player and can reach the tile; otherwise it focuses the unit there, else any other
 * interactable there, else the tile itself, which gets a tile frame. GameManager.instance is read
 * every frame, so it must be set before the first Update.
 */
using UnityEngine;

public class InputHandler : MonoBehaviour
{
    private Interacable followed;
    private Vector3 cameraOffset;

    private void Update()
    {
        Player player = GameManager.instance.currentPlayer;

        RaycastHit hit;
        if (Input.GetMouseButtonDown(0) && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit) && hit.transform.tag == "Tile")
        {
            Vector2Int pos = GameManager.instance.ToVector2Int(hit.transform.position);
            Unit unit = player.focus as Unit;

            if (unit != null && unit.player == player && unit.CanMoveTo(GameManager.instance.ToVector3(pos)))
            {
                unit.MoveTo(GameManager.instance.ToVector3(pos));
            }
            else
            {
                //a unit standing on a village is selected before the village
                Interacable interacable = GameManager.instance.GetUnit(pos);
                if (interacable == null)
                    interacable = GameManager.instance.GetInteractable(pos);
                if (interacable != null)
                {
                    player.focus = interacable;
                }
                else
                {
                    TileHandler tile = hit.transform.GetComponent<TileHandler>();
                    player.focus = tile;
                    tile.SpawnTileFrame();
                }
            }
        }

        //the camera follows the focus, keeping its height and offset
        Interacable focus = player.focus;
        if (focus != null && focus.cameraTarget)
        {
            Transform cam = Camera.main.transform;
            if (focus != followed)
            {
                followed = focus;
                // The offset is taken only when the focus changes, so switching focus keeps the
                // camera's current distance and a moving unit carries the camera along with it.
                cameraOffset = cam.position - focus.transform.position;
            }
            cam.position = focus.transform.position + cameraOffset;
        }
    }
}
