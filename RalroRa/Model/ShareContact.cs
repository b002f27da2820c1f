namespace RalroRa.Model
{
    /// <summary>
    /// One entry of the share-contact list.
    /// </summary>
    public class ShareContact
    {
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool Share_IsSelect { get; set; }
    }
}
