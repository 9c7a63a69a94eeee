/*
 * Two choices, Cycle and Rectangle; Cycle comes first, so it is the default.
 */
namespace TxtBmpImageShower
{
    public enum BlockMode
    {
        Cycle,Rectangle,
    }
}
