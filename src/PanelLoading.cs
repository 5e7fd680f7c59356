/*
 * Spinner panel that loads the resource batch in params[0] and calls the action in params[1] when
 * it is done. A static counter shared across shows hides the panel half a second after the last
 * outstanding batch finishes, while Update spins the icon.
 */
using UnityEngine;
using System;


public class PanelLoading : BasePanel
{
	Transform m_tranLoading;

    public PanelLoading() : base()
    {
        SetPanelPrefabPath("UI/Common/PanelLoading");
        AddPreLoadRes("UI/Common/PanelLoading", EResType.UI);
    }

	public override void Init()
	{
        m_tranLoading = m_tran.Find("imgLoading");
	}

    public override void InitEvent()
    {
    }

    static int m_loadingCount = 0;

    public override void OnShow()
    {
        if (!HasParams())
        {
            return;
        }

        System.Action callBack = (System.Action)m_params[1];
        // Counted before loading so overlapping shows keep the panel up until every batch
        // completes.
        m_loadingCount++;
        ResourceManager.LoadMulti((ResourceItem[])m_params[0], null, () =>
        {
            m_loadingCount--;
            if (m_loadingCount <= 0)
            {
                TimerManager.SetTimeOut(0.5f, HidePanel);
            }
            if (callBack != null)
            {
                callBack();
            }
        });
	}

    public override void OnHide()
    {
        m_params = null;
	}

    public override void OnDestroy()
    {

    }

    public override void Update()
    {
        if (IsOpen())
        {
            // Two full turns per second, clockwise.
            m_tranLoading.Rotate(0, 0, -360 * Time.deltaTime * 2f, Space.Self);
        }
    }
}
