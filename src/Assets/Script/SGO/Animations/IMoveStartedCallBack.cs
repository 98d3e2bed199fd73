/*
 * Callback contract that hands an implementer the SgoMove whose move started.
 */
using UnityEngine;

public interface IMoveStartedCallBack {
	void MoveStarted(SgoMove cm);
}
