/*
 * Animates one sprite particle. Load gives it a random velocity with horizontal drag and downward
 * acceleration, and each Process call moves it and lowers its alpha. After 15 fading steps, the
 * next call reports completion through onDone with the original position and returns true.
 */
using System;

public class GemParticleData
{
    public tk2dSprite sp {get; private set;}

    private System.Action <tk2dSprite, int, int, GemParticleData> onDone;

    private int origX;
    private int origY;

    private int timeout;

    public GemParticleData()
    {
    }

    public float speedX {get; private set;}
    public float speedY {get; private set;}

    public float accX {get; private set;}
    public float accY {get; private set;}

    public float startX {get; private set;}
    public float startY {get; private set;}

    public float dx {get; private set;}
    public float dy {get; private set;}

    public void Load(tk2dSprite sp, Action<tk2dSprite, int, int, GemParticleData> onDone)
    {
        this.sp = sp;
        this.onDone = onDone;

        this.origX = (int) sp.transform.localPosition.x;
        this.origY = (int) sp.transform.localPosition.y;

        // Integer Range excludes its upper bound, so speedX is -30 to 29 and speedY is -20 to -1.
        // Because y is drawn as startY - dy, a negative speedY first moves the sprite up.
        this.speedX = UnityEngine.Random.Range(-30, 30);
        this.speedY = UnityEngine.Random.Range(-20, 0);

        this.accY = 3f;
        this.accX = this.speedX > 0 ? -2 : 2;

        this.startX = origX;
        this.startY = origY;

        this.dx = 0f;
        this.dy = 0f;

        this.timeout = 15;
    }

    public bool Process()
    {
        if (this.sp == null)
        {
            return false;
        }

        if (this.speedX != 0)
        {   
            this.speedX += this.accX;
        }
        
        // Drag stops at zero rather than reversing: speedX 5 with accX -2 goes 3, 1, then -1,
        // which is clamped to 0 and stays there.
        if (this.accX < 0 && this.speedX < 0 || this.accX > 0 && this.speedX > 0)
        {
            this.speedX = 0;
        }
        
        this.speedY += this.accY;

        this.dx += this.speedX;
        this.dy += this.speedY;

        sp.transform.localPosition = new UnityEngine.Vector3 (startX + dx, startY - dy, -5f);
        
        if (this.timeout > 0)
        {
            this.timeout --;
            // Each of the 15 steps lowers alpha by 0.05, 0.75 in all.
            this.sp.color = new UnityEngine.Color (this.sp.color.r, this.sp.color.g, this.sp.color.b, this.sp.color.a - 0.05f);
        }
        else
        {
            onDone (this.sp, origX, origY, this);
            this.sp = null;
            return true;
        }

        return false;
    }

}
