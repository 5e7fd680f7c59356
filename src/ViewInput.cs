/*
 * Turns local player input into commands on the game's PlayerOperation. Update clears the move and
 * look values, then lets the touch input fill them, and also the keyboard and mouse while GMPanel
 * is active. It then turns the camera, snaps movement to one of 16 camera-relative directions,
 * predicts the body's movement locally, sets facing from the camera and sends the command.
 * LogicFrameUpdate picks the highest-priority castable skill for each input slot, and
 * SetButtonDown and SetButtonUp press and release those skills. InputBan flags can block movement,
 * skill casting and camera rotation.
 */
using System.Collections.Generic;
using UnityEngine;

class ViewInput
{
    ViewGame mGame;
    TouchScreenInput mTouchInput;
    public float mMoveDirX;
    public float mMoveDirY;
    public float mLookDeltaX;
    public float mLookDeltaY;
    InputBan mInputBan;
    public bool BanMove { get { return (mInputBan & InputBan.Move) != 0; } }
    public bool BanCastSkill { get { return (mInputBan & InputBan.CastSkill) != 0; } }
    public bool BanRotateCamera {
        get { return (mInputBan & InputBan.RotateCamera) != 0; }
        // Only the RotateCamera bit is changed; the move and skill bans keep their values.
        set { mInputBan = value ? mInputBan | InputBan.RotateCamera : mInputBan & ~InputBan.RotateCamera; }
    }

    /// <summary>
    /// True when all three bans are set; the setter sets or clears all three at once.
    /// </summary>
    public bool BanInput
    {
        get { return mInputBan == (InputBan.Move | InputBan.CastSkill | InputBan.RotateCamera); }
        set { mInputBan = value ? (InputBan.Move | InputBan.CastSkill | InputBan.RotateCamera) : InputBan.None; }
    }

    public TouchScreenInput TouchInput
    {
        get { return mTouchInput; }
    }
    public ViewInput(ViewGame game)
    {
        mGame = game;
        // The editor uses the mouse-driven fake touch input; builds use real touches.
        mTouchInput = Application.isEditor ? new TouchScreenFakeInput(this) : new TouchScreenInput(this);
    }

