using UnityEngine;

// Just enough physics for a coin: while act, it falls under gravity and spins about its axis.
public class CheapPhysics : MonoBehaviour {
    const float cGravity = -980f;
    public bool act;
    Vector3 velocity;
    Vector3 axis;
    float rotation;

    public void SetPos(Vector3 pos) {
        transform.position = pos;
        velocity = Vector3.zero;
        act = true;
    }

    public void SetRot(Vector3 axis, float rotation) {
        this.axis = axis;
        this.rotation = rotation;
    }

    void Update() {
        if (act) {
            velocity.y += cGravity * Time.deltaTime;
            transform.position += velocity * Time.deltaTime;
            transform.Rotate(axis, rotation * Time.deltaTime);
        }
    }
}
