/*
 * Moves a gem view toward a target position with acceleration, sliding sideways as well for a
 * diagonal fall. InitFallParameters sets the static acceleration and speed caps shared by every
 * instance, and it has to run first because the constructor and Update read them. Start registers
 * Update with the scene. Update returns true once the gem lands, after it runs the callback and
 * saves the final speed into gem.fallSpeed for the next fall.
 */
using System;
using PFExtensions;
using UnityEngine;

public class GemFallProcessor {

    static float acceleration;
    static float maxSpeed;
    static float maxDiagonalSpeed;

    GemData gem;
    GemView view;
	int targetX;
	int targetY;
	float speed;
    bool leftDiag;

    float dx;
    float dy;

    System.Action callback;
    float startTimeStamp;

    LevelScene scene;

    public GemFallProcessor( GemData gem, GemView view, int targetX, int targetY, float delay, Action callback, LevelScene scene ) {
        this.startTimeStamp = Time.time + delay;

        this.gem = gem;
        this.view = view;
        this.targetX = targetX;
        // Stored negated because the view falls by decreasing y, and landing is tested as dy <=
        // targetY.
        this.targetY = -targetY; // -!
        this.callback = callback;

        // Continues from the speed of the gem's previous fall, capped at maxSpeed.
        this.speed = Mathf.Min( gem.fallSpeed, maxSpeed );

        dx = view.transform.localPosition.x;
        dy = view.transform.localPosition.y;
        this.leftDiag = this.targetX < dx;
        this.scene = scene;
    }

    public void Start() {
        scene.AddGemProcess( Update );
    }

    public static void InitFallParameters( float acceleration, float maxSpeed, float maxDiagonalSpeed ) {
        GemFallProcessor.acceleration = acceleration;
        GemFallProcessor.maxSpeed = maxSpeed;
        GemFallProcessor.maxDiagonalSpeed = maxDiagonalSpeed;
    }

    /// <summary>
    /// Returns false until the delay has passed, then adds acceleration on each call up to
    /// maxSpeed: with acceleration 2 and maxSpeed 10, a speed of 9 becomes 10. While x is off
    /// target, speed is held to maxDiagonalSpeed, and that lower speed also drives the vertical
    /// step.
    /// </summary>
    public bool Update() {
        if( startTimeStamp > 0 ) {
            if( Time.time >= startTimeStamp ) {
                startTimeStamp = 0;
            }
            else {
                return false;
            }
        }

        if( speed < maxSpeed ) {
            speed = Mathf.Min( speed + acceleration, maxSpeed );
        }
        if( dx != targetX ) {
            speed = Mathf.Min( speed, maxDiagonalSpeed );
            dx += leftDiag ? -speed : speed;

            // The snap check reads the x drawn on the previous call, not the dx just computed.
            if( leftDiag && view.transform.localPosition.x <= targetX || !leftDiag && view.transform.localPosition.x >= targetX ) {
                dx = targetX;
            }
        }
        dy -= speed;
        // Only y is truncated to an integer; x keeps its fractional value.
        view.transform.localPosition = new Vector3( dx, (int)dy );
        if( dy <= targetY ) {
            gem.fallSpeed = speed;
            if( callback != null ) {
                callback();
            }
            return true;
        }
        return false;
    }
}
