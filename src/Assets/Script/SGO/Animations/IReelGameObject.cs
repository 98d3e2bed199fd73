/*
 * Contract for a reel of indexed symbols, covering several things: spinning to a stop with
 * optional delay and durations, skill stops, querying stop positions, editing symbols at an index,
 * and symbol animations and pops.
 */
using UnityEngine;
using System.Collections.Generic;

public interface IReelGameObject {

	void Spin();
	void Spin(int stop, float delay, float duration);
	/// <summary>
	/// Extends the three-argument Spin with a second duration and a velocity, which each
	/// implementation interprets.
	/// </summary>
	void Spin(int stop, float delay, float duration, float secondDuration, float velocity);

	void SpinToStop(int stop);
	void SkillStop();
	bool DoneSpinning();

	void ReplaceSymbolAtIndex(int idx, string spriteName);
	void AttachSymbolAtIndex(int idx, string spriteName);
	void RemoveSymbolAtIndex(int idx);
	void AddSymbolAtIndex(int idx, string spriteName);	
	void DonePresentingResults();
	void SetStop(int stopIndex);
	void InitReel();

	int GetStop();
	int GetNumberOfStops();
	int Stop {get;}
	
	int GetNormalizedStop();
	
	SpriteGameObject GetGameObjectAtIndex(int idx);

	void SetSymbolAnimations(Dictionary<string, SymbolAnimationSetting> symbolAnimNameDict);
	void PlaySymbolAnimation(int idx);
	void ResetSymbolAnimation(int idx, bool stopAllAnims);

	string[] SpriteArray {get; set;}
	
	List<int[]> SpriteWeightArray {get; set;}

	void ReplaceSymbolPop(string name);
	int GetStopAtIndex(int idx);

	void SetSymbolPop (string symName);
	void ClearSymbolPop ();
	bool ReadyToSpin();
	bool ReadyToSkillStop();
	void GotoStop(int stop);
}