    public void Update()
    {
        ViewActor self = mGame.MyViewActor;
        // These early returns come before the reset below, so the move and look values from the
        // last processed frame remain visible to readers.
        if (self == null || self.Body == null)
            return;

        Logic.PlayerOperation op = mGame.PlayerOp;
        if (op == null)
            return;

        // Reset each frame because the touch and keyboard sources add to these values rather than
        // overwrite them.
        mMoveDirX = mMoveDirY = 0;
        mLookDeltaX = mLookDeltaY = 0;

        mTouchInput.Update();

        if (GMPanel.IsActive)
            UpdateKeyboardMouseInput();

        //角色对摄像机的影响
        if (mLookDeltaX != 0 || mLookDeltaY != 0)
        {
            // Camera look is ignored while the actor has its direction locked or camera rotation
            // is banned.
            if (!self.MapObj.Actor.IsLockCurDir&&!BanRotateCamera)
                mGame.SceneCamera.LookDelta(mLookDeltaX, mLookDeltaY);
        }

        Vector3 cameraRot = mGame.SceneCamera.EulerAngles;

        //移动操作
        Vector3 xzCameraMoveOP = new Vector3(mMoveDirX, 0, mMoveDirY);
        if (xzCameraMoveOP == Vector3.zero || BanMove)
        {
            op.SetMove(0, 0);
        }
        else
        {
            //操作方向
            Vector3 xzMoveOP = Quaternion.Euler(0, cameraRot.y, 0) * xzCameraMoveOP;
            float opAngle = Vector3.Angle(new Vector3(1, 0, 0), xzMoveOP);
            // Vector3.Angle only returns 0 to 180 degrees, so directions with negative z are
            // mirrored into the 180 to 360 range.
            if (xzMoveOP.z < 0)
                opAngle = 360 - opAngle;
            //实际朝向
            float split = 360.0f / mMoveDirSplit;
            // The angle is rounded to the nearest of 16 sectors of 22.5 degrees. For example, 100
            // degrees gives (100 + 11.25) / 22.5 = 4.94, truncated to 4, which is 90 degrees. 350
            // degrees gives sector 16, which is 360 degrees and wraps to 0.
            float moveAngle = (int)((opAngle + split * 0.5f) / split) * (Mathf.PI * 2 / mMoveDirSplit);
            xzMoveOP = new Vector3(Mathf.Cos(moveAngle), 0, Mathf.Sin(moveAngle));
            op.SetMove(xzMoveOP.x, xzMoveOP.z);

            //移动表现
            bool delaxyMove = true;
            if(self.IsSurvivor)
            {
                // Survivors hiding in a closet, being lifted or hung up get no local movement
                // prediction.
                delaxyMove =  
                            !self.Actor.Survivor.IsHideCloset
                    &&  !self.Actor.Survivor.InStatus(Logic.SurvivorStatus.Lifted | Logic.SurvivorStatus.HangUp);
            }
            if (delaxyMove && self.DisplayGoAhead && self.Actor.CanMove)
            {
                float dt = Time.smoothDeltaTime;
                Logic.V3 oldPos = self.Actor.Pos;
                float moveSpeed =(float)self.Actor.GetSpeed() * 10;
                Vector3 offset = oldPos.ToVector3() - self.Body.position;
                // offset is the logic position minus the displayed body. If the logic position is
                // ahead in the move direction, the factor rises from 1 toward 2 to catch up;
                // otherwise it falls toward 0. Lerp clamps, so the factor saturates at a gap of 2,
                // and a gap of 1 ahead gives 1.5.
                float startAcc = Vector3.Dot(offset, xzMoveOP) > 0 ? Mathf.Lerp(1, 2, offset.magnitude * 0.5f) : Mathf.Lerp(1, 0, offset.magnitude * 0.5f);
                Vector3 detOffset = dt * moveSpeed * startAcc * xzMoveOP;
                self.mMoveOffset += detOffset;
                // The predicted offset can grow to a length of 2. Below that it also eases back
                // toward zero by dt each frame; at or beyond it, this frame's step is undone so
                // the offset stays capped.
                if (self.mMoveOffset.sqrMagnitude < 4)
                    self.mMoveOffset = Vector3.MoveTowards(self.mMoveOffset, Vector3.zero, dt);
                else
                    self.mMoveOffset -= detOffset;//防止小于2时速度为0
                Logic.V3 pos = self.Actor.Pos;
                Logic.V3 delaxy = self.mMoveOffset.ToV3();
                // pos is a local copy used only to measure how far physics lets the offset travel.
                // If it is blocked short of the full offset, the offset is cut back to the
                // distance actually allowed.
                mGame.Game.Physics.Move(ref pos, delaxy, self.Actor as Logic.Actor);
                if (pos != oldPos + delaxy)
                    self.mMoveOffset = (pos - oldPos).ToVector3();//阻碍大于差值时，重置实际移动偏移量
            }
        }
        //鼠标对角色的影响
        if (self.IsKiller)
        {
            //Fix Killer Rotation, 杀手转身
            if (!mGame.SceneCamera.ForceRotating && self.Actor.Prop.LimitMove <= 0 &&
                self.Actor.Prop.SubLimitRot <= 0)
            {
                // The look direction is the camera's forward vector after applying its pitch and
                // yaw.
                Vector3 lookDir = Quaternion.Euler(cameraRot.x, cameraRot.y, 0) * Vector3.forward;
                //Logic里面用的是Unity原来的左右手系统,而服务器用的是右手系
                op.SetRotate(lookDir.y, lookDir.x, lookDir.z);
            }
        }
        else
        {
            Vector3 lookDir = Quaternion.Euler(cameraRot.x, cameraRot.y, 0) * Vector3.forward;
            op.SetRotate(lookDir.y, lookDir.x, lookDir.z);
        }

        // A command is sent every processed frame, including SetMove(0, 0) when there is no move
        // input.
        op.SendCmd();
    }

    public void LogicFrameUpdate(Logic.IActor actor)
    {
        // The actor fills up to the 40-slot array and returns the count, so only the first
        // mCanCastSkillCount entries are valid.
        mCanCastSkillCount = actor.FillCastableSkills(ref mCanCastSkills);
        for (int i = 0; i < mOperableSkills.Length; ++i)
            mOperableSkills[i] = null;
        for (int i = 0; i < mCanCastSkillCount; ++i)
        {
            // InputType is used as an index into the 10-slot arrays. A higher Priority replaces
            // the current skill in the slot, while equal priority keeps the first one found.
            int index = (int)mCanCastSkills[i].InputType;
            if (mOperableSkills[index] == null || mCanCastSkills[i].Priority > mOperableSkills[index].Priority)
                mOperableSkills[index] = mCanCastSkills[i];
        }
        GameDispatcher.Dispatch("operable_update", mOperableSkills);
    }

    ConfigSkillCastLine[] mCanCastSkills = new ConfigSkillCastLine[40];
    int mCanCastSkillCount;
    ConfigSkillCastLine[] mOperableSkills = new ConfigSkillCastLine[10];
    /// <summary>
    /// Records the skill each slot actually pressed, so a release sends button-up for that same
    /// skill even if the operable skill has changed since.
    /// </summary>
    ConfigSkillCastLine[] mOperatingSkills = new ConfigSkillCastLine[10];
    int mMoveDirSplit = 16;

