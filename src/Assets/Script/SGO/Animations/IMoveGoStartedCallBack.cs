/*
 * Callback that a goMove invokes once, passing itself, when motion begins.
 */
using UnityEngine;

public interface IMoveGoStartedCallBack {
	void MoveStarted(goMove cm);
}
