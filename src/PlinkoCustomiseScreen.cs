/// <summary>
/// Customise screen that calls HideXPBar(false) after the base Start setup.
/// </summary>
public class PlinkoCustomiseScreen : CustomiseScreen {
	protected override void Start()
	{
		base.Start();
		HideXPBar(false);
	}
}
