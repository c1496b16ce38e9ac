/// <summary>
/// Locked cells keep the title text visible and hide the locked-title image.
/// </summary>
public class PlinkoInventoryItemCell : InventoryItemCell {

	protected override void SetLocked()
	{
		base.SetLocked();
		m_titleLockedImage.SetActive(false);
		m_title.gameObject.SetActive(true);
	}
}
