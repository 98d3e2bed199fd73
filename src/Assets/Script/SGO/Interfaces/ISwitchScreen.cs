/*
 * Lets a screen be switched on or off, naming the target screen.
 */
using UnityEngine;

public interface ISwitchScreen
{
	void SwitchScreen(bool active, ISwitchScreen toSwitchTo);
}
