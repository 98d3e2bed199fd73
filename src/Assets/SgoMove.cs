/*
 * Moves a sprite in a straight line toward a destination at a fixed speed, after an optional
 * delay. MoveCard or MoveCardFromCurrent sets the path. Update counts down the delay, reports the
 * first moving frame to the registered callback and steps along the path. When the next step would
 * reach the destination, it snaps there and sets DoneMoving.
 */
using UnityEngine;
using System;

public class SgoMove : MonoBehaviour
{
    public float waitTime;

    private SpriteGameObject sgo;
    private Vector3 direction;
    private float velocity = 500f;
    public Vector3 destination;
    private bool doneMoving;
    private bool moving;
    public int userVar = -1;
    private bool isInMotion;
    private IMoveStartedCallBack callBack;

    public bool IsInMotion
    {
        get { return isInMotion; }
    }

    void Awake()
    {
        sgo = gameObject.GetComponent<SpriteGameObject>();
        sgo.Flags = SpriteGameObject.ESpriteImageOriginFlags.ESIOF_Center;
    }

    public void RegisterMoveStarted( IMoveStartedCallBack cb )
    {
        callBack = cb;
    }

    public bool DoneMoving
    {
        get { return doneMoving; }
    }

    public void ShowHide( bool show )
    {
        sgo.Visible = show;
    }

    public void MoveCard( Vector3 fromPos, Vector3 toPos, float velocity, float waitTime )
    {
        gameObject.transform.position = fromPos;
        destination = toPos;
        // Normalized so that velocity alone sets the distance per second; if both points match,
        // the first moving frame snaps straight to the destination.
        direction = toPos - fromPos;
        direction.Normalize();
        this.velocity = velocity;

        this.waitTime = waitTime;
        moving = true;
        doneMoving = false;
        isInMotion = false;
    }

    public void MoveCardFromCurrent( Vector3 toPos, float velocity, float waitTime )
    {
        Vector3 fromPos = gameObject.transform.position;
        MoveCard( fromPos, toPos, velocity, waitTime );
    }

    void Update()
    {
        if ( moving )
        {
            if ( waitTime > 0f )
            {
                waitTime -= Time.deltaTime;
            }
            else
            {
                // Fires once per move, because isInMotion is false only until the first moving
                // frame.
                if (( false == isInMotion ) && ( null != callBack ))
                {
                    callBack.MoveStarted( this );
                }
                isInMotion = true;
                float dist = Vector3.Distance( destination, gameObject.transform.position );
                // For example, velocity 500 at 0.02 s per frame steps 10 units; with 6 units left,
                // the step is replaced by a snap to the destination.
                float move = velocity * Time.deltaTime;
                if ( move >= dist )
                {
                    gameObject.transform.position = destination;
                    moving = false;
                    doneMoving = true;
                    isInMotion = false;
                }
                else
                {
                    Vector3 movVec = ( direction * move );
                    gameObject.transform.position += movVec;
                }
            }
        }
    }
}
