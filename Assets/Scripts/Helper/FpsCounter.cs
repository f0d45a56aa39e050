/*
 * Measures frames per second and shows it, along with the level controller's velocity, in two
 * labels, from one coroutine started in Start.
 */
using System.Collections;
using Assets.Scripts.Runtime;
using UnityEngine;

namespace Assets.Scripts.Helper
{
public class FpsCounter : MonoBehaviour
{
	public float Frequency;
	public UILabel Label;
	public UILabel LabelVelocity;
	public bool RealTime;
	private YieldInstruction waitInstruction;

	private int fps;

	private void Reset()
	{
		Frequency = 1;
		Label = null;
	}

	void Start()
	{
		// In real-time mode the loop waits frame by frame until Frequency seconds of real time
		// pass. Otherwise one WaitForSeconds, which follows scaled game time, covers the interval.
		waitInstruction = RealTime ? (YieldInstruction)new WaitForEndOfFrame() : new WaitForSeconds(Frequency);
		StartCoroutine(CalculateFps());
	}

	private void UpdateLabel()
	{
		Label.text = StringPool.GetFpsNumber(fps);
		LabelVelocity.text = string.Format("Velocity: {0:0.00}", MainModel.Instance.LevelController.Velocity); 
	}

	private IEnumerator CalculateFps()
	{
		while (enabled)
		{
			var frames = Time.frameCount;
			var time = Time.realtimeSinceStartup;

			if (RealTime)
				while (Time.realtimeSinceStartup - time < Frequency)
					yield return waitInstruction;
			else
				yield return waitInstruction;

			var timeDelta = Time.realtimeSinceStartup - time;
			var frameDelta = Time.frameCount - frames;
			
			// Example: 120 frames over 2.0 seconds gives 60.
			fps = (int)Mathf.Round(frameDelta/timeDelta);
			UpdateLabel();
		}
	}
}
}
