/*
 * Animates one tip from setData until it calls back. setData resets both colours to opaque white
 * and sets step 0. For the first 0.5 s Update holds the tip at scale 1 and the origin. In step 1
 * it fades alpha linearly from 1 to 0 over the second half of duration, and when duration has
 * passed it sets step -1 and fires onComplete once.
 */
using UnityEngine;
using UnityEngine.UI;

internal class TipsTweener : MonoBehaviour
{
	private TweenParams _data;

	private int _step = -1;

	private Image _bg;

	private Text _txt;

	public void setData(TweenParams data)
	{
		_data = data;
		_step = 0;
		_bg = base.transform.GetComponent<Image>();
		_txt = base.transform.GetComponentInChildren<Text>();
		_bg.color = new Color(1f, 1f, 1f, 1f);
		_txt.color = new Color(1f, 1f, 1f, 1f);
		if (_data != null && base.transform != null)
		{
			base.transform.localScale = new Vector2(_data.param_scale.x, _data.param_scale.x);
			base.transform.localPosition = new Vector2(_data.param_pos.x, _data.param_pos.y);
		}
	}

	private void Update()
	{
		// A negative step returns at once, which keeps onComplete from firing again after Finish
		// or after the fade ends.
		if (_step < 0 || _data == null)
		{
			return;
		}
		float elapsed = Time.time - _data.time;
		if (_step == 0)
		{
			Vector3 localScale = Vector3.one;
			base.transform.localScale = localScale;
			base.transform.localPosition = Vector2.zero;
			if ((double)elapsed >= 0.5)
			{
				_step = 1;
			}
		}
		else if (_step == 1)
		{
			elapsed -= 0.5f;
			Vector2 localPosition = Vector2.zero;
			base.transform.localPosition = localPosition;
			if (elapsed >= _data.duration / 2f)
			{
				// With duration 1, the fade runs from 0.5 to 1.0 s into step 1; at 0.75, alpha =
				// -1 * 0.25 / 0.5 + 1 = 0.5. The whole tip lasts 1.5 s.
				float alpha = UpdateByEase(elapsed - _data.duration / 2f, _data.duration / 2f, -1f, 1f);
				Color color = _bg.color;
				color.a = alpha;
				_bg.color = color;
				color = _txt.color;
				color.a = alpha;
				_txt.color = color;
			}
			if (elapsed >= _data.duration)
			{
				_step = -1;
			}
		}
		if (_step == -1 && _data.onComplete != null)
		{
			_data.onComplete(this);
		}
	}

	private float UpdateByEaseOut(float t, float d, float c, float b, float s = 3.14f)
	{
		float change = c;
		float shiftedTime = t / d - 1f;
		t = shiftedTime;
		return change * (shiftedTime * t * ((s + 1f) * t + s) + 1f) + b;
	}

	private float UpdateByEase(float t, float d, float c, float b)
	{
		// Linear interpolation: b is the start value and c the total change over d.
		return c * t / d + b;
	}

	public void Finish()
	{
		_step = -1;
		if (_data.onComplete != null)
		{
			_data.onComplete(this);
		}
	}
}
