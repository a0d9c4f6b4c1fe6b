/*
 * Names three iframe hiding choices: none, by visibility, or by display.
 */
namespace telririx
{
    public enum SplitterBarIFrameHiding
    {
        DoNotHide,
        UseVisibility,
        UseDisplay,
    }
}
