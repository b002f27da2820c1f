/*
 * Declares a parameterless delegate type for signalling that a login has finished.
 */
namespace RalroRa
{
    public delegate void LoginDoneHandler();
}
