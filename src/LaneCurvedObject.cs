using UnityEngine;

/// <summary>
/// Keeps an object on the lane (e.g. a coin) bent with the road: each frame its own material takes
/// the curve that LaneCurveManager feeds the curve materials.
/// </summary>
public class LaneCurvedObject : MonoBehaviour
{
	void Update()
	{
		Renderer r = renderer;
		if (LaneCurveManager.instance != null && r != null) {
			r.material.SetVector("_Offset", LaneCurveManager.instance.currentCurve);
		}
	}
}
