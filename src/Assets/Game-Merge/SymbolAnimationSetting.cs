/*
 * Immutable bundle of an animation name, playback speed, wrap mode and keep-cycling flag; the
 * constructor sets them and get-only properties expose them.
 */
using UnityEngine;

public class SymbolAnimationSetting
{
	private string animName;
	public string AnimName{get{return animName;}}
	
	private float animSpeed;
	public float AnimSpeed{get{return animSpeed;}}
	
	private WrapMode animWrapMode;
	public WrapMode AnimWrapMode{get{return animWrapMode;}}
	
	private bool animKeepCycling;
	public bool AnimKeepCycling{get{return animKeepCycling;}}
	
	public SymbolAnimationSetting( string animName, float speed, WrapMode wrapMode, bool keepCycling )
	{
		this.animName = animName;
		this.animSpeed = speed;
		this.animWrapMode = wrapMode;
		animKeepCycling = keepCycling;
	}
}
