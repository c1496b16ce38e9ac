/*
 * Sets the camera's orthographic size once, in Awake. Screens whose height-to-width ratio is above
 * the base canvas ratio get a larger size. Equal or wider screens keep the base size of 10.
 */
using UnityEngine;
using PlinkoCore;

public class PlayerCamera : PlinkoBaseBehaviour
{
	private const float BASE_CANVAS_SIZE_X = 1242f;
    private const float BASE_CANVAS_SIZE_Y = 2208f;

	private const float BASE_ORTHOGRAPHIC_SIZE = 10;
    private const float RATIO_DIFF_TO_ORTH_SIZE_FACTOR = 4.644f;

	public Camera m_camera;

	#region UNITY CALLS

	protected override void Awake ()
	{
		base.Awake();

		// The camera is read here, before the size is adjusted, because the adjustment writes
		// straight to m_camera.
		m_camera = GetComponent<Camera>();
        AdjustCameraOrthographicSizeForDeviceResolution();
    }

    private void AdjustCameraOrthographicSizeForDeviceResolution()
    {
        float currentScreenRatio = (float)Screen.height / (float)Screen.width;

		float baseCanvasRatioY = BASE_CANVAS_SIZE_Y / BASE_CANVAS_SIZE_X;

        float newOrthographicSize = BASE_ORTHOGRAPHIC_SIZE;
        // Example: the base ratio is 2208/1242 ≈ 1.778. A 1125×2436 screen has a ratio of ≈ 2.165,
        // so the difference is ≈ 0.388, times 4.644 ≈ 1.80, which gives a size of ≈ 11.80.
        if (currentScreenRatio > baseCanvasRatioY)
        {
            float ratioDiff = currentScreenRatio - baseCanvasRatioY;
            float orthSizeDiff = ratioDiff * RATIO_DIFF_TO_ORTH_SIZE_FACTOR;
            newOrthographicSize += orthSizeDiff;
        }

        m_camera.orthographicSize = newOrthographicSize;
    }
    #endregion
}
