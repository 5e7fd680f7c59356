/*
 * Runs the tutorial guide system. Chapters and their steps come from a config table: a row with a
 * chapter name starts a chapter, and the rows after it are that chapter's steps. Triggers (level,
 * panel or map) or direct calls start a chapter with BeginChapter, which creates the step for the
 * chapter's first row and files it under the chapter name. Update ticks every live step, retires
 * finished ones, and advances a chapter through DoNextGuide when its newest step finishes. Init
 * must run before any other call, and Dispose undoes it.
 */
using System;
using System.Collections.Generic;
using Logic;
using Thrift.Protocol;
using UnityEngine;

internal class GuideManager : Singleton<GuideManager>, IDisposable
{
    /// <summary>
    /// Config rows in table order. A step's LineNum is its index in this array.
    /// </summary>
    private ConfigGuideLine[] mCfglines;

    /// <summary>
    /// Maps each chapter name to its live steps, oldest first. The last entry is the newest step;
    /// earlier steps stay until they finish. Entries are removed only in Dispose, so a chapter that
    /// ends keeps an empty list.
    /// </summary>
    private readonly List<KeyValue<string, List<Guide>>> mGuidingChapters = new List<KeyValue<string, List<Guide>>>();
    private List<Chapter> mChapterList;
    /// <summary>
    /// Scratch list of step indices that Update collects for removal. DoNextGuide also clears it
    /// when a chapter ends.
    /// </summary>
    private readonly List<int> mRemovedList = new List<int>();

    public void Init()
    {
        mCfglines = ConfigMgr.GetTextCfg<ConfigGuide>().All;

        mChapterList = new List<Chapter>();
        // Only rows with a chapter name become chapters. A chapter's LineNum is that row's index,
        // and that row is also the chapter's first step.
        for (int i = 0; i < mCfglines.Length; ++i)
        {
            ConfigGuideLine cfg = mCfglines[i];
            if (!string.IsNullOrEmpty(cfg.ChapterName))
            {
                // The property text is parsed as a JSON dictionary. With empty text no property is
                // set, so the fields keep their defaults: TriggerLevel 0, strings null and flags
                // false.
                CDict chapterProp = string.IsNullOrEmpty(cfg.ChapterProp) ? null : CJsonHelper.LoadCDict(cfg.ChapterProp);
                var chapter = new Chapter { Name = cfg.ChapterName, LineNum = i };
                if (chapterProp != null)
                {
                    chapter.NextChapter = chapterProp.Str("Next");
                    // When property text is present but has no Level key, TriggerLevel becomes -1
                    // rather than 0.
                    chapter.TriggerLevel = chapterProp.Int("Level", -1);
                    chapter.TriggerPanel = chapterProp.Str("Panel");
                    chapter.TriggerMap = chapterProp.Str("Map");
                    chapter.Repeat = chapterProp.Bool("Repeat");
                    chapter.IsBattle = chapterProp.Bool("IsBattle");
                }
                mChapterList.Add(chapter);
            }
        }
    }

    /// <summary>
    /// Starts every chapter whose trigger level equals level, in table order, unless that chapter
    /// is non-repeating and already recorded as finished.
    /// </summary>
    public void AutoTriggerLevel(int level)
    {
        for (int i = 0; i < mChapterList.Count; ++i)
        {
            if (mChapterList[i].TriggerLevel == level)
            {
                if (mChapterList[i].Repeat || !GlobalConfig.clientValue.finishedChapter.ContainsKey(mChapterList[i].Name))
                {
                    BeginChapter(mChapterList[i].Name);
                }
            }
        }
    }

    /// <summary>
    /// Uses the same rule as AutoTriggerLevel, matching on the chapter's trigger panel name
    /// instead.
    /// </summary>
    public void AutoTriggerPanel(string panelName)
    {
        for (int i = 0; i < mChapterList.Count; ++i)
        {
            if (mChapterList[i].TriggerPanel == panelName)
            {
                if (mChapterList[i].Repeat || !GlobalConfig.clientValue.finishedChapter.ContainsKey(mChapterList[i].Name))
                {
                    BeginChapter(mChapterList[i].Name);
                }
            }
        }
    }

    /// <summary>
    /// Uses the same rule as AutoTriggerLevel, matching on the chapter's trigger map instead.
    /// </summary>
    public void AutoTriggerMap(string map)
    {
        for (int i = 0; i < mChapterList.Count; ++i)
        {
            if (mChapterList[i].TriggerMap == map)
            {
                if (mChapterList[i].Repeat || !GlobalConfig.clientValue.finishedChapter.ContainsKey(mChapterList[i].Name))
                {
                    BeginChapter(mChapterList[i].Name);
                }
            }
        }
    }

