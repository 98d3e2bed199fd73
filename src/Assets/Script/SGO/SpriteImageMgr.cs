using UnityEngine;

// Holds the scene's sprite atlas, which every SpriteGameObject draws from.
public class SpriteImageMgr : MonoBehaviour
{
	public ScriptableScript spriteScript;
}
