/*
 * Finds the scene object named "Main Camera" in Initialise and returns its camera from Get.
 */
using UnityEngine;

public class Game_Camera
{
	// Camera
	private Camera m_pCamera;

	public Game_Camera()
	{
	}
	
	public Camera Get(){ return m_pCamera; }
	public void Initialise()
	{
		m_pCamera = GameObject.Find("Main Camera").camera;
	}

	public void Process()
	{
	}
}