    private void SetQTE()
    {
        mGame.MyViewActor.SetQTEResult();
    }

    public void SetButtonDown(InputType name)
    {
        Logic.PlayerOperation op = mGame.PlayerOp;
        if (op == null || BanCastSkill)
            return;
        int iname = (int)name;
        ConfigSkillCastLine skill = mOperatingSkills[iname];
        // Pressing a slot again first releases whatever skill it was holding, so no skill is left
        // pressed.
        if (skill != null)
            op.SkillButton(skill.Id, false);
        skill = mOperatingSkills[iname] = mOperableSkills[iname];
        if (skill != null)
            op.SkillButton(skill.Id, true);
    }

    public void SetButtonUp(InputType name)
    {
        Logic.PlayerOperation op = mGame.PlayerOp;
        if (op == null || BanCastSkill)
            return;
        ConfigSkillCastLine skill = mOperatingSkills[(int)name];
        if (skill != null)
        {
            op.SkillButton(skill.Id, false);
            mOperatingSkills[(int)name] = null;
        }
    }
    private void SetValue<T>(IList<KeyValue<InputType, T>> list, InputType name, T value)
    {
        // Treats the list as a small map: an existing key is updated in place, and a missing key
        // is appended.
        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i].key == name)
            {
                list[i].value = value;
                return;
            }
        }
        list.Add(new KeyValue<InputType, T>(name, value));
    }

    private T GetValue<T>(IList<KeyValue<InputType, T>> list, InputType name)
    {
        for (int i = 0; i < list.Count; ++i)
            if (list[i].key == name)
                return list[i].value;
        // Returns default(T) when the key is absent.
        return default(T);
    }

    private void UpdateKeyboardMouseInput()
    {
        // Keyboard and mouse only take effect while the cursor is locked.
        if (Cursor.lockState == CursorLockMode.None)
            return;
        // A takes precedence over D, and S over W, so holding opposite keys moves one way instead
        // of cancelling out.
        if (Input.GetKey(KeyCode.A))
        {
            mMoveDirX += -1;
        }
        else if (Input.GetKey(KeyCode.D))
        {
            mMoveDirX += 1;
        }

        if (Input.GetKey(KeyCode.S))
        {
            mMoveDirY += -1;
        }
        else if (Input.GetKey(KeyCode.W))
        {
            mMoveDirY += 1;
        }

        // Mouse axes are scaled by 2.5 and added to any touch look input.
        mLookDeltaX += Input.GetAxis("Mouse X") * 2.5f;
        mLookDeltaY += Input.GetAxis("Mouse Y") * 2.5f;

        Logic.PlayerOperation op = mGame.PlayerOp;
        for (int i = 0; i < mCanCastSkillCount; ++i)
        {
            ConfigSkillCastLine skill= mCanCastSkills[i];
            // A KeyCode of 0 (KeyCode.None) means the skill has no direct key binding.
            if (skill.KeyCode != 0 && Input.GetKeyDown((KeyCode)skill.KeyCode))
                op.SkillButton(skill.Id, true);
        }
        ConfigSkillCast cfg = Logic.ConfigMgr.GetTextCfg<ConfigSkillCast>();
        // Held skills are released when their configured key comes up, looked up by id in the
        // skill cast config.
        var ids =  mGame.PlayerOp.HoldingSkill;

        for (int i=0;i<ids.Count;++i)
        {
            ConfigSkillCastLine skill = cfg[ids[i]];
            if (skill.KeyCode != 0 && Input.GetKeyUp((KeyCode)skill.KeyCode))
                op.SkillButton(skill.Id, false);
        }

        if (Input.GetKeyDown(KeyCode.Space))
        {
            SetQTE();
        }

        // Index i of FixKeyMap drives InputType i through the same slot logic as touch buttons.
        for (int i = 0; i < FixKeyMap.Length; ++i)
        {
            if (Input.GetKeyDown(FixKeyMap[i]))
                SetButtonDown((InputType)i);
            else if (Input.GetKeyUp(FixKeyMap[i]))
                SetButtonUp((InputType)i);
        }
        // The left mouse button presses and releases the Attack slot.
        if (Input.GetMouseButtonDown(0))
            SetButtonDown(InputType.Attack);
        else if(Input.GetMouseButtonUp(0))
            SetButtonUp(InputType.Attack);
    }

    /// <summary>
    /// Ten entries, one per slot of the 10-slot skill arrays; entries set to None have no fixed
    /// key.
    /// </summary>
    static KeyCode[] FixKeyMap = new KeyCode[]
    {
        KeyCode.None,KeyCode.R,KeyCode.C,KeyCode.None,KeyCode.X,KeyCode.Q,KeyCode.F,KeyCode.E,KeyCode.None,KeyCode.None,
    };


}
