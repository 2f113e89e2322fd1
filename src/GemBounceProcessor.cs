/*
 * Plays a two-step landing bounce on a gem view. The first Update drops the view bounceShift units
 * below the y captured at construction, the second restores it, and the third ends the effect;
 * callers keep calling Update until isActive turns false.
 */
using UnityEngine;

public class GemBounceProcessor
{
    private GemView view;

    // custom timer
    private int phase;
    private int normalY;
    private int bounceShift;

    public GemBounceProcessor(GemView view, float landSpeed)
    {
        // 10-20 standart
        // 20+ high
        bounceShift = landSpeed >= 20 ? 3 : (landSpeed >= 10 ? 2 : 1);
        this.view = view;
        normalY = (int)view.transform.localPosition.y;
        isActive = bounceShift > 0;
    }

    public bool isActive { get; private set; }

    public void Update()
    {
        if (!isActive) return;
        var localPosition = view.transform.localPosition;
        switch (phase)
        {
            case 0:
                localPosition.y = normalY - bounceShift;
                break;
            case 1:
                localPosition.y = normalY;
                break;
            default:
                isActive = false;
                break;
        }
        view.transform.localPosition = localPosition;
        phase++;
    }
}
