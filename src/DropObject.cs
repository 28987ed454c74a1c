/*
 * Holds a shelf item graphic with x and y velocities, a start time and a delay.
 */
using UnityEngine;


public class DropObject
{        
    public ShelfItemObject graphic;

    public float yVelocity;
    public float xVelocity;
    public float startTime;
    public float delayTime = 2f;
}
