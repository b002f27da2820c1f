namespace RalroRa.Model
{
    /// <summary>
    /// 群组来电: read and shown like a contact call.
    /// </summary>
    internal class GroupAddMessage : ContactMessage
    {
    }
}
