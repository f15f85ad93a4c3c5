/*
 * Lists when an editor's clear button shows, with Never as the default zero value.
 */
namespace WelsaNia.Views.Controls.EditorControls
{
    public enum ClearButtonVisibilityTypes
    {
        Never = 0,
        Always = 1,
        WhileEditing = 2,
        WhileTextIsNotEmpty = 3
    }
}
