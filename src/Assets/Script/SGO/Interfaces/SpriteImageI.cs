using UnityEngine;

/// <summary>
/// A single sprite image with pixel size, animation frame state, origin flags and visibility kept
/// apart from its parent's.
/// </summary>
public interface SpriteImageI
{
	SpriteGameObject.ESpriteImageOriginFlags Flags {get;set;}
	
	GameObject GameObject {get;}
	GameObject theGameObject {get;}
	
	Vector3 Position {get;set;}
	
    int 	Height{get;}         // in pixels
    int 	Width{get;}          // in pixels
	int		Frame{get;}			// current Frame for animations
	int		FrameCount{get;}	// number of animation frames
	
	bool	Visible{get; set;}	// Visible/Hide state of the sprite. This is NOT the same
								// as the parents Visible state
	
	
	void Update(float delta); 	// to update it's state
}