    /// <summary>
    /// Finishes every live enter-battle step whose map equals the given map, in any chapter. If
    /// that step is its chapter's newest, Update advances the chapter on its next tick.
    /// </summary>
    public void CheckEnterBattle(string map)
    {
        for (int i = 0; i < mGuidingChapters.Count; ++i)
        {
            List<Guide> guideList = mGuidingChapters[i].value;
            for (int j = 0; j < guideList.Count; ++j)
            {
                if (guideList[j] is GuideEnterBattle && ((GuideEnterBattle)guideList[j]).map == map)
                {
                    guideList[j].FinishGuide();
                }
            }
        }
    }

    /// <summary>
    /// For chapters marked IsBattle whose live steps include no enter-battle step, destroys and
    /// drops all live steps. This ends the chapter's run without starting its successor. Chapters
    /// still holding an enter-battle step are left alone.
    /// </summary>
    public void DestoryGuidingWhenLeaveBattle(string map)
    {
        for (int i = 0; i < mGuidingChapters.Count; ++i)
        {
            String chapterName = mGuidingChapters[i].key;
            Chapter chapter = null;
            for (int k = 0; k < mChapterList.Count; ++k)
            {
                if (mChapterList[k].Name == chapterName)
                {
                    chapter = mChapterList[k];
                    break;
                }
            }
            if (chapter != null && chapter.IsBattle)
            {
                List<Guide> guideList = mGuidingChapters[i].value;
                bool hasBattle = false;
                for (int j = 0; j < guideList.Count; ++j)
                {
                    if (guideList[j] is GuideEnterBattle)
                    {
                        hasBattle = true;
                    }
                }
                if (!hasBattle)
                {
                    for (int j = 0; j < guideList.Count; ++j)
                    {
                        guideList[j].DestroyGuide();
                    }
                    guideList.Clear();
                }
            }
        }
    }

    public void BeginChapter(string chapterName)
    {
        // A Lua hook can take over chapter start. When it returns true, nothing here runs.
        if (LuaHook.CheckHook(HookType.Guide_Start, 0, chapterName))
        {
            return;
        }
        int lineNum = 0;
        // find stays true when no chapter has this name, and then the call does nothing. A null or
        // empty successor name takes this path, because every chapter name is non-empty.
        bool find = true;
        int count;
        for (count = 0; count < mChapterList.Count; ++count)
        {
            if (mChapterList[count].Name == chapterName)
            {
                lineNum = mChapterList[count].LineNum;
                find = false;
                break;
            }
        }
        if (find)
        {
            return;
        }
        Chapter chapter = GetChapter(chapterName);
        // Starting a chapter records its successor as the main chapter and marks this chapter
        // finished straight away, and both values are saved. So a non-repeating chapter never
        // auto-triggers again, even if its run is cut short.
        GlobalConfig.clientValue.mainChapterName = chapter.NextChapter;
        GlobalConfig.SaveClientValue("mainChapterName");
        GlobalConfig.clientValue.finishedChapter[chapterName] = null;
        GlobalConfig.SaveClientValue("finishedChapter");
        Guide guide = CreateGuide(lineNum);
        // If the chapter already has an entry, its live steps are destroyed and the list is
        // reused. Otherwise a new entry is appended.
        bool hasChapterChapter = false;
        for (int i = 0; i < mGuidingChapters.Count; ++i)
        {
            if (mGuidingChapters[i].key == chapterName)
            {
                hasChapterChapter = true;
                List<Guide> guideList = mGuidingChapters[i].value;
                for (int j = 0; j < guideList.Count; ++j)
                {
                    guideList[j].DestroyGuide();
                }
                guideList.Clear();
                guideList.Add(guide);
                break;
            }
        }
        if (!hasChapterChapter)
        {
            mGuidingChapters.Add(new KeyValue<string, List<Guide>>(chapterName,
                                                                         new List<Guide> { guide }));
        }
        // The step is filed before DoGuide runs. So a step that finishes inside DoGuide is already
        // in its chapter's list.
        guide.DoGuide();
    }

    /// <summary>
    /// Destroys and clears the chapter's live steps but keeps its entry, so IsGuiding then reports
    /// false.
    /// </summary>
    private void DestroyChapter(string chapterName)
    {
        for (int i = 0; i < mGuidingChapters.Count; ++i)
        {
            if (mGuidingChapters[i].key == chapterName)
            {
                List<Guide> guideList = mGuidingChapters[i].value;
                for (int j = 0; j < guideList.Count; ++j)
                {
                    guideList[j].DestroyGuide();
                }
                guideList.Clear();
                break;
            }
        }
    }

