/*
 * Three graph-view button events, numbered 1 to 3.
 */
namespace TalbeNia.Shared
{
    public enum GraphViewEventType
    {
        SelectFactorButtonClick = 1,
        SelectFactorViewCancleButtonClick = 2,
        SelectFactorViewOKButtonClick = 3
    }
}
