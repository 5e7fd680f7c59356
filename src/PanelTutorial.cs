/*
 * Builds a tutorial screen with two expandable tab groups, one for survivors and one for killers.
 * In each group, the list of tab transforms and the array of tutorial views line up by position.
 * Init finds every element by hierarchy path and has to run before InitEvent, which uses the
 * fields Init fills to wire the back button, the links between the two groups and the tab
 * callbacks. A tab click hides every view in both groups and then shows the view at the clicked
 * tab's index. OnShow opens the first survivor tab and OnHide resets both groups.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PanelTutorial : BasePanel
{
	private Button m_btnBack;

	private ExpandToggleNew m_ExpandSurvivor;

	private ExpandToggleNew m_ExpandKiller;

	private Toggle m_tabSurvivor;

	private Toggle m_tabKiller;

	private List<Transform> m_tgSurvivor;

	private List<Transform> m_tgKiller;

	private viewTutorial[] m_viewSurvivor;

	private viewTutorial[] m_viewKiller;

	public PanelTutorial()
	{
		// The same path is used as the prefab path and as the preloaded UI resource, so a change
		// to one needs the same change to the other.
		SetPanelPrefabPath("UI/Guide/PanelTutorial");
		AddPreLoadRes("UI/Guide/PanelTutorial", EResType.UI);
	}

	public override void Init()
	{
		m_btnBack = m_tran.Find("UnChange/btnBack").GetComponent<Button>();
		// The ExpandToggleNew components are added in code rather than looked up, so the group
		// objects in the prefab do not need to carry them.
		m_ExpandSurvivor = m_tran.Find("bg/ToggleList/content/Survivor").gameObject.AddComponent<ExpandToggleNew>();
		m_ExpandKiller = m_tran.Find("bg/ToggleList/content/Killer").gameObject.AddComponent<ExpandToggleNew>();
		m_tabSurvivor = m_tran.Find("bg/ToggleList/content/Survivor/Toggle").GetComponent<Toggle>();
		m_tabKiller = m_tran.Find("bg/ToggleList/content/Killer/Toggle").GetComponent<Toggle>();
		ExtendFuncHelper.AddMissingComponent<ToggleLine>(m_tabSurvivor.gameObject);
		ExtendFuncHelper.AddMissingComponent<ToggleLine>(m_tabKiller.gameObject);
		m_tgSurvivor = new List<Transform>();
		m_tgKiller = new List<Transform>();
		string survivorTabsPath = "bg/ToggleList/content/Survivor/ScrollRect/content";
		// Each child is looked up again by name under the same path, so a repeated sibling name
		// resolves to the first child with that name; tab names need to be unique.
		foreach (Transform child in m_tran.Find(survivorTabsPath))
		{
			Transform survivorTab = m_tran.Find(survivorTabsPath + "/" + child.name);
			m_tgSurvivor.Add(survivorTab);
		}
		string killerTabsPath = "bg/ToggleList/content/Killer/ScrollRect/content";
		foreach (Transform child in m_tran.Find(killerTabsPath))
		{
			Transform killerTab = m_tran.Find(killerTabsPath + "/" + child.name);
			m_tgKiller.Add(killerTab);
		}
		string survivorViewsPath = "bg/viewSurvivor";
		// Views are expected to be children named "1", "2", and so on, with the count taken from
		// childCount; for example, three children give paths bg/viewSurvivor/1, /2 and /3.
		int survivorViewCount = m_tran.Find(survivorViewsPath).childCount;
		m_viewSurvivor = new viewTutorial[survivorViewCount];
		for (int i = 0; i < survivorViewCount; i++)
		{
			m_viewSurvivor[i] = AddView<viewTutorial>(string.Format("{0}/{1}", survivorViewsPath, i + 1));
		}
		string killerViewsPath = "bg/viewKiller";
		int killerViewCount = m_tran.Find(killerViewsPath).childCount;
		m_viewKiller = new viewTutorial[killerViewCount];
		for (int j = 0; j < killerViewCount; j++)
		{
			m_viewKiller[j] = AddView<viewTutorial>(string.Format("{0}/{1}", killerViewsPath, j + 1));
		}
	}

	public override void InitEvent()
	{
		UGUIClickHandler.Get(m_btnBack).onPointerClick += OnClickBtnBack;
		// Clicking one group's header clears the other group's ViewFlag, so the two groups act on
		// each other.
		UGUIClickHandler.Get(m_tabSurvivor).onPointerClick += delegate
		{
			m_ExpandKiller.ViewFlag = false;
		};
		UGUIClickHandler.Get(m_tabKiller).onPointerClick += delegate
		{
			m_ExpandSurvivor.ViewFlag = false;
		};
		m_ExpandSurvivor.onTabClick += OnSTabClick;
		m_ExpandKiller.onTabClick += OnKTabClick;
	}

	public override void OnShow()
	{
		// Index 0 requires at least one survivor tab child; with none, this line throws.
		m_ExpandSurvivor.ShowTab(m_tgSurvivor[0].name);
		GameDispatcher.Dispatch("ui_show_btn_group", false);
	}

	public override void OnHide()
	{
		m_ExpandKiller.Reset();
		m_ExpandSurvivor.Reset();
	}

	public override void OnDestroy()
	{
	}

	private void OnClickBtnBack(GameObject target, PointerEventData eventData)
	{
		UIManager.ShowPanel<PanelMain>();
	}

	/// <summary>
	/// Finds the clicked tab's position by name and shows the view at that index. For example, a
	/// click on the second tab (i = 1) shows bg/viewSurvivor/2. This relies on there being at least
	/// as many views as tabs. An unknown name leaves every view hidden.
	/// </summary>
	private void OnSTabClick(string tabName)
	{
		HideAllPanel();
		for (int i = 0; i < m_tgSurvivor.Count; i++)
		{
			if (tabName == m_tgSurvivor[i].name)
			{
				ShowView(m_viewSurvivor[i]);
				break;
			}
		}
	}

	private void OnKTabClick(string tabName)
	{
		HideAllPanel();
		for (int i = 0; i < m_tgKiller.Count; i++)
		{
			if (tabName == m_tgKiller[i].name)
			{
				ShowView(m_viewKiller[i]);
				break;
			}
		}
	}

	/// <summary>
	/// Hides every view in both groups, so after a tab click at most the single matched view is
	/// shown.
	/// </summary>
	private void HideAllPanel()
	{
		for (int i = 0; i < m_viewKiller.Length; i++)
		{
			m_viewKiller[i].HidePanel();
		}
		for (int j = 0; j < m_viewSurvivor.Length; j++)
		{
			m_viewSurvivor[j].HidePanel();
		}
	}
}
