/*
 * Shows short floating text tips, normally one at a time. showTips queues the text, along with an
 * optional position and scale keyed by that text, and tries to play. playNext takes the head of
 * the queue, builds or reuses a tip object and attaches a TipsTweener. The tweener's completion
 * callback recycles the object and plays the next tip. A caller's maxLeftCount sets how long the
 * queue may grow: above it, the running tween is finished early and the next tip is forced.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

internal class TipsManager : MonoBehaviour
{
	private const int _MAX_PLAYING_NUM = 1;

	private const float _MIN_REPEAT_INTERVAL = 0.5f;

	private const float _MIN_INTERVAL = 0.75f;

	private const int _DEFALUT_MAX_LEFT_COUNT = 0;

	private static TipsManager _instance;

	/// <summary>
	/// Overwritten by every showTips call, so a tip's length follows the most recent call made
	/// before it plays.
	/// </summary>
	public float tips_duration = 1f;

	/// <summary>
	/// Time of the last accepted tip, used only for the duplicate check.
	/// </summary>
	private float _last_time;

	private float _last_play_time;

	/// <summary>
	/// Goes up when a tip starts and down when its tween completes; an unforced play needs it at 0.
	/// </summary>
	private int _playing_num;

	private List<string> _waiting_list = new List<string>();

	/// <summary>
	/// Keyed by text, so two queued copies of one text share a single entry, and the first copy to
	/// play consumes it.
	/// </summary>
	private Dictionary<string, PosAndScale> _posAndScaleDic = new Dictionary<string, PosAndScale>();

	private TipsTweener _lastTween;

	private Stack<GameObject> _object_pool = new Stack<GameObject>();

	private int _last_max_left_count;

	public static TipsManager Instance
	{
		get
		{
			// Created on first use as a UI-layer object placed under UIManager's Tip layer; each
			// tip object is later parented to it.
			if (_instance == null)
			{
				_instance = new GameObject("TipsManager").AddComponent<TipsManager>();
				_instance.gameObject.AddComponent<RectTransform>();
				_instance.gameObject.AddComponent<CanvasRenderer>();
				_instance.gameObject.AddComponent<SortingOrderRenderer>();
				_instance.gameObject.layer = Layer.UI;
				_instance.transform.SetParent(UIManager.GetLayer(LayerType.Tip));
				_instance.transform.localScale = Vector3.one;
				_instance.transform.localPosition = Vector3.zero;
				SortingOrderRenderer.RebuildAll();
			}
			return _instance;
		}
	}

	public void showTips(string content, Vector4 pos = default(Vector4), Vector2 scale = default(Vector2), int maxLeftCount = 0, float duration = 1f)
	{
		if (!string.IsNullOrEmpty(content))
		{
			tips_duration = duration;
			bool flag = false;
			_last_max_left_count = maxLeftCount;
			int count = _waiting_list.Count;
			// Only the last queued entry is compared, and only while the queue is not empty. The
			// same text at 1.0 and again at 1.3 is dropped (0.3 < 0.5), while at 1.6 it is queued.
			if (count > 0 && _waiting_list[count - 1] == content && Time.time - _last_time < 0.5f)
			{
				flag = true;
			}
			if (!flag)
			{
				_last_time = Time.time;
				_waiting_list.Add(content);
				// An all-default position and scale counts as not given, so nothing is stored for
				// that text.
				if (pos != default(Vector4) || scale != default(Vector2))
				{
					if (!_posAndScaleDic.ContainsKey(content))
					{
						_posAndScaleDic.Add(content, new PosAndScale
						{
							pos = pos,
							scale = scale
						});
					}
					else
					{
						_posAndScaleDic[content] = new PosAndScale
						{
							pos = pos,
							scale = scale
						};
					}
				}
				// count is the queue length before this text was added. With maxLeftCount 0 and
				// one tip already waiting, 1 > 0 forces playback. Finish runs the completion
				// callback, which can itself start the next tip.
				bool force = count > _last_max_left_count;
				if (force && _lastTween != null)
				{
					_lastTween.Finish();
				}
				playNext(force);
			}
		}
	}

	private void playNext(bool force = false)
	{
		// An unforced call within 0.75 s of the last play returns without retrying; the next
		// attempt comes from a tween completing.
		if (!force && Time.time - _last_play_time < 0.75f)
		{
			return;
		}
		int count = _waiting_list.Count;
		if (force || (_playing_num < 1 && count > 0))
		{
			// Once the backlog is down to the caller's limit, the limit falls back to 0. For
			// example, with a limit of 2 and 3 entries, 2 <= 2 resets it.
			if (count - 1 <= _last_max_left_count)
			{
				_last_max_left_count = 0;
			}
			_last_play_time = Time.time;
			_playing_num++;
			string text = _waiting_list[0];
			_waiting_list.RemoveAt(0);
			RectTransform rectTransform = genTipsObject(text);
			// Defaults apply unless a stored vector is non-zero, in which case all of that
			// vector's components are replaced. TipsTweener reads pos x/y and scale x for the
			// starting placement.
			Vector4 param_pos = new Vector4(0f, 50f, 0f, 100f);
			Vector2 param_scale = new Vector2(0f, 1f);
			if (_posAndScaleDic.ContainsKey(text))
			{
				Vector4 pos = _posAndScaleDic[text].pos;
				Vector2 scale = _posAndScaleDic[text].scale;
				if (pos != default(Vector4))
				{
					param_pos.x = pos.x;
					param_pos.y = pos.y;
					param_pos.z = pos.z;
					param_pos.w = pos.w;
				}
				if (scale != default(Vector2))
				{
					param_scale.x = scale.x;
					param_scale.y = scale.y;
				}
				_posAndScaleDic.Remove(text);
			}
			_lastTween = ExtendFuncHelper.AddMissingComponent<TipsTweener>(rectTransform.gameObject);
			_lastTween.setData(new TweenParams
			{
				time = Time.time,
				target = rectTransform,
				duration = tips_duration,
				param_pos = param_pos,
				param_scale = param_scale,
				onComplete = onTweenComplete
			});
		}
	}

	private void onTweenComplete(TipsTweener tween)
	{
		ExtendFuncHelper.TrySetActive(tween.gameObject, false);
		// At most one object is pooled; any others are destroyed.
		if (_object_pool.Count < 1)
		{
			_object_pool.Push(tween.gameObject);
		}
		else
		{
			UnityEngine.Object.Destroy(tween.gameObject);
		}
		_playing_num--;
		// A backlog above the limit forces the next tip instead of waiting for the 0.75 s gap.
		playNext(_waiting_list.Count > _last_max_left_count);
	}

	private RectTransform genTipsObject(string content)
	{
		GameObject gameObject = ((_object_pool.Count <= 0) ? null : _object_pool.Pop());
		Text text = null;
		Image image = null;
		if (gameObject == null)
		{
			gameObject = new GameObject("tips_txt");
			image = gameObject.AddComponent<Image>();
			image.gameObject.layer = Layer.UI;
			image.rectTransform.SetParent(_instance.transform);
			// Being the first sibling, a new tip is drawn beneath tips created earlier.
			image.rectTransform.SetAsFirstSibling();
			image.rectTransform.localScale = Vector3.one;
			image.rectTransform.localPosition = Vector3.zero;
			ExtendFuncHelper.SetSprite(image, ResourceManager.LoadSprite("Common", "bg_Tips"));
			image.type = Image.Type.Sliced;
			text = new GameObject("Text").AddComponent<Text>();
			text.rectTransform.SetParent(image.rectTransform);
			text.rectTransform.localScale = Vector3.one;
			text.rectTransform.localPosition = new Vector3(0f, 0f, 0f);
			text.font = ResourceManager.LoadFont("Normal");
			text.fontSize = 23;
			text.alignment = TextAnchor.MiddleCenter;
		}
		else
		{
			ExtendFuncHelper.TrySetActive(gameObject, true);
			image = gameObject.transform.GetComponent<Image>();
			text = gameObject.transform.GetComponentInChildren<Text>();
		}
		ExtendFuncHelper.TrySetActive(text.rectTransform.parent.gameObject, true);
		text.text = content;
		// Text is at least 160 wide and 30 high, growing to its preferred height, and the
		// background adds 100 by 30. For example, a preferred width of 120 gives text of 160x30
		// and a background of 260x60.
		Vector2 vector = new Vector2(Math.Max(text.preferredWidth, 160f), 30f);
		text.rectTransform.sizeDelta = vector;
		if (vector.y < text.preferredHeight)
		{
			vector = new Vector2(vector.x, Math.Max(text.preferredHeight, 30f));
			text.rectTransform.sizeDelta = vector;
		}
		vector.x += 100f;
		vector.y += 30f;
		image.rectTransform.sizeDelta = vector;
		return gameObject.transform as RectTransform;
	}
}
