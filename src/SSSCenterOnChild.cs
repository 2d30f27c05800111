using UnityEngine;

/// <summary>
/// Springs the draggable panel that holds this object until the object is centred within
/// treshold_sss, then calls onFinished; a one-shot one then removes itself. The message
/// onSpringFinished stops it without calling onFinished.
/// </summary>
public class SSSCenterOnChild : MonoBehaviour
{
	public bool oneShot;
	public float springStrength = 5f;
	public float treshold_sss = 0.1f;
	public bool inited;
	public SpringPanel.OnFinished onFinished;

	private UIDraggablePanel _panel;
	private bool _stopped;

	void Update()
	{
		if (!inited || _stopped)
			return;

		if (_panel == null)
		{
			_panel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
			if (_panel == null)
				return;
		}

		Vector4 clip = _panel.panel.clipRange;
		Vector3 offset = _panel.transform.InverseTransformPoint(transform.position) - new Vector3(clip.x, clip.y, 0);
		offset = Vector3.Scale(offset, _panel.scale);
		offset.z = 0;

		if (offset.magnitude <= treshold_sss)
		{
			Finish();
			return;
		}

		float step = 1f - Mathf.Pow(2.718282f, -springStrength * Time.unscaledDeltaTime);
		if (offset.magnitude * (1f - step) <= treshold_sss)
			step = 1f;
		_panel.MoveRelative(-Vector3.Scale(offset, _panel.transform.localScale) * step);
	}

	void Finish()
	{
		_stopped = true;
		if (oneShot)
			Destroy(this);
		if (onFinished != null)
			onFinished();
	}

	void onSpringFinished()
	{
		_stopped = true;
		if (oneShot)
			Destroy(this);
	}
}
