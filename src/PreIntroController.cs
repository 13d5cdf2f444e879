using UnityEngine;
using UnityEngine.SceneManagement;

public class PreIntroController : MonoBehaviour
{

    private float timer = 0;
    public float timeToGoToNextScreen = 1;

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
        timer += Time.deltaTime;
        if(timer >= timeToGoToNextScreen)
        {
            // Has no guard, so LoadScene is requested on every frame after the time passes until
            // the scene switch happens.
            SceneManager.LoadScene("introduction");
        }
    }
}