    /// <summary>
    /// Advances only the first entry with this chapter name. An unknown name does nothing.
    /// </summary>
    public void DoNextGuide(string chapterName)
    {
        for (int i = 0; i < mGuidingChapters.Count; ++i)
        {
            if (mGuidingChapters[i].key == chapterName)
            {
                { DoNextGuide(chapterName, mGuidingChapters[i].value); break; }
            }
        }
    }

    private void DoNextGuide(string chapterName, List<Guide> guidings)
    {
        // A Lua hook can replace the advance step entirely.
        if (LuaHook.CheckHook(HookType.Guide_DoNext, 0, chapterName, guidings))
        {
            return;
        }
        if (guidings.Count == 0)
        {
            return;
        }
        // The next row is the one after the newest step. The chapter has ended when that row is
        // past the table's end or names another chapter. For example, a chapter on rows 4 to 6
        // ends after row 6 when row 7 has a chapter name.
        int lineNum = guidings[guidings.Count - 1].LineNum + 1;
        if (lineNum >= mCfglines.Length || !string.IsNullOrEmpty(mCfglines[lineNum].ChapterName))
        {
            // Clearing mRemovedList too leaves nothing for Update's removal pass to apply to this
            // now-empty list.
            guidings.Clear();
            mRemovedList.Clear();
            Chapter chapter = GetChapter(chapterName);
            if (chapter != null)
            {
                // The successor starts through BeginChapter, so its hook check, bookkeeping and
                // saves all apply. A chapter with no successor name starts nothing.
                BeginChapter(chapter.NextChapter);
            }
            return;
        }
        Guide guide = CreateGuide(lineNum);
        // The new step is appended and becomes the newest. Earlier steps stay alive until they
        // finish.
        guidings.Add(guide);
        guide.DoGuide();
    }

    /// <summary>
    /// Searches by name in order and returns the first match, or null.
    /// </summary>
    public Chapter GetChapter(string name)
    {
        Chapter chapter = null;
        for (int i = 0; i < mChapterList.Count; ++i)
        {
            if (mChapterList[i].Name == name)
            {
                chapter = mChapterList[i];
                break;
            }
        }
        return chapter;
    }

