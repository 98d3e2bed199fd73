/*
 * Forwards touch presses to scene objects in device builds. When the first touch begins, Update
 * raycasts from it into the scene. For each hit object it calls the registered down delegate, or
 * sends OnMouseDown, and remembers the object. When no touches remain, each remembered object gets
 * its up delegate or OnMouseUp, and the list is cleared. Objects register their delegate pair
 * through RegisterGameObjectForTouchEvents; unregistered objects fall back to the messages.
 */
using UnityEngine;
using System.Collections.Generic;


public class IosTouches : MonoBehaviour
{
	public delegate void PressDelegate();
	private struct STouchEvents
	{
		public PressDelegate touchDown, touchUp;
	}
	
	private Camera cam;
	private List<GameObject> pressedObjects;
	private Dictionary<GameObject, STouchEvents> gameObjectToTouchEventsDict;
	
	/// <summary>
	/// Climbs to the root transform and returns the first Camera found in that hierarchy.
	/// </summary>
	private Camera FindCamera()
	{
		Transform trans = gameObject.transform;
		while (trans.parent != null)
		{
			trans = trans.parent;
		}
		GameObject go = trans.gameObject;
		Camera cam = go.GetComponentInChildren<Camera>();
		return cam;
	}
	
	public void Awake()
	{
		gameObjectToTouchEventsDict = new Dictionary<GameObject, STouchEvents>();
		pressedObjects = new List<GameObject>();
		
		cam = FindCamera();
		// Turns off keyboard autorotation for all four orientations.
		iPhoneKeyboard.autorotateToLandscapeLeft = false;
		iPhoneKeyboard.autorotateToLandscapeRight = false;
		iPhoneKeyboard.autorotateToPortrait = false;
		iPhoneKeyboard.autorotateToPortraitUpsideDown = false;
	}
	
	public void RegisterGameObjectForTouchEvents( GameObject go, PressDelegate mouseDown, PressDelegate mouseUp )
	{
		// The first registration for an object wins, and later calls with the same object are
		// ignored; both delegates are later invoked without a null check.
		if (!gameObjectToTouchEventsDict.ContainsKey( go ))
		{
			STouchEvents events;
			events.touchDown = mouseDown;
			events.touchUp = mouseUp;
			gameObjectToTouchEventsDict[ go ] = events;
		}
	}
	
	void Update ()
	{
		foreach (Camera camera in Camera.allCameras) {
			if (camera != null) {
				if (camera.enabled) {
					// The work runs once per enabled camera with depth 0 or tagged UI, so with
					// several such cameras each hit is dispatched and recorded once per camera.
					if (camera.depth == 0f || camera.tag == "UI") {
						// Nothing below runs inside the editor.
						if (!Application.isEditor)
						{
							if (Input.GetKeyDown("escape"))
	                        {
		                        Application.Quit(); 
	                        }
							
							if( Input.touchCount > 0)
							{
						        if( Input.GetTouch(0).phase == TouchPhase.Began)
						        {
									Ray ray = camera.ScreenPointToRay(Input.GetTouch(0).position);
							   		RaycastHit[] hits = Physics.RaycastAll( ray );
			
								    foreach (RaycastHit hit in hits)
									{
										if (gameObjectToTouchEventsDict.ContainsKey( hit.transform.gameObject ))
											gameObjectToTouchEventsDict[ hit.transform.gameObject ].touchDown();
										else
											hit.transform.gameObject.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
										
										pressedObjects.Add(hit.transform.gameObject);
									}
						        }
						    }
						    else
						    {
								if (pressedObjects.Count > 0)
								{
									foreach (GameObject go in pressedObjects)
									{
										if (gameObjectToTouchEventsDict.ContainsKey( go ))
											gameObjectToTouchEventsDict[ go ].touchUp();
										else
											go.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
									}
									pressedObjects.Clear();
								}
							}
						}
					}
				}
			}
		}
	}
}
