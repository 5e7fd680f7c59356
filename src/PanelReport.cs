/*
 * Lets the player report another player whose id the caller passes in. OnShow takes that id from
 * m_params[0], clears all six reason toggles and the text field, and disables submit. Each toggle
 * click recounts the checked reasons to allow one or two, and submit dispatches a battle_report
 * event with that id, shows a tip and closes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PanelReport : BasePanel {
	private Button mBtnClose;
	private Button mBtnSubmit;
	private InputField mInput;

	private Toggle[] mToggles;

	private long mPlayerId;

	public PanelReport() {
		SetPanelPrefabPath("UI/Main/PanelReport");

		AddPreLoadRes("UI/Main/PanelReport", EResType.UI);

		
	}

	public override void Init() {
		mBtnClose = m_tran.Find("bg/btnClose").GetComponent<Button>();
		mBtnSubmit = m_tran.Find("bg/btnSubmit").GetComponent<Button>();
		mInput = m_tran.Find("bg/InputField").GetComponent<InputField>();
		// Typed characters pass through Util.OnValidateEmojiInput before reaching the field.
		mInput.onValidateInput += Util.OnValidateEmojiInput;

		mToggles = new Toggle[6];
		for (int i = 0; i < mToggles.Length; i++) {
			mToggles[i] = m_tran.Find("bg/item" + (i + 1)).GetComponent<Toggle>();
		}
	}

	public override void InitEvent() {
		UGUIClickHandler.Get(mBtnClose, true).onPointerClick += delegate (GameObject arg1, PointerEventData arg2) {
			HidePanel();
		};

        UGUIClickHandler.Get(mBtnSubmit, true).onPointerClick += OnSubmit;

		for (int i = 0; i < mToggles.Length; i++) {
			UGUIClickHandler.Get(mToggles[i], true).onPointerClick += OnToggleClick;
		}

    }

	public override void OnShow() {
		// m_params[0] must hold a boxed long, since this unboxing cast throws on any other boxed
		// type.
		mPlayerId = (long)m_params[0];

		mBtnSubmit.interactable = false;
		for (int i = 0; i < mToggles.Length; i++) {
			mToggles[i].isOn = false;
			mToggles[i].interactable = true;
		}
		mInput.text = "";
	}

	private void OnToggleClick(GameObject target, PointerEventData evtData) {
		int count = 0;
		for (int i = 0; i < mToggles.Length; i++) {
			if (mToggles[i].isOn)
				count++;
		}
		for (int i = 0; i < mToggles.Length; i++) {
			// Once two are on, every unchecked toggle locks; unchecking one brings the count to 1
			// and unlocks them all.
			mToggles[i].interactable = mToggles[i].isOn || count < 2;
		}
		mBtnSubmit.interactable = count == 1 || count == 2;
	}

	private void OnSubmit(GameObject target, PointerEventData evtData) {
		// Ignores clicks unless one or two reasons are chosen.
		if (!mBtnSubmit.interactable)
			return;
		GameDispatcher.Dispatch("battle_report", mPlayerId);
		UIManager.ShowTipPanel("您的举报已经成功发送");
		HidePanel();
	}

	public override void OnHide() {
		
	}

	public override void OnDestroy() {
		
	}
}
