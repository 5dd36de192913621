/*
 * Shows a status line while the player's ship is dead: game over, or the respawn countdown in
 * whole seconds; otherwise it is blank.
 */
using UnityEngine;

public class InfoText : MonoBehaviour 
{
    GUIText text;

	// Update is called once per frame
	void Update () 
    {
        if(ShipController.Instance.isDeath)
        {
            if(ShipController.Instance.gameOver)
            {
                text.text = "GAME OVER!";
            }
            else
            {
                // The cast truncates, e.g. 4.7 s shows as 4.
                text.text = "Respawning in " + (int)ShipController.Instance.respawnTimer;
            }
        }
        else
        {
            text.text = string.Empty;
        }
	}

    void Start()
    {
        text = gameObject.guiText;
    }
}
