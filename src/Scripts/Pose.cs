using UnityEngine;

// One of a zombie's poses: the renderers under it are shown or hidden together.
public class Pose : MonoBehaviour
{
    public bool Visible
    {
        get { return GetComponentInChildren<Renderer>().enabled; }
        set
        {
            foreach (Renderer r in GetComponentsInChildren<Renderer>())
            {
                r.enabled = value;
            }
        }
    }
}
