/*
 * A MonoBehaviour whose Start and Update do nothing.
 */
using UnityEngine;

public class NewModeGameArea : MonoBehaviour
{
	void Start ()
	{
		
	}
	
	void Update ()
	{
		
	}
}
