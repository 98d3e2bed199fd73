/*
 * In the editor, draws a yellow wire rectangle the size of desiredResolution, centred on this
 * object.
 */
using UnityEngine;

public class Camera2DWindow : MonoBehaviour
{
    public Vector2 desiredResolution;

	public void Start()
	{
		
	}
	
	public void OnDrawGizmos()
	{
	    Gizmos.color = Color.yellow;
        Gizmos.DrawWireCube( transform.position, new Vector3( desiredResolution.x, desiredResolution.y ) );
	}
}
