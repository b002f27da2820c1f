namespace RalroRa.Model
{
    /// <summary>
    /// A copy of the browser's download item as it was at one update, for DownloadDlg.
    /// </summary>
    public class DownloadItem
    {
        public DownloadItem(Xilium.CefGlue.CefDownloadItem item)
        {
            SuggestedFileName = item.SuggestedFileName;
            ReceivedBytes = item.ReceivedBytes;
            PercentComplete = item.PercentComplete;
            TotalBytes = item.TotalBytes;
            IsComplete = item.IsComplete;
            IsCanceled = item.IsCanceled;
        }

        public string SuggestedFileName { get; private set; }

        public long ReceivedBytes { get; private set; }

        public int PercentComplete { get; private set; }

        public long TotalBytes { get; private set; }

        public bool IsComplete { get; private set; }

        public bool IsCanceled { get; private set; }
    }
}
