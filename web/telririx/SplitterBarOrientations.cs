/*
 * Lists two orientations. Vertical is first, so it is the default value 0.
 */
namespace telririx
{
    public enum SplitterBarOrientations
    {
        Vertical,
        Horizontal
    }
}
