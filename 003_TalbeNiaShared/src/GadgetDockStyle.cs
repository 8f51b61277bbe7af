/*
 * Eight docking placements: four edges, floating or main frame, and panel fill or none.
 */
namespace TalbeNia.Shared
{
    public enum GadgetDockStyle
    {
        Top,
        Bottom,
        Left,
        Right,
        FrameFloating,
        FrameMain,
        PanelFill,
        PanelNone,
    }
}
