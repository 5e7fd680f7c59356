/*
 * Turns animator state names into the integer hashes Unity uses for them, computed once when the
 * class is first touched. Callers can then play a state or test the current one by int instead of
 * hashing a string again. Each value is Animator.StringToHash of the exact, case-sensitive state
 * name. It matches AnimatorStateInfo.shortNameHash only while the controller has a state of that
 * name, on whichever layer it sits.
 */
using UnityEngine;

/// <summary>
/// Hashes of the animator state names the actor views play and compare with
/// AnimatorStateInfo.shortNameHash.
/// </summary>
static class AnimConst
{
    /// <summary>
    /// The in and out states are two separate hashes, as are the steal enter and exit states.
    /// Renaming one state in the controller means changing only its own string here.
    /// </summary>
    public static readonly int RONG_JIE_IN = Animator.StringToHash("rongJieIn");
    public static readonly int RONG_JIE_OUT = Animator.StringToHash("rongJieOut");
    public static readonly int STEAL_ENTER = Animator.StringToHash("stealEnter");
    public static readonly int STEAL_EXIT = Animator.StringToHash("stealExit");
    /// <summary>
    /// MOVE11 and MOVE12 are not derived from MOVE; each hash depends only on its own full string.
    /// </summary>
    public static readonly int MOVE = Animator.StringToHash("move");
    public static readonly int MOVE11 = Animator.StringToHash("move11");
    public static readonly int MOVE12 = Animator.StringToHash("move12");
    public static readonly int RAISE = Animator.StringToHash("raise");
    /// <summary>
    /// ATTACK1 to ATTACK4 are four unrelated hashes. Adding an attack number to ATTACK1 does not
    /// give another attack's hash.
    /// </summary>
    public static readonly int ATTACK1 = Animator.StringToHash("attack1");
    public static readonly int ATTACK2 = Animator.StringToHash("attack2");
    public static readonly int ATTACK3 = Animator.StringToHash("attack3");
    public static readonly int ATTACK4 = Animator.StringToHash("attack4");
    public static readonly int HOOK = Animator.StringToHash("hook");
    public static readonly int PICK_UP = Animator.StringToHash("pickUp");
    public static readonly int DESTROY_WOOD = Animator.StringToHash("destroyWood");
    public static readonly int BREAK_DEVICE = Animator.StringToHash("breakDevice");
    public static readonly int CROSS_WINDOW = Animator.StringToHash("crossWindow");
    public static readonly int OPEN_CLOSET1 = Animator.StringToHash("openCloset1");
    public static readonly int OPEN_CLOSET2 = Animator.StringToHash("openCloset2");
    public static readonly int OPEN_CLOSET3 = Animator.StringToHash("openCloset3");
    /// <summary>
    /// FAINT and FAINT2 are separate states, so a check for fainting that tests one hash misses the
    /// other.
    /// </summary>
    public static readonly int FAINT = Animator.StringToHash("faint");
    public static readonly int FAINT2 = Animator.StringToHash("faint2");
    /// <summary>
    /// These are plain, hurt, crouch and crawl movement states. Choosing among them is left to
    /// callers, since each constant only holds a hash.
    /// </summary>
    public static readonly int WALK = Animator.StringToHash("walk");
    public static readonly int WALK_HURT = Animator.StringToHash("walkHurt");
    public static readonly int RUN = Animator.StringToHash("run");
    public static readonly int RUN_HURT = Animator.StringToHash("runHurt");
    public static readonly int CROUCH_WALK = Animator.StringToHash("crouchWalk");
    public static readonly int CRAWL = Animator.StringToHash("crawl");
    /// <summary>
    /// The window and closet movement variants are states of their own, not parameters on WALK or
    /// RUN.
    /// </summary>
    public static readonly int WALK_WINDOW = Animator.StringToHash("walkWindow");
    public static readonly int RUN_WINDOW = Animator.StringToHash("runWindow");
    public static readonly int WALK_CLOSET = Animator.StringToHash("walkCloset");
    public static readonly int SHOCK_CLOSET = Animator.StringToHash("shockCloset");
    public static readonly int OPEN_ROCKET = Animator.StringToHash("openRocket");
    public static readonly int BEHIT = Animator.StringToHash("beHit");
    public static readonly int FALL_FORWARD = Animator.StringToHash("fallForward");
    public static readonly int FALL_BACK = Animator.StringToHash("fallBack");
    /// <summary>
    /// CAUGHT and CAUGHT2 differ only in their name strings, so each must be checked on its own.
    /// </summary>
    public static readonly int CAUGHT = Animator.StringToHash("caught");
    public static readonly int CAUGHT2 = Animator.StringToHash("caught2");
    /// <summary>
    /// The hook states are up, two idles, down and help. The order of the fields here sets no order
    /// of play.
    /// </summary>
    public static readonly int HOOK_UP = Animator.StringToHash("hookUp");
    public static readonly int HOOK_IDLE1 = Animator.StringToHash("hookIdle1");
    public static readonly int HOOK_IDLE2 = Animator.StringToHash("hookIdle2");
    public static readonly int HOOK_DOWN = Animator.StringToHash("hookDown");
    public static readonly int HOOK_HELP = Animator.StringToHash("hookHelp");
    public static readonly int CURE_BREAK = Animator.StringToHash("cureBreak");
    public static readonly int OPERAT_BREAK = Animator.StringToHash("operatBreak");
}
