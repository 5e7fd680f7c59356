/*
 * Declares Handshank as an empty class with no members, state or behavior.
 */
namespace FNSDK.Plugin
{
    public class Handshank
    {

    }
}
