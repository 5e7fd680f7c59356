namespace UniLua
{
    public delegate void LuaHookDelegate ( ILuaState lua , LuaDebug ar ) ;

    public delegate DumpStatus LuaWriter ( byte[] bytes , int start, int length ) ;

    public static class LuaConstants
    {
        /// <summary>
        /// Both sentinels are negative, so they never collide with the positive ids that Lua
        /// references use.
        /// </summary>
        public const int  LUA_NOREF  = -2 ;
        public const int  LUA_REFNIL = -1 ;
    }

    public static class LuaLimits
    {
        public const int  MAX_INT = 2147483645; /* INT_MAX-2 for 32-bit systems */
        /// <summary>
        /// At 255, an upvalue index always fits in one byte.
        /// </summary>
        public const int  MAXUPVAL = 255 ;
        public const int  LUAI_MAXCCALLS = 200 ;
        /// <summary>
        /// The register count per function stays below 256, so register indices fit Lua's 8-bit A
        /// field.
        /// </summary>
        public const int  MAXSTACK = 250 ;
    }

    public enum UnOpr
    {
        MINUS ,
        NOT   ,
        LEN   ,
        /// <summary>
        /// Sentinel meaning no unary operator. Keep it after the real operators.
        /// </summary>
        NOUNOPR,
    }

    public enum BinOpr
    {
        ADD ,
        SUB ,
        MUL ,
        DIV ,
        MOD ,
        POW ,
        CONCAT ,
        EQ ,
        LT ,
        LE ,
        NE ,
        GT ,
        GE ,
        AND ,
        OR ,
        /// <summary>
        /// Sentinel meaning no binary operator. Keep it last, after the real operators.
        /// </summary>
        NOBINOPR ,
    }

    public enum LuaEq
    {
        /// <summary>
        /// The values 0, 1 and 2 match the Lua C API comparison codes.
        /// </summary>
        LUA_OPEQ ,
        LUA_OPLT ,
        LUA_OPLE ,
    }

    public interface ILoadInfo
    {
        int  ReadByte () ;
        int  PeekByte () ;
    }

    internal enum OpArgMask
    {
        OpArgN
        ,OpArgU
        ,OpArgR
        ,OpArgK
    }

    internal enum OpMode
    {
        iABC,
        iABx,
        iAsBx,
        iAx
    }

    internal struct OpCodeMode
    {
        public bool TMode ; /* operator is a test (next instruction must be a jump) */
        public bool AMode ; /* instruction set register A */
        public OpArgMask BMode ; /* B arg mode */
        public OpArgMask CMode ; /* C arg mode */
        public OpMode OpMode ; /* op mode */
    }

    internal delegate void PFuncDelegate<T>(ref T ud) ;

    public enum ExpKind
    {
        /// <summary>
        /// VVOID is zero, so a default expression descriptor carries no value.
        /// </summary>
        VVOID,   /* no value */
        VNIL,
        VTRUE,
        VFALSE,
        VK,      /* info = index of constant in `k' */
        VKNUM,   /* nval = numerical value */
        VNONRELOC,   /* info = result register */
        VLOCAL,  /* info = local register */
        VUPVAL,       /* info = index of upvalue in 'upvalues' */
        VINDEXED,    /* t = table register/upvalue; idx = index R/K */
        VJMP,        /* info = instruction pc */
        VRELOCABLE,  /* info = instruction pc */
        VCALL,       /* info = instruction pc */
        VVARARG,     /* info = instruction pc */
    }

    public enum CallStatus
    {
        /// <summary>
        /// These are bit flags, so a call can carry several at once. For example, CIST_LUA |
        /// CIST_TAIL is 65.
        /// </summary>
        CIST_NONE = 0,
        CIST_LUA = (1<<0),  /* call is running a Lua function */
        CIST_HOOKED = (1<<1),  /* call is running a debug hook */
        CIST_REENTRY = (1<<2),  /* call is running on same invocation of
                               luaV_execute of previous call */
        CIST_YIELDED = (1<<3),  /* call reentered after suspension */
        CIST_YPCALL = (1<<4),  /* call is a yieldable protected call */
        CIST_STAT = (1<<5),  /* call has an error status (pcall) */
        CIST_TAIL = (1<<6),  /* call was tail called */
    }

    public enum DumpStatus
    {
        /// <summary>
        /// OK is zero, matching Lua's writer convention that zero means success.
        /// </summary>
        OK      = 0 ,
        ERROR   = 1 ,
    }

    public enum ClosureType
    {
        LUA     = 0 ,
        CSHARP  = 1 ,
    }

    public delegate int CSharpFunctionDelegate ( ILuaState state ) ;
}
