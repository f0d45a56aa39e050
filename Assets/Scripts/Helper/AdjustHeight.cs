using UnityEngine;

namespace Assets.Scripts.Helper
{
	/// <summary>
	///     Small script for adjust height Screen to NGUI with same aspect ratio and different sizes. Position and size of buttons are the same in code and prefabs/scenes.
	/// </summary>
	[ExecuteInEditMode]
	[RequireComponent(typeof(UIRoot))]
	public class AdjustHeight : MonoBehaviour
	{
		public int TargetWidth;
		private UIRoot mRoot;
		private int manualHeight;

		private void Awake()
		{
			mRoot = GetComponent<UIRoot>();
		}

		private void Start()
		{
		}

		private void FixedUpdate()
		{
			var width = Screen.width;
			var height = Screen.height;
			// Landscape keeps TargetWidth as the height; portrait scales it by aspect. Example:
			// TargetWidth 480 on 720x1280 gives 480*1280/720 = 853.33, rounded to 853.
			var actualHeight = width > height
				? TargetWidth
				: Mathf.RoundToInt(TargetWidth*(height/(float) width));

			if (manualHeight != actualHeight)
				mRoot.manualHeight = manualHeight = actualHeight;
		}
	}
}
