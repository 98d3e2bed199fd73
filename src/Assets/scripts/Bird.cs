using UnityEngine;
using System.Collections.Generic;

// The bird that flies over the zombies: a touch on it while it is killable kills it, once,
// and tells the listeners "BirdKilled".
public class Bird : MonoBehaviour
{
  List<GameObject> listeners = new List<GameObject>();
  bool killable;
  bool dead;

  public void AddListener(GameObject go)  {
    listeners.Add(go);
  }

  public bool Killable  {
    get { return killable; }
    set {
      killable = value;
      if (killable)  {
        dead = false;
      }
    }
  }

  void OnMouseDown()  {
    if (killable && !dead)  {
      dead = true;
      foreach (GameObject go in listeners)  {
        go.SendMessage("BirdKilled");
      }
    }
  }
}