    /// <summary>
    /// Returns true only when the chapter has an entry with at least one live step. An ended
    /// chapter keeps an empty entry and reports false.
    /// </summary>
    public bool IsGuiding(string chapterName)
    {
        for (int i = 0; i < mGuidingChapters.Count; ++i)
        {
            KeyValue<string, List<Guide>> chapter = mGuidingChapters[i];
            if (chapter.key == chapterName && chapter.value.Count > 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Maps the row's Type to a step class bound to that row. Any type not listed yields null.
    /// </summary>
    private Guide CreateGuide(int lineNum)
    {
        ConfigGuideLine cfg = mCfglines[lineNum];
        switch (cfg.Type)
        {
            case GuideType.EnterBattle:
                return new GuideEnterBattle(lineNum);
            case GuideType.ReturnToHall:
                return new GuideReturnToHall(lineNum);
            case GuideType.Panel:
                return new GuidePanel(lineNum);
            case GuideType.Tips:
                return new GuideTips(lineNum);
            case GuideType.Image:
                return new GuideImage(lineNum);
            case GuideType.UIEffect:
                return new GuideUIEffect(lineNum);
            case GuideType.Prefab:
                return new GuidePrefab(lineNum);
            case GuideType.AddAI:
                return new GuideAddAI(lineNum);
            case GuideType.Wait:
                return new GuideWait(lineNum);
            case GuideType.WaitPanelShow:
                return new GuideWaitPanelShow(lineNum);
            case GuideType.WaitBattleEnd:
                return new GuideWaitBattleEnd(lineNum);
            case GuideType.BattleUIActive:
                return new GuideBattleUIActive(lineNum);
            case GuideType.CastSkill:
                return new GuideCastSkill(lineNum);
            case GuideType.WaitingArrived:
                return new GuideWaitingArrived(lineNum);
            case GuideType.WaitingGateOpen:
                return new GuideWaitingGateOpen(lineNum);
            case GuideType.WaitingRepaired:
                return new GuideWaitingRepaired(lineNum);
            case GuideType.WaitingSeenPosition:
                return new GuideWaitingSeenPosition(lineNum);
            case GuideType.WaitingBehaviorScore:
                return new GuideWaitingBehaviorScore(lineNum);
            case GuideType.LookAtPosition:
                return new GuideLookAtPosition(lineNum);
            case GuideType.QTE:
                return new GuideQTE(lineNum);
        }

        return null;
    }

    /// <summary>
    /// Runs each frame. It ticks every live step of each chapter, finishes steps whose LineFinish
    /// window has passed, advances the chapter when its newest step is finished, and then removes
    /// finished steps.
    /// </summary>
    public void Update()
    {
        for (int i = 0; i < mGuidingChapters.Count; ++i)
        {
            if (i < mGuidingChapters.Count)
            {
                KeyValue<string, List<Guide>> chapter = mGuidingChapters[i];
                List<Guide> guideList = chapter.value;
                // The newest step decides when the chapter advances. An empty list skips the tick
                // but still goes through the removal pass.
                Guide topGuide = guideList.Count > 0 ? guideList[guideList.Count - 1] : null;
                if (topGuide != null)
                {
                    for (int j = 0; j < guideList.Count; ++j)
                    {
                        if (j < guideList.Count)
                        {
                            Guide guide = guideList[j];
                            guide.Update();
                            // A nonzero LineFinish ends a step once the chapter is that many rows
                            // past it. For example, a step on row 10 with LineFinish 2 finishes
                            // when the newest step is on row 12 or later.
                            if (guide.Cfg.LineFinish != 0 &&
                                topGuide.LineNum >= guide.LineNum + guide.Cfg.LineFinish)
                            {
                                guide.FinishGuide();
                            }
                            if (guide.Status == Guide.GuideStatus.Finish)
                            {
                                // Indices are collected in ascending order and removed only after
                                // the pass, so removal does not disturb this loop's indexing.
                                mRemovedList.Add(j);
                            }
                        }
                    }
                    if (topGuide.Status == Guide.GuideStatus.Finish)
                    {
                        // The newest step's row is read here, before removal, so DoNextGuide can
                        // compute the next row from it. Appending the next step leaves the
                        // collected indices valid.
                        DoNextGuide(chapter.key, guideList);
                    }
                }
                // Removing from the highest index down keeps the lower indices valid. Indices past
                // the list's end are skipped, which covers the case where DoNextGuide cleared the
                // list.
                for (int j = mRemovedList.Count - 1; j >= 0; --j)
                {
                    if (mRemovedList[j] < guideList.Count)
                    {
                        guideList.RemoveAt(mRemovedList[j]);
                    }
                }
                if (mRemovedList.Count > 0)
                {
                    mRemovedList.Clear();
                }
            }
        }
    }

    /// <summary>
    /// Returns the newest live step in the trigger's chapter that finishes on a mask click, or null
    /// if there is none.
    /// </summary>
    public Guide GetTopMaskGuide(Guide triggerGuide)
    {
        string chapterName = triggerGuide.GetChapterName();
        for (int i = 0; i < mGuidingChapters.Count; ++i)
        {
            KeyValue<string, List<Guide>> chapter = mGuidingChapters[i];
            if (chapter.key != chapterName)
            {
                continue;
            }
            {
                List<Guide> guideList = chapter.value;
                for (int j = guideList.Count - 1; j >= 0; --j)
                {
                    Guide guide = guideList[j];
                    if (guide.Cfg.MaskClickFinish)
                    {
                        return guide;
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Sends the event id to the server as a player log event and also writes it to the local log.
    /// </summary>
    public void SendLogEvent(int eventId)
    {
        NetLayer.Send(new tos_player_log_event {event_id = eventId});
        Logger.Log(string.Format("新手指引步骤id:{0}", eventId));
    }

    /// <summary>
    /// Destroys every live step and drops the config, so Init must run again before any further
    /// use.
    /// </summary>
    public void Dispose()
    {
        for (int i = 0; i < mGuidingChapters.Count; ++i)
        {
            List<Guide> guideList = mGuidingChapters[i].value;
            for (int j = 0; j < guideList.Count; ++j)
            {
                guideList[j].DestroyGuide();
            }
        }
        mGuidingChapters.Clear();
        mChapterList = null;
        mCfglines = null;
    }

    /// <summary>
    /// Holds one chapter as parsed by Init: its first row, its name, and the values from its
    /// property text.
    /// </summary>
    public class Chapter
    {
        public int LineNum;
        public string Name;
        public string NextChapter;
        public int TriggerLevel;
        public string TriggerPanel;
        public string TriggerMap;
        public bool Repeat;
        public bool IsBattle;
    }
}
