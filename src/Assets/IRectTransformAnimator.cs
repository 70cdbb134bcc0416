/// <summary>
/// Contract for UI elements that animate their own showing and hiding.
/// </summary>
public interface IRectTransformAnimator {

	void Show();

	void Hide();
}
