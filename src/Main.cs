/*
 * Escape returns to scene 0, or quits from it; public methods load a named scene or open a web
 * page.
 */
using UnityEngine;

public class Main : MonoBehaviour
{
	void Update()
	{
		if ( Input.GetKeyDown(KeyCode.Escape) )
		{
			if( Application.loadedLevel != 0 )
				Application.LoadLevel(0);
			else
				Application.Quit();
		}	
	}
		
	public void LoadScene( string sceneName )
	{
		Application.LoadLevel(sceneName);
	}

	public void OpenMyAboutPage( )
	{
		Application.OpenURL("http://www.author.example/p/about-me.html");
	}
	
}
