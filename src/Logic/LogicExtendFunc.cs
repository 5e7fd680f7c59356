/*
 * Gives string arrays a linear IndexOf that uses string equality and returns -1 when nothing
 * matches.
 */
namespace Logic
{
    static class LogicExtendFunc
    {
        public static int IndexOf(this string[] arr, string str)
        {
            for (int i = 0; i < arr.Length; i++)
            {
                if (arr[i] == str)
                    return i;
            }

            return -1;
        }
    }
}
