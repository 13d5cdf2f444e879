/*
 * Shows an info object while a collider with a player in its hierarchy overlaps this 2D trigger,
 * and reports each entry and exit to the registered menu scene controller, which sets its zone
 * flags from the reported part.
 */
using UnityEngine;

public class MenuInteractivePart : MonoBehaviour 
{
    public GameObject menuInfo;
   
	void OnTriggerEnter2D(Collider2D other) 
	{
        LogicPlayer thePlayer = other.GetComponentInChildren<LogicPlayer>();

        if(thePlayer!= null)
        {
            menuInfo.SetActive(true);

            MenuSceneController theMenuSceneController = ObjectTracker.GetObject<MenuSceneController>();
            theMenuSceneController.PlayerEntersTrigger(this);
        }
    }
	
	void OnTriggerExit2D(Collider2D other)
	{
        LogicPlayer thePlayer = other.GetComponentInChildren<LogicPlayer>();

        if(thePlayer!= null)
        {
            menuInfo.SetActive(false);

            MenuSceneController theMenuSceneController = ObjectTracker.GetObject<MenuSceneController>();
            theMenuSceneController.PlayerExitsTrigger(this);
        }
	}
}
