/*
 * Mutable data holder pairing a text and an untyped value with a boolean toggle flag.
 */
namespace WelsaNia.Views.Popup
{
	public class TogglePopupItem
	{
		public string Text { get; set; }
		public object Value { get; set; }
		public bool IsToggled { get; set; }
	}
}
