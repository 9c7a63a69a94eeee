/*
 * Fourteen named movement modes; None comes first, so a default MovingMode is None.
 */
namespace TxtBmpImageShower
{
    public enum MovingMode
    {
        None, MovingLeft, MovingRight,MovingStop,MovingTop,MovingBottom,MovingSnow,MovingSplit,MovingAnimation,MovingLaser,MovingFlash,MovingLoopLamp,MovingTime,MovingSmoth
    }
}
